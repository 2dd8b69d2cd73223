/*
 * Keeps a list of entries, each either a timer (no value callback) or an animator (with one), and
 * advances all of them in Update using scaled or unscaled frame time. A timer calls its action
 * once its delay has passed and is then dropped. An animator waits out its delay, reports a
 * linearly interpolated value each frame, and then either restarts or reports its end value, is
 * dropped and calls its end action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SFTimer
{
}

namespace SFEventsHandling
{
}

/// <summary>
/// Runs one-shot timers and per-frame value animators. GetInstance() is the shared manager that
/// lives across scene loads; a manager added to another object ticks that object's own timers.
/// </summary>
public class SFTimerManager : MonoBehaviour
{
    private class SFTimerEntry
    {
        public string Name;
        public bool Unscaled;
        public float Elapsed;
        public float Delay;
        public float Duration;
        public float From;
        public float To;
        public bool Loop;
        public UnityAction OnDone;
        public UnityAction<float> OnValue;
    }

    private static SFTimerManager _instance;

    private readonly List<SFTimerEntry> _entries = new List<SFTimerEntry>();

    public static SFTimerManager GetInstance()
    {
        if (_instance == null)
        {
            // DontDestroyOnLoad keeps the shared manager across scene loads. If its object is
            // destroyed anyway, Unity's null comparison makes the next call create a new one.
            var owner = new GameObject("SFTimerManager");
            DontDestroyOnLoad(owner);
            _instance = owner.AddComponent<SFTimerManager>();
        }
        return _instance;
    }

    public void AddTimer(float delay, UnityAction action, bool unscaled = false, string name = "")
    {
        _entries.Add(new SFTimerEntry { Delay = delay, OnDone = action, Unscaled = unscaled, Name = name });
    }

    public void AddAnimator(float from, float to, float duration, UnityAction<float> onValue, bool loop = false, float delay = 0f, string name = "default", bool unscaled = false, UnityAction onEnd = null)
    {
        _entries.Add(new SFTimerEntry { From = from, To = to, Duration = duration, OnValue = onValue, Loop = loop, Delay = delay, Name = name, Unscaled = unscaled, OnDone = onEnd });
    }

    public void RemoveTimer(string name)
    {
        // Only timers match here, and StopAnimator matches only animators, so one name can serve
        // one of each. Every entry with the name is removed.
        _entries.RemoveAll(e => e.OnValue == null && e.Name == name);
    }

    public void StopAnimator(string name)
    {
        _entries.RemoveAll(e => e.OnValue != null && e.Name == name);
    }

    /// <summary>
    /// Fades the source's volume to zero; stops it at the end unless stop is false.
    /// </summary>
    public void FadeoutAudioSource(AudioSource source, float duration, bool stop = true)
    {
        AddAnimator(source.volume, 0f, duration, value =>
        {
            if (source != null) source.volume = value;
        }, false, 0f, string.Empty, false, () =>
        {
            if (source != null && stop) source.Stop();
        });
    }

    void Update()
    {
        // The loop walks a snapshot, so callbacks may add or remove entries. The Contains check
        // skips entries that an earlier callback removed this frame, and entries added during the
        // loop wait until the next frame.
        foreach (var entry in _entries.ToArray())
        {
            if (!_entries.Contains(entry))
            {
                continue;
            }
            entry.Elapsed += entry.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (entry.Elapsed < entry.Delay)
            {
                continue;
            }
            if (entry.OnValue == null)
            {
                _entries.Remove(entry);
                if (entry.OnDone != null) entry.OnDone();
                continue;
            }
            // Progress is counted from the end of the delay. Example: with delay 1, duration 2 and
            // elapsed 2, t is 0.5 and the value is halfway. A duration of zero or less jumps
            // straight to the end.
            var t = entry.Duration > 0f ? (entry.Elapsed - entry.Delay) / entry.Duration : 1f;
            if (t < 1f)
            {
                entry.OnValue(Mathf.LerpUnclamped(entry.From, entry.To, t));
                continue;
            }
            if (entry.Loop)
            {
                entry.OnValue(entry.To);
                // Resetting to Delay restarts the ramp without waiting out the delay again. A
                // looping animator never calls OnDone.
                entry.Elapsed = entry.Delay;
                continue;
            }
            // The entry is removed before its callbacks run, so a callback that calls StopAnimator
            // or adds an animator under the same name does not see it.
            _entries.Remove(entry);
            entry.OnValue(entry.To);
            if (entry.OnDone != null)
            {
                entry.OnDone();
            }
        }
    }
}
