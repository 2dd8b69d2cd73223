using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A very primitive skinner that produces bone weights based on the overlap of the verts
/// with colliders representing bones.
/// </summary>
public class SFMeshSkinner : MonoBehaviour {
    /// <summary>
    /// Bone colliders are used only as shapes for overlap tests and are switched off at Start.
    /// </summary>
    public PolygonCollider2D[] Bones;
    public float Falloff = 0.5f;
    public float[] BoneInfluences;

    // Use this for initialization
    void Start()
    {
        if (Bones != null)
        {
            foreach (var bone in Bones)
            {
                if (bone != null)
                {
                    bone.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Converts a standard Unity static mesh into a skinned mesh. The bone weighting is done by testing each vertex
    /// to see if it overlaps the bounding volume of each of the mesh's bones.
    /// </summary>
    public void ApplySkin()
	{
		// Destroy the mesh renderer
		var mr = gameObject.GetComponent<MeshRenderer>();
		// The static renderer and filter are removed because a SkinnedMeshRenderer draws the mesh
		// in their place.
		if (mr != null)
		{
			GameObject.DestroyImmediate(mr);
		}

		// Destroy the mesh filter and hold on to the static mesh
		var mf = gameObject.GetComponent<MeshFilter>();
		Mesh staticMesh = null;
		if (mf != null)
		{
            staticMesh = mf.sharedMesh;
			GameObject.DestroyImmediate(mf);
		}

		// Find or create a skinned mesh renderer
		var smr = GetComponent<SkinnedMeshRenderer>();
		if (smr == null)
		{
			smr = gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		else
		{
            // When a SkinnedMeshRenderer is already there, its mesh is used as the source, so
            // reapplying skins the current result again.
            staticMesh = smr.sharedMesh;
		}

		if (staticMesh == null)
		{
			return;
		}

        // start by making a copy of the mesh
        var newMesh = new Mesh();
        newMesh.vertices = staticMesh.vertices;
        newMesh.uv = staticMesh.uv;
        newMesh.normals = staticMesh.normals;
        newMesh.subMeshCount = staticMesh.subMeshCount;
        for (int i = 0; i < staticMesh.subMeshCount; ++i)
        {
            newMesh.SetTriangles(staticMesh.GetTriangles(i), i);
        }

        newMesh.colors = staticMesh.colors;
        // Only a mesh this skinner made before (on the skinned renderer) is freed; the filter's
        // mesh may be shared or an asset.
        if (smr.sharedMesh == staticMesh)
        {
            GameObject.DestroyImmediate(staticMesh);
        }
        staticMesh = newMesh;
        
        smr.sharedMesh = staticMesh;
		
		var weights = new BoneWeight[staticMesh.vertexCount];
		for (int i = 0; i < weights.Length; ++i)
		{
			Vector3 v = staticMesh.vertices[i];
			// Overlap tests happen in world space against each bone's collider.
			Vector3 tv = transform.TransformPoint(v);
			// Find the bones that the vertex overlaps
			var influences = new List<SFPair<float, int>>();
			for (int j = 0; j < Bones.Length; ++j)
			{
				if (Bones[j].OverlapPoint(tv))
				{
                    SFDebug.Log("assigning vertex " + i + " to bone " + j);
					// Every overlapping bone gets weight 1, so after sorting, the first four share
					// the vertex equally, e.g. two bones give 0.5 each.
					influences.Add(new SFPair<float,int>(1, j));
				}
			}
			influences.Sort(new SFComparerFloatInt());
			influences.Reverse();

			float total = 0;
			// Only four bones per vertex can be weighted; a vertex under no bone keeps zero
			// weights.
			for (int j = 0; j < 4; ++j)
			{
				if (j >= influences.Count)
				{
					break;
				}
				total += influences[j].First;
			}
			for (int j = 0; j < 4; ++j)
			{
				if (j >= influences.Count)
				{
					break;
				}
				if (j == 0)
				{
					weights[i].boneIndex0 = influences[j].Second;
					weights[i].weight0 = influences[j].First / total;
                    SFDebug.Log("vertex " + i + " weight0 = " + weights[i].weight0);
				}
				else if (j == 1)
				{
					weights[i].boneIndex1 = influences[j].Second;
					weights[i].weight1 = influences[j].First / total;
                    SFDebug.Log("vertex " + i + " weight1 = " + weights[i].weight1);
				}
				else if (j == 2)
				{
					weights[i].boneIndex2 = influences[j].Second;
					weights[i].weight2 = influences[j].First / total;
				}
				else if (j == 3)
				{
					weights[i].boneIndex3 = influences[j].Second;
					weights[i].weight3 = influences[j].First / total;
				}
			}
		}

		// create bind poses
		var bindPoses = new Matrix4x4[Bones.Length] ;
		for (int i = 0; i < Bones.Length; ++i)
		{
            // The bind pose maps mesh space into the bone's space at the moment of skinning, so
            // the current pose becomes the rest pose.
            bindPoses[i] = Bones[i].transform.worldToLocalMatrix * transform.localToWorldMatrix;
		}
	
	    staticMesh.bindposes = bindPoses;
        staticMesh.boneWeights = weights;
        
		staticMesh.RecalculateBounds();

		var dumbTransformArray = new Transform[Bones.Length];
		for (int i = 0; i < dumbTransformArray.Length; ++i)
		{
			dumbTransformArray[i] = Bones[i].transform;
		}
		smr.bones = dumbTransformArray;
        smr.sharedMesh = staticMesh;
		smr.updateWhenOffscreen = true;
		smr.quality = SkinQuality.Bone4;
		// Optimize can reorder vertices; the weights were already stored on the mesh, so they move
		// with them.
		staticMesh.Optimize();
		staticMesh.UploadMeshData(false);
	}
}
