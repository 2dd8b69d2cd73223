/*
 * Keeps the ball spinning by applying constant torque on every physics step, and plays the hit
 * sound only once, on its first collision with a layer-0 object.
 */
using UnityEngine;

public class SFBossSpikeball : MonoBehaviour
{

    public float speed;
    public Rigidbody2D rig;
    public AudioClip hit_snd;
    public AudioSource aud;
    bool hit = false;

    void FixedUpdate()
    {
        rig.AddTorque(speed);
    }


        void OnCollisionEnter2D(Collision2D coll)
        {
            if (!hit && coll.gameObject.layer == 0)
            {
                aud.PlayOneShot(hit_snd, 1.0f);
                hit = true;
            }
    }
}
