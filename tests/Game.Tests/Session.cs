using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A fresh start of the program for each test, as a new process would have: the engine emptied
/// and every static field of the game back to the value it had before the first test.
/// </summary>
public static class Session
{
    private static readonly List<KeyValuePair<FieldInfo, object>> _start = Snapshot();

    public static void Fresh()
    {
        Engine.Reset();
        foreach (var entry in _start)
        {
            var current = entry.Key.GetValue(null);
            if (!entry.Key.IsInitOnly) entry.Key.SetValue(null, Copy(entry.Value));
            else if (current is Array array) Array.Copy((Array)entry.Value, array, array.Length);
            else if (current != null && !(current is string)) Refill(current, (IEnumerable)entry.Value);
        }
    }

    /// <summary>A fresh start of the program (setup's saved state first) up to the main menu's start screen.</summary>
    public static SFStartScreen StartMain(Action setup = null)
    {
        Fresh();
        Scenes.Register();
        setup?.Invoke();
        Program.Start();
        return UnityEngine.Object.FindObjectOfType<SFStartScreen>();
    }

    /// <summary>A fresh start, setup's saved state, then the level loaded as the map loads it (its index set) and its first frame run.</summary>
    public static SFGoo Play(int level = LevelScene.PlayerLevel, Action setup = null)
    {
        Fresh();
        SFGooGlobals.LevelIndex = level;
        Scenes.Register();
        setup?.Invoke();
        Application.LoadLevel(level);
        Engine.Step();
        return SFGooGlobals.FindGoo();
    }

    /// <summary>The collider of the goo's ball i (of the level's goo for none).</summary>
    public static Collider2D Ball(SFGoo goo = null, int i = 0)
    {
        return (goo ?? SFGooGlobals.FindGoo()).Balls[i].GetComponent<Collider2D>();
    }

    /// <summary>The key held down for the given time, then let go.</summary>
    public static void Press(KeyCode key, float seconds = Engine.FrameTime)
    {
        Input.SetKey(key, true);
        Program.Run(seconds);
        Input.SetKey(key, false);
        Engine.Step();
    }

    /// <summary>The music theme manager's source.</summary>
    public static AudioSource Music()
    {
        return SFSingleton<SFMusicThemeManager>.Instance.GetComponent<AudioSource>();
    }

    /// <summary>The host's part of a load through the level loader: its clip's two events.</summary>
    public static void PlayLoader()
    {
        var loader = SFGooLevelLoader.GetInstance();
        loader.SendMessage("OnStartLoading");
        Engine.Step();
        Engine.Step();
        loader.SendMessage("OnLoadCompletedAnimationFinished");
        Engine.Step();
    }

    private static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        var types = typeof(SFGoo).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToList();
        types.AddRange(types.SelectMany(t => Bases(t)).Where(t => t.IsConstructedGenericType).Distinct().ToList());
        return types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && (!f.IsInitOnly || f.GetValue(null) is IEnumerable))
            .Select(f => new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null)))).ToList();
    }

    private static IEnumerable<Type> Bases(Type type)
    {
        for (var t = type.BaseType; t != null; t = t.BaseType) yield return t;
    }

    /// <summary>A collection is copied item by item, so that what a test adds is not kept.</summary>
    private static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if (value is string || !(value is IEnumerable items)) return value;
        var copy = Activator.CreateInstance(value.GetType());
        Refill(copy, items);
        return copy;
    }

    private static void Refill(object collection, IEnumerable items)
    {
        var type = collection.GetType();
        type.GetMethod("Clear", Type.EmptyTypes).Invoke(collection, null);
        var add = type.GetMethods().First(m => m.Name == "Add" && m.GetParameters().Length == (collection is IDictionary ? 2 : 1));
        foreach (var item in items.Cast<object>().ToList())
        {
            if (item is DictionaryEntry entry) add.Invoke(collection, new[] { entry.Key, entry.Value });
            else if (collection is IDictionary) add.Invoke(collection, new[] { item.GetType().GetProperty("Key").GetValue(item), item.GetType().GetProperty("Value").GetValue(item) });
            else add.Invoke(collection, new[] { item });
        }
    }
}
