/*
 * Gathers one mesh's vertex, UV, colour and index lists with its material; Style -1 marks the
 * fill, otherwise a style index.
 */
using UnityEngine;
using System.Collections.Generic;

internal class SFSplineMesh
{
	public Material Material;

	public List<int> Tris = new List<int> ();
	public List<Vector3> Verts = new List<Vector3>();
	public List<Vector2> Uvs = new List<Vector2>();
	public List<Color> Colors = new List<Color>();
	public int Style = -1;
}
