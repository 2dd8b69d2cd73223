/*
 * Builds a chain of physics links along a polyline given in this object's local space. CreateRope
 * destroys the links listed in Segments and walks each leg of Points, laying copies of Mid end to
 * end at MidLength spacing. Each new link is joined to the previous one with a HingeJoint2D. The
 * optional First and Last objects are then hinged to the chain's two ends. The new links are
 * stored in Segments and parented to this object, so the next call can remove them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFRope : MonoBehaviour
{
    /// <summary>
    /// Path corners in local space; each neighbouring pair is one leg of the rope, so fewer than
    /// two points builds nothing.
    /// </summary>
    public Vector3[] Points = new Vector3[2] {
        new Vector3 (0.0f, 0.0f, 0.0f),
        new Vector3 (0.0f, -2.0f, 0.0f) };

    public GameObject First;
    public GameObject Mid;
    public GameObject Last;

    /// <summary>
    /// Only MidLength sets the link spacing; FirstLength and LastLength only push the end pieces
    /// out from the chain.
    /// </summary>
    public float FirstLength = 0.5f;
    public float MidLength = 0.5f;
    public float LastLength = 0.5f;

    public bool EnableCollision = false;

	/// <summary>
	/// Links made by the last CreateRope, destroyed at the start of the next one.
	/// </summary>
	[HideInInspector]
	public GameObject[] Segments = new GameObject[0];

	void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Height of an object's bounds, taken from a collider first and from a renderer when the
    /// collider gives zero height; returns zero if it finds neither.
    /// </summary>
    private float GetLength(GameObject obj)
    {
        Bounds bounds = new Bounds();

        Collider2D collider = obj.GetComponentInChildren<Collider2D>();
        if (collider == null)
        {
            collider = obj.GetComponent<Collider2D>();
        }
        if (collider != null)
        {
            bounds = collider.bounds;
        }

        if( bounds.size.y == 0 )
        {
            Renderer renderer = obj.GetComponentInChildren<Renderer>();
            if (renderer == null)
            {
                renderer = obj.GetComponent<Renderer>();
            }
            if (renderer != null)
            {
                bounds = renderer.bounds;
            }
        }

        return bounds.size.y;
    }

    public void CreateRope()
    {
        // Without a link prefab nothing is destroyed or built.
        if (Mid == null)
        {
            SFDebug.Log("mid can not be null");
            return;
        }

        for (int i = 0; i < Segments.Length; i++)
        {
            if (Segments[i] != null)
            {
                DestroyImmediate(Segments[i]);
            }
        }

        float firstLength = FirstLength;
        float midLength = MidLength;
        float lastLength = LastLength;

        List<GameObject> newSegments = new List<GameObject>(); 

        // Keeps the previous leg's direction, which the next leg's start point below uses.
        Vector3 dir = Vector3.zero;
        int sortingOrder = 0;
        for (int i = 0; i < Points.Length - 1; i++)
        {
            Vector3 p0 = transform.TransformPoint(Points[i]);

            // After the first leg, a leg starts where the last link ends, half a link past its
            // centre along the previous leg's direction, not at the corner itself, so a leg's
            // unused remainder shifts the next leg.
            if (newSegments.Count > 0)
            {
                p0 = newSegments[newSegments.Count - 1].transform.position + dir * midLength * 0.5f;
            }

            Vector3 p1 = transform.TransformPoint(Points[i + 1]);

            dir = p1 - p0;
            float distance = dir.magnitude;
            dir.Normalize();

            // Turns the link's local -Y axis onto the leg direction.
            Quaternion rotation = Quaternion.FromToRotation(new Vector3(0.0f, -1.0f,0.0f), dir);

            // Truncated: a leg 2.3 long with MidLength 0.5 gets 4 links centred at 0.25, 0.75,
            // 1.25 and 1.75 from p0, leaving 0.3 unused.
            int numSegments = (int)(distance / midLength);

            for (int j = 0; j < numSegments; j++)
            {
                GameObject obj = Instantiate(Mid);

                obj.transform.position = p0 + (dir * midLength * (j + 0.5f));
                obj.transform.rotation = rotation;

                Renderer renderer = obj.GetComponentInChildren<Renderer>();
                if (renderer != null)
                {
                    // The very first link keeps its prefab order as the base; each later link gets
                    // the running value, which then goes up by one, so with a base of 3 the
                    // following links get 3, 4, 5 and so on.
                    if (j == 0 && i == 0)
                    {
                        sortingOrder = renderer.sortingOrder;
                    }
                    else
                    {
                        renderer.sortingOrder = sortingOrder;
                        ++sortingOrder;
                    }
                }

                // Every link after the first pivots on the previous link's centre: the anchor is
                // that centre in this link's local space, and the connected anchor is the previous
                // link's origin, with connectedBody taken from its Rigidbody2D.
                if (newSegments.Count > 0)
                {
                    HingeJoint2D hingeJoint = obj.GetComponent<HingeJoint2D>();
                    if( hingeJoint == null )
                    {
                        hingeJoint = obj.gameObject.AddComponent<HingeJoint2D>();
                    }
                    hingeJoint.anchor = (Vector2)obj.transform.InverseTransformPoint(newSegments[newSegments.Count - 1].transform.position);
                    hingeJoint.connectedBody = newSegments[newSegments.Count - 1].GetComponent<Rigidbody2D>();
                    hingeJoint.connectedAnchor = new Vector2(0.0f, 0.0f);
                    hingeJoint.enableCollision = EnableCollision;
                }

                newSegments.Add(obj);
            }

            // First is placed half a link plus half of FirstLength behind the first link, and
            // hinged at the point where that link starts, given in each body's own local space.
            if( First != null && i == 0 && newSegments.Count > 0 )
            {
                GameObject firstConnect = newSegments[0];

                First.transform.position = firstConnect.transform.position - dir * (midLength * 0.5f + firstLength * 0.5f);

                HingeJoint2D hingeJoint = First.GetComponent<HingeJoint2D>();
                if (hingeJoint == null)
                {
                    hingeJoint = First.gameObject.AddComponent<HingeJoint2D>();
                }
                Vector3 worldPos = firstConnect.transform.position - dir * midLength * 0.5f;
                hingeJoint.anchor = (Vector2)First.transform.InverseTransformPoint(worldPos);
                hingeJoint.connectedBody = firstConnect.GetComponent<Rigidbody2D>();
                hingeJoint.connectedAnchor = (Vector2)firstConnect.transform.InverseTransformPoint(worldPos);
                hingeJoint.enableCollision = EnableCollision;
            }

            // A path shorter than one link leaves the list empty, so Last is then left unconnected,
            // as First is.
            if (Last != null && i == Points.Length - 2 && newSegments.Count > 0)
            {
                GameObject lastConnect = newSegments[newSegments.Count - 1];

                // Mirrors First: placed beyond the end of the last link along the final leg, and
                // hinged at that end.
                Last.transform.position = lastConnect.transform.position + dir * (midLength * 0.5f + lastLength * 0.5f);

                HingeJoint2D hingeJoint = Last.GetComponent<HingeJoint2D>();
                if (hingeJoint == null)
                {
                    hingeJoint = Last.gameObject.AddComponent<HingeJoint2D>();
                }
                Vector3 worldPos = lastConnect.transform.position + dir * midLength * 0.5f;
                hingeJoint.anchor = (Vector2)Last.transform.InverseTransformPoint(worldPos);
                hingeJoint.connectedBody = lastConnect.GetComponent<Rigidbody2D>();
                hingeJoint.connectedAnchor = (Vector2)lastConnect.transform.InverseTransformPoint(worldPos);
                hingeJoint.enableCollision = EnableCollision;
            }
        }

		// Reparenting comes after all joints are set, and keeps the world positions chosen above.
		Segments = newSegments.ToArray();
		foreach (var segment in Segments) {
			segment.transform.parent = transform;
		}
    }
}
