/*
 * Makes a Rigidbody2D bob up and down around its starting height. FixedUpdate changes vertical
 * velocity by 0.1 per step within MinVel..MaxVel and reverses direction at the range limits, after
 * an initial hold based on Delay.
 */
using UnityEngine;

public class SFMedussa : MonoBehaviour {
    public float range = 1;
    public Rigidbody2D rig;
    public float MinVel = -1f;
    public float MaxVel = 3f;
    float starty;
    bool move_up = false;
    public Animator anim;
    public float Delay = 0;
    public bool GlobalDelay = true;
    float _holdUntilTime = 0;

    // Use this for initialization
    void Start ()
    {
        starty = transform.position.y;
        _holdUntilTime = Time.time + Delay;
	}

    void OnEnable()
    {
        // With GlobalDelay the hold counts only from Start; otherwise every OnEnable restarts it,
        // so a re-enabled object waits Delay again.
        if (!GlobalDelay)
            _holdUntilTime = Time.time + Delay;
    }

    void FixedUpdate()
    {
        if (Time.time < _holdUntilTime)
        {
            rig.velocity = Vector2.zero;
            return;
        }

        if(move_up)
        {
            if (rig.velocity.y < MaxVel)
            rig.velocity += new Vector2(0, 0.1f);

            // The upper turn point is one unit below starty + range, while the lower one is starty
            // - range; e.g. with starty 0 and range 2 it turns at y 1 and y -2.
            if(transform.position.y > starty + range - 1)
            {
                move_up = false;
                if (anim != null)
                    anim.SetBool("move_up", move_up);
            }
        }
        else
        {
            if(rig.velocity.y > MinVel)
            rig.velocity -= new Vector2(0, 0.1f);

            if(transform.position.y < starty - range)
            {
                move_up = true;
                if (anim != null)
                    anim.SetBool("move_up", move_up);
            }
        }
    }
}
