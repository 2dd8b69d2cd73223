/*
 * A projectile launched at Start with StartVelocity turned into world space by its rotation.
 * Touching any trigger destroys it and spawns an explosion that is removed after ExplosionDuration
 * seconds.
 */
using UnityEngine;



public class SFProjectile : MonoBehaviour
{
	public GameObject ExplosionPrefab ;

	public Vector2 StartVelocity = new Vector2( -10 , 0); 

	public float ExplosionDuration = 1;

	float _startTime;

	
	void Start () {
		_startTime = Time.time ;
		var rigidBody = GetComponent<Rigidbody2D>();
		// Example: rotated 180 degrees, the default (-10, 0) becomes (10, 0).
		rigidBody.velocity = transform.TransformDirection (StartVelocity); 
	}


	public void OnTriggerEnter2D(Collider2D collider)
	{
		DestroyProjectile();
	}

	public void DestroyProjectile()
	{
		if (this.ExplosionPrefab != null) {
			var ex = Instantiate (this.ExplosionPrefab, this.transform.position, this.transform.rotation);
			Destroy (ex, ExplosionDuration );
		}
		Destroy (this.gameObject);
	}
}
