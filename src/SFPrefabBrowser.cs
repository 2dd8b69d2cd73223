/*
 * Fills a scroll view with one slot per prefab at start. While an object is being dragged, it
 * keeps that object under a single touch until the touch count changes, then makes it the editor's
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFPrefabBrowser : MonoBehaviour {

    #region Fields
    Transform _draggedObject;
    ScrollRect _scrollRect;
    #endregion

    #region Fields
    public GameObject[] Prefabs;

    public SFPrefabSlot PrefabSlotTemplate;
    #endregion

    #region Start/Update
    void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();

        // Each slot is cloned from the template into the scroll content with worldPositionStays
        // false, so it follows the content's layout.
        foreach (var prefab in Prefabs)
        {
            var slot = Instantiate<SFPrefabSlot>(PrefabSlotTemplate);
            slot.transform.SetParent(_scrollRect.content.transform, false);
            slot.SetPrefab(prefab);
        }
    }

    void Update()
    {
        if (_draggedObject != null)
        {
            if (Input.touchCount == 1)
            {
                var touchPos = Input.touches[0].position;
                // The depth passed is the camera's distance to world z = 0, so for a camera at
                // negative z looking along +z the object lands on that plane.
                var pos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, -Camera.main.transform.position.z));
                _draggedObject.transform.position = pos;
            }
            else
            {
                // Any touch count other than one ends the drag, and the object becomes the only
                // selection.
                var editor = FindObjectOfType<SFGooEditor>();
                editor.SelectionGizmo.ClearSelection();
                editor.SelectionGizmo.AddToSelection(_draggedObject);
                _draggedObject = null;
            }
        }
    }
    #endregion

    #region Click events
    public void OnBeginDrag(BaseEventData baseEventData)
    {
    }

    public void OnEndDrag()
    {
    }
    #endregion
}
