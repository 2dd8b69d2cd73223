using System;
using UnityEngine;

/// <summary>
/// One outline style: a cross-section profile swept along a run of the outline, with the middle material
/// tiled UScale times per unit and optional end caps of Left/RightLength; or, with SpawnedPrefab set, that
/// prefab placed every PrefabSpacing units instead.
/// </summary>
[Serializable]
public class SFSplineStyle
{
    /// <summary>
    /// Profile points: y runs along the outline's normal, x and z shift the strip.
    /// </summary>
    public Vector3[] Points = { new Vector3(0f, -0.5f, 0f), new Vector3(0f, 0.5f, 0f) };
    public Material MidMaterial;
    public Material LeftMaterial;
    public Material RightMaterial;
    public int SortingOrder = 1;
    public GameObject SpawnedPrefab;
    public float PrefabSpacing = 1f;
    public float UScale = 1f;
    public float LeftLength = 1f;
    public float RightLength = 1f;
    public float LeftUOffset;
    public float RightUOffset;
    public float VOffset;
    public bool ForceExactFit;
    public int ForceExactFitHowManyTilesInMidPart = 1;
}
