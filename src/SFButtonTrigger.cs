/*
 * Turns contact from any physics body into a latching press that drives an optional target
 * Animator, a target SFMover, any SFButtonTriggerTarget listeners and the button's own Animator
 * and mover. The four collision and trigger callbacks all funnel into HandleTrigger, which fires
 * the press once and then only refreshes the last-touch time. Update watches that time and, when
 * AutoReset is on, releases the button after AutoResetTime seconds with no contact.
 */
using UnityEngine;

public class SFButtonTrigger : MonoBehaviour
{
    public Animator Source;
    public SFMover SourceMover;
    public Animator Target;
    public SFMover TargetMover;
    public SFButtonTriggerTarget[] TargetObjects;
    public bool AutoReset;
    public bool AutoResetTarget = true;
    public float AutoResetTime = 0.2f;
    /// <summary>
    /// Latch: true from the first qualifying contact until Update releases it, so holding the
    /// button fires the activation only once.
    /// </summary>
    private bool _activated;
    /// <summary>
    /// Refreshed on every Enter and Stay callback, so the reset timer only starts counting once
    /// contact stops.
    /// </summary>
    private float _lastTouchTime;
    private AudioSource _doorAudioSource;

    // Use this for initialization
    void Start()
    {
        if (Target != null)
        {
            _doorAudioSource = Target.GetComponent<AudioSource>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Example: AutoResetTime 0.2 and the last touch at 5.0 s, so the release runs on the first
        // frame after 5.2 s. Without AutoReset the button stays pressed for good.
        if (_activated && AutoReset && Time.time - _lastTouchTime > AutoResetTime)
        {
            _activated = false;
            // With AutoResetTarget false only the button itself pops back up; the target keeps its
            // activated state.
            if (AutoResetTarget)
            {
                if (Target != null)
                {
                    Target.SetTrigger("OnDeactivated");
                }
                if (TargetMover != null)
                {
                    TargetMover.SetMovesForward(false);
                }
                if (TargetObjects != null)
                {
                    foreach (var sfButtonTriggerTarget in TargetObjects)
                    {
                        sfButtonTriggerTarget.TriggerHandler(false);
                    }
                }
            }

            if (Source != null)
            {
                Source.SetTrigger("OnUnpressed");
            }
            if (SourceMover != null)
            {
                SourceMover.SetMovesForward(false);
            }
        }
    }

    /// <summary>
    /// The contact counts only if its collider or one of its parents carries a Rigidbody2D, and it
    /// is neither this object nor a direct child of it.
    /// </summary>
    void HandleTrigger(Collider2D collider)
    {
        var otherRB = collider.gameObject.GetComponent<Rigidbody2D>();
        if (otherRB == null)
        {
            otherRB = collider.gameObject.GetComponentInParent<Rigidbody2D>();
        }
        if (otherRB == null)
        {
            return;
        }
        if (collider.gameObject == gameObject)
        {
            return;
        }
        if (collider.gameObject.transform.parent == transform)
        {
            return;
        }

        if (!_activated)
        {
            if (Target != null)
            {
                Target.SetTrigger("OnActivated");

                if (_doorAudioSource != null)
                {
                    _doorAudioSource.Play();
                }
            }
            if (TargetMover != null)
            {
                // This toggles rather than sets, so each new press flips the target mover's
                // direction, while the auto-reset always sends it backward.
                TargetMover.SetMovesForward(!TargetMover.MovesForward);
            }
            if (TargetObjects != null)
            {
                foreach (var sfButtonTriggerTarget in TargetObjects)
                {
                    // Each entry's TriggerHandler has to be assigned before a press, which
                    // SFButtonTriggerTarget.Start does only when its object has an Animator.
                    sfButtonTriggerTarget.TriggerHandler(true);
                }
            }

            if (Source != null)
            {
                Source.SetTrigger("OnPressed");
            }
            if (SourceMover != null)
            {
                SourceMover.SetMovesForward(true);
            }
            
            _activated = true;
        }

        // This runs even when already activated, which keeps a held button from auto-resetting.
        _lastTouchTime = Time.time;
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Every contact point is passed on, so one collision may call HandleTrigger several times;
        // after the first call these only refresh the touch time.
        foreach (var contact in collision.contacts)
        {
            HandleTrigger(contact.collider);
        }
    }

    public void OnCollisionStay2D(Collision2D collision)
    {
        foreach (var contact in collision.contacts)
        {
            HandleTrigger(contact.collider);
        }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        HandleTrigger(collider);
    }

    public void OnTriggerStay2D(Collider2D collider)
    {
        HandleTrigger(collider);
    }
}
