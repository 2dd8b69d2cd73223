/*
 * Builds the level editor's scene entirely from code and wires each control to its handler. Build
 * makes the camera, spline styles, fader and music, and then calls Dialogs, Editor and Lobby in
 * that order. The order matters because later steps look up earlier objects with FindObjectOfType:
 * Editor needs the resize, colour and number dialogs, and Lobby needs the editor plus the
 * properties and sorting dialogs. Most objects come from the Add and Btn helpers, while toggles
 * come from Tgl and Group. Panels and row templates are built and then switched off, so that each
 * script can show them when it needs them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Blocks;

/// <summary>
/// The "editor" scene: the level editor's lobby, editor, gizmos, prefab space and dialogs. Each UI
/// control calls the handler its script names; panels and templates are named as the scripts find them.
/// </summary>
public static class EditorScene
{
    public static void Build()
    {
        // Runs before anything else is created; GamePrefab later calls LevelScene again to build
        // the play-mode game.
        LevelScene.RegisterResources();
        var camera = new GameObject("EditorCamera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        // The camera keeps its default forward direction along +z, so from z = -20 it looks at the
        // level, which lies on z = 0.
        camera.transform.position = new Vector3(0f, 0f, -20f);
        camera.gameObject.AddComponent<SFOpenGlRenderer>();

        var styles = new GameObject("SplineStyles").AddComponent<SFSplineStyles>();
        // Style 0 is grass, with separate left and right edge materials; style 1 is rock, with
        // only a middle material and sorting order 2.
        styles.Styles = new[]
        {
            new SFSplineStyle { MidMaterial = Mat("Grass"), LeftMaterial = Mat("GrassLeft"), RightMaterial = Mat("GrassRight") },
            new SFSplineStyle { MidMaterial = Mat("Rock"), SortingOrder = 2 }
        };

        // The fader carries an Image and a CanvasGroup on its own object and has a "Loading" text
        // as its child.
        var fader = new GameObject("ScreenFader").AddComponent<SFScreenFader>();
        fader.gameObject.AddComponent<Image>();
        fader.gameObject.AddComponent<CanvasGroup>();
        Add<Text>("Loading", fader.transform);

        var music = new GameObject("EditorMusic").AddComponent<SFEditorMusic>();
        music.gameObject.AddComponent<AudioSource>();
        // There are three clips, the same number as the Music1 to Music3 toggles in the level
        // properties dialog.
        music.MusicClips = new[] { new AudioClip { name = "Theme1" }, new AudioClip { name = "Theme2" }, new AudioClip { name = "Theme3" } };

        // Dialogs must come first, because Editor and Lobby find their dialogs with
        // FindObjectOfType, which only sees objects that already exist.
        Dialogs();
        var editor = Editor(camera, music);
        Lobby(editor);
        // This must run last: only canvases made through Canvas carry a CanvasScaler, so these are
        // LobbyCanvas and EditorUI, and both exist only after Lobby and Editor have run.
        Object.FindObjectOfType<SFResizeDialog>().CanvasScalers = Object.FindObjectsOfType<CanvasScaler>();
    }

    #region Lobby
    private static void Lobby(SFGooEditor editor)
    {
        // The lobby and the editor hold references to each other, and both links are set here.
        var lobby = new GameObject("Lobby").AddComponent<SFEditorLobby>();
        editor.EditorLobby = lobby;
        lobby.GooEditor = editor;
        // Both dialogs were created by Dialogs in Build, and their root objects are still active,
        // so FindObjectOfType can find them.
        lobby.PropertiesDialog = Object.FindObjectOfType<SFLevelPropertiesDialog>();
        lobby.SortingDialog = Object.FindObjectOfType<SFEditorSortingDialog>();
        var canvas = Canvas("LobbyCanvas", lobby.transform);

        // The Local tab starts on. Its isOn is set before its handler is attached, so
        // OnLocalButtonChanged is not called at startup.
        lobby.LocalLevelsButton = Tgl("LocalTab", canvas, lobby.OnLocalButtonChanged, true);
        var downloaded = Tgl("DownloadedTab", canvas, lobby.OnDownloadedButtonChanged);
        lobby.RemoteLevelsButton = Tgl("RemoteTab", canvas, lobby.OnRemoteButtonChanged);
        // Clicking Remote calls OnRemoteButtonChanged(true). The group listener then turns Local
        // off, which calls OnLocalButtonChanged(false), so each handler sees both the switch on
        // and the switch off.
        Group(lobby.LocalLevelsButton, downloaded, lobby.RemoteLevelsButton);

        lobby.ScrollRect = Add<ScrollRect>("LevelList", canvas);
        lobby.ScrollRect.content = Add<RectTransform>("Content", lobby.ScrollRect.transform);
        // This is the template for one level row. It is a toggle with no handler of its own,
        // holding an SFToggleable, a name text and three images; the lobby keeps it as
        // LevelInfoTemplate.
        var row = Tgl("LevelInfo", lobby.ScrollRect.content, null);
        row.gameObject.AddComponent<SFToggleable>();
        Add<Text>("Name", row.transform);
        Add<Image>("Downloaded", row.transform);
        Add<Image>("RatingImage", row.transform);
        Add<Image>("DifficultyImage", row.transform);
        lobby.LevelInfoTemplate = row.gameObject;
        // The two arrow images sit directly on the canvas, not inside the scroll view, so
        // scrolling the list does not move them.
        lobby.ScrollUpArrow = Add<Image>("ScrollUp", canvas);
        lobby.ScrollDownArrow = Add<Image>("ScrollDown", canvas);

        // Every per-level text and button is a child of Details, so showing or hiding
        // DetailsParent toggles the whole panel at once.
        var details = Add<RectTransform>("Details", canvas);
        lobby.DetailsParent = details.gameObject;
        lobby.LevelNameText = Add<Text>("LevelName", details);
        lobby.LevelDescText = Add<Text>("LevelDesc", details);
        lobby.AuthorText = Add<Text>("Author", details);
        lobby.ThumbnailImage = Add<Image>("Thumbnail", details);
        lobby.StatusText = Add<Text>("Status", details);
        lobby.DownloadButton = Btn("Download", details, lobby.OnDownloadButtonClicked);
        lobby.UploadButton = Btn("Upload", details, lobby.OnUploadButtonClicked);
        lobby.PropsButton = Btn("Props", details, null);
        lobby.PlayButton = Btn("Play", details, lobby.OnPlayButtonClicked);
        lobby.EditButton = Btn("Edit", details, lobby.OnEditButtonClicked);
        lobby.DeleteButton = Btn("Delete", details, lobby.OnDeleteButtonClicked);
        // Its label reads in the player's language: its key is set before it is enabled, as the scene holds it.
        var label = lobby.DeleteButton.transform.GetChild(0).gameObject;
        label.SetActive(false);
        label.AddComponent<LocalizationEditor.LELocalize>().Key = LocalizationEditor.LEKeys.editor_btn_delete;
        label.SetActive(true);
        lobby.RateButton = Btn("Rate", details, lobby.OnRateButtonClicked);
        lobby.RemoveButton = Btn("Remove", details, lobby.OnRemoveButtonClicked);

        lobby.NewLevelButton = Btn("New", canvas, lobby.OnNewButtonClicked);
        lobby.SortButton = Btn("Sort", canvas, lobby.OnSortButtonClicked);
        Btn("Exit", canvas, lobby.OnExitButtonClicked);
        lobby.UserNamePanel = Add<RectTransform>("UserNamePanel", canvas).gameObject;
        lobby.UserNameText = Add<Text>("UserName", lobby.UserNamePanel.transform);
        // The ChangeName button is a child of UserNamePanel, so it appears and disappears together
        // with the panel.
        Btn("ChangeName", lobby.UserNamePanel.transform, lobby.OnChangeNameButtonClicked);
        // The page text and the Prev and Next buttons share the Paging object, which the lobby
        // keeps as PagingControls.
        lobby.PagingControls = Add<RectTransform>("Paging", canvas).gameObject;
        lobby.PageText = Add<Text>("Page", lobby.PagingControls.transform);
        Btn("Prev", lobby.PagingControls.transform, lobby.OnPrevPageButtonClicked);
        Btn("Next", lobby.PagingControls.transform, lobby.OnNextPageButtonClicked);
    }
    #endregion

    #region Editor
    private static SFGooEditor Editor(Camera camera, SFEditorMusic music)
    {
        var editor = new GameObject("GooEditor").AddComponent<SFGooEditor>();
        var root = editor.transform;
        editor.EditorCamera = camera;
        editor.Music = music;
        // The material is a new PhysicsMaterial2D with default friction and bounciness; only its
        // name is set here.
        editor.SlipperyMaterial = new PhysicsMaterial2D { name = "Slippery" };
        // Level is an empty holder under the editor's root, separate from the EditorUI canvas.
        editor.Level = Add<Transform>("Level", root);
        var ui = Canvas("EditorUI", root);
        editor.EditorUI = ui.gameObject;

        editor.TopButtons = Add<RectTransform>("TopButtons", ui);
        var save = Btn("Save", editor.TopButtons, editor.OnSaveButtonClicked);
        // The first Text found under the Save button is kept, so the editor can change the
        // button's label later.
        editor.SaveText = save.GetComponentInChildren<Text>();
        Btn("Lobby", editor.TopButtons, editor.OnLobbyButtonClicked);
        Btn("Play", editor.TopButtons, editor.OnPlayButtonClicked);
        Btn("PlayFromHere", editor.TopButtons, editor.OnPlayFromHereButtonClicked);
        Btn("Properties", editor.TopButtons, editor.OnLevelPropertiesButtonClicked);
        Btn("Outlines", editor.TopButtons, editor.OnOutlinesButtonClicked);
        // The resize dialog already exists because Build ran Dialogs first; without it, this
        // lookup would return null and the UIScale button would get no handler.
        var resize = Object.FindObjectOfType<SFResizeDialog>();
        Btn("UIScale", editor.TopButtons, resize.OnUIScaleButtonClicked);

        editor.CreateToolbar = Add<RectTransform>("CreateToolbar", ui);
        Btn("CreateShape", editor.CreateToolbar, editor.OnCreateShapeButtonClicked);

        // Unlike the other toolbars, the play toolbar is placed under the editor's root rather
        // than the EditorUI canvas. It starts hidden.
        editor.PlayToolbar = Add<RectTransform>("PlayToolbar", root);
        Btn("Stop", editor.PlayToolbar, editor.OnStopButtonClicked);
        editor.PlayToolbar.gameObject.SetActive(false);

        // SelectionGizmo must run before FingerPainter, because the painter takes its fill from
        // the gizmo's material selector.
        editor.SelectionGizmo = SelectionGizmo(root, ui);
        editor.FingerPainter = FingerPainter(editor, ui);
        editor.OutlinePainter = OutlinePainter(editor, ui);

        // The animator tool's buttons go to the tool itself rather than the editor. The tool
        // starts switched off.
        editor.AnimatorTool = Add<SFAnimatorTool>("AnimatorTool", ui);
        Btn("AddPoint", editor.AnimatorTool.transform, editor.AnimatorTool.OnAddPointButtonClicked);
        Btn("RemovePoint", editor.AnimatorTool.transform, editor.AnimatorTool.OnRemovePointButtonClicked);
        Btn("Done", editor.AnimatorTool.transform, editor.AnimatorTool.OnDoneButtonClicked);
        editor.AnimatorTool.gameObject.SetActive(false);

        editor.PrefabSpace = PrefabSpace(root);
        editor.GamePrefab = GamePrefab();
        return editor;
    }

    /// <summary>
    /// The selection panel with its row templates (kept inactive, rows are cloned next to them), the lock,
    /// scale and snap toggles, the component list and the fill material picker; and the gizmos.
    /// </summary>
    private static SFSelectionGizmo SelectionGizmo(Transform root, Transform ui)
    {
        // The scale gizmo stays active, while the rect and radius gizmos start switched off.
        var gizmo = Add<SFSelectionGizmo>("SelectionGizmo", root);
        gizmo.RectGizmo = Add<SFRectGizmo>("RectGizmo", root);
        gizmo.ScaleGizmo = Add<SFScaleGizmo>("ScaleGizmo", root);
        gizmo.RadiusGizmo = Add<SFRadiusGizmo>("RadiusGizmo", root);
        gizmo.RectGizmo.gameObject.SetActive(false);
        gizmo.RadiusGizmo.gameObject.SetActive(false);

        var panel = Add<RectTransform>("SelectionPanel", ui);
        gizmo.Toolbar = panel;
        gizmo.DepthText = Add<Text>("Depth", panel);
        gizmo.NameText = Add<Text>("Name", panel);
        // LockX and LockY start on and get no handler; the gizmo presumably reads their state when
        // it needs it.
        gizmo.LockXToggle = Tgl("LockX", panel, null, true);
        gizmo.LockYToggle = Tgl("LockY", panel, null, true);
        // Scale starts off and reports its changes through OnScaleToggleChanged. Snap starts on,
        // but nothing stores a reference to it.
        gizmo.ScaleToggle = Tgl("Scale", panel, gizmo.OnScaleToggleChanged);
        Tgl("Snap", panel, gizmo.OnSnapToggleChanged, true);
        Btn("AddComponent", panel, gizmo.OnAddComponentButtonClicked);
        gizmo.RemoveComponentButton = Btn("RemoveComponent", panel, gizmo.OnRemoveComponentButtonClicked);
        gizmo.ComponentPanel = Add<RectTransform>("ComponentPanel", panel);
        // The component button template is hidden, and so is the panel holding it, until it is
        // needed.
        gizmo.ComponentButtonTemplate = Btn("ComponentButton", gizmo.ComponentPanel, null);
        gizmo.ComponentButtonTemplate.gameObject.SetActive(false);
        gizmo.ComponentPanel.gameObject.SetActive(false);

        // The Variables scroll view holds one hidden template for each kind of row: separator,
        // action, bool, rect, float and colour.
        gizmo.ScrollPanel = Add<ScrollRect>("Variables", panel);
        var rows = Add<RectTransform>("Content", gizmo.ScrollPanel.transform);
        gizmo.ScrollPanel.content = rows;
        gizmo.SeparatorTemplate = Add<RectTransform>("Separator", rows);
        Add<Text>("Text", gizmo.SeparatorTemplate);
        gizmo.ActionButtonTemplate = Btn("Action", rows, null);
        gizmo.ToggleButtonTemplate = Tgl("Bool", rows, null);
        // The toggle's transform is cast to RectTransform; the cast works only if Add gives the
        // toggle's object a RectTransform, and throws otherwise.
        gizmo.RectTemplate = (RectTransform)Tgl("Rect", rows, null).transform;
        gizmo.FloatSliderTemplate = Add<RectTransform>("Float", rows);
        Add<Image>("Background", gizmo.FloatSliderTemplate);
        Add<Text>("Name", gizmo.FloatSliderTemplate);
        // The Number text gets an EventTrigger, so pointer events on the number can be handled
        // even though a Text has no click event of its own.
        Add<Text>("Number", gizmo.FloatSliderTemplate).gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        Add<Slider>("Slider", gizmo.FloatSliderTemplate);
        gizmo.ColorTemplate = Add<RectTransform>("Color", rows);
        // The colour swatch is an Image with a Button on the same object, so clicking the swatch
        // is itself the button press.
        Add<Image>("ColorButton", gizmo.ColorTemplate).gameObject.AddComponent<Button>();
        Add<Text>("NameText", gizmo.ColorTemplate);
        // All six templates are switched off together. Visible rows are copies of these templates,
        // and the originals never appear in the list.
        foreach (Transform template in new Transform[] { gizmo.SeparatorTemplate, gizmo.ActionButtonTemplate.transform, gizmo.ToggleButtonTemplate.transform, gizmo.RectTemplate, gizmo.FloatSliderTemplate, gizmo.ColorTemplate })
        {
            template.gameObject.SetActive(false);
        }

        var selector = Add<SFMaterialSelector>("MaterialSelector", panel);
        gizmo.MaterialSelector = selector;
        // Earth is at index 0, so it also becomes the finger painter's default fill.
        selector.Materials = new[] { Mat("Earth"), Mat("Stone"), Mat("Ice") };
        // The Selected button gets its own Image, which the selector keeps as SelectedImage to
        // show the current material.
        selector.SelectedImage = Btn("Selected", selector.transform, selector.OnSelectedButtonClicked).gameObject.AddComponent<Image>();
        selector.Panel = Add<RectTransform>("Materials", selector.transform);
        selector.MaterialButtonTemplate = Btn("Material", selector.Panel, null);
        selector.MaterialButtonTemplate.gameObject.AddComponent<Image>();
        // The list of material buttons starts closed.
        selector.Panel.gameObject.SetActive(false);

        // The colour and number dialogs are looked up before they are switched off, because
        // FindObjectOfType skips inactive objects. The gizmo keeps these references so it can open
        // the dialogs later.
        gizmo.ColorDialog = Object.FindObjectOfType<SFColorDialog>();
        gizmo.NumberDialog = Object.FindObjectOfType<SFNumberDialog>();
        gizmo.ColorDialog.gameObject.SetActive(false);
        gizmo.NumberDialog.gameObject.SetActive(false);
        // The whole selection panel starts hidden, together with everything built under it.
        panel.gameObject.SetActive(false);
        return gizmo;
    }

    /// <summary>
    /// The painter's mask is 512 pixels at 100 a unit, scaled by 10: the 51.2 units it covers match the
    /// traced outline's 10 pixels a unit.
    /// </summary>
    private static SFFingerPainter FingerPainter(SFGooEditor editor, Transform ui)
    {
        var painter = new GameObject("FingerPainter").AddComponent<SFFingerPainter>();
        painter.transform.SetParent(editor.transform, false);
        // The scale is 10 on x and y and 1 on z, so the painter's flat content grows tenfold
        // without changing its depth.
        painter.transform.localScale = new Vector3(10f, 10f, 1f);
        // This takes Materials[0] (Earth) from the selector built in SelectionGizmo, which is why
        // that method runs first in Editor.
        painter.FillMaterial = editor.SelectionGizmo.MaterialSelector.Materials[0];

        editor.ShapeToolbar = Add<RectTransform>("ShapeToolbar", ui);
        var bar = editor.ShapeToolbar;
        // Pen starts on. Selecting Box calls OnBoxSelected(true), and then the group turns Pen
        // off, which calls OnPenSelected(false).
        var pen = Tgl("Pen", bar, painter.OnPenSelected, true);
        var box = Tgl("Box", bar, painter.OnBoxSelected);
        var circle = Tgl("Circle", bar, painter.OnCircleSelected);
        var eraser = Tgl("Eraser", bar, painter.OnEraserSelected);
        Group(pen, box, circle, eraser);
        // The bevel slider keeps the default minimum of 0, with its maximum raised to 30.
        painter.BevelSlider = Add<Slider>("Bevel", bar);
        painter.BevelSlider.maxValue = 30f;
        Add<Text>("Value", painter.BevelSlider.transform);
        // The bevel handler is attached after the maximum is set, so changing the range does not
        // call OnBevelChanged.
        painter.BevelSlider.onValueChanged.AddListener(painter.OnBevelChanged);
        painter.TipPenText = Add<Text>("TipPen", bar);
        painter.TipRectText = Add<Text>("TipRect", bar);
        painter.TipEraserText = Add<Text>("TipEraser", bar);
        Btn("Accept", bar, editor.OnShapeAcceptButtonClicked);
        Btn("Cancel", bar, editor.OnShapeCancelButtonClicked);
        // Both the toolbar and the painter start hidden until a shape is being drawn.
        bar.gameObject.SetActive(false);
        painter.gameObject.SetActive(false);
        return painter;
    }

    private static SFOutlinePainter OutlinePainter(SFGooEditor editor, Transform ui)
    {
        editor.OutlineToolbar = Add<RectTransform>("OutlineToolbar", ui);
        // The painter is a child of its own toolbar, so hiding the toolbar also hides the painter.
        var painter = Add<SFOutlinePainter>("OutlinePainter", editor.OutlineToolbar);
        painter.OutlinesPanel = Add<ScrollRect>("Styles", editor.OutlineToolbar);
        painter.OutlinesPanel.content = Add<RectTransform>("Content", painter.OutlinesPanel.transform);
        // Each outline style row is built from this template: a toggle with no handler and a
        // texture image inside it.
        painter.StyleTemplate = Add<RectTransform>("Style", painter.OutlinesPanel.content);
        var toggle = Tgl("ToggleButton", painter.StyleTemplate, null);
        Add<Image>("TextureImage", toggle.transform);
        Btn("ClearStyle", editor.OutlineToolbar, painter.OnClearStyleClicked);
        Btn("FillStyle", editor.OutlineToolbar, painter.OnFillStyleClicked);
        // Done is handled by the editor rather than the painter, because the editor is what leaves
        // the tool.
        Btn("Done", editor.OutlineToolbar, editor.OnToolDoneButtonClicked);
        painter.gameObject.SetActive(false);
        editor.OutlineToolbar.gameObject.SetActive(false);
        return painter;
    }

    /// <summary>
    /// Two categories of props in a column, seen by the prefab camera in the right 30% of the screen; the
    /// goo's start stands beside them.
    /// </summary>
    private static SFPrefabSpace PrefabSpace(Transform root)
    {
        var space = Add<SFPrefabSpace>("PrefabSpace", root);
        // Far from the edited level.
        space.transform.position = new Vector3(1000f, 0f, 0f);
        space.PrefabCamera = Add<Camera>("PrefabCamera", space.transform);
        space.PrefabCamera.rect = new Rect(0.7f, 0f, 0.3f, 1f);
        // The camera is placed 18 units in front of the prop space and keeps its default forward
        // direction along +z.
        space.PrefabCamera.transform.localPosition = new Vector3(0f, 0f, -18f);
        // The Back button starts hidden.
        space.BackButton = Btn("Back", space.transform, space.OnBackButtonClicked);
        space.BackButton.gameObject.SetActive(false);

        // Prop sets a local position, so the goo's start ends up at world x 990, which is 10 units
        // left of the space's origin at 1000.
        var start = Prop("GooStart", space.transform, new Vector3(-10f, 0f, 0f), 1f, 1f);
        space.GooStart = start.AddComponent<SFGooStart>();

        // Categories sit 5 units above and below the space's centre. A prop placed at (-2, 2) in
        // Objects ends up at world (998, 7).
        var objects = Category("Objects", space.transform, new Vector3(0f, 5f, 0f));
        var platform = Prop("MovingPlatform", objects, new Vector3(-2f, 2f, 0f), 2f, 1f);
        platform.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
        // Disabled, as the editor keeps movers while editing; a placed copy starts its path on Play.
        platform.AddComponent<SFMover>().enabled = false;
        // Block is given width 0, so it gets no sprite; instead it gets a 2-by-2 quad mesh, with a
        // 1-by-1 Decal sprite as its child.
        var block = Prop("Block", objects, new Vector3(2f, 2f, 0f), 0f, 0f);
        Prop("Decal", block.transform, Vector3.zero, 1f, 1f);
        block.AddComponent<MeshFilter>().sharedMesh = Quad(2f);
        block.AddComponent<MeshRenderer>().sharedMaterial = Mat("Block");
        // This sets the colour on the Block material that was just assigned, the shared material
        // of the renderer.
        block.GetComponent<MeshRenderer>().sharedMaterial.color = Color.white;
        block.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        var spikes = Prop("Spikes", objects, new Vector3(-2f, -2f, 0f), 2f, 1f);
        // The spikes are a trigger, so the goo passes into them instead of bouncing off, and
        // SFTrap handles the contact.
        spikes.AddComponent<BoxCollider2D>().isTrigger = true;
        spikes.AddComponent<SFTrap>();
        var end = Prop("LevelEnd", objects, new Vector3(2f, -2f, 0f), 1f, 2f);
        end.AddComponent<BoxCollider2D>().isTrigger = true;
        end.AddComponent<SFLevelEnd>();

        var effects = Category("Effects", space.transform, new Vector3(0f, -5f, 0f));
        var lamp = Prop("Lamp", effects, new Vector3(-2f, 2f, 0f), 1f, 2f);
        Add<Light>("Light", lamp.transform);
        var field = Prop("ForceField", effects, new Vector3(2f, 2f, 0f), 2f, 2f);
        field.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
        // The force field pushes with a magnitude of 5 through a 2-by-2 collider that matches its
        // sprite.
        field.AddComponent<AreaEffector2D>().forceMagnitude = 5f;
        return space;
    }

    private static Transform Category(string name, Transform space, Vector3 position)
    {
        // Each category gets an 8-by-8 canvas child and a Prefabs holder. Its props go under
        // Prefabs, because this method returns that holder, not the category.
        var category = Add<SFPrefabCategory>(name, space);
        category.transform.localPosition = position;
        Add<Canvas>("Canvas", category.transform).GetComponent<RectTransform>().sizeDelta = new Vector2(8f, 8f);
        return Add<Transform>("Prefabs", category.transform);
    }

    /// <summary>
    /// A prop with a sprite of the given size (none for 0): the prefab space picks props by their sprites,
    /// and needs a material on them.
    /// </summary>
    private static GameObject Prop(string name, Transform parent, Vector3 position, float width, float height)
    {
        var go = Add<Transform>(name, parent).gameObject;
        go.transform.localPosition = position;
        // Any width of zero or less, not just exactly zero, returns the bare object with no
        // renderer.
        if (width <= 0f) return go;
        var sprite = go.AddComponent<SpriteRenderer>();
        // The rect is measured in pixels, and Sprite.Create defaults to 100 pixels per unit. A
        // 2-by-1 platform gives a 200-by-100 rect, which is 2 by 1 units, with its pivot at the
        // centre.
        sprite.sprite = Sprite.Create(new Texture2D(1, 1, TextureFormat.ARGB32, false), new Rect(0f, 0f, width * 100f, height * 100f), new Vector2(0.5f, 0.5f));
        sprite.sharedMaterial = Mat("Sprite");
        return go;
    }

    private static Mesh Quad(float size)
    {
        // For a size of 2, h is 1, so the corners sit at ±1 and the square is centred on the
        // object.
        float h = size * 0.5f;
        var mesh = new Mesh { vertices = new[] { new Vector3(-h, -h), new Vector3(-h, h), new Vector3(h, h), new Vector3(h, -h) } };
        // The two triangles, 0-1-2 and 0-2-3, split the square along its diagonal from corner 0 to
        // corner 2.
        mesh.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
        // Bounds are recalculated because the vertices were assigned directly.
        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>
    /// What a play of the edited level runs, inactive until PlayGame copies it: the level's goo, HUD and
    /// camera, with a retry in the pause menu.
    /// </summary>
    private static GameObject GamePrefab()
    {
        var game = new GameObject("Game");
        // The game is built under the Game object, and the HUD that LevelScene.Game returns is
        // where the retry button goes.
        var hud = LevelScene.Game(game.transform).HUD;
        LevelScene.Button("RetryButton", hud.PauseMenu.transform, 640f, 100f, hud.OnRetryButtonClicked);
        game.SetActive(false);
        return game;
    }
    #endregion

    #region Dialogs
    /// <summary>The game's message box, in "main" too.</summary>
    public static void MessageBox()
    {
        var box = new GameObject("MessageBox").AddComponent<SFEditorMessageBox>();
        box.MessageBoxCanvas = Add<Canvas>("Canvas", box.transform);
        box.MessageText = Add<Text>("Message", box.MessageBoxCanvas.transform);
        box.OkCancelButtons = Add<RectTransform>("OkCancel", box.MessageBoxCanvas.transform);
        // Ok and Cancel share one handler; the handler receives true for Ok and false for Cancel.
        box.OkButton = Btn("Ok", box.OkCancelButtons, () => box.OnOkButtonClicked(true));
        box.CancelButton = Btn("Cancel", box.OkCancelButtons, () => box.OnOkButtonClicked(false));
        box.YesNoCancelButtons = Add<RectTransform>("YesNoCancel", box.MessageBoxCanvas.transform);
        for (int i = 0; i < 3; i++)
        {
            // Each button needs its own copy of i. The loop variable is shared across iterations,
            // so without the copy every lambda would read 3 once the loop ends. With it, Yes
            // passes 0, No passes 1 and Cancel passes 2.
            int answer = i;
            Btn(new[] { "Yes", "No", "Cancel" }[i], box.YesNoCancelButtons, () => box.OnYesButtonClicked(answer));
        }
        // Only the canvas is hidden; the MessageBox object stays active, so lookups can still find
        // it.
        box.MessageBoxCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// The dialogs the scripts find with FindObjectOfType stay active; what they show and hide is a child.
    /// </summary>
    private static void Dialogs()
    {
        MessageBox();

        // Like the other dialogs below, this one keeps its root active and hides only its canvas.
        var name = new GameObject("UserNameDialog").AddComponent<SFEditorUserNameDialog>();
        name.UiCanvas = Add<Canvas>("Canvas", name.transform);
        name.UserNameField = Add<InputField>("UserName", name.UiCanvas.transform);
        OkCancel(name.UiCanvas.transform, name.OnOkButtonClicked);
        name.UiCanvas.gameObject.SetActive(false);

        var rate = new GameObject("RateDialog").AddComponent<SFRateDialog>();
        rate.MainCanvas = Add<Canvas>("Canvas", rate.transform);
        rate.TitleText = Add<Text>("Title", rate.MainCanvas.transform);
        // Each row has five toggles, named Star1 to Star5 and Skull1 to Skull5.
        rate.StarToggles = Toggleables("Star", rate.MainCanvas.transform);
        rate.SkullToggles = Toggleables("Skull", rate.MainCanvas.transform);
        // The answer is inverted here: Ok calls OnClose(false) and Cancel calls OnClose(true).
        OkCancel(rate.MainCanvas.transform, ok => rate.OnClose(!ok));
        rate.MainCanvas.gameObject.SetActive(false);

        var sorting = new GameObject("SortingDialog").AddComponent<SFEditorSortingDialog>();
        sorting.UiCanvas = Add<Canvas>("Canvas", sorting.transform);
        sorting.LevelNameInputField = Add<InputField>("LevelName", sorting.UiCanvas.transform);
        sorting.AuthorInputField = Add<InputField>("Author", sorting.UiCanvas.transform);
        Btn("ClearName", sorting.UiCanvas.transform, sorting.OnClearNameButtonClicked);
        Btn("ClearAuthor", sorting.UiCanvas.transform, sorting.OnClearAuthorButtonClicked);
        // All four sort toggles start off. The group then keeps at most one of them on.
        sorting.SortingToggles = new[] { "Newest", "Rating", "Difficulty", "Name" }.Select(s => Tgl(s, sorting.UiCanvas.transform, null)).ToArray();
        Group(sorting.SortingToggles);
        OkCancel(sorting.UiCanvas.transform, sorting.OnOkButtonClicked);
        sorting.UiCanvas.gameObject.SetActive(false);

        var resize = new GameObject("ResizeDialog").AddComponent<SFResizeDialog>();
        resize.UiCanvas = Add<Canvas>("Canvas", resize.transform);
        resize.SizeText = Add<Text>("Size", resize.UiCanvas.transform);
        Btn("Bigger", resize.UiCanvas.transform, () => resize.OnChangeSize(true));
        Btn("Smaller", resize.UiCanvas.transform, () => resize.OnChangeSize(false));
        Btn("Ok", resize.UiCanvas.transform, resize.OnOkButtonClicked);
        resize.UiCanvas.gameObject.SetActive(false);

        // The properties, colour and number dialogs have no separate canvas, so their fields and
        // buttons are direct children of the dialog object.
        var properties = new GameObject("LevelPropertiesDialog").AddComponent<SFLevelPropertiesDialog>();
        properties.NameField = Add<InputField>("Name", properties.transform);
        properties.DescriptionField = Add<InputField>("Description", properties.transform);
        // The three music toggles have no handlers and start off. The group keeps at most one of
        // them on.
        properties.MusicToggles = new[] { "Music1", "Music2", "Music3" }.Select(s => Tgl(s, properties.transform, null)).ToArray();
        Group(properties.MusicToggles);
        OkCancel(properties.transform, properties.OnOkButtonClicked);

        var color = new GameObject("ColorDialog").AddComponent<SFColorDialog>();
        color.HueSlider = Add<Slider>("Hue", color.transform);
        color.SaturationSlider = Add<Slider>("Saturation", color.transform);
        color.LightnessSlider = Add<Slider>("Lightness", color.transform);
        color.PreviewImage = Add<Image>("Preview", color.transform);
        OkCancel(color.transform, color.OnOkButtonClicked);

        var number = new GameObject("NumberDialog").AddComponent<SFNumberDialog>();
        number.ValueField = Add<InputField>("Value", number.transform);
        OkCancel(number.transform, number.OnOkButtonClicked);
    }

    private static void OkCancel(Transform parent, UnityAction<bool> answer)
    {
        // Both buttons call the same handler, which receives true for Ok and false for Cancel.
        Btn("Ok", parent, () => answer(true));
        Btn("Cancel", parent, () => answer(false));
    }

    /// <summary>Five rating toggles, each telling its index.</summary>
    private static SFToggleable[] Toggleables(string name, Transform parent)
    {
        var toggles = new SFToggleable[5];
        for (int i = 0; i < toggles.Length; i++)
        {
            // The loop index i gives the name suffix i + 1 and the Index i. The third toggle is
            // therefore named Star3 and has Index 2.
            toggles[i] = Tgl(name + (i + 1), parent, null).gameObject.AddComponent<SFToggleable>();
            toggles[i].Index = i;
        }
        return toggles;
    }
    #endregion

    #region Building blocks
    private static Transform Canvas(string name, Transform parent)
    {
        var canvas = Add<Canvas>(name, parent);
        // This scaler is what lets Build's last line hand the canvas to the resize dialog.
        canvas.gameObject.AddComponent<CanvasScaler>();
        return canvas.transform;
    }

    /// <summary>A toggle, on from the start when on is set (without telling its handler).</summary>
    private static Toggle Tgl(string name, Transform parent, UnityAction<bool> changed, bool on = false)
    {
        var toggle = Add<Toggle>(name, parent);
        // The toggle's label shows its own object name.
        Add<Text>("Text", toggle.transform).text = name;
        // The state is set before any listener is attached, which is why the initial value never
        // reaches the handler.
        toggle.isOn = on;
        // A null handler leaves the toggle with no listener; the group, if any, adds its own
        // listener afterwards.
        if (changed != null) toggle.onValueChanged.AddListener(changed);
        return toggle;
    }

    /// <summary>A toggle group: turning one on turns the others off.</summary>
    private static void Group(params Toggle[] toggles)
    {
        foreach (var toggle in toggles)
        {
            var on = toggle;
            // Each toggle gets a listener that holds the whole array and compares against its own
            // toggle.
            on.onValueChanged.AddListener(value =>
            {
                // Turning a toggle off does nothing here. Switching the others off calls these
                // same listeners with false, so they stop at this line and nothing loops.
                if (!value) return;
                foreach (var other in toggles)
                {
                    // Setting isOn raises the other toggle's onValueChanged, so that toggle's own
                    // handler sees false.
                    if (other != on) other.isOn = false;
                }
            });
        }
    }

    /// <summary>A material with a texture, as the style and material pickers show it.</summary>
    private static Material Mat(string name)
    {
        // Each call makes a new material with its own blank 64-by-64 texture, so the pickers have
        // a texture to show.
        return new Material((Shader)null) { name = name, mainTexture = new Texture2D(64, 64, TextureFormat.ARGB32, false) };
    }
    #endregion
}
