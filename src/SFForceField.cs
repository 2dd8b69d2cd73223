/*
 * Pushes 2D rigidbodies on chosen layers while they overlap this trigger, either with a fixed
 * world force or along this object's up axis. With ObjRotation on, the push and the listed
 * particle emitters are switched on only while RotatedObject's z angle falls in a range that
 * Active selects.
 */
using UnityEngine;

public class SFForceField : MonoBehaviour
{
    public bool LocalForce;
    public bool ObjRotation;
    public bool Active;
    public GameObject RotatedObject;
    public ParticleSystem[] Particles;
    public Vector2 Force = new Vector2(0, 1);
    public LayerMask LayerMask;
    double angle;
    bool Rotated;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if ((RotatedObject != null) && ObjRotation)
        {
            angle = RotatedObject.transform.rotation.eulerAngles.z * 57.295779513082320876798154814169d;
            // Active on: the field works only for z between 359 and 360 degrees. Active off: it
            // works only for z strictly between 0 and 350. Particle emission follows the same
            // flag.
            if (Active) Rotated = (RotatedObject.transform.rotation.eulerAngles.z > 359); else Rotated = ((RotatedObject.transform.rotation.eulerAngles.z > 0) && (RotatedObject.transform.rotation.eulerAngles.z < 350));
            foreach (ParticleSystem s in Particles)
            {
                s.enableEmission = Rotated;
            }
        }
    }

    void HandleTrigger(Collider2D collider)
    {
        // The collider's layer bit must be set in the mask. Example: layer 8 is bit 1 << 8 = 256.
        if ((LayerMask.value & (1 << collider.gameObject.layer)) == 0)
        {
            return;
        }
        // This includes a Rigidbody2D on the collider's own object as well as any in its children.
        var rigidbodies = collider.gameObject.GetComponentsInChildren<Rigidbody2D>();

        // If ObjRotation is on but RotatedObject is null, Rotated stays false and no force is
        // applied.
        if (!ObjRotation || Rotated)
            foreach (var body in rigidbodies)
            {
                if (LocalForce)
                {
                    // Local mode uses only the sum of the two Force components as a magnitude
                    // along local up; the default (0, 1) gives a push of 1 along transform.up.
                    body.AddForce(transform.up * (Force.x + Force.y));
                }
                else
                {
                    body.AddForce(Force);
                }
            }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        HandleTrigger(collider);
    }

    public void OnTriggerStay2D(Collider2D collider)
    {
        HandleTrigger(collider);
    }
}
