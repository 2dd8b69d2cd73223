/*
 * Plays a clip on each 2D collision, pitch jittered by up to ±randompitch when nonzero.
 */
using UnityEngine;

public class SFCollisionSound : MonoBehaviour 
{
	public AudioSource aud;
	public AudioClip sound;
	public float randompitch= 0.0f;
	
	void OnCollisionEnter2D()
	{
		if(randompitch != 0f)
		{
			aud.pitch = 1f + Random.Range(-randompitch,randompitch);
		}
		
		aud.PlayOneShot(sound,1f);
	}
}
