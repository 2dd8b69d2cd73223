/*
 * Spins the object about its z axis each physics step, through a Rigidbody2D's angular velocity
 * when one is found, otherwise by rotating the transform directly.
 */
using UnityEngine;

public class SFSpinner : MonoBehaviour {
    public Rigidbody2D rig;
    private float _angle;
    public float speed = 10f;

    public void Start() {
        rig = GetComponentInChildren<Rigidbody2D>();
    }

    private void FixedUpdate() {
        if (rig != null) {
            rig.angularVelocity = speed;
        }
        else {
            var euler = transform.rotation.eulerAngles;
            // _angle starts at zero and replaces the current z rotation, while x and y are kept;
            // speed is in degrees per second, so 10 at a 0.02 s step adds 0.2 degrees.
            _angle += speed * Time.fixedDeltaTime;
            transform.rotation = Quaternion.Euler(euler.x, euler.y, _angle);
        }
    }
}
