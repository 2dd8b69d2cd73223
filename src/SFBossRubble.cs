using UnityEngine;

public class SFBossRubble : MonoBehaviour
{
    float deathpos;

	// Use this for initialization
	void Start ()
    {
        // Rubble is removed once it has fallen 50 units below where it spawned.
        deathpos = transform.position.y - 50.0f;
	}
	
	// Update is called once per frame
	void FixedUpdate ()
    {
	    if (transform.position.y < deathpos)
            Destroy(gameObject);
	}

}
