/*
 * Plays a random clip from sounds at random intervals between min_delay and max_delay, each time
 * with a random pitch and stereo pan, until Stop is called.
 */
using System;
using UnityEngine;

public class SFEnvSoundRandom : MonoBehaviour {

	public AudioSource audsrc;
	public AudioClip[] sounds;
	private float sound_time;
	private float sound_delay;
	public float min_delay = 1f;// default 1
	public float max_delay = 2f;// default 2
	public float min_pitch = 0.8f;// default 0.8
	public float max_pitch = 1.2f;// default 1.2
	public float pan_amount = 0.5f; // default 0.5

	private bool _stopped = false;
	
	void Update () {
		if(_stopped)
		{
			return;
		}
		
		// sound_time and sound_delay both start at 0, so the first clip plays on the first frame
		// after time zero.
		if(sound_time + sound_delay < Time.time)
		{
			audsrc.pitch = UnityEngine.Random.Range(min_pitch, max_pitch);
			// Swapped bounds still give a pan within plus or minus pan_amount, such as -0.5 to
			// 0.5.
			audsrc.panStereo = UnityEngine.Random.Range(pan_amount, -pan_amount);
			audsrc.PlayOneShot(sounds[UnityEngine.Random.Range(0, sounds.Length)], 1f);
			sound_time = Time.time;
			sound_delay = UnityEngine.Random.Range(min_delay, max_delay);
		}
		
		
	}

	public void Stop()
	{
		_stopped = true;
	}

}
