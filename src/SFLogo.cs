/*
 * Keeps the screen awake, then loads scene main after the animation.
 */
using UnityEngine;

public class SFLogo : MonoBehaviour
{
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void OnAnimationFinished()
	{
		Application.LoadLevel("main");
	}
}
