/*
 * Runs a prefab palette viewed through PrefabCamera on the right part of the screen. Start gathers
 * the props under every category's Prefabs child and gives them depth-based sorting orders.
 * UpdateInput, fed from SFGooEditor's touch state, first lets a tap zoom the camera onto a
 * category. It then treats a press held 0.3 seconds on the same prop as the start of a drag and
 * hands a clone to OnDragStarted; _dragging then blocks input until NotifyDragEnded. The back
 * button undoes the zoom and shows all categories again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SFPrefabSpace : MonoBehaviour {

    #region Properties
    public Camera PrefabCamera;
    public GameObject[] Prefabs;
    public UnityEngine.Events.UnityAction<GameObject> OnDragStarted;
    public Button BackButton;
    /// <summary>
    /// Fraction of screen width, measured from the left, in which UpdateInput ignores touches; 0.7
    /// leaves the right 30% to the palette.
    /// </summary>
    public float Size = 0.7f;
    public SFGooStart GooStart;
    public SFPrefabCategory ActiveCategory;
    #endregion

    #region Fields
    SFPrefabCategory[] _prefabCategories;
    /// <summary>
    /// Camera position before zooming into a category, restored by the back button.
    /// </summary>
    Vector3 _oldCameraPos;
    GameObject _selectedProp;
    /// <summary>
    /// Real time at which the current press on a prop began; -1 before any press.
    /// </summary>
    float _startTime = -1;
    /// <summary>
    /// Set when a drag starts and cleared only by NotifyDragEnded; while it is set, UpdateInput
    /// returns true at once.
    /// </summary>
    bool _dragging;
    #endregion

    #region Start/Update
    void Start()
    {
        _prefabCategories = GetComponentsInChildren<SFPrefabCategory>();

        // Every child of each category's Prefabs object becomes a palette prop, in category order
        // and then child order. Each category needs a child named Prefabs.
        List<GameObject> properties = new List<GameObject>();
        foreach (var category in _prefabCategories)
        {
            var prefabSpots = category.transform.FindChild("Prefabs");
            for (int i=0; i<prefabSpots.transform.childCount; i++)
            {
                var go = prefabSpots.transform.GetChild(i).gameObject;
                properties.Add(go);

                this.UpdateSortingOrder(go);
            }
        }

        Prefabs = properties.ToArray();
    }
    #endregion

    /// <summary>
    /// Moves the camera from its current position to newPos over 0.2 seconds, lerping with the
    /// animator value as it runs from 0 to 1.
    /// </summary>
    private void MoveCameraTo(Vector3 newPos)
    {
        var startPos = PrefabCamera.transform.position;
        
        SFTimerManager.GetInstance().AddAnimator(0.0f, 1.0f, 0.20f, (val) =>
            {
                PrefabCamera.transform.position = Vector3.Lerp(startPos, newPos, val);
            }, false, 0.0f);
    }
    #region Updating input
    /// <summary>
    /// Returns true when the touch is not for the palette: not exactly one touch, left of Size *
    /// Screen.width, or a drag in progress. Otherwise returns false.
    /// </summary>
    public bool UpdateInput()
    {
        if (SFGooEditor.TouchCount != 1)
            return true;

        if (SFGooEditor.TouchPos.x < Size * Screen.width)
            return true;

        if (_dragging)
            return true;

        // Uses the prefab camera's distance to z = 0 as the depth for the touch point.
        var touchPos = PrefabCamera.ScreenToWorldPoint(new Vector3(SFGooEditor.TouchPos.x, SFGooEditor.TouchPos.y, -PrefabCamera.transform.position.z));

        // While no category is open, a new touch can only select a category; a touch outside all
        // of them is consumed with no effect.
        if (ActiveCategory == null && SFGooEditor.TouchPhase == TouchPhase.Began)
        {
            foreach (var category in  _prefabCategories)
            {
                
                if (category.Bounds.Contains(touchPos))
                {
                    ActiveCategory = category;

                    // Moves the camera back by 1.1 times the category's larger side to frame it; a
                    // 10 by 6 category puts the camera at z = -11 over its centre.
                    var size = Mathf.Max(category.Bounds.size.x, category.Bounds.size.y) * 1.1f;
                    var center = category.Bounds.center;
                    _oldCameraPos = PrefabCamera.transform.position;
                    this.MoveCameraTo(new Vector3(center.x, center.y, -size));

                    foreach (var other in _prefabCategories)
                    {
                        if (other != ActiveCategory)
                            other.gameObject.SetActive(false);
                    }

                    BackButton.gameObject.SetActive(true);
                    return false;
                }
            }

            return false;
        }
    
        // Takes the first prop, in Prefabs order, that has a sprite renderer whose bounds contain
        // the touch.
        GameObject touchedProp = null;
        foreach (var prefab in Prefabs)
        {
            var edObj = prefab.GetComponent<SFEditorObject>();
            var renderers = prefab.GetComponentsInChildren<SpriteRenderer>();
            bool found = false;
            foreach (var renderer in renderers)
            {
                // Renderers whose material has _DestBlendMode set to 1 are skipped, unless the
                // prop has an SFEditorObject with IgnoreAdditive false.
                if (renderer.material.HasProperty("_DestBlendMode") && renderer.material.GetInt("_DestBlendMode") == 1 && (edObj == null || edObj.IgnoreAdditive))
                    continue;

                if (renderer.bounds.Contains(touchPos))
                {
                    found = true;
                }
            }
            if (found)
            {
                touchedProp = prefab;
                break;
            }   
        }

        var phase = SFGooEditor.TouchPhase;
        // A press on a prop starts the long-press timer for that prop.
        if (phase == TouchPhase.Began && touchedProp != null)
        {
            _startTime = Time.realtimeSinceStartup;
            _selectedProp = touchedProp;
        }

        // After 0.3 real seconds the press is resolved once. If the finger is still over the same
        // prop, a drag begins. Either way _selectedProp is cleared, so nothing fires again until
        // the next press.
        if (_selectedProp != null && Time.realtimeSinceStartup - _startTime > 0.3f)
        {
            if (_selectedProp == touchedProp)
            {
                _dragging = true;
                if (OnDragStarted != null)
                {
                    // The listener gets a clone, not the palette prop. The name is copied back
                    // because Instantiate appends "(Clone)", and an SFEditorObject is added when
                    // none exists in the hierarchy.
                    var copy = Instantiate<GameObject>(_selectedProp);
                    copy.transform.rotation = _selectedProp.transform.rotation;
                    copy.transform.localScale = _selectedProp.transform.localScale;
                    copy.name = _selectedProp.name;
                    var ed = copy.GetComponentInChildren<SFEditorObject>();
                    if (ed == null)
                        copy.AddComponent<SFEditorObject>();

                    OnDragStarted.Invoke(copy);
                }
            }
            _selectedProp = null;
        }

        return false;
    }

    public void NotifyDragEnded()
    {
        _dragging = false;
    }
    #endregion

    /// <summary>
    /// Maps depth to sorting order as 10000 - z * 1000, truncated, so nearer objects (more negative
    /// z) draw on top; z = -2.5 gives 12500.
    /// </summary>
    public void UpdateSortingOrder(GameObject go)
    {
        var spline = go.GetComponent<SFSpline>();
        if (spline != null)
        {
            int basicOrder = (int)(-go.transform.position.z * 1000) + 10000;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                var child = go.transform.GetChild(i);
                var renderer = child.GetComponent<Renderer>();
                if (renderer == null)
                    continue;
                renderer.sortingLayerName = "default";

                // Each child keeps its offset from the spline's previous order, so a child 2 above
                // the old base stays 2 above the new one.
                var diff = renderer.sortingOrder - spline.SortingOrder;

                renderer.sortingOrder = basicOrder + diff;
            }
            spline.SortingOrder = basicOrder;
            var pos = spline.transform.position;
            // Rounds z to hundredths, then adds an integer Random.Range step of -4 to 3
            // thousandths, a shift between -0.004 and 0.003.
            var newZ = Mathf.Round(pos.z * 100) / 100;
            newZ += UnityEngine.Random.Range(-4, 4) * 0.001f;
            spline.transform.position = new Vector3(pos.x, pos.y, newZ);
        }

        else
        {
            var renderers = go.GetComponentsInChildren<Renderer>();

            // Shifts all orders so the lowest becomes the depth base while the gaps are kept;
            // orders 5 and 8 at z = -1 become 11000 and 11003.
            int minSorting = 10000000;
            foreach (var renderer in renderers)
            {
                if (renderer.sortingOrder < minSorting)
                    minSorting = renderer.sortingOrder;
            }

            foreach (var renderer in renderers)
            {
                renderer.sortingLayerName = "Default";

                renderer.sortingOrder = renderer.sortingOrder - minSorting + (int) (-go.transform.position.z * 1000) + 10000;
            }
        }
    }

    /// <summary>
    /// Exact, case-sensitive name match; returns the first prop with that name, or null when none
    /// matches.
    /// </summary>
    public GameObject GetPrefabByName(string prefabName)
    {
        foreach (var prefab in Prefabs)
        {
            if (prefab.name.Equals(prefabName))
                return prefab;
        }
        return null;
    }

    #region UI CLicks
    /// <summary>
    /// Undoes a category zoom: hides the back button, returns the camera to the saved position and
    /// reactivates every category.
    /// </summary>
    public void OnBackButtonClicked()
    {
        ActiveCategory = null;
        BackButton.gameObject.SetActive(false);
        this.MoveCameraTo(_oldCameraPos);
        
        foreach (var category in _prefabCategories)
            category.gameObject.SetActive(true);
    }
    #endregion

    /// <summary>
    /// The back button is shown only when the palette is visible and a category is open.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (visible)
            BackButton.gameObject.SetActive(ActiveCategory != null);
        else
            BackButton.gameObject.SetActive(false);
    }
}
