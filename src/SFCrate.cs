/*
 * Plays an impact sound whose volume scales with the body's speed, at most once every half second.
 */
using UnityEngine;

public class SFCrate : MonoBehaviour 
{
	float sound_time;
	
	public Rigidbody2D rig;
	public bool CheckVelocity = false;
	
	private AudioSource _audioSource;
    public bool PlayAlways = true;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
    }

	void OnCollisionEnter2D(Collision2D collision)
	{
		if(collision.gameObject.tag.Equals("NoSoundColliders"))
        {
            return;
        }

        // With PlayAlways off, a sound that is still playing blocks a new one.
        if(!PlayAlways && _audioSource.isPlaying)
        {
            return;
        }

        if(CheckVelocity)
        {
            if(rig.velocity.magnitude < 1)
            {
                return;
            }
        }

		// Speed 3 gives 30 and volume 0.6; speeds of 0.5 or less never pass the > 5 test.
		float sound =  rig.velocity.magnitude * 10;	

		if(sound > 5 && sound_time < Time.time - 0.5f)
		{
			_audioSource.volume = sound/50;			
			_audioSource.pitch = Random.Range(0.8f,1.2f);
			_audioSource.Play();		
			sound_time = Time.time;
		}	
	}
}
