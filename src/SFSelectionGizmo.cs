/*
 * Manages the editor's current selection of scene transforms. It keeps them in a set, computes
 * their combined world bounds and draws that box with immediate-mode GL. It turns a long
 * single-touch press into a drag move (or a z-rotation while the right mouse button is held), and
 * a two-finger gesture into a rotation about the bounds centre. UpdateGizmo must run after every
 * change so that CheckInput and DrawLines see current bounds. AddToSelection and ClearSelection
 * refresh the toolbar, which rebuilds one UI control per editor variable of the selected
 * SFEditorObject. Each control reads its value through the variable's getter, writes through its
 * setter and sets SFGooGlobals.Modified.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFSelectionGizmo : MonoBehaviour
{
    public Text DepthText;
    public Text NameText;
    public SFRectGizmo RectGizmo;
    public Toggle ToggleButtonTemplate;
    public RectTransform FloatSliderTemplate;
    public RectTransform ColorTemplate;
    public Button ActionButtonTemplate;
    public RectTransform RectTemplate;
    public RectTransform SeparatorTemplate;
    public SFColorDialog ColorDialog;
    public SFNumberDialog NumberDialog;
    public RectTransform Toolbar;
    public SFScaleGizmo ScaleGizmo;
    public ScrollRect ScrollPanel;

    /// <summary>
    /// A set, so adding a transform that is already selected does not add a second entry; loops
    /// that take "the first" or "the last" object depend on the set's enumeration order.
    /// </summary>
    private readonly HashSet<Transform> _selection = new HashSet<Transform>();
    /// <summary>
    /// Union of the selected objects' sprite, mesh and polygon-collider bounds, with its depth
    /// padded by 0.01 in UpdateGizmo; keeps its previous value when no bounds can be found.
    /// </summary>
    private Bounds _bounds;
    private bool _moving;
    private bool _rotating;
    private Vector3 _lastPos;
    private Vector3 _lastDir;
    private Vector3 _rotationCenter;

    /// <summary>
    /// Rotation and position of each selected transform when a two-finger rotation starts, stored
    /// in the set's enumeration order and read back by index, so the selection must not change
    /// during the gesture.
    /// </summary>
    private readonly List<SFPair<Quaternion, Vector3>> _startRotations = new List<SFPair<Quaternion, Vector3>>();
    public SFMaterialSelector MaterialSelector;

    private Vector2 _pressPos;
    private bool _pressed;
    private bool _cancelPress;
    private bool _lockToggle;

    [HideInInspector]
    public Toggle ReferenceToggle;

    public SFEditorVariable ReferenceVariable;

    public UnityAction<Transform> OnObjectMovedAction;

    public Toggle LockXToggle, LockYToggle;

    /// <summary>
    /// Negative means no press is being timed; it is reset to -1 whenever no touch is active.
    /// </summary>
    private float _pressStartTime = -1f;
    public RectTransform ComponentPanel;
    public Button ComponentButtonTemplate;
    public Button RemoveComponentButton;

    public UnityAction<Transform> OnSelectionChangedAction;

    private readonly List<GameObject> _tempComponents = new List<GameObject>();
    /// <summary>
    /// When on, both rotation paths round their angle down toward zero to a multiple of 15 degrees.
    /// </summary>
    private bool _snap = true;
    public Toggle ScaleToggle;

    public SFRadiusGizmo RadiusGizmo;
    /// <summary>
    /// Z Euler angle of each selected transform when a move begins; the right-button rotation is
    /// always added to this base, not to the current angle.
    /// </summary>
    private readonly Dictionary<Transform, float> _startRot = new Dictionary<Transform, float>();

    /// <summary>
    /// Hooks DrawLines into the camera's renderer so the box is drawn in world space, and makes
    /// ScaleGizmo call UpdateGizmo after each scale so the bounds follow.
    /// </summary>
    public void Start()
    {
        SFOpenGlRenderer renderer = Camera.main.GetComponent<SFOpenGlRenderer>();
        renderer.OnDrawWorldAction += DrawLines;
        ScaleGizmo.OnScaledAction = UpdateGizmo;
    }

    /// <summary>
    /// Returns false only while a two-finger rotation is active; every early exit (inactive, empty
    /// selection, scale gizmo in use) returns true.
    /// </summary>
    public bool CheckInput()
    {
        if(!isActiveAndEnabled) return true;
        if(_selection.Count == 0) return true;
        if(ScaleGizmo.ScaledTransform != null) return true;
        // ScreenToWorldPoint takes a distance from the camera, so subtracting the camera z from
        // the box's middle z projects touches onto the plane of the selection.
        float zPos = (_bounds.min.z + _bounds.max.z) * 0.5f;

        // With no touch, the whole press state is reset, so each new touch has to hold still again
        // before it counts as a press.
        if(SFGooEditor.TouchCount == 0)
        {
            _pressed = false;
            _pressStartTime = -1f;
            _cancelPress = false;
        }

        if(Input.GetMouseButtonUp(1))
        {
            _moving = false;
        }

        if(SFGooEditor.TouchCount == 1)
        {
            Vector2 touchPos = SFGooEditor.TouchPos;
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, zPos - Camera.main.transform.position.z));
            // A press can only begin inside the box; the 0.01 depth padding from UpdateGizmo keeps
            // flat sprite bounds from rejecting a point projected onto their middle z.
            if(_bounds.Contains(worldPos))
            {
                if(_pressStartTime < 0f)
                {
                    _pressStartTime = Time.realtimeSinceStartup;
                    _pressPos = SFGooEditor.TouchPos;
                }
                if(!_pressed)
                {
                    // A finger that moves more than 2% of the screen height before the press is
                    // confirmed cancels it; on a 1080-pixel-high screen that is 21.6 pixels.
                    if((SFGooEditor.TouchPos - _pressPos).magnitude > Screen.height * 0.02f)
                    {
                        _cancelPress = true;
                    }
                }

                // Holding still for more than 0.25 seconds confirms the press.
                if(!_cancelPress && Time.realtimeSinceStartup - _pressStartTime > 0.25f)
                    _pressed = true;

                // The move starts once per press; the start position and each object's base z
                // angle are recorded here.
                if(_pressed && !_moving)
                {
                    _moving = true;
                    _lastPos = worldPos;
                    foreach(Transform t in _selection)
                    {
                        _startRot[t] = t.rotation.eulerAngles.z;
                    }
                }
            }
            // Once started, moving continues even when the finger leaves the box, until the touch
            // count changes.
            if(_moving)
            {
                if(Input.GetMouseButton(1))
                {
                    Vector3 delta = (worldPos - _lastPos);
                    // Each world unit of horizontal drag gives -8 degrees. _lastPos is not updated
                    // on this path, so the angle is measured from the press start. With snapping,
                    // 37 becomes 30 and -20 becomes -15.
                    float mod = -delta.x * 8f;
                    if(_snap) mod = (int)((mod) / 15f) * 15;
                    foreach(Transform t in _selection)
                    {
                        Vector3 rot = t.rotation.eulerAngles;
                        rot.z = _startRot[t] + mod;
                        t.rotation = Quaternion.Euler(rot);
                    }
                }
                else
                {
                    Vector3 delta = worldPos - _lastPos;
                    // An axis moves only while its toggle is on; with LockXToggle off, horizontal
                    // drag is discarded.
                    if(!LockXToggle.isOn) delta.x = 0f;
                    if(!LockYToggle.isOn) delta.y = 0f;
                    foreach(Transform t in _selection)
                    {
                        t.position += delta;
                        if(OnObjectMovedAction != null) OnObjectMovedAction.Invoke(t);
                        SFGooGlobals.Modified = true;
                    }
                    // Storing the new point makes each frame's delta incremental, unlike the
                    // rotation path.
                    _lastPos = worldPos;
                }
                UpdateGizmo();
            }
        }
        else
        {
            _moving = false;
        }

        //rotations
        if(Input.touchCount == 2)
        {
            Vector2 touch1 = Input.touches[0].position;
            Vector2 touch2 = Input.touches[1].position;
            Vector3 worldPos1 = Camera.main.ScreenToWorldPoint(new Vector3(touch1.x, touch1.y, zPos - Camera.main.transform.position.z));
            Vector3 worldPos2 = Camera.main.ScreenToWorldPoint(new Vector3(touch2.x, touch2.y, zPos - Camera.main.transform.position.z));
            Vector3 newDir = (worldPos2 - worldPos1).normalized;
            // A two-finger rotation can only start after a single-touch press has been confirmed.
            if(!_rotating && _pressed)
            {
                _rotationCenter = _bounds.center;
                _rotating = true;
                _lastDir = newDir;
                _startRotations.Clear();
                foreach(Transform t in _selection)
                {
                    _startRotations.Add(new SFPair<Quaternion, Vector3>(t.rotation, t.position));
                }
            }
            if(_rotating)
            {
                // Vector3.Angle is unsigned (0 to 180), and _lastDir stays at the starting
                // direction, so this is the total turn since the gesture began. With snapping, 44
                // degrees becomes 30.
                float angleDiff = Vector3.Angle(newDir, _lastDir);
                if(_snap) angleDiff = (int)((angleDiff) / 15f) * 15;
                // The negated z of newDir × lastDir is positive when the fingers turn
                // counter-clockwise, which gives a positive rotation about +z.
                float diff = -Vector3.Cross(newDir, _lastDir).z;
                int i = 0;
                foreach(Transform t in _selection)
                {
                    // Each transform is reset to its snapshot before the total angle is applied,
                    // so the rotations do not compound from frame to frame.
                    t.position = _startRotations[i].Second;
                    t.rotation = _startRotations[i].First;
                    i++;
                    t.RotateAround(_rotationCenter, new Vector3(0f, 0f, 1f), angleDiff * Mathf.Sign(diff));
                    SFGooGlobals.Modified = true;
                }
                UpdateGizmo();
            }
        }
        else
        {
            _rotating = false;
        }

        return !_rotating;
    }

    /// <summary>
    /// Does nothing when the selection is empty, which is why ClearSelection hides the toolbar
    /// itself.
    /// </summary>
    public void UpdateSelectionPanel()
    {
        if(_selection.Count == 0) return;
        Toolbar.gameObject.SetActive(true);
        UpdateDepthText();

        UpdateSelectedMaterial();

        UpdateVariables();
    }

    /// <summary>
    /// The rect and radius gizmos are refreshed even when nothing is selected, so they hide on
    /// clear. Bounds is a struct, so the accumulator is boxed in an object and null means no bounds
    /// yet.
    /// </summary>
    public void UpdateGizmo()
    {
        UpdateRectGizmo();

        if(_selection.Count == 0) return;
        object b = null;

        //iterate over objects, get renderer
        foreach(Transform t in _selection)
        {
            SFEditorObject eo = t.GetComponent<SFEditorObject>();
            Renderer[] rends = t.GetComponentsInChildren<Renderer>();
            foreach(var renderer in rends)
            {
                // Only sprite and mesh renderers count toward the box.
                if(!(renderer is SpriteRenderer) && !(renderer is MeshRenderer)) continue;
                // Additive materials (_DestBlendMode equal to 1) are left out when the object asks
                // for it. eo is only read when such a material is found, so that case needs an
                // SFEditorObject on the transform.
                if(renderer.material.HasProperty("_DestBlendMode") && renderer.material.GetInt("_DestBlendMode") == 1 && eo.IgnoreAdditive) continue;
                if(b == null) b = renderer.bounds;
                else
                {
                    Bounds x = (Bounds) b;
                    x.Encapsulate(renderer.bounds);
                    b = x;
                }
            }

            // Only the first polygon collider in the hierarchy is added.
            PolygonCollider2D p = t.GetComponentInChildren<PolygonCollider2D>();
            if(p != null)
            {
                if(b == null) b = p.bounds;
                else
                {
                    Bounds x = (Bounds) b;
                    x.Encapsulate(p.bounds);
                    b = x;
                }
            }
        }

        // If nothing contributed, _bounds keeps its previous value.
        if(b == null)
        {
            SFDebug.Log("failed to calculate bounds");
            return;
        }
        _bounds = (Bounds) b;
        Vector3 center = _bounds.center;
        Vector3 size = _bounds.size;
        size += new Vector3(0f, 0f, 0.01f);
        _bounds = new Bounds(center, size);
    }

    /// <summary>
    /// Stores the mesh's colour in the SFEditorObject before tinting it magenta, so ClearSelection
    /// can restore it. The object needs an SFEditorObject when it has a MeshRenderer.
    /// </summary>
    public void AddToSelection(Transform obj)
    {
        MeshRenderer rend = obj.GetComponent<MeshRenderer>();
        SFEditorObject eo = obj.GetComponent<SFEditorObject>();
        if(rend != null)
        {
            eo.OriginalColor = rend.material.color;
            rend.material.SetColor("_Color", new Color(1f, 0f, 1f, 1f));
        }

        _selection.Add(obj);
        UpdateGizmo();
        UpdateSelectionPanel();

        if(OnSelectionChangedAction != null) OnSelectionChangedAction(obj);
    }

    /// <summary>
    /// Turns scaling and rect editing off, restores the stored colours, empties the set and then
    /// notifies listeners with null.
    /// </summary>
    public void ClearSelection()
    {
        ScaleToggle.isOn = false;
        Toolbar.gameObject.SetActive(false);
        RectGizmo.CanEdit = false;
        foreach(Transform t in _selection)
        {
            SFEditorObject eo = t.GetComponent<SFEditorObject>();
            MeshRenderer rend = t.GetComponent<MeshRenderer>();
            if(rend != null)
            {
                rend.material.color = (Color) eo.OriginalColor;
            }
        }
        MaterialSelector.Panel.gameObject.SetActive(false);
        _selection.Clear();
        // After the set is emptied this hides the rect and radius gizmos; the panel update that
        // follows returns at once.
        UpdateGizmo();
        UpdateSelectionPanel();
        ComponentPanel.gameObject.SetActive(false);


        if(OnSelectionChangedAction != null) OnSelectionChangedAction(null);
    }

    /// <summary>
    /// Returns the live set, so changes made by callers bypass UpdateGizmo and the selection
    /// callbacks.
    /// </summary>
    public HashSet<Transform> GetSelection()
    {
        return _selection;
    }

    /// <summary>
    /// Shows only the first enumerated object. Depth is the negated z rounded to two places, so z =
    /// -1.234 shows "Z=1.23".
    /// </summary>
    public void UpdateDepthText()
    {
        if(_selection.Count == 0) return;
        foreach(Transform t in _selection)
        {
            float depth = -t.position.z;
            depth = Mathf.Round(depth * 100f) / 100f;
            DepthText.text = "Z=" + string.Format("{0:N2}", depth);
            NameText.text = t.name;
            break;
        }
    }

    /// <summary>
    /// True if the point hits any selected object, as judged by SFGooEditor.CheckObjectPoint.
    /// </summary>
    private bool CheckSelectionPoint(Vector3 worldPos)
    {
        foreach(Transform t in _selection)
        {
            if(SFGooEditor.CheckObjectPoint(t.gameObject, worldPos)) return true;
        }
        return false;
    }

    /// <summary>
    /// Enables or disables every 2D collider on the selected objects and their children.
    /// </summary>
    public void OnCollisionToggled(bool val)
    {
        if(_lockToggle) return;
        foreach(Transform t in _selection)
        {
            Collider2D[] cols = t.GetComponentsInChildren<Collider2D>();
            foreach(Collider2D c in cols)
            {
                c.enabled = val;
            }
        }
    }

    /// <summary>
    /// Destroys the controls from the previous build, then builds new ones for the last enumerated
    /// object's SFEditorObject. Callers must ensure the selection is non-empty.
    /// </summary>
    private void UpdateVariables()
    {
        foreach(GameObject go in _tempComponents)
        {
            Destroy(go);
        }
        _tempComponents.Clear();
        SFEditorObject eo = null;
        foreach(Transform t in _selection)
        {
            eo = t.GetComponent<SFEditorObject>();
        }

        // eo must be non-null here; a last object without SFEditorObject would fail at this line.
        RemoveComponentButton.gameObject.SetActive(eo.Components.Count > 0);

        SFSpline s = eo.GetComponent<SFSpline>();
        // This overrides the visibility that UpdateSelectedMaterial set just before, based only on
        // the last object.
        MaterialSelector.gameObject.SetActive(s != null);

        // Each category names a slice of the flat action and variable lists. ActionStart 2 with
        // ActionCount 3 reads actions 2, 3 and 4.
        foreach(var c in eo.VariableCategories)
        {
            RectTransform newSeparator = Instantiate(SeparatorTemplate);
            newSeparator.SetParent(SeparatorTemplate.transform.parent, false);
            newSeparator.FindChild("Text").GetComponent<Text>().text = c.Name;
            newSeparator.gameObject.SetActive(true);

            _tempComponents.Add(newSeparator.gameObject);

            for(int actionInd = 0; actionInd < c.ActionCount; actionInd++)
            {
                SFEditorAction action = eo.EditorActions[c.ActionStart + actionInd];
                Button b = Instantiate(ActionButtonTemplate);
                b.transform.SetParent(ActionButtonTemplate.transform.parent, false);
                b.gameObject.SetActive(true);
                b.transform.FindChild("Text").GetComponent<Text>().text = action.Name;
                b.onClick.AddListener(action.OnExecute);
                // Actions with a key binding also get a shortcut component on their button.
                if(action.Code != KeyCode.None)
                {
                    SFButtonShortcut shortcut = b.gameObject.AddComponent<SFButtonShortcut>();
                    shortcut.Code = action.Code;
                    shortcut.Shift = action.Shift;
                    shortcut.Ctrl = action.Ctrl;
                }

                _tempComponents.Add(b.gameObject);
            }

            for(int varInd = 0; varInd < c.VarCount; varInd++)
            {
                SFEditorVariable variable = eo.EditorVariables[c.VarStart + varInd];
                _tempComponents.Add(CreateEditorVariable(variable));
            }
        }
        // The scroll position is set now and again after a 0.01-second timer.
        ScrollPanel.verticalNormalizedPosition = 0f;
        SFTimerManager.GetInstance().AddTimer(0.01f, delegate { ScrollPanel.verticalNormalizedPosition = 0f; });
    }

    /// <summary>
    /// Builds one control for the variable's type. It is parented to the given panel or to the
    /// float template's parent, and returns null for a type not handled here.
    /// </summary>
    public GameObject CreateEditorVariable(SFEditorVariable variable, RectTransform parent = null)
    {
        GameObject go = null;

        if(variable.Type == SFEditorVariableType.Bool)
        {
            Toggle newToggle = Instantiate(ToggleButtonTemplate.gameObject).GetComponent<Toggle>();
            newToggle.transform.SetParent(parent != null ? parent : FloatSliderTemplate.transform.parent, false);

            go = newToggle.gameObject;

            newToggle.gameObject.SetActive(true);
            Text newText = newToggle.transform.FindChild("Text").GetComponent<Text>();
            newText.text = variable.Name;
            newToggle.isOn = (bool) variable.GetValueMethod();
            newToggle.onValueChanged.AddListener(delegate(bool val)
            {
                variable.SetValueMethod(val);
                SFGooGlobals.Modified = true;
            });
        }

        // Reference controls use the rectangle template. They store the clicked toggle and
        // variable in the public Reference fields rather than writing a value.
        if(variable.Type == SFEditorVariableType.Reference)
        {
            Toggle newToggle = Instantiate(RectTemplate.gameObject).GetComponent<Toggle>();
            newToggle.transform.SetParent(parent != null ? parent : FloatSliderTemplate.transform.parent, false);

            go = newToggle.gameObject;

            newToggle.gameObject.SetActive(true);

            GameObject target = (GameObject)variable.GetValueMethod();

            Text newText = newToggle.transform.FindChild("Text").GetComponent<Text>();
            newText.text = variable.Name + "="+ (target != null ? target.name : "None");
            newToggle.isOn = false;
            EventTrigger trigger = newToggle.gameObject.AddComponent<EventTrigger>();
            EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
            // PointerUp fires before the Toggle's click handler flips isOn, so isOn still holds
            // the old state. Clicking an inactive toggle arms it, and clicking an active one
            // clears it.
            triggerEvent.AddListener(delegate (BaseEventData baseData)
            {
                if(newToggle.isOn)
                {
                    ReferenceToggle = null;
                    ReferenceVariable = null;
                }
                else
                {
                    ReferenceToggle = newToggle;
                    ReferenceVariable = variable;
                }
                SFGooGlobals.Modified = true;
            });

            trigger.triggers = new List<EventTrigger.Entry>();
            trigger.triggers.Add(new EventTrigger.Entry {eventID = EventTriggerType.PointerUp, callback = triggerEvent});
        }

        // The template must have the name text at child 1, the number text at child 2 and the
        // slider at child 3. The number text must already carry an EventTrigger, because it is
        // fetched, not added.
        if(variable.Type == SFEditorVariableType.Float)
        {
            GameObject newVar = Instantiate(FloatSliderTemplate.gameObject);
            newVar.transform.SetParent(parent != null ? parent : FloatSliderTemplate.transform.parent, false);
            newVar.SetActive(true);
            go = newVar;
            float val = (float)variable.GetValueMethod();
            Slider slider = newVar.transform.GetChild(3).GetComponent<Slider>();
            slider.minValue = variable.MinValue;
            slider.maxValue = variable.MaxValue;
            slider.value = val;
            Text name = newVar.transform.GetChild(1).GetComponent<Text>();
            Text numberText = newVar.transform.GetChild(2).GetComponent<Text>();
            name.text = variable.Name;
            // One decimal is shown, so 2.46 displays as "2.5" while the full value is stored.
            numberText.text = string.Format("{0:N1}", val);

            slider.onValueChanged.AddListener(delegate(float newValue)
            {
                numberText.text = string.Format("{0:N1}", newValue);
                variable.SetValueMethod(newValue);
                SFGooGlobals.Modified = true;
            });

            EventTrigger trig = numberText.GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback = new EventTrigger.TriggerEvent();
            entry.callback.AddListener(delegate (BaseEventData pointerEventData)
            {
                // The dialog's callback is replaced on every click, so it always writes to the
                // variable last clicked. The slider position is not moved by dialog input.
                NumberDialog.OnValueChangedAction = delegate (float newVal)
                {
                    numberText.text = string.Format("{0:N1}", newVal);
                    variable.SetValueMethod(newVal);
                    SFGooGlobals.Modified = true;
                };
                NumberDialog.Show((float)variable.GetValueMethod());
            });
            // Replacing the trigger list drops any entries the template carried.
            trig.triggers = new List<EventTrigger.Entry>();
            trig.triggers.Add(entry);
        }

        if(variable.Type == SFEditorVariableType.Color)
        {
            RectTransform t = Instantiate(ColorTemplate);
            t.SetParent(parent != null ? parent : FloatSliderTemplate.transform.parent, false);
            t.gameObject.SetActive(true);

            go = t.gameObject;
            Color color = (Color)variable.GetValueMethod();
            Transform colorButton = t.transform.FindChild("ColorButton");
            Image colorImage = colorButton.GetComponent<Image>();
            Button button = colorButton.GetComponent<Button>();
            colorImage.color = color;
            t.transform.FindChild("NameText").GetComponent<Text>().text = variable.Name;

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(delegate
            {
                // As with the number dialog, the colour dialog's callback is reassigned on each
                // click, so only the clicked swatch and variable are updated.
                ColorDialog.ColorChangedAction = delegate(Color newCol)
                {
                    colorImage.color = newCol;
                    variable.SetValueMethod(newCol);
                    SFGooGlobals.Modified = true;
                };
                ColorDialog.Show((Color) variable.GetValueMethod());
            });
        }

        if(variable.Type == SFEditorVariableType.Rectangle)
        {
            Toggle newToggle = Instantiate(RectTemplate.gameObject).GetComponent<Toggle>();
            newToggle.transform.SetParent(parent != null ? parent : FloatSliderTemplate.transform.parent, false);

            go = newToggle.gameObject;

            newToggle.gameObject.SetActive(true);
            Text newText = newToggle.transform.FindChild("Text").GetComponent<Text>();
            newText.text = variable.Name;
            newToggle.isOn = false;


            // Turning the toggle on lets the RectGizmo edit this variable. Each change is written
            // back and then read again into RectBounds, so the gizmo shows whatever the setter
            // kept. Turning it off only stops editing.
            newToggle.onValueChanged.AddListener(delegate(bool on)
            {
                if(on)
                {
                    Rect rect = (Rect) variable.GetValueMethod();
                    RectGizmo.gameObject.SetActive(true);
                    RectGizmo.CanEdit = true;
                    RectGizmo.OnRectangleChanged = delegate (Rect newRect)
                    {
                        variable.SetValueMethod(newRect);
                        RectGizmo.RectBounds = (Rect)variable.GetValueMethod();
                        SFGooGlobals.Modified = true;
                    };
                }
                else
                {
                    RectGizmo.CanEdit = false;
                }
            });
        }
        return go;
    }

    /// <summary>
    /// Uses the first enumerated spline and selects its fill material's index in the selector's
    /// list, falling back to index 0 when it is not listed.
    /// </summary>
    public void UpdateSelectedMaterial()
    {
        MaterialSelector.gameObject.SetActive(false);
        foreach(Transform t in _selection)
        {
            SFSpline spline = t.GetComponent<SFSpline>();
            if(spline == null) continue;
            int materialInd = System.Array.IndexOf(MaterialSelector.Materials, spline.FillMaterial);
            if(materialInd == -1) materialInd = 0;
            MaterialSelector.gameObject.SetActive(true);
            MaterialSelector.SetSelectedMaterial(materialInd);
            break;
        }
    }

    /// <summary>
    /// Draws the box at its middle depth: four outline edges, then a translucent fill. Both turn
    /// yellow while a press is confirmed.
    /// </summary>
    private void DrawLines()
    {
        if(_selection.Count == 0) return;
        if(!isActiveAndEnabled) return;
        Vector3 min = _bounds.min;
        Vector3 max = _bounds.max;

        // GL.LINES takes vertex pairs, so these eight vertices make the four edges.
        GL.Begin(GL.LINES);
        GL.Color(_pressed ? Color.yellow : Color.white);
        float z = (min.z + max.z) / 2f;

        GL.Vertex(new Vector3(min.x, min.y, z));
        GL.Vertex(new Vector3(max.x, min.y, z));

        GL.Vertex(new Vector3(max.x, min.y, z));
        GL.Vertex(new Vector3(max.x, max.y, z));

        GL.Vertex(new Vector3(max.x, max.y, z));
        GL.Vertex(new Vector3(min.x, max.y, z));

        GL.Vertex(new Vector3(min.x, max.y, z));
        GL.Vertex(new Vector3(min.x, min.y, z));

        GL.End();

        // Four strip vertices make two triangles that cover the rectangle.
        GL.Begin(GL.TRIANGLE_STRIP);
        GL.Color(_pressed ? new Color(Color.yellow.r, Color.yellow.g, Color.yellow.b, 0.2f) : new Color(0.8f, 0.8f, 0.94f, 0.15f));
        GL.Vertex(new Vector3(min.x, min.y, z));
        GL.Vertex(new Vector3(max.x, min.y, z));
        GL.Vertex(new Vector3(min.x, max.y, z));
        GL.Vertex(new Vector3(max.x, max.y, z));

        GL.End();
    }

    public Bounds GetBounds()
    {
        return _bounds;
    }

    /// <summary>
    /// Shows the RectGizmo with the first Rectangle variable of each object, so a later object
    /// overwrites an earlier one. The radius gizmo likewise ends on the last light found.
    /// </summary>
    private void UpdateRectGizmo()
    {
        RectGizmo.gameObject.SetActive(false);
        foreach(Transform t in _selection)
        {
            SFEditorObject eo = t.GetComponent<SFEditorObject>();
            if(eo == null) continue;
            foreach(var variable in eo.EditorVariables)
            {
                if(variable.Type == SFEditorVariableType.Rectangle)
                {
                    RectGizmo.gameObject.SetActive(true);
                    RectGizmo.RectBounds = (Rect) variable.GetValueMethod();
                    break;
                }
            }
        }

        RadiusGizmo.gameObject.SetActive(false);
        foreach(Transform t in _selection)
        {
            Light gizmoLight = t.GetComponentInChildren<Light>();
            if(gizmoLight == null) continue;
            RadiusGizmo.TheLight = gizmoLight;
            RadiusGizmo.Radius = gizmoLight.range;
            RadiusGizmo.Center = gizmoLight.transform.position;
            RadiusGizmo.Radius = gizmoLight.range;
            RadiusGizmo.gameObject.SetActive(true);
        }
    }

    public bool IsPressed()
    {
        return _pressed;
    }

    /// <summary>
    /// Lists the component names that the last enumerated editor object does not have yet. Each
    /// name is copied into a local so every button's delegate captures its own name.
    /// </summary>
    public void OnAddComponentButtonClicked()
    {
        ClearComponentButtons();
        SFEditorObject eo = null;
        foreach(Transform t in _selection)
        {
            eo = t.GetComponent<SFEditorObject>();
        }
        if(eo == null) return;
        foreach(string s in SFEditorObject.ComponentTypes.Keys)
        {
            if(eo.Components.Contains(s)) continue;
            Button b = Instantiate(ComponentButtonTemplate);
            b.transform.SetParent(ComponentPanel, false);
            b.gameObject.SetActive(true);
            b.transform.FindChild("Text").GetComponent<Text>().text = s;
            string comp = s;
            b.onClick.AddListener(delegate { OnAddComponentButtonClicked(comp); });
        }
        ComponentPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds the component to every selected editor object and re-initializes its variables, then
    /// rebuilds the panel to show the new ones.
    /// </summary>
    private void OnAddComponentButtonClicked(string comp)
    {
        foreach(Transform t in _selection)
        {
            SFEditorObject eo = t.GetComponent<SFEditorObject>();
            if(eo == null) continue;
            SFGooGlobals.Modified = true;
            eo.AddComponent(comp);
            eo.InitializeVariables();
        }

        ComponentPanel.gameObject.SetActive(false);

        UpdateSelectionPanel();
    }

    /// <summary>
    /// Lists the components of the first selected object that has an SFEditorObject.
    /// </summary>
    public void OnRemoveComponentButtonClicked()
    {
        ClearComponentButtons();
        foreach(Transform t in _selection)
        {
            SFEditorObject eo = t.GetComponent<SFEditorObject>();
            if(eo == null) continue;
            foreach(string s in eo.Components)
            {
                Button b = Instantiate(ComponentButtonTemplate);
                b.transform.SetParent(ComponentPanel);
                b.gameObject.SetActive(true);
                b.transform.FindChild("Text").GetComponent<Text>().text = s;
                string comp = s;
                b.onClick.AddListener(delegate { OnRemoveComponentButtonClicked(comp); });
            }
            break;
        }
        ComponentPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes the component only from the first editor object found. Re-initialization and the
    /// panel rebuild run after a 0.05-second timer.
    /// </summary>
    private void OnRemoveComponentButtonClicked(string comp)
    {
        foreach(Transform t in _selection)
        {
            SFEditorObject editorObject = t.GetComponent<SFEditorObject>();
            if(editorObject == null) continue;
            editorObject.RemoveComponent(comp);
            SFGooGlobals.Modified = true;
            SFTimerManager.GetInstance().AddTimer(0.05f, delegate
            {
                editorObject.InitializeVariables();
                UpdateSelectionPanel();
            }, true);
            break;
        }
        ComponentPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only active children are destroyed, so the inactive button template stays. They are
    /// collected first so that destroying them does not disturb the child loop.
    /// </summary>
    private void ClearComponentButtons()
    {
        List<GameObject> toDestroy = new List<GameObject>();
        for(int childInd = 0; childInd < ComponentPanel.childCount; childInd++)
        {
            Transform t = ComponentPanel.GetChild(childInd);
            if(t.gameObject.activeSelf) toDestroy.Add(t.gameObject);
        }
        foreach(GameObject go in toDestroy)
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Scales the first enumerated selected object, or none; while a transform is being scaled,
    /// CheckInput returns at once.
    /// </summary>
    public void OnScaleToggleChanged(bool toggle)
    {
        ScaleGizmo.ScaledTransform = toggle ? _selection.FirstOrDefault() : null;
    }

    /// <summary>
    /// The snap setting is shared by both rotation paths here and by the scale gizmo.
    /// </summary>
    public void OnSnapToggleChanged(bool snap)
    {
        _snap = snap;
        ScaleGizmo.Snap = snap;
    }
}
