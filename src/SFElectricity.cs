/*
 * Draws a jittering lightning line between two transforms every frame and switches the whole beam
 * on and off, either on a repeating timetable of intervals or from a button trigger. Start hides
 * the beam when intervals exist and hooks up the trigger. Update steps through Intervals
 * cyclically and toggles visibility each time one elapses. ShowBeam is the one place that plays or
 * fades the audio sources and switches child line renderers, particle systems and trigger
 * colliders together. LateUpdate redraws the line whether or not the beam is visible.
 */
using UnityEngine;
using Soomla;
using UnityEngine.Events;

public class SFElectricity : MonoBehaviour {

    public LineRenderer lineren;
    public Transform start_point;
    public Transform end_point;
    public int points;
    public float strength;

    // Interval where some visibility will be at full time and some not
    public float[] Intervals;
    // Delay all intervals by seconds
    public float Delay;

    private int _curInterval;
    private float _lastIntervalTime = 0f;

    private bool _beamVisible = true;

    public AudioSource[] AudioSources;

    private void Awake()
    {
        foreach (var aSource in AudioSources)
        {
            // Audio is started only by ShowBeam, so sources must not start by themselves when the
            // object loads.
            aSource.playOnAwake = false;
        }
    }

    private void Start()
    {
        _lastIntervalTime = Time.time;

        if(Intervals.Length > 0)
        {
            // With a timetable the beam starts hidden, so Intervals[0] is the first hidden span
            // and Intervals[1] the first visible one.
            ShowBeam(false);
        }

        var triggerTarget = GetComponent<SFButtonTriggerTarget>();
        if(triggerTarget != null)
        {
            triggerTarget.TriggerHandler = (bool val) => {
                // A pressed trigger (true) hides the beam and a released one shows it.
                ShowBeam(!val);
            };
        }
    }

    public void Update()
    {
        if(Intervals.Length == 0)
        {
            return;
        }

        var curInterval = Intervals[_curInterval % Intervals.Length];
        // Adding the interval to _lastIntervalTime, instead of resetting it to Time.time, keeps
        // the schedule from drifting. For example, intervals {1, 2} with no Delay toggle at 1 s, 3
        // s, 4 s and 6 s. Delay shifts every toggle later, and at most one toggle happens per
        // frame.
        if(Time.time - Delay - _lastIntervalTime > curInterval)
        {
            ShowBeam(!_beamVisible);
            _curInterval++;
            _lastIntervalTime += curInterval;
        }
    }

    private void ShowBeam(bool show)
    {
        _beamVisible = show;

        if(_beamVisible)
        {
            foreach(var aSource in AudioSources)
            {
                aSource.Play();
            }
        }
        else
        {
            foreach(var aSource in AudioSources)
            {
                SFTimerManager.GetInstance().FadeoutAudioSource(aSource, 0.5f);
            }
        }

        var lineRenders = GetComponentsInChildren<LineRenderer>();
        foreach (var lineRend in lineRenders)
        {
            lineRend.enabled = show;
        }
        var particleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (var pSystem in particleSystems)
        {
            if(show)
            {
                pSystem.Play();
            }
            else
            {
                pSystem.Stop();
                pSystem.Clear();
            }
        }
        var triggers = GetComponentsInChildren<Collider2D>();
        foreach (var trigger in triggers)
        {
            if(trigger.isTrigger)
            {
                trigger.enabled = show;
            }
        }
        
    }

    void LateUpdate () {

        Vector3 diff = start_point.position - end_point.position;

        for (int i = 0; i < points; i++)
        {
            Vector3 rVec = Vector3.zero;

            if (i != 0 && i != (points - 1))
            {
                rVec = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0);
            }

            // Points are spread evenly from start (index 0) to end (index points-1). Only inner
            // points get a random x/y offset within ±strength, so both ends stay pinned.
            lineren.SetPosition(i, start_point.position - (diff / (points - 1) * i) + rVec);
        }
	}
}
