/*
 * Drives the level editor scene end to end with simulated taps, clicks, drags and server calls,
 * then checks the resulting objects, files, messages and requests. Reset comes first: it starts a
 * fresh session and hooks the log so that exceptions land in _errors. Level files and other
 * players' uploads are prepared next, and then Load opens the scene and keeps the lobby that Get
 * needs. UI is reached by slash paths, buttons are invoked directly, other controls get pointer
 * clicks, and OnScreen turns world points into mouse positions. Each test ends with NoErrors, so
 * any logged exception fails it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LocalizationEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Program;
using static Session;

public class EditorTests
{
    /// <summary>
    /// Exceptions logged since Reset, each with up to six stack lines that contain " in /", that
    /// is, frames with a file path; NoErrors fails on any entry.
    /// </summary>
    private readonly List<string> _errors = new List<string>();
    /// <summary>
    /// Set by Load and by the tests that load editor themselves; it must be read again after every
    /// editor scene load, since Get reaches the Lobby and GooEditor roots through it.
    /// </summary>
    private SFEditorLobby _lobby;

    /// <summary>A fresh engine and server stand-in; levels and server state can be set up before Load.</summary>
    private void Reset()
    {
        Session.Fresh();
        Scenes.Register();
        // Only LogType.Exception entries are kept; errors and warnings logged the usual way do not
        // fail a test.
        Application.logMessageReceived += (text, stack, type) =>
        {
            if (type == LogType.Exception) _errors.Add(text + "\n" + string.Join("\n", stack.Split('\n').Where(l => l.Contains(" in /")).Take(6)));
        };
    }

    /// <summary>Loads "editor", as the start screen's Editor button does.</summary>
    private void Load()
    {
        Application.LoadLevel("editor");
        // A tenth of a second of Run comes before the lobby is looked up; the tests that reload
        // the scene themselves repeat this wait.
        Run(0.1f);
        _lobby = Object.FindObjectOfType<SFEditorLobby>();
    }

    private void NoErrors()
    {
        // Distinct folds an exception thrown on many frames into a single entry of the failure
        // message.
        Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors.Distinct()));
    }

    /// <summary>A component by path from a root object ("Lobby" and "GooEditor" are found even when hidden).</summary>
    private T Get<T>(string path) where T : Component
    {
        // The split stops at the first slash: "Lobby/LobbyCanvas/New" gives the root "Lobby" and
        // the rest "LobbyCanvas/New", which Transform.Find walks further.
        var names = path.Split(new[] { '/' }, 2);
        // Any other root is the first parentless transform with that name; First throws when none
        // is found.
        var root = names[0] == "Lobby" ? _lobby.transform : names[0] == "GooEditor" ? _lobby.GooEditor.transform
            : Object.FindObjectsOfType<Transform>().First(t => t.parent == null && t.name == names[0]);
        // A one-part path returns the component on the root itself.
        return (names.Length == 1 ? root : root.Find(names[1])).GetComponent<T>();
    }

    private void Click(string path)
    {
        // onClick is invoked without checking interactable or visibility; the step after it lets
        // the frame react.
        Get<Button>(path).onClick.Invoke();
        Engine.Step();
    }

    /// <summary>A click on a toggle (or a list row), through its pointer handlers.</summary>
    private void Tap(string path)
    {
        Tap(Get<Transform>(path));
    }

    private static void Tap(Component target)
    {
        // A bare PointerEventData with no event system is enough to reach the object's
        // IPointerClickHandler, which Toggles and list rows implement.
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
        Engine.Step();
    }

    private string Message()
    {
        var box = Object.FindObjectOfType<SFEditorMessageBox>();
        // Null when the box's canvas is hidden, so a test can tell the absence of a message from
        // any text.
        return box.MessageBoxCanvas.gameObject.activeSelf ? box.MessageText.text : null;
    }

    private string[] Rows()
    {
        // Inactive rows are skipped, and each row's text comes from its Name child.
        return Get<Transform>("Lobby/LobbyCanvas/LevelList/Content").Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.Find("Name").GetComponent<Text>().text).ToArray();
    }

    /// <summary>A level file as a saved empty level: the header alone.</summary>
    private static void SaveLevel(SFEditorLevelInfo info)
    {
        // File.Create replaces any existing file of the same name.
        using (var writer = new BinaryWriter(File.Create(info.GetFullFileName())))
        {
            info.Serialize(writer);
        }
    }

    private static byte[] Png(int width, int height)
    {
        // Only the start of the PNG signature and the size are filled: width and height go in
        // big-endian in bytes 18–19 and 22–23, the low halves of the 32-bit IHDR fields at 16 and
        // 20, so only sizes up to 65535 fit; the rest stays zero. Png(256, 180) sets png[18] = 1,
        // png[19] = 0, png[22] = 0 and png[23] = 180.
        var png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
        png[18] = (byte)(width >> 8);
        png[19] = (byte)width;
        png[22] = (byte)(height >> 8);
        png[23] = (byte)height;
        return png;
    }

    /// <summary>A request another player's game sends to the server stand-in, signed as the game signs them.</summary>
    private static JSONObject Post(string request, string token, params string[] fields)
    {
        var data = new JSONObject();
        // fields come in name, value pairs: "Id", "r0", "LevelName", "Level L" adds two fields.
        for (int i = 0; i < fields.Length; i += 2)
        {
            data.AddField(fields[i], fields[i + 1]);
        }
        // Given a body, the WWW posts the JSON as UTF-8 and sends token in an AuthToken header;
        // the reply text is parsed back into JSON.
        return new JSONObject(new WWW(GameServer.Url + request, Encoding.UTF8.GetBytes(data.ToString()), new Dictionary<string, string> { { "AuthToken", token } }).text);
    }

    /// <summary>Another player (device "other") uploads a level.</summary>
    private static void UploadOthers(string id, string name)
    {
        var key = "";
        // registeruser answers with a Base64 key for device "other"; hashing the key's bytes with
        // the game key gives the token that the upload is signed with.
        Post("registeruser", null, "DeviceId", "other").GetField(ref key, "key");
        var token = SFBackEnd.App_Start.SFPasswordHash.CreateHash(System.Convert.FromBase64String(key), "YOUR_GAME_KEY");
        var stream = new MemoryStream();
        // The uploaded header is serialized with IsOwned false; the level data is the three bytes
        // 1, 2, 3, which the request test checks after its download, and the thumbnail is a 128 by
        // 90 Png.
        new SFEditorLevelInfo { Id = id, Name = name, AuthorName = "Other", IsOwned = false }.Serialize(new BinaryWriter(stream));
        Post("goolevelupload", token, "Id", id, "LevelName", name, "Author", "Other", "LevelHeader", System.Convert.ToBase64String(stream.ToArray()),
            "LevelData", System.Convert.ToBase64String(new byte[] { 1, 2, 3 }), "ThumbnailData", System.Convert.ToBase64String(Png(128, 90)));
    }

    /// <summary>New in the lobby, then the fade into the editor.</summary>
    private SFGooEditor New()
    {
        Click("Lobby/LobbyCanvas/New");
        Run(1f);
        return _lobby.GooEditor;
    }

    private static Vector2 OnScreen(Vector3 world, Camera camera = null)
    {
        // Camera.main is used unless a camera is given; prefab-space positions must go through
        // PrefabCamera. The screen point is narrowed to a Vector2, which drops the depth.
        return (camera ?? Camera.main).WorldToScreenPoint(world);
    }

    /// <summary>The mouse pressed at from, held, moved to to in steps, and released.</summary>
    private static void Drag(Vector2 from, Vector2 to, float hold = 0f, KeyCode button = KeyCode.Mouse0, int steps = 5)
    {
        // The press and the hold happen at from, so the hold seconds of Run come before any
        // movement. With steps = 5 the mouse visits 20%, 40% and so on up to 100% of the way;
        // steps = 0 skips the movement. Two steps after the release let the release frame and the
        // one after it run.
        Input.mousePosition = from;
        Input.SetKey(button, true);
        Engine.Step();
        Run(hold);
        for (int i = 1; i <= steps; i++)
        {
            Input.mousePosition = Vector2.Lerp(from, to, i / (float)steps);
            Engine.Step();
        }
        Input.SetKey(button, false);
        Engine.Step();
        Engine.Step();
    }

    private static void TapAt(Vector2 at)
    {
        // A tap is a drag with no hold and no steps: a press at at, a release and two steps.
        Drag(at, at, 0f, KeyCode.Mouse0, 0);
    }

    /// <summary>A prop held in the prefab space (its category opened first, if none is) and dropped at world.</summary>
    private Transform Place(string category, string prop, Vector3 world)
    {
        var space = _lobby.GooEditor.PrefabSpace;
        // The category's tile is tapped only when no category is open; the 0.3 s of Run that
        // follows is spent either way.
        if (space.ActiveCategory == null) TapAt(OnScreen(space.transform.Find(category).position, space.PrefabCamera));
        Run(0.3f);
        // The prop's tile is read in prefab-camera screen space and dropped in main-camera space,
        // with a 0.4 s hold before the move.
        Drag(OnScreen(space.transform.Find(category + "/Prefabs/" + prop).position, space.PrefabCamera), OnScreen(world), 0.4f);
        // The newest prop is the last child of Level with that name, so placing a second Block
        // returns the new one.
        return _lobby.GooEditor.Level.Cast<Transform>().Last(t => t.name == prop);
    }

    private Button ComponentButton(string key)
    {
        // Matches the button text shown in the add or remove list, such as "trap" or "light";
        // First throws when no button shows key.
        return Get<Transform>("GooEditor/EditorUI/SelectionPanel/ComponentPanel").GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == key);
    }

    /// <summary>The selection panel's row (or action button) showing label.</summary>
    private Transform Row(string label)
    {
        // When a label shows on several active rows, the last of them in the list is returned.
        return Get<Transform>("GooEditor/EditorUI/SelectionPanel/Variables/Content").Cast<Transform>()
            .Last(t => t.gameObject.activeSelf && t.GetComponentsInChildren<Text>().Any(x => x.text == label));
    }

    [Fact]
    public void PlacedPropIsSelectedMovedScaledAndRotated()
    {
        Reset();
        Load();
        var editor = New();
        var block = Place("Objects", "Block", new Vector3(4f, 2f, 0f));
        var material = block.GetComponent<MeshRenderer>().material;
        // A prop that has just been placed is selected at once, which turns its material magenta;
        // (-6,-4) is empty, so tapping there clears the selection and the material goes back to
        // white.
        Assert.Equal(new Color(1f, 0f, 1f, 1f), material.color);
        Assert.Equal(4f, block.position.x, 2);

        TapAt(OnScreen(new Vector3(-6f, -4f, 0f)));
        Assert.Equal(Color.white, material.color);
        TapAt(OnScreen(block.position));
        Assert.Equal(new[] { block }, editor.SelectionGizmo.GetSelection());
        Assert.Equal(new Color(1f, 0f, 1f, 1f), material.color);

        // A press held 0.3 s on the selected block and then dragged moves the block to the release
        // point.
        Drag(OnScreen(block.position), OnScreen(new Vector3(6f, 3f, 0f)), 0.3f);
        Assert.Equal(6f, block.position.x, 2);
        Assert.Equal(3f, block.position.y, 2);

        Tap("GooEditor/EditorUI/SelectionPanel/Scale");
        // In scale mode the drag goes from 5 to 10 units right of the centre, and the expected
        // (2,1,1) matches the ratio 10 / 5 along x, with y and z left at 1.
        Drag(OnScreen(block.position + Vector3.right * 5f), OnScreen(block.position + Vector3.right * 10f));
        Assert.Equal(new Vector3(2f, 1f, 1f), block.localScale);
        Tap("GooEditor/EditorUI/SelectionPanel/Scale");

        // A right-button drag 2 units to the left turns the selection 15 degrees about z and
        // leaves its position alone; the later drag of 4 units gives 30.
        Drag(OnScreen(block.position), OnScreen(block.position + Vector3.left * 2f), 0.3f, KeyCode.Mouse1);
        Assert.Equal(15f, block.eulerAngles.z, 2);
        Assert.Equal(6f, block.position.x, 2);
        // The trailing * on the save text marks changes that are not yet saved.
        Assert.EndsWith("*", editor.SaveText.text);

        var other = Place("Objects", "Block", new Vector3(0f, 3f, 0f));
        // Shift during the tap adds block to a selection that already holds the new Block, so one
        // rotate drag on other turns both by 15: block from 15 to 30 and other from 0 to 15.
        Input.SetKey(KeyCode.LeftShift, true);
        TapAt(OnScreen(block.position));
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Equal(2, editor.SelectionGizmo.GetSelection().Count());
        Drag(OnScreen(other.position), OnScreen(other.position + Vector3.left * 2f), 0.3f, KeyCode.Mouse1);
        Assert.Equal(30f, block.eulerAngles.z, 2);
        Assert.Equal(15f, other.eulerAngles.z, 2);
        NoErrors();
    }

    [Fact]
    public void PropertyPanelRowsChangeComponentsAndActionsAct()
    {
        Reset();
        Load();
        var editor = New();
        var field = Place("Effects", "ForceField", new Vector3(4f, 2f, 0f));
        var effector = field.GetComponent<AreaEffector2D>();
        // Rows are found by their localised label; setting a slider's value reaches the
        // AreaEffector2D without a step.
        Row(LEManager.GetLocString(LEKeys.editor_txt_force)).Find("Slider").GetComponent<Slider>().value = 8f;
        Assert.Equal(8f, effector.forceMagnitude);
        // The angle is typed into NumberDialog and applied by its Ok.
        Tap(Row(LEManager.GetLocString(LEKeys.editor_txt_angle)).Find("Number"));
        Get<InputField>("NumberDialog/Value").text = "90";
        Click("NumberDialog/Ok");
        Assert.Equal(90f, effector.forceAngle);

        // Saving first shows that entering area mode and tapping empty space do not count as
        // changes: the save text stays without its *.
        Click("GooEditor/EditorUI/TopButtons/Save");
        Tap(Row(LEManager.GetLocString(LEKeys.editor_btn_area)));
        TapAt(OnScreen(new Vector3(-6f, -4f, 0f)));
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_btn_save), editor.SaveText.text);
        // In area mode the drag resizes the BoxCollider2D instead of moving the prop.
        Drag(OnScreen(new Vector3(5f, 3f, 0f)), OnScreen(new Vector3(6f, 4f, 0f)));
        Assert.Equal(3f, field.GetComponent<BoxCollider2D>().size.x, 3);
        Assert.Equal(3f, field.GetComponent<BoxCollider2D>().size.y, 3);

        // Each component is added through the AddComponent list; animator brings the spin speed
        // row that sets SFMover.Velocity, trap brings the instant death row and light brings the
        // colour row.
        foreach (var component in new[] { "animator", "trap", "light" })
        {
            Click("GooEditor/EditorUI/SelectionPanel/AddComponent");
            ComponentButton(component).onClick.Invoke();
        }
        Row(LEManager.GetLocString(LEKeys.editor_txt_spin_speed)).Find("Slider").GetComponent<Slider>().value = 12f;
        Assert.Equal(12f, field.GetComponent<SFMover>().Velocity);
        // Turning instant death on clears InjureGoo; the toggle and the field are opposites.
        Row(LEManager.GetLocString(LEKeys.editor_txt_instantdeath)).GetComponent<Toggle>().isOn = true;
        Assert.False(field.GetComponent<SFTrap>().InjureGoo);
        Row(LEManager.GetLocString(LEKeys.editor_txt_color)).Find("ColorButton").GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        Get<Slider>("ColorDialog/Lightness").value = 0.25f;
        // The colour applies while the dialog's slider moves, before Ok: lightness 0.25 gives the
        // light a red of 0.25.
        Assert.Equal(0.25f, field.GetComponent<Light>().color.r, 2);
        Click("ColorDialog/Ok");

        Click("GooEditor/EditorUI/SelectionPanel/RemoveComponent");
        ComponentButton("light").onClick.Invoke();
        // The Light is checked only after a Run; Components keeps the remaining names in the order
        // they were added.
        Run(0.1f);
        Assert.Null(field.GetComponent<Light>());
        Assert.Equal(new[] { "animator", "trap" }, field.GetComponent<SFEditorObject>().Components);

        // A right-button drag of 4 units turns the field 30 degrees; Reset Transform brings it
        // back to identity.
        Drag(OnScreen(field.position), OnScreen(field.position + Vector3.left * 4f), 0.3f, KeyCode.Mouse1);
        Assert.Equal(30f, field.eulerAngles.z, 2);
        Row("Reset Transform").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Quaternion.identity, field.rotation);
        Row(LEManager.GetLocString(LEKeys.editor_btn_clone)).GetComponent<Button>().onClick.Invoke();
        // Clone and Delete act on the selection, and each needs a step before Level's children
        // show the change; after the delete one ForceField remains.
        Engine.Step();
        Assert.Equal(2, editor.Level.Cast<Transform>().Count(t => t.name == "ForceField"));
        Row(LEManager.GetLocString(LEKeys.editor_btn_delete)).GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        Assert.Single(editor.Level.Cast<Transform>().Where(t => t.name == "ForceField"));
        NoErrors();
    }

    [Fact]
    public void SpinComponentTurnsAPropWithoutABodyInItsPlane()
    {
        Reset();
        Load();
        New();
        var block = Place("Objects", "Block", new Vector3(4f, 2f, 0f));
        Click("GooEditor/EditorUI/SelectionPanel/AddComponent");
        ComponentButton("spin").onClick.Invoke();
        Run(0.5f);
        // Spin turns the block about z only, so y stays 0 and the block stays in the level's
        // plane.
        Assert.Equal(0f, block.eulerAngles.y, 2);
        Assert.InRange(block.eulerAngles.z, 4f, 6f); // 10 degrees a second
        NoErrors();
    }

    [Fact]
    public void PaintedShapeGetsFillOutlineAndCollider()
    {
        Reset();
        Load();
        var editor = New();
        Click("GooEditor/EditorUI/CreateToolbar/CreateShape");
        // Accept with nothing painted adds no Shape to the level.
        Click("GooEditor/EditorUI/ShapeToolbar/Accept"); // nothing painted
        Assert.Null(editor.Level.Find("Shape"));
        Click("GooEditor/EditorUI/CreateToolbar/CreateShape");
        Tap("GooEditor/EditorUI/ShapeToolbar/Box");
        Drag(OnScreen(new Vector3(-4f, 3f, 0f)), OnScreen(new Vector3(4f, -3f, 0f)));
        // The box covers -4 to 4 by -3 to 3; the pen stroke from (3,0) to (6,0) pushes the right
        // side past 6.5, and the eraser along the top edge from x = -5 to -3 takes out the
        // top-left corner.
        Tap("GooEditor/EditorUI/ShapeToolbar/Pen");
        Drag(OnScreen(new Vector3(3f, 0f, 0f)), OnScreen(new Vector3(6f, 0f, 0f)));
        Tap("GooEditor/EditorUI/ShapeToolbar/Eraser");
        Drag(OnScreen(new Vector3(-5f, 3f, 0f)), OnScreen(new Vector3(-3f, 3f, 0f)));
        Click("GooEditor/EditorUI/ShapeToolbar/Accept");

        var shape = editor.Level.Find("Shape").GetComponent<SFSpline>();
        var bounds = shape.GetComponent<MeshRenderer>().bounds;
        Assert.True(bounds.min.x < -3.5f && bounds.max.x > 6.5f && bounds.max.y > 2.5f && bounds.max.y < 3.5f, bounds.ToString());
        Assert.NotEmpty(shape.GetComponent<MeshFilter>().sharedMesh.triangles);
        Assert.True(shape.GetComponent<PolygonCollider2D>().OverlapPoint(new Vector2(0f, 0f)));
        // (-3.8, 2.8) lies in the erased corner, so the collider leaves it out while (0,0) stays
        // inside.
        Assert.False(shape.GetComponent<PolygonCollider2D>().OverlapPoint(new Vector2(-3.8f, 2.8f)));
        // The outline's point count is kept to check that outline styles and smoothing leave it
        // unchanged.
        int outline = shape.RenderPoints.Count;

        Click("GooEditor/EditorUI/TopButtons/Outlines");
        // In outline mode a drag along the top edge from x = -2 to 2 adds spline objects;
        // ClearStyle then removes them all and FillStyle puts some back.
        Drag(OnScreen(new Vector3(-2f, 3f, 0f)), OnScreen(new Vector3(2f, 3f, 0f)));
        Assert.NotEmpty(shape.SplineObjects);
        Click("GooEditor/EditorUI/OutlineToolbar/ClearStyle");
        Assert.Empty(shape.SplineObjects);
        Click("GooEditor/EditorUI/OutlineToolbar/FillStyle");
        Assert.NotEmpty(shape.SplineObjects);
        Assert.Equal(outline, shape.RenderPoints.Count);
        Click("GooEditor/EditorUI/OutlineToolbar/Done");

        // Tapping (1,-1), inside the shape, selects it: the shape's material turns magenta, while
        // the material selector's first material keeps its own colour.
        TapAt(OnScreen(Vector3.zero + new Vector3(1f, -1f, 0f)));
        Assert.Equal(new Color(1f, 0f, 1f, 1f), shape.GetComponent<MeshRenderer>().material.color);
        Assert.NotEqual(new Color(1f, 0f, 1f, 1f), editor.SelectionGizmo.MaterialSelector.Materials[0].color);
        Row(LEManager.GetLocString(LEKeys.editor_txt_color)).Find("ColorButton").GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        Get<Slider>("ColorDialog/Saturation").value = 1f;
        Get<Slider>("ColorDialog/Lightness").value = 0.5f;
        Get<Slider>("ColorDialog/Hue").value = 1f; // the top of the hue slider is red again
        Assert.Equal(new Color(1f, 0f, 0f, 1f), shape.GetComponent<MeshRenderer>().material.color);
        Get<Slider>("ColorDialog/Saturation").value = 0f;
        Get<Slider>("ColorDialog/Lightness").value = 0.25f; // from the material's first colour, opaque white
        Click("ColorDialog/Ok");
        // Saturation 0 gives grey whatever the hue, so lightness 0.25 yields 0.25 on every colour
        // channel.
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 1f), shape.GetComponent<MeshRenderer>().material.color);
        var fill = Row(LEManager.GetLocString(LEKeys.editor_txt_fill)).GetComponent<Toggle>();
        fill.isOn = false;
        // Turning fill off removes the MeshRenderer outright rather than hiding it.
        Assert.Null(shape.GetComponent<MeshRenderer>());
        fill.isOn = true;
        Row(LEManager.GetLocString(LEKeys.editor_btn_shapesmooth)).GetComponent<Button>().onClick.Invoke();
        Row("Update UVs").GetComponent<Button>().onClick.Invoke();
        Engine.Step();
        // Smoothing and Update UVs leave the outline's point count, the mesh triangles and the
        // spline objects in place.
        Assert.Equal(outline, shape.RenderPoints.Count);
        Assert.NotEmpty(shape.GetComponent<MeshFilter>().sharedMesh.triangles);
        Assert.NotEmpty(shape.SplineObjects);

        Click("GooEditor/EditorUI/CreateToolbar/CreateShape");
        Tap("GooEditor/EditorUI/ShapeToolbar/Box");
        Drag(OnScreen(new Vector3(-7f, -4f, 0f)), OnScreen(new Vector3(-5f, -5f, 0f)));
        Click("GooEditor/EditorUI/ShapeToolbar/Accept");
        // (8,4) is empty, so the tap clears the selection; ClearStyle with nothing selected then
        // asks for confirmation.
        TapAt(OnScreen(new Vector3(8f, 4f, 0f)));
        Click("GooEditor/EditorUI/TopButtons/Outlines");
        Click("GooEditor/EditorUI/OutlineToolbar/ClearStyle");
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_applyoutlineconfirm), Message());
        NoErrors();
    }

    [Fact]
    public void SavedLevelLoadsWithSameObjectsAndValues()
    {
        Reset();
        Load();
        var editor = New();
        var placed = Place("Objects", "Block", new Vector3(4f, 2f, 0f)).position;
        Place("Objects", "Spikes", new Vector3(-4f, 2f, 0f));
        Row(LEManager.GetLocString(LEKeys.editor_txt_instantdeath)).GetComponent<Toggle>().isOn = true;
        Click("GooEditor/EditorUI/TopButtons/Save");
        // After Save the text has no *, so the level counts as saved.
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_btn_save), editor.SaveText.text);
        var header = new SFEditorLevelInfo();
        // The level file is persistentDataPath/<Id>.goo and begins with the header, which
        // Deserialize reads back.
        using (var reader = new BinaryReader(File.OpenRead(Application.persistentDataPath + "/" + editor.EditorLevelInfo.Id + ".goo")))
        {
            header.Deserialize(reader);
        }
        Assert.Equal(editor.EditorLevelInfo.Id, header.Id);

        Click("GooEditor/EditorUI/TopButtons/Lobby");
        // Every child of Level has a parent, so this checks that Level has no children after going
        // back to the lobby.
        Assert.Empty(editor.Level.Cast<Transform>().Where(t => t.parent != null));
        Assert.Equal(new[] { header.Name }, Rows());
        Click("Lobby/LobbyCanvas/Details/Edit");
        Run(1f);
        // Editing restores the objects in their saved order, after the GooStart that a new level
        // begins with.
        Assert.Equal(new[] { "GooStart", "Block", "Spikes" }, editor.Level.Cast<Transform>().Select(t => t.name));
        // Assert.Equal on Vector3 goes through IEquatable Equals, which compares floats exactly,
        // so the saved position must come back unchanged; Spikes is compared on x only, to 3
        // decimals.
        Assert.Equal(placed, editor.Level.Find("Block").position);
        Assert.Equal(-4f, editor.Level.Find("Spikes").position.x, 3);
        Assert.False(editor.Level.Find("Spikes").GetComponent<SFTrap>().InjureGoo);
        Assert.True(editor.Level.Find("Spikes").GetComponent<BoxCollider2D>().isTrigger);
        NoErrors();
    }

    [Fact]
    public void MessageBoxAnswersUiScaleAndLevelMusic()
    {
        Reset();
        // Music = 2 in the header picks MusicClips[2], which is playing once the level opens for
        // editing.
        SaveLevel(new SFEditorLevelInfo { Id = "s", Name = "Song", Music = 2 });
        Load();
        Click("Lobby/LobbyCanvas/Details/Edit");
        Run(1f);
        var music = Object.FindObjectOfType<SFEditorMusic>();
        Assert.Equal(music.MusicClips[2], music.GetComponent<AudioSource>().clip);
        Assert.True(music.GetComponent<AudioSource>().isPlaying);
        Click("GooEditor/EditorUI/TopButtons/UIScale");
        Click("ResizeDialog/Canvas/Bigger");
        Click("ResizeDialog/Canvas/Ok");
        // Bigger goes up 5 points to 105%, and Ok sets every canvas's reference height to 600 /
        // 1.05, about 571.4.
        Assert.Equal("105%", Get<Text>("ResizeDialog/Canvas/Size").text);
        Assert.All(Object.FindObjectOfType<SFResizeDialog>().CanvasScalers, c => Assert.Equal(600f / 1.05f, c.referenceResolution.y, 2));
        Click("GooEditor/EditorUI/TopButtons/UIScale");
        // Each click is 5 points: 20 Smaller clicks take 105% down to 5%, and the last 5 are held
        // at that floor, giving 600 / 0.05 = 12000, already applied before Ok.
        for (int i = 0; i < 25; i++) Click("ResizeDialog/Canvas/Smaller");
        Assert.Equal("5%", Get<Text>("ResizeDialog/Canvas/Size").text);
        Assert.All(Object.FindObjectOfType<SFResizeDialog>().CanvasScalers, c => Assert.Equal(600f / 0.05f, c.referenceResolution.y, 1));
        // 20 Bigger clicks return the scale to 105% before Ok.
        for (int i = 0; i < 20; i++) Click("ResizeDialog/Canvas/Bigger");
        Click("ResizeDialog/Canvas/Ok");

        Place("Objects", "Spikes", new Vector3(-4f, 2f, 0f));
        Click("GooEditor/EditorUI/TopButtons/Lobby");
        Assert.Equal("Save the changes to this level?", Message());
        // Cancel keeps the editor open with the change unsaved; Yes then saves, returns to the
        // lobby and stops the level's music.
        Click("MessageBox/Canvas/YesNoCancel/Cancel");
        Assert.True(_lobby.GooEditor.gameObject.activeSelf);
        Click("GooEditor/EditorUI/TopButtons/Lobby");
        Click("MessageBox/Canvas/YesNoCancel/Yes");
        Assert.True(_lobby.gameObject.activeSelf);
        Assert.False(music.GetComponent<AudioSource>().isPlaying);
        // The saved file holds the object names as readable text, so the new Spikes shows in it.
        Assert.Contains("Spikes", File.ReadAllText(Application.persistentDataPath + "/s.goo"));

        Application.LoadLevel("editor");
        Run(0.1f);
        // The scale is still 105% after the scene is loaded again, so it is kept beyond the scene.
        Assert.Equal(600f / 1.05f, Object.FindObjectOfType<CanvasScaler>().referenceResolution.y, 2);
        NoErrors();
    }

    [Fact]
    public void BackOrExitReturnsToMainWithTimeRunning()
    {
        Reset();
        Load();
        // The BackDeselect binding is stored as a KeyCode name and parsed, so the test presses
        // whatever key is bound.
        var back = (KeyCode)System.Enum.Parse(typeof(KeyCode), SFSingleton<SFInputManager>.Instance.GetKeyCode(SFControlGameAction.BackDeselect));
        Input.SetKey(back, true);
        // The key is held for 0.1 s of Run rather than a single step.
        Run(0.1f);
        Input.SetKey(back, false);
        Assert.Equal("main", Application.loadedLevelName);
        Assert.False(SFGooGlobals.GooEditor);

        Application.LoadLevel("editor");
        Run(0.1f);
        // _lobby must be read again after the reload, since Click goes through Get.
        _lobby = Object.FindObjectOfType<SFEditorLobby>();
        // Time is stopped first, to check that Exit restores a timeScale of 1 on the way out.
        Time.timeScale = 0f;
        Click("Lobby/LobbyCanvas/Exit");
        Engine.Step();
        Assert.Equal("main", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PlayedLevelComesBackToEditorOnDeathFinishRetryAndExit()
    {
        Reset();
        Load();
        var editor = New();
        Place("Objects", "Spikes", new Vector3(-4f, 2f, 0f));
        Row(LEManager.GetLocString(LEKeys.editor_txt_instantdeath)).GetComponent<Toggle>().isOn = true;
        Place("Objects", "LevelEnd", new Vector3(6f, 2f, 0f));
        var platform = Place("Objects", "MovingPlatform", new Vector3(4f, 3f, 0f));
        var start = platform.position;
        Row(LEManager.GetLocString(LEKeys.editor_txt_auto)).GetComponent<Toggle>().isOn = true;
        Row(LEManager.GetLocString(LEKeys.editor_btn_animate)).GetComponent<Button>().onClick.Invoke();
        // The drag sets the path's far end at 3 right and 2 up from the platform, (7,5) in world,
        // and Auto makes it move on its own once play starts.
        Drag(OnScreen(start + new Vector3(3f, 0f, 0f)), OnScreen(start + new Vector3(3f, 2f, 0f)));
        Click("GooEditor/EditorUI/AnimatorTool/Done");
        Click("GooEditor/EditorUI/TopButtons/Play");
        var moved = new List<Vector3>();
        // Samples the offset from the start on each of 150 frames, with the step taken after each
        // sample.
        for (var i = 0; i < 150; i++, Engine.Step()) moved.Add(platform.position - start);
        // Back and forth on its path from (4,3) to (7,5), staying between the ends.
        Assert.All(moved, d => Assert.True(d.x > -0.05f && d.x < 3.05f && Mathf.Abs(d.y - d.x * 2f / 3f) < 0.05f, d.ToString()));
        // Some sample after the first one within 0.05 of the far end is back within 0.05 of the
        // start, so the platform reaches the end and returns within 150 frames.
        Assert.Contains(moved.SkipWhile(d => (d - new Vector3(3f, 2f, 0f)).magnitude > 0.05f), d => d.magnitude < 0.05f);
        var goo = Object.FindObjectOfType<SFGoo>();
        Assert.False(editor.EditorUI.activeSelf);
        // During play the editor UI is hidden and the goo's camera is Camera.main.
        Assert.Same(goo.MainCamera, Camera.main);

        editor.Level.Find("Spikes").SendMessage("OnTriggerEnter2D", Ball(goo));
        Assert.True(goo.IsDead());
        Run(3.5f);
        var again = Object.FindObjectOfType<SFGoo>();
        // goo == null uses Unity's Object equality, which is true for a destroyed object that
        // Assert.Null would not catch.
        Assert.True(goo == null);
        Assert.False(again.IsDead());
        // The instant death setting is still in place after the respawn.
        Assert.False(editor.Level.Find("Spikes").GetComponent<SFTrap>().InjureGoo);

        editor.Level.Find("LevelEnd").SendMessage("OnTriggerEnter2D", Ball(again));
        // Finishing hides the play toolbar; Retry replaces the goo after 0.2 s, and MainMenu ends
        // play.
        Assert.False(editor.PlayToolbar.gameObject.activeSelf);
        again.HUD.PauseMenu.transform.Find("RetryButton").GetComponent<Button>().onClick.Invoke();
        Run(0.2f);
        Assert.True(again == null);
        var retried = Object.FindObjectOfType<SFGoo>();
        retried.HUD.PauseMenu.transform.Find("MainMenuButton").GetComponent<Button>().onClick.Invoke();
        Run(0.2f);
        Assert.Null(Object.FindObjectOfType<SFGoo>());
        Assert.True(editor.EditorUI.activeSelf);
        Assert.Same(editor.EditorCamera, Camera.main);
        Assert.Equal(new[] { "GooStart", "Spikes", "LevelEnd", "MovingPlatform" }, editor.Level.Cast<Transform>().Select(t => t.name));
        // The platform is back at its placed position, compared exactly through Vector3's Equals.
        Assert.Equal(start, editor.Level.Find("MovingPlatform").position);
        NoErrors();
    }

    [Fact]
    public void LobbyListsLevelsWithTabsPagingAndSorting()
    {
        Reset();
        // Alpha is the player's own level, with a 256 by 180 thumbnail; Beta is a downloaded level
        // by Other.
        SaveLevel(new SFEditorLevelInfo { Id = "a", Name = "Alpha", Description = "First", ThumbnailData = Png(256, 180) });
        SaveLevel(new SFEditorLevelInfo { Id = "b", Name = "Beta", AuthorName = "Other", IsOwned = false, AverageRating = 4f, Difficulty = 2f });
        for (int i = 0; i < 12; i++)
        {
            // i = 0 gives r0 "Level L" and i = 11 gives r11 "Level A", so the uploads arrive in
            // reverse name order.
            UploadOthers("r" + i, "Level " + (char)('L' - i));
        }
        Load();

        Assert.Equal(new[] { "Alpha" }, Rows());
        Assert.Equal("First", Get<Text>("Lobby/LobbyCanvas/Details/LevelDesc").text);
        Assert.NotNull(Get<Image>("Lobby/LobbyCanvas/Details/Thumbnail").sprite);
        // A level the player owns has its rating image hidden in its row.
        Assert.False(Get<Transform>("Lobby/LobbyCanvas/LevelList/Content/LevelInfo/RatingImage").gameObject.activeSelf);

        Tap("Lobby/LobbyCanvas/DownloadedTab");
        Assert.Equal(new[] { "Beta" }, Rows());
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_by) + " Other", Get<Text>("Lobby/LobbyCanvas/Details/Author").text);
        // Fill amounts are out of 5: rating 4 gives 0.8 and difficulty 2 gives 0.4.
        Assert.Equal(0.8f, Get<Image>("Lobby/LobbyCanvas/LevelList/Content/LevelInfo/RatingImage").fillAmount, 3);
        Assert.Equal(0.4f, Get<Image>("Lobby/LobbyCanvas/LevelList/Content/LevelInfo/DifficultyImage").fillAmount, 3);

        Tap("Lobby/LobbyCanvas/RemoteTab");
        Run(0.1f);
        // Twelve remote levels at ten per page make two pages, and the first row is Level A, the
        // last upload.
        Assert.Equal("1/2", Get<Text>("Lobby/LobbyCanvas/Paging/Page").text);
        Assert.Equal(10, Rows().Length);
        Assert.Equal("Level A", Rows()[0]);
        Click("Lobby/LobbyCanvas/Paging/Next");
        Run(0.1f);
        Assert.Equal("2/2", Get<Text>("Lobby/LobbyCanvas/Paging/Page").text);
        // Page 2 holds the two earliest uploads, Level K and Level L.
        Assert.Equal(new[] { "Level K", "Level L" }, Rows());

        Click("Lobby/LobbyCanvas/Sort");
        Tap("SortingDialog/Canvas/Name");
        Click("SortingDialog/Canvas/Ok");
        Run(0.1f);
        // Applying a sort goes back to page 1.
        Assert.Equal("1/2", Get<Text>("Lobby/LobbyCanvas/Paging/Page").text);
        Assert.Equal(new[] { "Level A", "Level B" }, Rows().Take(2));
        NoErrors();
    }

    [Fact]
    public void NewLevelOpensEmptyEditorWithNewId()
    {
        Reset();
        Program.Start();
        Object.FindObjectOfType<SFStartScreen>().EditorButton.OnClicked();
        Run(0.1f);
        // The start screen's Editor button goes through the level loader; OnStartLoading is sent
        // to the loader by hand to make it load editor.
        SFGooLevelLoader.GetInstance().SendMessage("OnStartLoading");
        Run(0.1f);
        Assert.Equal("editor", Application.loadedLevelName);
        _lobby = Object.FindObjectOfType<SFEditorLobby>();
        Click("Lobby/LobbyCanvas/New");
        Run(1f);
        var editor = Get<SFGooEditor>("GooEditor");
        Assert.True(editor.gameObject.activeSelf);
        Assert.False(_lobby.gameObject.activeSelf);
        // A new level gets a GUID as its Id and starts with only GooStart.
        Assert.True(System.Guid.TryParse(editor.EditorLevelInfo.Id, out _));
        Assert.Equal(new[] { "GooStart" }, editor.Level.Cast<Transform>().Select(t => t.name));
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_btn_save), editor.SaveText.text);
        NoErrors();
    }

    [Fact]
    public void LevelRequestsGoToServerAndShowResults()
    {
        Reset();
        PlayerPrefs.SetString("UserName", "Tester");
        SaveLevel(new SFEditorLevelInfo { Id = "m", Name = "Mine" });
        UploadOthers("t", "Theirs");
        // Version -1 marks the local copy of Theirs as older than the uploaded one.
        SaveLevel(new SFEditorLevelInfo { Id = "t", Name = "Theirs", AuthorName = "Other", IsOwned = false, Version = -1 });
        using (var old = File.Open(Application.persistentDataPath + "/t.goo", FileMode.Append))
        {
            old.Write(new byte[400], 0, 400); // an outdated copy, longer than the new one
        }
        Load();

        Click("Lobby/LobbyCanvas/Details/Upload");
        Click("MessageBox/Canvas/OkCancel/Ok");
        Run(0.1f);
        Assert.StartsWith(LEManager.GetLocString(LEKeys.editor_txt_leveluploadsuccess), Message());
        Click("MessageBox/Canvas/OkCancel/Ok");
        // After the scene is loaded again and the tabs are switched, Mine's status shows pending
        // approval.
        Application.LoadLevel("editor");
        Run(0.2f);
        _lobby = Object.FindObjectOfType<SFEditorLobby>();
        Tap("Lobby/LobbyCanvas/DownloadedTab");
        Tap("Lobby/LobbyCanvas/LocalTab");
        Assert.EndsWith(LEManager.GetLocString(LEKeys.editor_txt_statuspendingapproval), Get<Text>("Lobby/LobbyCanvas/Details/Status").text);

        Click("Lobby/LobbyCanvas/Details/Remove");
        Click("MessageBox/Canvas/OkCancel/Ok");
        Run(0.1f);
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_leveluploadremoved), Message());
        // Removing the upload hides the status line.
        Assert.False(Get<Text>("Lobby/LobbyCanvas/Details/Status").gameObject.activeSelf);
        Click("MessageBox/Canvas/OkCancel/Ok");

        Tap("Lobby/LobbyCanvas/RemoteTab");
        Run(0.1f);
        // Only Theirs is listed remotely, since Mine's upload has been removed.
        Assert.Equal(new[] { "Theirs" }, Rows());
        Assert.Equal(Color.white, Get<Image>("Lobby/LobbyCanvas/Details/Thumbnail").color);
        var url = GameServer.Url;
        // With the server URL pointing elsewhere the download fails with the connection message;
        // the URL is put back before the retry, which succeeds.
        GameServer.Url = "http://offline.example/";
        Click("Lobby/LobbyCanvas/Details/Download");
        Run(0.1f);
        GameServer.Url = url;
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_failedtoconnect), Message());
        Click("MessageBox/Canvas/OkCancel/Ok");
        Click("Lobby/LobbyCanvas/Details/Download");
        Run(0.1f);
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_leveldownloaded), Message());
        using (var reader = new BinaryReader(File.OpenRead(Application.persistentDataPath + "/t.goo")))
        {
            new SFEditorLevelInfo().Deserialize(reader);
            // ReadBytes(1000) returns only what is left after the header, so this shows that the
            // downloaded data is exactly 1, 2, 3 and that the old file's longer tail is gone.
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBytes(1000));
        }
        Click("MessageBox/Canvas/OkCancel/Ok");

        Click("Lobby/LobbyCanvas/Details/Rate");
        Tap("RateDialog/Canvas/Star5");
        Click("RateDialog/Canvas/Ok");
        Run(0.1f);
        Assert.StartsWith(LEManager.GetLocString(LEKeys.editor_txt_thanksrate), Message());
        int rating = 0;
        // The rating is read from the last goolevelrate request GameServer received: Star5 sends
        // 5.
        GameServer.Requests.Last(r => r.Key == "goolevelrate").Value.GetField(ref rating, "Rating");
        Assert.Equal(5, rating);
        Click("MessageBox/Canvas/OkCancel/Ok");

        Tap("Lobby/LobbyCanvas/DownloadedTab");
        // After the download, Theirs shows in the Downloaded tab.
        Assert.Equal(new[] { "Theirs" }, Rows());
        Tap("Lobby/LobbyCanvas/LocalTab");
        Click("Lobby/LobbyCanvas/Details/Delete");
        Click("MessageBox/Canvas/OkCancel/Ok");
        // Delete removes Mine's row and its .goo file.
        Assert.Empty(Rows());
        Assert.False(File.Exists(Application.persistentDataPath + "/m.goo"));
        NoErrors();
    }

    [Fact]
    public void UserNameDialogRefusesShortNameAndStoresGoodOne()
    {
        Reset();
        Load();
        Tap("Lobby/LobbyCanvas/RemoteTab");
        Click("Lobby/LobbyCanvas/UserNamePanel/ChangeName");
        // Abc is refused with the too-short message, and nothing is stored.
        Get<InputField>("UserNameDialog/Canvas/UserName").text = "Abc";
        Click("UserNameDialog/Canvas/Ok");
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_usernameshort), Message());
        Assert.Equal("", PlayerPrefs.GetString("UserName", ""));
        Click("MessageBox/Canvas/OkCancel/Ok");

        Click("Lobby/LobbyCanvas/UserNamePanel/ChangeName");
        Get<InputField>("UserNameDialog/Canvas/UserName").text = "Goober";
        Click("UserNameDialog/Canvas/Ok");
        // Goober is accepted after a short Run for the server request; it is stored in
        // PlayerPrefs, shown in the panel and sent as UserName in the last request.
        Run(0.1f);
        Assert.Equal(LEManager.GetLocString(LEKeys.editor_txt_usernameupdated), Message());
        Assert.Equal("Goober", PlayerPrefs.GetString("UserName", ""));
        Click("MessageBox/Canvas/OkCancel/Ok");
        Assert.Equal("Goober", Get<Text>("Lobby/LobbyCanvas/UserNamePanel/UserName").text);
        Assert.Equal("Goober", GameServer.Requests.Last().Value.GetField("UserName").str);
        NoErrors();
    }
}
