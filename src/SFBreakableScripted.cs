/*
 * Breaks a scripted object when Break is called. The first call removes its collider, plays
 * particles and sound, spawns an item through SFSpawingBox if present and schedules its own
 * removal after 1.2 seconds. Every call also flings the break_parts pieces loose, destroys
 * destroy_parts, spawns die_effect and removes the pieces after 5 seconds.
 */
using UnityEngine;

public class SFBreakableScripted : MonoBehaviour
{
	public Transform collision_object;
	public ParticleSystem[] particles;
	public bool StopSmashing = false;
	public GameObject[] break_parts;
    public GameObject[] destroy_parts;
    public Transform die_effect;

	private AudioSource _audioSource;

	private bool broke;

    private SFSpawingBox _spawningBox;

	// Use this for initialization
	void Start ()
	{
		_audioSource = GetComponent<AudioSource> ();
        _spawningBox = GetComponent<SFSpawingBox>();
	}

	public void Break ()
	{
		if (!broke) {
			Destroy (collision_object.gameObject);
            GetComponent<BoxCollider2D>().enabled = false;
			for (int x = 0; x < particles.Length; x++) {
				particles [x].Play ();
			}
			if (_audioSource != null)
            {
				// The pitch varies between 0.75 and 1.25, so repeated breaks sound different.
				_audioSource.pitch = Random.Range (0.75f, 1.25f);
				_audioSource.Play ();
			}

			broke = true;

            if (_spawningBox != null)
            {
                _spawningBox.SpawnItem();
            }

            Destroy(gameObject, 1.20f);//break object after sound of box just only done
		}

		for(int x = 0;x<break_parts.Length;x++){
			Collider2D coll = break_parts[x].GetComponent<Collider2D>();
			if (coll != null){
				Destroy(coll);
			}
			// Unparenting lets the pieces outlive the 1.2-second removal of this object, since
			// children are destroyed with their parent.
			break_parts[x].transform.parent = null;
			Rigidbody rig = break_parts[x].GetComponent<Rigidbody>();
			if (rig == null)
				rig = break_parts[x].AddComponent<Rigidbody>();
		    Rigidbody2D rig2 = null;
			if (rig == null)
				rig2 = break_parts[x].AddComponent<Rigidbody2D> ();
			SpriteRenderer spr = break_parts [x].GetComponent<SpriteRenderer> ();
			if (spr != null && rig != null) {
				Vector3 center = spr.bounds.center - break_parts[x].transform.position;
				// The centre of mass goes at the sprite's visual centre, so each piece spins
				// around what is seen.
				rig.centerOfMass = center;
				spr.sortingLayerName = "collectible";
				spr.sortingOrder = 100;
			}
			// Nudges each piece 0.1 toward the camera so it draws in front.
			break_parts[x].transform.position -= new Vector3(0,0,0.1f);

			if (rig != null) {
				// The fling is a sideways speed of -7 to 7, an upward push and a spin of up to 360
				// degrees per second.
				rig.velocity = new Vector3 (Random.Range(-7.0f,7.0f), Random.Range (10.0f, 1.0f), Random.Range (0.0f, -2.0f));
				rig.angularVelocity = new Vector3 (0.0f, 0.0f, Random.Range (-360.0f, 360.0f));
			}
			if (rig2 != null) {
				rig2.velocity = new Vector2 (Random.Range(-7.0f,7.0f), Random.Range (10.0f, 1.0f));
				rig2.angularVelocity = Random.Range (-360.0f, 360.0f);
			}
		}
        for (int x = 0; x < destroy_parts.Length; x++)
        {
            Destroy(destroy_parts[x].gameObject);
        }

        if (die_effect != null)
        {
            Transform clone = Instantiate(die_effect, transform.position, die_effect.rotation) as Transform;
            Destroy(clone.gameObject, 1.5f);
        }

		Destroy(gameObject.GetComponent<Animator>());
		foreach(GameObject x in break_parts){
			Destroy(x,5.0f);
		}
		Destroy(gameObject,5.0f);
	}
}
