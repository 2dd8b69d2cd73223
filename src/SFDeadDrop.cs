/*
 * Fires the animator's drop trigger on each 2D collision.
 */
using UnityEngine;

public class SFDeadDrop : MonoBehaviour {
	public Animator anim;

	void OnCollisionEnter2D () {
		anim.SetTrigger("drop");
		
	}
}
