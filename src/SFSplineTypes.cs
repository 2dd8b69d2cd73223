/*
 * Small data types for the spline: intervals addressed as a point index plus an amount along that
 * segment, sampled render points, outlines that hold intervals, and pairs with comparers that
 * order them by First alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuariLor;

[Serializable]
public class SFSplineInterval
{
	public int StartPoint;
	public float StartAmount;
	public int EndPoint;
	public float EndAmount;

	public void Print()
	{
		SFDebug.Log( "interval " + StartPoint + "," + StartAmount + " - " + EndPoint + "," + EndAmount );
	}
};

public class SFSplineRenderPoint
{
	public int Segment;
	public float Alpha;
	public Vector3 Pos;
	public Vector3 Normal;

	/// <summary>
	/// Blends position, normal and alpha but keeps p1's segment; the blended normal is
	/// renormalized.
	/// </summary>
	public static SFSplineRenderPoint Lerp( SFSplineRenderPoint p1, SFSplineRenderPoint p2, float a )
	{
		SFSplineRenderPoint r = new SFSplineRenderPoint();

		r.Pos = Vector3.Lerp (p1.Pos, p2.Pos, a);
		r.Normal = Vector3.Lerp (p1.Normal, p2.Normal, a);
		r.Normal.Normalize ();
		r.Segment = p1.Segment;
		r.Alpha = Mathf.Lerp (p1.Alpha, p2.Alpha, a);

		return r;
	}
};


[Serializable]
public class SFSplineOutline
{
	public SFSplineInterval[] Intervals = new SFSplineInterval[0];
}

public class SFPair<T1,T2>
{
	public T1 First;
	public T2 Second;

	public SFPair( T1 first, T2 second )
	{
		First = first;
		Second = second;
	}
};

public class SFComparerIntInt : IComparer<SFPair<int,int>>
{
	/// <summary>
	/// Only First is compared, so pairs with equal First compare equal whatever Second holds.
	/// </summary>
	public int Compare( SFPair<int,int> x, SFPair<int,int> y )
    {
		if( x.First < y.First )
			return -1;
		if( x.First == y.First )
			return 0;

		return 1;
    }
}

public class SFComparerFloatInt : IComparer<SFPair<float,int>>
{
	public int Compare( SFPair<float,int> x, SFPair<float,int> y )
	{
		if( x.First < y.First )
			return -1;
		if( x.First == y.First )
			return 0;

		return 1;
	}
}
