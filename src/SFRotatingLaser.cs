/*
 * Each frame, casts a ray along the local right axis against mask, moves end_point to the hit, and
 * stretches the box collider from this object to that point.
 */
using UnityEngine;

public class SFRotatingLaser : MonoBehaviour
{
	public Transform start_point;
	public Transform end_point;
	public BoxCollider2D coll;
	public LayerMask mask;
	void Start () {
	
	}

	void Update()
	{
		RaycastHit2D hit = Physics2D.Raycast (transform.position, transform.right, Mathf.Infinity , mask);
		if (hit.collider != null) {

			end_point.position = hit.point;
			coll.size = new Vector2(hit.distance , 0.2f) ;
			// The offset is half the distance, so the box spans from origin to hit; a hit at 6
			// gives size 6 centred at 3. With no hit, the previous values stay.
			coll.offset = new Vector2(hit.distance / 2f , 0f) ;
		}
	}
}
