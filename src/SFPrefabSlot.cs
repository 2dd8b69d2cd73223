/*
 * Shows a preview copy of a prefab inside a UI slot. SetPrefab clones the prefab with a reset
 * transform. After half a second on SFTimerManager, UpdateTransform parents the clone to the slot,
 * centres it and scales it to fit.
 */
using UnityEngine;

public class SFPrefabSlot : MonoBehaviour {

    #region Fields
    public GameObject PrefabObject;
    #endregion

    #region Start/Update
    void Start()
    {
    }
    #endregion

    /// <summary>
    /// Unions the world bounds of every SpriteRenderer under the preview. The boxed object stands
    /// for "no bounds yet", since Bounds is a struct and cannot be null.
    /// </summary>
    void UpdateTransform()
    {
        var renderers = PrefabObject.GetComponentsInChildren<SpriteRenderer>();
        object boundsObject = null;
        foreach (var renderer in renderers)
        {   
            var m1 = renderer.bounds.min;
            var m2 = renderer.bounds.max;
            SFDebug.Log("m1=" + m1 + " m2=" + m2);
            var bounds = new Bounds((m1 + m2) * 0.5f, m2 - m1);

            if (boundsObject == null)
                boundsObject = bounds;
            else
            {
                Bounds b = (Bounds) boundsObject;
                b.Encapsulate(bounds);
                boundsObject = b;
            }
        }

        // With no sprite renderers, the preview is left unparented and unscaled.
        if (boundsObject == null)
        {
            SFDebug.Log("no renderers found for prefab " + PrefabObject.name);
            return;
        }
        var totalBounds = (Bounds) boundsObject;

        PrefabObject.transform.SetParent(this.transform, false);
        // Offsets by the negated centre so the middle of the sprites sits on the slot origin.
        PrefabObject.transform.localPosition = new Vector3(-totalBounds.center.x, -totalBounds.center.y, 0.0f);

        // Scales the larger half-extent to 25 local units, so extents (2, 1) give 12.5. The scale
        // is applied only when both extents are positive. The position offset is multiplied too,
        // so the preview stays centred: centre (1, 0.5) becomes (-12.5, -6.25).
        float newScale = 25.0f / Mathf.Max(totalBounds.extents.x, totalBounds.extents.y);
        if (totalBounds.extents.x > 0 && totalBounds.extents.y > 0)
        {
            PrefabObject.transform.localScale = new Vector3(newScale, newScale, 1);
            PrefabObject.transform.localPosition *= newScale;
        }
    }
    #region Setter
    public void SetPrefab(GameObject obj)
    {
        var copy = Instantiate<GameObject>(obj);
        copy.transform.localScale = new Vector3(1,1,1);
        copy.transform.localPosition = new Vector3(0,0,0);
        copy.transform.localRotation = Quaternion.identity;
        PrefabObject = copy;

        SFTimerManager.GetInstance().AddTimer(0.5f, () => {
            UpdateTransform();
        }, true);
    }
    #endregion

    public void Update()
    {
        bool touching = false;
        if (Input.touchCount > 0)
        {
            var touchPos = Input.touches[0].position;
            var pos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, this.transform.position.z - Camera.main.transform.position.z));
            var localPos = this.transform.InverseTransformPoint(pos);
            var rect = GetComponent<RectTransform>();
            if (rect.rect.Contains(localPos) && PrefabObject != null)
            {
                touching = true;
            }
        }
    }
}
