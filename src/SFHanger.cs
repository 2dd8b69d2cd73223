/*
 * Drops this enemy down on a line when the goo passes below it, then pulls it back up. Update
 * watches for the goo below and within 5 units horizontally, halts the crawler and makes the body
 * kinematic. It then steps attacking through 1 (descend), 2 (hang one second with the Attack
 * animation) and 3 (climb at half speed). Back at basey it snaps into place and sets a 1.5 second
 * cooldown, and on the next frame crawling resumes.
 */
using UnityEngine;

public class SFHanger : MonoBehaviour {

	public float distance;
	public float speed;
	public Animator anim;
	public Rigidbody2D rig;
	public SFCrawler crawler;
	public SFEnemy enemy;
	public LineRenderer lineren;
	private bool stopped;
	private int attacking;
	private float basey;
	private float next_attack;
	private float hang;

	void Update () {
		if (enemy.dead) {
			lineren.enabled = false;
			return;
		}
		// The line runs from just above the height where the attack began down to the current
		// position.
		lineren.SetPosition(0, new Vector3(transform.position.x, basey+0.2f, transform.position.z));
		lineren.SetPosition(1, transform.position);
		if (SFGoo.pos.y < transform.position.y && Mathf.Abs(SFGoo.pos.x - transform.position.x) < 5f && Time.time>next_attack && !stopped) {
			crawler.Stop(true);
			stopped = true;
			rig.isKinematic = true;
			attacking = 1;
			basey = transform.position.y;
			lineren.enabled = true;
		}
		if (stopped && attacking == 0) {
			crawler.Stop(false);
			stopped = false;
			rig.isKinematic = false;
			lineren.enabled = false;
		}
		if (attacking > 0) {
			if (attacking == 1) {
				transform.position -= new Vector3(0,speed*Time.deltaTime,0);
				if (transform.position.y < basey-distance) {
					attacking = 2;
					anim.SetBool("Attack", true);
					hang = Time.time;
				}
			}
			if (attacking == 2 && hang<Time.time-1f) {
				attacking = 3;
			}
			if (attacking == 3) {
				transform.position += new Vector3(0,speed/2*Time.deltaTime,0);
				if (transform.position.y >= basey) {
					attacking = 0;
					transform.position = new Vector3(transform.position.x, basey, transform.position.z);
					anim.SetBool("Attack", false);
					next_attack = Time.time+1.5f;
				}
			}
		}
	
	}
}
