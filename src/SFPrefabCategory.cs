/*
 * Computes at start the world-space box covered by the category's child canvas, which
 * SFPrefabSpace hit-tests against touches.
 */
using UnityEngine;

public class SFPrefabCategory : MonoBehaviour {

    #region Properties
    [HideInInspector]
    public Bounds Bounds;
    #endregion

    #region Start/Update
    void Start ()
    {
        var canvas = GetComponentInChildren<Canvas>();

        var bgRect = canvas.GetComponent<RectTransform>();
        var bgCorners = new Vector3[4];
        bgRect.GetWorldCorners(bgCorners);
        // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the centre and their
        // difference is the size.
        Bounds = new Bounds((bgCorners[0] + bgCorners[2]) * 0.5f, bgCorners[2] - bgCorners[0]);
    }
	
	void Update ()
    {
    }
    #endregion
}
