/*
 * At Start, sets aud's pitch to a random value between min_max.x and min_max.y.
 */
using UnityEngine;

public class SFRandomPitch : MonoBehaviour 
{
	public AudioSource aud;
	public Vector2 min_max = new Vector2 (0.8f,1.2f);

	void Start()
	{
		aud.pitch = Random.Range (min_max.x , min_max.y);
	}
}
