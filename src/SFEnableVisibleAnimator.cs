/*
 * Turns the animator on only while a camera can see this object.
 */
using UnityEngine;

public class SFEnableVisibleAnimator : MonoBehaviour {
    public Animator anim;
    
    void OnBecameVisible() {
        anim.enabled = true;
    }
    void OnBecameInvisible() {
        anim.enabled = false;
    }
}
