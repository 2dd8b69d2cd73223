/*
 * One Bezier anchor with left and right handles stored as offsets from Pos, so moving Pos carries
 * the handles along, plus per-style flags, widths and offsets that grow on demand. For a style
 * beyond the stored arrays, the Get methods return a default: false, scale 1, offset 0 and U rate
 * 1.
 */
using System;
using UnityEngine;

[Serializable]
public class SFSplinePoint
{
	/// <summary>
	/// left and right are offsets, not positions; isCorner selects Corner or Free.
	/// </summary>
	public SFSplinePoint( Vector3 pos, Vector3 left, Vector3 right, bool isCorner )
    {
		if( isCorner )
			PointType = EPointType.Corner;
		else
			PointType = EPointType.Free;

		Pos = pos;
		_leftPos = left;
		_rightPos = right;
    }

    public Vector3 Pos;

	/// <summary>
	/// Read and written as an absolute position, converted to and from the stored offset.
	/// </summary>
	public Vector3 LeftPos
	{
		get 
		{
			return Pos + _leftPos;
		}
		set
		{
			_leftPos = value - Pos;
		}
	}

	public Vector3 RightPos
	{
		get 
		{
			return Pos + _rightPos;
		}
		set
		{
			_rightPos = value - Pos;
		}
	}

	public Vector3 _leftPos = new Vector3(-1.0f, 0.0f, 0.0f);
	public Vector3 _rightPos = new Vector3( 1.0f, 0.0f, 0.0f);

	public bool IsSegmentSelected = false;
	public bool IsPointSelected = false;

	public EPointType PointType = EPointType.Free;

	public bool[] Styles = new bool[0];
	public float[] Scales = new float[0];
	public float[] Offsets = new float[0];
	public float[] UOffsets = new float[0];

	public void SetScale( int style, float scale )
	{
		// Each Set grows its array to fit, filling the new slots with zero.
		if (style >= Scales.Length)
			System.Array.Resize (ref Scales, style + 1);

		Scales[style] = scale;
	}

	public float GetScale( int style )
	{
		if( Scales == null || style >= Scales.Length )
			return 1.0f;

		return Scales[style];
	}

	public void SetOffset( int style, float offset )
	{
		if (style >= Offsets.Length)
			System.Array.Resize (ref Offsets, style + 1);

		Offsets[style] = offset;
	}
	
	public float GetOffset( int style )
	{
		if( style >= Offsets.Length )
			return 0.0f;

		return Offsets[style];
	}

	public void SetUOffset( int style, float uoffset )
	{
		if (style >= UOffsets.Length)
			System.Array.Resize (ref UOffsets, style + 1);
		
		UOffsets[style] = uoffset;
	}
	
	public float GetUOffset( int style )
	{
		if( style >= UOffsets.Length )
			return 1.0f;
		
		return UOffsets[style];
	}

	public void SetStyle( int style, bool value )
	{
		if (style >= Styles.Length)
			System.Array.Resize (ref Styles, style + 1);
		
		Styles[style] = value;
	}

	public bool GetStyle( int style )
	{
		if( style >= Styles.Length )
			return false;
		
		return Styles[style];
	}
};
