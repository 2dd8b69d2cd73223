/*
 * When its SFButtonTriggerTarget reports true, rotates the Rigidbody2D by AngleStep degrees over
 * Duration seconds through MoveRotation. A false report does nothing.
 */
using UnityEngine;
using SFTimer;

public class SFRotator : MonoBehaviour {

	Rigidbody2D _rigidBody;
	public float AngleStep = 45f;
	public float Duration = 0.5f;

	// Use this for initialization
	void Start () {
		var trigger = GetComponent<SFButtonTriggerTarget>();
		trigger.TriggerHandler = OnTrigger;

		_rigidBody = GetComponent<Rigidbody2D>();
	}
	
	void OnTrigger(bool val) {

		if (val) {
			// The start angle is read when triggered, so a trigger during a turn starts a new
			// animator from the partly turned angle.
			SFTimerManager.GetInstance ().AddAnimator (_rigidBody.rotation, _rigidBody.rotation + AngleStep
				, Duration
				, (float rot) => {

					_rigidBody.MoveRotation (rot);

				}, false, 0f, "default", false);
		}

	}
}
