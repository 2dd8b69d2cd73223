using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The scene builders' building blocks: named children, UI objects, particles and labelled buttons.</summary>
public static class Blocks
{
    /// <summary>An object with the components, under parent (at the root for none).</summary>
    public static GameObject Child(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A child holding a new T (for Transform, the bare child).</summary>
    public static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = Child(name, parent);
        return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
    }

    /// <summary>A UI object (with a RectTransform) under parent; the components are added once it is placed.</summary>
    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var go = Child(name, parent, typeof(RectTransform));
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>A UI object centred on screen point (x, y); on the screen-space canvases screen pixels are world units.</summary>
    public static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        var go = Ui(name, parent);
        var rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(width, height);
        rect.position = new Vector3(x, y, 0f);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    public static ParticleSystem Particles(string name, Transform parent)
    {
        return Child(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    /// <summary>Registers as a text asset the file that ships under Resources/ beside the game's assembly.</summary>
    public static void TextResource(string name, string file)
    {
        var path = Path.Combine(Path.GetDirectoryName(typeof(SFGooSaveGame).Assembly.Location), "Resources", file);
        Resources.Register(name, new TextAsset(File.ReadAllBytes(path)));
    }

    /// <summary>A button labelled with its name, calling click (if any).</summary>
    public static Button Btn(string name, Transform parent, UnityAction click)
    {
        var button = Add<Button>(name, parent);
        Add<Text>("Text", button.transform).text = name;
        if (click != null) button.onClick.AddListener(click);
        return button;
    }
}
