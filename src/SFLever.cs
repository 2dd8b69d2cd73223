/*
 * Drives a physics lever that toggles its targets when pushed past ThresholdAngle. FixedUpdate
 * pins the lever in place and springs it back upright while idle. On a push it fires the
 * activation and then the deactivation triggers and flips TargetMover's direction. The lever is
 * then driven on for one second, returned, and made heavy for a short lockout.
 */
using UnityEngine;

public class SFLever : MonoBehaviour{
	
	public float ThresholdAngle = 4f;
	public float AutoResetTime = 1.0f;
	public Rigidbody2D lever;
	public bool AutoResetTarget = false;
	public float LeverDisableTime = 0.0f;


	public SFCollisionNotifier notifier;
	public Animator anim;
	public SFMover TargetMover;
	public Animator TargetAnimator;
	public SFButtonTriggerTarget[] TriggerTargets;
	
	private float ang;
	private bool pushing;
	private bool reset = true;
	private int pressed = 0;
	private float press_time;

	private Vector3 _initialPos;
	private bool _reseting = false;
	private bool _sentFlag = false;
	
	void Start () {
		_initialPos = lever.transform.position;
		press_time = Time.time-10f;
		notifier.CollisionEnterHandler = OnCollisionEnter2D;
		notifier.CollisionExitHandler = OnCollisionExit2D;
	}
	
	void FixedUpdate () {
		
		//To make sure the platform does not move
		lever.transform.position = _initialPos;
		ang = lever.transform.localEulerAngles.z;
		// Maps the angle to -180..180, so 350 becomes -10.
		if (ang>180f)
			ang -=360;
		if (reset) {
			// The spring speed grows with the tilt and is capped at 80, so a 5 degree tilt gives
			// -50.
			lever.angularVelocity = Mathf.Clamp(-ang*10f,-80f,80f);
		} else {
			lever.angularVelocity = 60*pressed;
			// One second after a press the lever starts its return and cannot be pressed until the
			// lockout ends.
			if (Time.time > press_time+1f) {
				_reseting = true;
				reset = true;
				pushing = false;
			}
		}
		if (pushing && reset && !_reseting) {
			if (Mathf.Abs(ang) > ThresholdAngle) {
				reset = false;
				press_time = Time.time;
				if (TargetAnimator != null) {
					TargetAnimator.SetTrigger("OnActivated");
				}
				anim.SetTrigger("OnPressed");
				if (TriggerTargets != null) {
					foreach (SFButtonTriggerTarget trigger_target in TriggerTargets) {
						trigger_target.TriggerHandler(true);
					}
				}
				// pressed keeps the side the lever was pushed to, so it keeps turning that way.
				if (ang>0) {
					pressed = 1;
					if(TargetMover)
						TargetMover.SetMovesForward(!TargetMover.MovesForward);
				} else {
					pressed = -1;
					if(TargetMover)
						TargetMover.SetMovesForward(!TargetMover.MovesForward);
				}
				if (TargetAnimator != null) {
					TargetAnimator.SetTrigger("OnDeactivated");
				}
				anim.SetTrigger("OnUnpressed");
				if (TriggerTargets != null) {
					foreach (SFButtonTriggerTarget trigger_target in TriggerTargets) {
						trigger_target.TriggerHandler(false);
					}
				}
				if (AutoResetTarget) {
					if (this == null) {
						return;
					}
					// With AutoResetTarget the mover is flipped back and reactivated after
					// AutoResetTime.
					SFTimerManager.GetInstance ().AddTimer(AutoResetTime, delegate() {
						if(TargetMover)
							TargetMover.SetMovesForward(!TargetMover.MovesForward);
						if (TargetAnimator != null) {
							TargetAnimator.SetTrigger("OnActivated");
						}
					}, false);
				}
			}
		}
		
		if (_reseting && (Mathf.Abs(ang) < ThresholdAngle)) {
			if(!_sentFlag)
			{
				_sentFlag = true;
				Rigidbody2D rb = GetComponentInChildren<Rigidbody2D>();
				// The first child Rigidbody2D becomes 100 times heavier for 0.6 seconds plus
				// LeverDisableTime, and _sentFlag allows one such timer per return.
				rb.mass = rb.mass * 100.0f;
				SFTimerManager.GetInstance ().AddTimer(0.6f + LeverDisableTime, delegate() {
					if (this == null) {
						return;
					}
					_reseting = false;
					_sentFlag = false;
					rb.mass = rb.mass / 100.0f;
				}, false);
			}
		}
	}
	
		
	void OnCollisionEnter2D(Collision2D coll) {
		pushing = true;
	}
	void OnCollisionExit2D(Collision2D coll) {
		pushing = false;
	}

}
