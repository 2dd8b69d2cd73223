/*
 * Hurts goo and kills enemies that overlap its trigger, checked on enter and on every stay step.
 * The goo is found through a mount's rider first, then through the collider's parents. The attack
 * animation plays whenever a goo is found.
 */
using UnityEngine;

public class SFTrap : MonoBehaviour {
	public Animator anim;
    public bool DismemberGoo;

	public bool InjureGoo = true;
	public bool InjureEnemies = true;

	void Start() {
		if (anim) {
			// A random playback speed between 0.9 and 1.1 keeps neighbouring traps out of step.
			anim.speed = Random.Range(0.9f,1.1f);
		}
	}
	
	public void OnTriggerEnter2D(Collider2D collider) {
		HandleTrigger (collider);
	}

	public void OnTriggerStay2D(Collider2D collider) {
		HandleTrigger (collider);
	}

	private void HandleTrigger(Collider2D collider) {

		if (collider.isTrigger) {
			return;
		}

		SFGoo goo = null;

		SFMount mount = collider.gameObject.GetComponentInParent<SFMount>();
		if (mount != null) {
			goo = mount.GetRider ();
		}
		if (goo == null) {
			goo = collider.gameObject.GetComponentInParent <SFGoo>();
		}
		
		if (goo != null) {

			// With InjureGoo off, the trap kills a living goo outright using the DismemberGoo
			// flag. The laugh plays only on a kill or a successful injury.
			if (!InjureGoo) {
                if (!goo.IsDead())
                {
                    goo.Die(DismemberGoo);
				SFSingleton<SFEvilLaughManager>.Instance.PlayRandomLaugh ();
			}
            }
            else if (!goo.IsInvincible() && !goo.IsDead())
            {
				bool injured = goo.Injure();
				if (injured) {
					SFSingleton<SFEvilLaughManager>.Instance.PlayRandomLaugh ();
				}
			}
			

			if (anim)
			{
				anim.SetTrigger("OnAttack");
			}
		}
        SFEnemy enemy = collider.GetComponent<SFEnemy>();
        if(enemy ==null)
        {
            enemy= collider.GetComponentInParent<SFEnemy>();
        }
        // The dead check stops the stay callback from killing the same enemy again.
        if (enemy != null && !enemy.dead && InjureEnemies && enemy.CanBeKilledByTrap)
        {
            enemy.Kill(true);
        }
	}
}
