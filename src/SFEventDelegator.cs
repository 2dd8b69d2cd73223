/*
 * Keeps one combined delegate per event id, keyed by the enum's int value. AddListener chains
 * handlers onto it, RemoveListener unchains them and deletes the key once none remain, and
 * Broadcast casts the stored delegate to the handler type that fits its arguments and invokes it.
 * All of this state is static and is shared by every scene until the unload cleanup runs. Each id
 * must keep a single handler signature.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Sends the game's events, keyed by SFEventTypes, to listeners of the
/// SFCallback delegate types. Listeners are dropped when a scene unloads unless their event was
/// marked permanent. Removing an absent listener or broadcasting to none does nothing.
/// </summary>
public static class SFEventDelegator
{
    private static readonly Dictionary<int, Delegate> _listeners = new Dictionary<int, Delegate>();
    private static readonly HashSet<int> _permanent = new HashSet<int>();

    /// <summary>
    /// A static constructor runs once, before the class is first used, so the unload hook is
    /// attached exactly once.
    /// </summary>
    static SFEventDelegator()
    {
        SceneManager.sceneUnloaded += scene => Cleanup();
    }

    private static void Cleanup()
    {
        // The keys are copied to a list first, because removing entries while enumerating the
        // dictionary's Keys would throw.
        foreach (var id in new List<int>(_listeners.Keys))
        {
            if (!_permanent.Contains(id))
            {
                _listeners.Remove(id);
            }
        }
    }

    public static void MarkAsPermanent(SFEventTypes id)
    {
        _permanent.Add((int)id);
    }

    private static void Add(int id, Delegate listener)
    {
        Delegate current;
        // For a new id, current stays null and Delegate.Combine(null, listener) returns the
        // listener itself. Combining delegates of different types throws ArgumentException.
        _listeners.TryGetValue(id, out current);
        _listeners[id] = Delegate.Combine(current, listener);
    }

    private static void Remove(int id, Delegate listener)
    {
        Delegate current;
        if (!_listeners.TryGetValue(id, out current))
        {
            return;
        }
        // Delegate.Remove drops only the last matching occurrence, so a handler added twice needs
        // two removals. A null result means nothing is left, so the key is deleted.
        current = Delegate.Remove(current, listener);
        if (current == null)
        {
            _listeners.Remove(id);
        }
        else
        {
            _listeners[id] = current;
        }
    }

    private static T Get<T>(int id) where T : class
    {
        Delegate current;
        _listeners.TryGetValue(id, out current);
        // The as-cast yields null when the stored delegate has another handler type, so that
        // Broadcast does nothing.
        return current as T;
    }

    public static void AddListener(SFEventTypes id, SFCallback.SFCallbackHandler listener) { Add((int)id, listener); }
    public static void AddListener<T>(SFEventTypes id, SFCallback.SFCallbackHandler<T> listener) { Add((int)id, listener); }
    public static void AddListener<T, U>(SFEventTypes id, SFCallback.SFCallbackHandler<T, U> listener) { Add((int)id, listener); }
    public static void AddListener<T, U, V, X>(SFEventTypes id, SFCallback.SFCallbackHandler<T, U, V, X> listener) { Add((int)id, listener); }

    public static void RemoveListener(SFEventTypes id, SFCallback.SFCallbackHandler listener) { Remove((int)id, listener); }
    public static void RemoveListener<T>(SFEventTypes id, SFCallback.SFCallbackHandler<T> listener) { Remove((int)id, listener); }
    public static void RemoveListener<T, U, V, X>(SFEventTypes id, SFCallback.SFCallbackHandler<T, U, V, X> listener) { Remove((int)id, listener); }

    public static void Broadcast(SFEventTypes id)
    {
        var listener = Get<SFCallback.SFCallbackHandler>((int)id);
        // Chained handlers run in the order they were added. An exception in one skips the rest
        // and reaches the caller.
        if (listener != null) listener();
    }

    public static void Broadcast<T>(SFEventTypes id, T arg1)
    {
        var listener = Get<SFCallback.SFCallbackHandler<T>>((int)id);
        if (listener != null) listener(arg1);
    }

    public static void Broadcast<T, U>(SFEventTypes id, T arg1, U arg2)
    {
        var listener = Get<SFCallback.SFCallbackHandler<T, U>>((int)id);
        if (listener != null) listener(arg1, arg2);
    }

    public static void Broadcast<T, U, V, X>(SFEventTypes id, T arg1, U arg2, V arg3, X arg4)
    {
        var listener = Get<SFCallback.SFCallbackHandler<T, U, V, X>>((int)id);
        if (listener != null) listener(arg1, arg2, arg3, arg4);
    }
}
