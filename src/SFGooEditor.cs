using System.Collections.Generic;
using System.IO;
using System.Linq;
using LocalizationEditor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level editor's driver. It reads the pointer (one touch or the mouse) for the gizmos, painters and
/// prefab space, keeps the level's objects under Level, saves and loads them in the level file after the
/// header, and plays and stops the level.
/// </summary>
public class SFGooEditor : MonoBehaviour
{
    private const int BodyVersion = 1;

    public SFEditorLobby EditorLobby;
    [HideInInspector]
    public SFEditorLevelInfo EditorLevelInfo;
    public SFSelectionGizmo SelectionGizmo;
    public SFPrefabSpace PrefabSpace;
    public SFFingerPainter FingerPainter;
    public SFOutlinePainter OutlinePainter;
    public SFAnimatorTool AnimatorTool;
    public SFEditorMusic Music;
    public PhysicsMaterial2D SlipperyMaterial;
    public Camera EditorCamera;
    /// <summary>
    /// Hidden while the level is played.
    /// </summary>
    public GameObject EditorUI;
    public RectTransform TopButtons;
    public RectTransform CreateToolbar;
    public RectTransform ShapeToolbar;
    public RectTransform OutlineToolbar;
    /// <summary>
    /// The stop button, shown while a level started from the editor is played.
    /// </summary>
    public RectTransform PlayToolbar;
    public Text SaveText;
    /// <summary>
    /// Goo, HUD and game camera. A fresh copy is made for each play, with the goo at the SFGooStart.
    /// </summary>
    public GameObject GamePrefab;
    /// <summary>
    /// Parent of the level's objects; made under the editor when not set.
    /// </summary>
    public Transform Level;

    private static int _pointerFrame = -1;
    private static int _touchCount;
    private static Vector2 _touchPos;
    private static TouchPhase _touchPhase;

    private bool _playing;
    private bool _playFromLobby;
    private GameObject _game;
    private GameObject _dragged;
    private SFSpline _editedShape;
    private SFEditorGroup _editedGroup;
    private Vector2 _pressPos;
    private Vector2 _lastPos;
    private bool _panning;
    private float _pinch = -1f;

    private class PendingReference
    {
        public SFEditorVariable Variable;
        public int Index;
        public string Path;
    }

    #region Pointer
    /// <summary>
    /// One pointer for every editor tool: the first touch, else the left or right mouse button. The mouse
    /// reports Began on the press frame and Ended, still with a count of 1, on the release frame.
    /// </summary>
    public static int TouchCount { get { ReadPointer(); return _touchCount; } }
    public static Vector2 TouchPos { get { ReadPointer(); return _touchPos; } }
    public static TouchPhase TouchPhase { get { ReadPointer(); return _touchPhase; } }

    private static void ReadPointer()
    {
        if (_pointerFrame == Time.frameCount) return;
        _pointerFrame = Time.frameCount;

        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            _touchCount = Input.touchCount;
            _touchPos = touch.position;
            _touchPhase = touch.phase;
            return;
        }

        bool down = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
        bool held = Input.GetMouseButton(0) || Input.GetMouseButton(1);
        bool up = Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1);
        _touchCount = held || up ? 1 : 0;
        if (_touchCount == 0) return;

        Vector2 pos = Input.mousePosition;
        _touchPhase = down ? TouchPhase.Began : !held ? TouchPhase.Ended : (pos - _touchPos).sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
        _touchPos = pos;
    }

    /// <summary>
    /// Whether worldPos (x and y) lies on the object: inside a shape's collider, else inside the bounds of
    /// one of its sprite or mesh renderers (additive ones are skipped when the object ignores them).
    /// </summary>
    public static bool CheckObjectPoint(GameObject go, Vector3 worldPos)
    {
        PolygonCollider2D polygon = go.GetComponent<PolygonCollider2D>();
        if (go.GetComponent<SFSpline>() != null && polygon != null && polygon.enabled) return polygon.OverlapPoint(worldPos);

        SFEditorObject eo = go.GetComponent<SFEditorObject>();
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
        {
            if (!(renderer is SpriteRenderer) && !(renderer is MeshRenderer)) continue;
            if (renderer.material.HasProperty("_DestBlendMode") && renderer.material.GetInt("_DestBlendMode") == 1 && (eo == null || eo.IgnoreAdditive)) continue;
            Bounds b = renderer.bounds;
            if (worldPos.x >= b.min.x && worldPos.x <= b.max.x && worldPos.y >= b.min.y && worldPos.y <= b.max.y) return true;
        }
        return false;
    }

    private static Vector3 ScreenToWorld(Vector2 screen, float z)
    {
        Camera cam = Camera.main;
        return cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, z - cam.transform.position.z));
    }
    #endregion

    #region Start/Update
    private Transform LevelRoot
    {
        get
        {
            if (Level == null)
            {
                Level = new GameObject("Level").transform;
                Level.SetParent(transform, false);
            }
            return Level;
        }
    }

    private static string PlayFileName
    {
        get { return Application.persistentDataPath + "/play.goo"; }
    }

    private void OnEnable()
    {
        SFGooGlobals.GooEditor = true;
        SFGooGlobals.SaveText = SaveText;
        // Rewrites the save label with the current marker.
        SFGooGlobals.Modified = SFGooGlobals.Modified;
    }

    /// <summary>
    /// Levels run outside the editor (its scene unloaded) play as the game's own.
    /// </summary>
    private void OnDisable()
    {
        SFGooGlobals.GooEditor = false;
    }

    private void Start()
    {
        PrefabSpace.OnDragStarted = OnPrefabDragStarted;
    }

    private void Update()
    {
        if (_playing) return;

        // Movers only run their paths while the level is played.
        foreach (SFMover mover in LevelRoot.GetComponentsInChildren<SFMover>())
        {
            mover.enabled = false;
        }

        // The painter and the path tool read the pointer themselves.
        if (FingerPainter.isActiveAndEnabled || (AnimatorTool != null && AnimatorTool.isActiveAndEnabled)) return;
        if (_dragged != null)
        {
            UpdateDrag();
            return;
        }
        if (SFTouchBlocker.IsTouchBlocked()) return;

        if (OutlinePainter.isActiveAndEnabled)
        {
            if (OutlinePainter.CheckInput()) UpdateCamera(false);
            return;
        }
        if (PrefabSpace.isActiveAndEnabled && !PrefabSpace.UpdateInput()) return;
        if (SelectionGizmo.ReferenceVariable != null && TouchCount == 1 && TouchPhase == TouchPhase.Began)
        {
            PickReference();
            return;
        }
        // False while the selection is turned with two fingers.
        if (!SelectionGizmo.CheckInput()) return;

        // While scale or rectangle handles are out, the pointer belongs to them.
        UpdateCamera(SelectionGizmo.ScaleGizmo.ScaledTransform == null && !SelectionGizmo.RectGizmo.CanEdit);
    }

    /// <summary>
    /// Zooms with the mouse wheel or two fingers. With pointer, a drag beyond 2% of the screen height pans
    /// (unless the selection is being moved) and a tap selects.
    /// </summary>
    private void UpdateCamera(bool pointer)
    {
        Camera cam = Camera.main;
        float zoom = 1f - Input.GetAxis("Mouse ScrollWheel");
        if (Input.touchCount == 2)
        {
            float distance = (Input.touches[0].position - Input.touches[1].position).magnitude;
            if (_pinch > 0f && distance > 0f) zoom *= _pinch / distance;
            _pinch = distance;
        }
        else
        {
            _pinch = -1f;
        }
        Vector3 camPos = cam.transform.position;
        camPos.z = Mathf.Clamp(camPos.z * zoom, -150f, -5f);
        cam.transform.position = camPos;

        if (!pointer || TouchCount != 1) return;
        if (TouchPhase == TouchPhase.Began)
        {
            _pressPos = _lastPos = TouchPos;
            _panning = false;
        }
        if (!_panning && !SelectionGizmo.IsPressed() && (TouchPos - _pressPos).magnitude > Screen.height * 0.02f) _panning = true;
        // The world point under the pointer stays under it.
        if (_panning) cam.transform.position += ScreenToWorld(_lastPos, 0f) - ScreenToWorld(TouchPos, 0f);
        _lastPos = TouchPos;

        if (TouchPhase == TouchPhase.Ended && !_panning && !SelectionGizmo.IsPressed()) SelectAt(TouchPos);
    }
    #endregion

    #region Selection
    /// <summary>
    /// The object under the point nearest the camera: a level object, or a member of the group being edited.
    /// </summary>
    private Transform Pick(Vector2 screen)
    {
        Transform best = null;
        foreach (Transform t in Members(_editedGroup != null ? _editedGroup.transform : LevelRoot))
        {
            if (!t.gameObject.activeSelf) continue;
            if (CheckObjectPoint(t.gameObject, ScreenToWorld(screen, t.position.z)) && (best == null || t.position.z < best.position.z)) best = t;
        }
        return best;
    }

    /// <summary>
    /// A tap selects the object under it; with Shift it adds to the selection.
    /// A tap on nothing clears the selection.
    /// </summary>
    private void SelectAt(Vector2 screen)
    {
        Transform hit = Pick(screen);
        HashSet<Transform> selection = SelectionGizmo.GetSelection();
        if (hit != null && selection.Contains(hit)) return;

        bool add = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        if (!add && selection.Count > 0) SelectionGizmo.ClearSelection();
        if (hit != null) SelectionGizmo.AddToSelection(hit);
    }

    private void SetSelection(IEnumerable<Transform> objects)
    {
        if (SelectionGizmo.GetSelection().Count > 0) SelectionGizmo.ClearSelection();
        if (objects == null) return;
        foreach (Transform t in objects)
        {
            SelectionGizmo.AddToSelection(t);
        }
    }

    /// <summary>
    /// A reference row waits for a tap on its target: the tapped object or the first of its children the
    /// variable accepts.
    /// </summary>
    private void PickReference()
    {
        SFEditorVariable variable = SelectionGizmo.ReferenceVariable;
        Transform hit = Pick(TouchPos);
        if (hit == null) return;

        foreach (Transform t in hit.GetComponentsInChildren<Transform>())
        {
            if (variable.IsValidReferenceMethod != null && !variable.IsValidReferenceMethod(t.gameObject)) continue;
            variable.SetValueMethod(t.gameObject);
            SFGooGlobals.Modified = true;
            break;
        }

        if (SelectionGizmo.ReferenceToggle != null) SelectionGizmo.ReferenceToggle.isOn = false;
        SelectionGizmo.ReferenceToggle = null;
        SelectionGizmo.ReferenceVariable = null;
        SelectionGizmo.UpdateSelectionPanel();
    }

    private void OnPrefabDragStarted(GameObject copy)
    {
        if (copy.GetComponent<SFEditorObject>() == null) copy.AddComponent<SFEditorObject>();
        copy.transform.SetParent(LevelRoot, true);
        _dragged = copy;
    }

    /// <summary>
    /// The copy follows the pointer. Released over the prefab space it is thrown away, else it is placed
    /// and selected.
    /// </summary>
    private void UpdateDrag()
    {
        Transform t = _dragged.transform;
        t.position = ScreenToWorld(TouchPos, t.position.z);
        if (TouchCount == 1 && TouchPhase != TouchPhase.Ended) return;

        GameObject dropped = _dragged;
        _dragged = null;
        PrefabSpace.NotifyDragEnded();
        if (TouchPos.x >= PrefabSpace.Size * Screen.width)
        {
            Remove(dropped);
            return;
        }
        dropped.GetComponent<SFEditorObject>().InitializeVariables();
        SetSelection(new[] { t });
        SFGooGlobals.Modified = true;
    }

    public void OnCloneSelection()
    {
        var originals = new List<Transform>(SelectionGizmo.GetSelection());
        List<Transform> all = CollectObjects();
        var clones = new List<Transform>();
        foreach (Transform t in originals)
        {
            // A clone is the object saved and loaded again: a fresh prefab copy with the same state. Its
            // references still point at the original targets.
            var stream = new MemoryStream();
            WriteObject(new BinaryWriter(stream), t, all);
            stream.Position = 0;
            var refs = new List<PendingReference>();
            Transform clone = ReadObject(new BinaryReader(stream), t.parent, new List<Transform>(), refs);
            ResolveReferences(refs, all);
            if (clone == null) continue;
            clone.position += new Vector3(1f, -1f, 0f);
            clones.Add(clone);
        }
        SetSelection(clones);
        SFGooGlobals.Modified = true;
    }

    public void OnDeleteSelection()
    {
        var selection = new List<Transform>(SelectionGizmo.GetSelection());
        SetSelection(null);
        foreach (Transform t in selection)
        {
            Remove(t.gameObject);
        }
        SFGooGlobals.Modified = true;
    }

    public void ResetSelectedTransform()
    {
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        SelectionGizmo.UpdateGizmo();
        SFGooGlobals.Modified = true;
    }

    /// <summary>
    /// Detached at once so the level no longer lists it; the object itself goes at the end of the frame.
    /// </summary>
    private static void Remove(GameObject go)
    {
        go.transform.SetParent(null);
        Destroy(go);
    }
    #endregion

    #region Groups
    /// <summary>
    /// Enters the group, so taps pick its members one by one; clicked again for the same group, leaves it.
    /// </summary>
    public void OnEditGroupButtonClicked(SFEditorGroup group)
    {
        SetSelection(null);
        _editedGroup = _editedGroup == group ? null : group;
    }
    #endregion

    #region Tools
    private static void Show(Component c, bool on)
    {
        if (c != null) c.gameObject.SetActive(on);
    }

    /// <summary>
    /// Shows the tool's toolbar, or the editor's own toolbars for null.
    /// </summary>
    private void SetToolbars(RectTransform tool)
    {
        Show(TopButtons, tool == null);
        Show(CreateToolbar, tool == null);
        Show(ShapeToolbar, tool == ShapeToolbar);
        Show(OutlineToolbar, tool == OutlineToolbar);
    }

    private void StopTools()
    {
        if (_editedShape != null) _editedShape.gameObject.SetActive(true);
        _editedShape = null;
        FingerPainter.gameObject.SetActive(false);
        OutlinePainter.gameObject.SetActive(false);
        Show(AnimatorTool, false);
        SetToolbars(null);
    }

    public void OnCreateShapeButtonClicked()
    {
        StartPainting(null);
    }

    /// <summary>
    /// The selected shape is painted into the finger painter's mask, to be painted over and traced again.
    /// </summary>
    public void OnEditShape()
    {
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            SFSpline spline = t.GetComponent<SFSpline>();
            if (spline == null) continue;
            StartPainting(spline);
            return;
        }
    }

    private void StartPainting(SFSpline shape)
    {
        StopTools();
        SetSelection(null);
        Vector3 center = shape != null ? shape.transform.position : ScreenToWorld(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), 0f);
        FingerPainter.transform.position = new Vector3(center.x, center.y, 0f);
        FingerPainter.gameObject.SetActive(true);
        SetToolbars(ShapeToolbar);
        _editedShape = shape;

        // The painter makes its texture in Start, which runs on the next frame.
        SFTimerManager.GetInstance().AddTimer(0.01f, delegate
        {
            if (shape != null && shape.GetComponent<MeshFilter>() != null) FingerPainter.Rasterize(shape);
            else FingerPainter.ClearShape();
            if (shape != null) shape.gameObject.SetActive(false);
        }, true);
    }

    /// <summary>
    /// Traces the painted mask into a new shape. An edited shape hands its depth, fill and outline styles
    /// on to the new one and is removed.
    /// </summary>
    public void OnShapeAcceptButtonClicked()
    {
        List<SFSplineRenderPoint> points = FingerPainter.Polygonize();
        SFSpline old = _editedShape;
        StopTools();
        if (points.Count < 3) return;

        GameObject go = FingerPainter.CreateSplineObject(points);
        go.transform.SetParent(LevelRoot, true);
        SFSpline spline = go.GetComponent<SFSpline>();
        if (old != null)
        {
            go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, old.transform.position.z);
            spline.FillMaterial = old.FillMaterial;
            spline.Fill = old.Fill;
            SFSplinePoint[] sourcePoints = old.RenderPoints.Select(p => old.Points[p.Segment]).ToArray();
            FingerPainter.TransferStyleFromNearestSegment(old.RenderPoints, sourcePoints, old.transform.localToWorldMatrix, spline.RenderPoints, spline.Points, go.transform.localToWorldMatrix);
            // The transfer shares the style arrays; each point gets its own so later edits stay local.
            foreach (SFSplinePoint p in spline.Points)
            {
                p.Styles = (bool[])p.Styles.Clone();
            }
            spline.BuildMesh(spline.RenderPoints);
            Remove(old.gameObject);
        }
        go.GetComponent<SFEditorObject>().InitializeVariables();
        SetSelection(new[] { go.transform });
        SFGooGlobals.Modified = true;
    }

    public void OnShapeCancelButtonClicked()
    {
        StopTools();
    }

    /// <summary>
    /// Paints outline styles on the selected shapes, or on every shape of the level when none is selected.
    /// </summary>
    public void OnOutlinesButtonClicked()
    {
        var splines = new List<SFSpline>();
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            SFSpline spline = t.GetComponent<SFSpline>();
            if (spline != null) splines.Add(spline);
        }
        if (splines.Count == 0) splines.AddRange(LevelRoot.GetComponentsInChildren<SFSpline>());

        StopTools();
        SetSelection(null);
        OutlinePainter.Splines = splines;
        OutlinePainter.gameObject.SetActive(true);
        SetToolbars(OutlineToolbar);
    }

    public void OnToolDoneButtonClicked()
    {
        StopTools();
    }

    public void OnLevelPropertiesButtonClicked()
    {
        EditorLobby.PropertiesDialog.Show(EditorLevelInfo);
    }
    #endregion

    #region New/Load/Save
    /// <summary>
    /// An empty level with only the goo's start.
    /// </summary>
    public void OnNew()
    {
        StopTools();
        ClearLevel();
        SFCheckPoint.ClearCheckPoints();
        if (PrefabSpace.GooStart != null)
        {
            GameObject start = Instantiate(PrefabSpace.GooStart.gameObject);
            start.name = PrefabSpace.GooStart.gameObject.name;
            start.transform.SetParent(LevelRoot, false);
            start.transform.localPosition = Vector3.zero;
            if (start.GetComponent<SFEditorObject>() == null) start.AddComponent<SFEditorObject>();
        }
        SFGooGlobals.Modified = false;
    }

    /// <summary>
    /// Reads EditorLevelInfo's file: the header into EditorLevelInfo, then the level's objects.
    /// </summary>
    public void OnLoad()
    {
        StopTools();
        ClearLevel();
        SFCheckPoint.ClearCheckPoints();
        if (EditorLevelInfo.IsDownloaded())
        {
            using (FileStream stream = File.OpenRead(EditorLevelInfo.GetFullFileName()))
            {
                BinaryReader reader = new BinaryReader(stream);
                EditorLevelInfo.Deserialize(reader);
                ReadLevel(reader);
            }
        }
        SFGooGlobals.Modified = false;
        PlayMusic();
    }

    public void OnSaveButtonClicked()
    {
        Save();
    }

    private void Save()
    {
        string userName = PlayerPrefs.GetString("UserName", string.Empty);
        if (EditorLevelInfo.IsOwned && userName.Length > 0) EditorLevelInfo.AuthorName = userName;
        EditorLevelInfo.Unitialized = false;
        // FileMode.Create truncates, so no bytes of a longer old level are left behind.
        using (FileStream stream = new FileStream(EditorLevelInfo.GetFullFileName(), FileMode.Create))
        {
            BinaryWriter writer = new BinaryWriter(stream);
            EditorLevelInfo.Serialize(writer);
            WriteLevel(writer);
        }
        SFGooGlobals.Modified = false;
    }

    /// <summary>
    /// Unsaved changes ask first: answer 0 saves, 1 drops them, 2 stays in the editor.
    /// </summary>
    public void OnLobbyButtonClicked()
    {
        if (!SFGooGlobals.Modified)
        {
            ReturnToLobby();
            return;
        }
        FindObjectOfType<SFEditorMessageBox>().ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_confirm_save), null, true, delegate(int answer)
        {
            if (answer == 0) Save();
            if (answer != 2) ReturnToLobby();
        });
    }

    private void ReturnToLobby()
    {
        if (Music != null) Music.Stop();
        StopTools();
        ClearLevel();
        SFGooGlobals.Modified = false;
        EditorLobby.gameObject.SetActive(true);
        EditorLobby.UpdateLocalLevelList();
        gameObject.SetActive(false);
    }

    private void ClearLevel()
    {
        SetSelection(null);
        _editedGroup = null;
        for (int i = LevelRoot.childCount - 1; i >= 0; i--)
        {
            Remove(LevelRoot.GetChild(i).gameObject);
        }
    }
    #endregion

    #region Play
    public void OnPlayButtonClicked()
    {
        SFCheckPoint.ClearCheckPoints();
        PlayGame(false, false);
    }

    public void OnPlayFromHereButtonClicked()
    {
        SFCheckPoint.ClearCheckPoints();
        PlayGame(false, true);
    }

    public void OnStopButtonClicked()
    {
        StopGame(true);
    }

    /// <summary>
    /// Keeps the level in play.goo, hides the editor and starts a copy of the game at the SFGooStart, or
    /// at the middle of the view with fromHere. fromLobby makes stopping return to the lobby.
    /// </summary>
    public void PlayGame(bool fromLobby, bool fromHere)
    {
        if (_playing) return;
        StopTools();
        SetSelection(null);
        _editedGroup = null;
        using (FileStream stream = new FileStream(PlayFileName, FileMode.Create))
        {
            WriteLevel(new BinaryWriter(stream));
        }

        Vector3 spawn = fromHere ? ScreenToWorld(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), 0f) : Vector3.zero;
        SFGooStart start = fromHere ? null : LevelRoot.GetComponentInChildren<SFGooStart>();
        if (start != null) spawn = start.transform.position;

        _playing = true;
        _playFromLobby = fromLobby;
        SetEditing(false);
        foreach (SFMover mover in LevelRoot.GetComponentsInChildren<SFMover>())
        {
            mover.enabled = true;
            // Paths start from where the object stands now, also for a mover started while editing.
            mover.SnapInitialWorldMatrix();
        }
        Time.timeScale = 1f;
        SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;

        _game = Instantiate(GamePrefab);
        _game.SetActive(true);
        SFGoo goo = _game.GetComponentInChildren<SFGoo>();
        (goo != null ? goo.transform : _game.transform).position = spawn;
        PlayMusic();
    }

    /// <summary>
    /// The level's music plays while it is edited and played.
    /// </summary>
    private void PlayMusic()
    {
        if (Music != null && Music.MusicClips != null && Music.MusicClips.Length > 0) Music.Play(EditorLevelInfo.Music);
    }

    /// <summary>
    /// Ends the play and puts the level back as it was; resetCheckPoints forgets the checkpoints reached
    /// (a death keeps them). A level played from the lobby returns there.
    /// </summary>
    public void StopGame(bool resetCheckPoints)
    {
        if (!_playing) return;
        EndPlay(resetCheckPoints);
        if (_playFromLobby)
        {
            EditorLobby.gameObject.SetActive(true);
            EditorLobby.RefreshSelectedLevel();
            gameObject.SetActive(false);
        }
    }

    private void EndPlay(bool resetCheckPoints)
    {
        _playing = false;
        if (resetCheckPoints) SFCheckPoint.ClearCheckPoints();
        Destroy(_game);
        Time.timeScale = 1f;
        PlayMusic();

        ClearLevel();
        using (FileStream stream = File.OpenRead(PlayFileName))
        {
            ReadLevel(new BinaryReader(stream));
        }
        SetEditing(true);
    }

    private void SetEditing(bool on)
    {
        if (EditorUI != null) EditorUI.SetActive(on);
        if (EditorCamera != null) EditorCamera.gameObject.SetActive(on);
        PrefabSpace.gameObject.SetActive(on);
        Show(PlayToolbar, !on && !_playFromLobby);
    }

    public void OnEndLevelExitButtonClicked()
    {
        StopGame(true);
    }

    public void OnEndLevelRetryButtonClicked()
    {
        if (!_playing) return;
        EndPlay(true);
        PlayGame(_playFromLobby, false);
    }

    /// <summary>
    /// The goo reached the level's end; the HUD's finish menu offers retry and exit from here.
    /// </summary>
    public void NotifyLevelFinished()
    {
        if (Music != null) Music.Stop();
        Show(PlayToolbar, false);
    }
    #endregion

    #region Level file
    // Body layout after the header: int version, Vector3 camera position, then the objects. An object list
    // is an int count and the objects; each object is written by WriteObject, ending with its members'
    // list (empty unless it is a group). Vectors are three floats.

    private static void Write(BinaryWriter w, Vector3 v)
    {
        w.Write(v.x);
        w.Write(v.y);
        w.Write(v.z);
    }

    private static Vector3 ReadVector(BinaryReader r)
    {
        return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
    }

    /// <summary>
    /// The editor objects directly under the level or under a group; other objects have none.
    /// </summary>
    private List<Transform> Members(Transform parent)
    {
        var members = new List<Transform>();
        if (parent != LevelRoot && parent.GetComponent<SFEditorGroup>() == null) return members;
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).GetComponent<SFEditorObject>() != null) members.Add(parent.GetChild(i));
        }
        return members;
    }

    /// <summary>
    /// Every level object in file order; references are saved as an index into this list.
    /// </summary>
    private List<Transform> CollectObjects(Transform parent = null, List<Transform> all = null)
    {
        all = all ?? new List<Transform>();
        foreach (Transform t in Members(parent != null ? parent : LevelRoot))
        {
            all.Add(t);
            CollectObjects(t, all);
        }
        return all;
    }

    private void WriteLevel(BinaryWriter w)
    {
        w.Write(BodyVersion);
        Write(w, (EditorCamera != null ? EditorCamera : Camera.main).transform.position);
        WriteObjects(w, LevelRoot, CollectObjects());
    }

    private void WriteObjects(BinaryWriter w, Transform parent, List<Transform> all)
    {
        List<Transform> members = Members(parent);
        w.Write(members.Count);
        foreach (Transform t in members)
        {
            WriteObject(w, t, all);
        }
    }

    /// <summary>
    /// Name (the prefab's), local position, rotation (Euler) and scale, added component keys, mover path
    /// (position and wait per point), shape outline when it has an SFSpline, editor variables, members.
    /// </summary>
    private void WriteObject(BinaryWriter w, Transform t, List<Transform> all)
    {
        w.Write(t.gameObject.name);
        Write(w, t.localPosition);
        Write(w, t.localRotation.eulerAngles);
        Write(w, t.localScale);

        SFEditorObject eo = t.GetComponent<SFEditorObject>();
        w.Write(eo.Components.Count);
        foreach (string component in eo.Components)
        {
            w.Write(component);
        }

        SFMover mover = t.GetComponent<SFMover>();
        SFMoverPoint[] path = mover != null && mover.Points != null ? mover.Points : new SFMoverPoint[0];
        w.Write(path.Length);
        foreach (SFMoverPoint point in path)
        {
            Write(w, point.Pos);
            w.Write(point.WaitTime);
        }

        SFSpline spline = t.GetComponent<SFSpline>();
        w.Write(spline != null);
        if (spline != null) WriteSpline(w, spline);

        WriteVariables(w, eo, all);
        WriteObjects(w, t, all);
    }

    /// <summary>
    /// Fill material index in the material selector (-1 when not there), fill flag and UV scales, then the
    /// outline as render points (position, normal, the style flags of its spline point). A spline never
    /// built at runtime has no render points and keeps its prefab's outline.
    /// </summary>
    private void WriteSpline(BinaryWriter w, SFSpline spline)
    {
        w.Write(System.Array.IndexOf(SelectionGizmo.MaterialSelector.Materials, spline.FillMaterial));
        w.Write(spline.Fill);
        w.Write(spline.FillUScale);
        w.Write(spline.FillVScale);
        w.Write(spline.RenderPoints.Count);
        foreach (SFSplineRenderPoint point in spline.RenderPoints)
        {
            Write(w, point.Pos);
            Write(w, point.Normal);
            bool[] styles = spline.Points[point.Segment].Styles;
            w.Write(styles.Length);
            foreach (bool style in styles)
            {
                w.Write(style);
            }
        }
    }

    /// <summary>
    /// Count, then per variable its internal name, type and value: bool; Color as r, g, b, a; Rect as x,
    /// y, width, height; a reference as the target's level object index (-1 for none) and the path from
    /// it to the target; any other type as a float.
    /// </summary>
    private void WriteVariables(BinaryWriter w, SFEditorObject eo, List<Transform> all)
    {
        if (eo.EditorVariables.Count == 0) eo.InitializeVariables();
        var values = new List<KeyValuePair<SFEditorVariable, object>>();
        foreach (SFEditorVariable variable in eo.EditorVariables)
        {
            try
            {
                values.Add(new KeyValuePair<SFEditorVariable, object>(variable, variable.GetValueMethod()));
            }
            catch (System.Exception e)
            {
                SFDebug.LogError("cannot read " + variable.InternalName + " of " + eo.name + ": " + e.Message);
            }
        }

        w.Write(values.Count);
        foreach (var pair in values)
        {
            w.Write(pair.Key.InternalName);
            w.Write((int)pair.Key.Type);
            switch (pair.Key.Type)
            {
                case SFEditorVariableType.Bool:
                    w.Write((bool)pair.Value);
                    break;
                case SFEditorVariableType.Color:
                    Color c = (Color)pair.Value;
                    w.Write(c.r);
                    w.Write(c.g);
                    w.Write(c.b);
                    w.Write(c.a);
                    break;
                case SFEditorVariableType.Rectangle:
                    Rect rect = (Rect)pair.Value;
                    w.Write(rect.min.x);
                    w.Write(rect.min.y);
                    w.Write(rect.width);
                    w.Write(rect.height);
                    break;
                case SFEditorVariableType.Reference:
                    GameObject target = pair.Value as GameObject;
                    SFEditorObject owner = target != null ? target.GetComponentInParent<SFEditorObject>() : null;
                    w.Write(owner != null ? all.IndexOf(owner.transform) : -1);
                    w.Write(owner != null ? RelativePath(target.transform, owner.transform) : string.Empty);
                    break;
                default:
                    w.Write(System.Convert.ToSingle(pair.Value));
                    break;
            }
        }
    }

    private static string RelativePath(Transform t, Transform root)
    {
        string path = string.Empty;
        for (; t != root; t = t.parent)
        {
            path = path.Length == 0 ? t.gameObject.name : t.gameObject.name + "/" + path;
        }
        return path;
    }

    private void ReadLevel(BinaryReader r)
    {
        if (r.BaseStream.Position >= r.BaseStream.Length) return;
        r.ReadInt32();
        Vector3 cameraPos = ReadVector(r);
        if (EditorCamera != null) EditorCamera.transform.position = cameraPos;

        var all = new List<Transform>();
        var refs = new List<PendingReference>();
        ReadObjects(r, LevelRoot, all, refs);
        ResolveReferences(refs, all);
    }

    private void ReadObjects(BinaryReader r, Transform parent, List<Transform> all, List<PendingReference> refs)
    {
        int count = r.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            ReadObject(r, parent, all, refs);
        }
    }

    /// <summary>
    /// Makes the object from its prefab (a new object for a shape), then restores what WriteObject saved.
    /// An object whose prefab is missing is read past and left out.
    /// </summary>
    private Transform ReadObject(BinaryReader r, Transform parent, List<Transform> all, List<PendingReference> refs)
    {
        string name = r.ReadString();
        Vector3 position = ReadVector(r);
        Vector3 euler = ReadVector(r);
        Vector3 scale = ReadVector(r);
        var components = new string[r.ReadInt32()];
        for (int i = 0; i < components.Length; i++)
        {
            components[i] = r.ReadString();
        }
        var path = new SFMoverPoint[r.ReadInt32()];
        for (int i = 0; i < path.Length; i++)
        {
            path[i] = new SFMoverPoint { Pos = ReadVector(r), WaitTime = r.ReadSingle() };
        }

        bool hasSpline = r.ReadBoolean();
        int material = -1;
        bool fill = true;
        float uScale = 1f, vScale = 1f;
        var renderPoints = new List<SFSplineRenderPoint>();
        var splinePoints = new List<SFSplinePoint>();
        if (hasSpline)
        {
            material = r.ReadInt32();
            fill = r.ReadBoolean();
            uScale = r.ReadSingle();
            vScale = r.ReadSingle();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var renderPoint = new SFSplineRenderPoint { Pos = ReadVector(r), Normal = ReadVector(r), Segment = i };
                var point = new SFSplinePoint(renderPoint.Pos, Vector3.zero, Vector3.zero, true);
                point.Styles = new bool[r.ReadInt32()];
                for (int k = 0; k < point.Styles.Length; k++)
                {
                    point.Styles[k] = r.ReadBoolean();
                }
                renderPoints.Add(renderPoint);
                splinePoints.Add(point);
            }
        }

        GameObject prefab = FindPrefab(name);
        GameObject go = prefab != null ? Instantiate(prefab) : hasSpline ? new GameObject() : null;
        Transform t = go != null ? go.transform : null;
        SFEditorObject eo = null;
        if (go != null)
        {
            go.name = name;
            go.SetActive(true);
            t.SetParent(parent, false);
            t.localPosition = position;
            t.localRotation = Quaternion.Euler(euler);
            t.localScale = scale;

            eo = go.GetComponent<SFEditorObject>();
            if (eo == null) eo = go.AddComponent<SFEditorObject>();
            foreach (string component in components)
            {
                eo.AddComponent(component);
            }
            SFMover mover = go.GetComponent<SFMover>();
            if (mover != null && path.Length > 0) mover.Points = path;
            if (renderPoints.Count > 0) BuildShape(go, renderPoints, splinePoints, material, fill, uScale, vScale);
            eo.InitializeVariables();
        }
        all.Add(t);

        ReadVariables(r, eo, refs);
        ReadObjects(r, t != null ? t : parent, all, refs);
        return t;
    }

    private GameObject FindPrefab(string name)
    {
        GameObject prefab = PrefabSpace.Prefabs != null ? PrefabSpace.GetPrefabByName(name) : null;
        if (prefab == null && PrefabSpace.GooStart != null && PrefabSpace.GooStart.gameObject.name == name) prefab = PrefabSpace.GooStart.gameObject;
        return prefab;
    }

    private void BuildShape(GameObject go, List<SFSplineRenderPoint> renderPoints, List<SFSplinePoint> points, int material, bool fill, float uScale, float vScale)
    {
        SFSpline spline = go.GetComponent<SFSpline>();
        if (spline == null)
        {
            spline = go.AddComponent<SFSpline>();
            spline.FillMaterial = FingerPainter.FillMaterial;
        }
        if (spline.Styles == null) spline.Styles = FindObjectOfType<SFSplineStyles>();
        Material[] materials = SelectionGizmo.MaterialSelector.Materials;
        if (material >= 0 && material < materials.Length) spline.FillMaterial = materials[material];
        spline.Fill = fill;
        spline.FillUScale = uScale;
        spline.FillVScale = vScale;
        // With as many points as render points, BuildMesh keeps these points and their styles.
        spline.Points = points.ToArray();
        spline.BuildMesh(renderPoints);
    }

    private void ReadVariables(BinaryReader r, SFEditorObject eo, List<PendingReference> refs)
    {
        int count = r.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string name = r.ReadString();
            var type = (SFEditorVariableType)r.ReadInt32();
            object value = null;
            int index = -1;
            string path = null;
            switch (type)
            {
                case SFEditorVariableType.Bool:
                    value = r.ReadBoolean();
                    break;
                case SFEditorVariableType.Color:
                    value = new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    break;
                case SFEditorVariableType.Rectangle:
                    value = new Rect(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                    break;
                case SFEditorVariableType.Reference:
                    index = r.ReadInt32();
                    path = r.ReadString();
                    break;
                default:
                    value = r.ReadSingle();
                    break;
            }
            if (eo == null) continue;

            // Names can repeat (two "Color" rows), so the row at the same place is preferred.
            List<SFEditorVariable> variables = eo.EditorVariables;
            SFEditorVariable variable = i < variables.Count && variables[i].InternalName == name ? variables[i] : variables.Find(v => v.InternalName == name && v.Type == type);
            if (variable == null || variable.Type != type) continue;
            if (type == SFEditorVariableType.Reference)
            {
                refs.Add(new PendingReference { Variable = variable, Index = index, Path = path });
                continue;
            }
            try
            {
                variable.SetValueMethod(value);
            }
            catch (System.Exception e)
            {
                SFDebug.LogError("cannot set " + name + " of " + eo.name + ": " + e.Message);
            }
        }
    }

    /// <summary>
    /// References are set once all objects exist, as a target may come later in the file.
    /// </summary>
    private static void ResolveReferences(List<PendingReference> refs, List<Transform> all)
    {
        foreach (PendingReference reference in refs)
        {
            Transform owner = reference.Index >= 0 && reference.Index < all.Count ? all[reference.Index] : null;
            Transform target = owner == null ? null : reference.Path.Length == 0 ? owner : owner.Find(reference.Path);
            if (target != null) reference.Variable.SetValueMethod(target.gameObject);
        }
    }
    #endregion
}
