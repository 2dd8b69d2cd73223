/*
 * At Start, gives this object's Animator, if it has one, a random speed between minSpeed and
 * maxSpeed.
 */
using UnityEngine;

public class SFRandomAnimatorSpeed : MonoBehaviour 
{
	public float maxSpeed = 1.2f;
	public float minSpeed = 0.8f;
	void Start () {

		var anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.speed = Random.Range(minSpeed, maxSpeed);
		}		
	}
}
