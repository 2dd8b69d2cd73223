/*
 * Repeatedly drops one water object: once the timer has passed, an inactive object is placed 5
 * times its x scale above the parent and given downward speed, and when it falls below -10 minus
 * that height it is hidden until interval seconds later.
 */
using UnityEngine;

public class SFWaterFall : MonoBehaviour {
	public Transform water;
	public float interval;
	public float speed;
	private float water_time;

	// Update is called once per frame
	void Update () {
		if(water_time < Time.time){
			if(!water.gameObject.activeSelf){
			water.gameObject.SetActive(true);
			// With x scale 1 it starts at y 5 and is hidden below y -15.
			water.localPosition = new Vector3(0, 5*water.localScale.x, 0);
			water.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -speed);
			}
			if(water.localPosition.y < -10 - 5*water.localScale.x){
				 water_time = Time.time + interval;
				water.gameObject.SetActive(false);
			}
		}
	}
}
