/*
 * At Start, makes this object's transform a child of parentObject.
 */
using UnityEngine;

public class SFAttachedLight : MonoBehaviour
{
    public Transform parentObject;

    void Start ()
    {
        this.transform.parent = parentObject;
    }
}
