/*
 * Launches a projectile on start, and on entering any trigger spawns an optional explosion,
 * removed after ExplosionDuration, then destroys itself.
 */
using UnityEngine;

public class SFTorpedo : MonoBehaviour {

	public Vector2 StartVelocity = new Vector2(-10,0);
	public float ExplosionDuration = 1.0f;
	public GameObject ExplosionPrefab;

	private float _startTime;

	void Start () {
		_startTime = Time.time;
	
		Rigidbody2D rigidBody2D = GetComponent <Rigidbody2D> ();
		// StartVelocity is in local space, so the default flies along the object's local negative
		// x.
		rigidBody2D.velocity = transform.TransformDirection(StartVelocity);
	}

	public void OnTriggerEnter2D (Collider2D collider) {
		DestroyProjectile ();
	}

	public void DestroyProjectile () {
		if (ExplosionPrefab != null) {
			GameObject go = (GameObject)Instantiate (ExplosionPrefab, transform.position, transform.rotation);
			Destroy (go, ExplosionDuration);
		}
		Destroy (gameObject);
	}
}
