/*
 * Drives a press animation on a fixed cycle measured from global time. Each cycle fires MoveDown
 * at Delay seconds into the cycle and MoveUp once the down animation and WaitTimeDown have passed.
 */
using UnityEngine;

public class SFPressa : MonoBehaviour 
{
	
	public float AnimatorSpeed = 1;

	#region Private Fields

	private Animator _anim;
	
	public float Delay = 0;
	private float _totalTime;

	public float WaitTimeUp  = 2;
	public float WaitTimeDown = 2;

	private float _animDownDuration = 0.66f;
	private float _animUpDuration = 2.33f;
	#endregion Private Fields

	#region Unity Methods

	void Start()
	{
		_anim = GetComponent<Animator>();
		// With the defaults, one cycle is 0.66 + 2 + 2.33 + 2 = 6.99 seconds.
		_totalTime = _animDownDuration + WaitTimeDown + _animUpDuration + WaitTimeUp;
    }

	void Update()
	{
		// Cycles are aligned to Time.time, so presses with equal settings stay in step whenever
		// they start.
		var globalTimer = Mathf.Floor(Time.time / _totalTime);
		var downTimer = globalTimer*_totalTime + Delay;	

		var timeMoveDown = downTimer;
		var timeMoveUp = downTimer + _animDownDuration + WaitTimeDown;

		// True only in the frame where time crosses the mark, so each trigger fires once per
		// cycle.
		if (Time.time - Time.deltaTime < timeMoveDown && Time.time >= timeMoveDown)
		{
			_anim.SetTrigger("MoveDown");
			_anim.ResetTrigger("MoveUp");
			return;
		}

		if (Time.time - Time.deltaTime < timeMoveUp && Time.time >= timeMoveUp)
		{
			_anim.SetTrigger("MoveUp");
			_anim.ResetTrigger("MoveDown");
		}
	}

	#endregion Unity Methods
}
