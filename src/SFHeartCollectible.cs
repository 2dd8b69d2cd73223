/*
 * Gives the goo health when it touches the heart, then removes the heart behind a two-second
 * collect effect.
 */
using UnityEngine;

public class SFHeartCollectible : MonoBehaviour
{
	public Transform collect_effect;
	public int UniqueId = -1;

	private bool _collected = false;

	void Start()
	{
	}
	
	public void OnTriggerEnter2D (Collider2D collider)
	{
		if (_collected) {
			return;
		}
		if (collider.gameObject.tag == "Magnet") {
			return;
		}

		// A goo riding a mount is found through the mount; otherwise it is looked up in the
		// collider's parents.
		SFGoo goo = null;
		SFMount mount = collider.GetComponentInParent<SFMount>();
		if (mount != null) {
			goo = mount.GetRider();
		}
		if (goo == null) {
			goo = collider.GetComponentInParent<SFGoo>();
		}
		if (goo == null) {
			return;
		}
		// When IncreaseHealth returns false the heart stays, so a later touch can still collect
		// it.
		if (!goo.IncreaseHealth()) {
			return;
		}
		_collected = true;
		
		Transform collect_effect_instance = Instantiate(collect_effect, transform.position, collect_effect.rotation) as Transform;
		Destroy(collect_effect_instance.gameObject, 2);
		Destroy(gameObject);
	}
}
