/*
 * Exposes a bool callback that plays the object's "OnActivated" or "OnDeactivated" Animator
 * trigger, for SFButtonTrigger to call.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFButtonTriggerTarget : MonoBehaviour {
    [HideInInspector]
    public UnityAction<bool> TriggerHandler;

	// Use this for initialization
	public void Start () {
        var anim = GetComponent<Animator>();
        // Without an Animator the handler stays null.
        if (anim == null)
        {
            return;
        }

	    // The lambda captures the Animator looked up above, so each later call reuses it.
	    TriggerHandler = ((bool activated) =>
	    {
	        if (activated)
	        {
                anim.SetTrigger("OnActivated");
            }
            else
            {
                anim.SetTrigger("OnDeactivated");
            }
        });
	}
}
