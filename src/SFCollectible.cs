/*
 * A pickup that colors itself from its world position, reacts to the player touching it, and feeds
 * the player's color and collectible count. Start, and OnEnable after the first Start, pick colors
 * through RandomHue. OnTriggerEnter2D finds the player through a mount's rider or the collider's
 * parents and treats magnet contact separately. Otherwise it spawns a short-lived effect,
 * increments the count and starts a timer-driven pulse. AnimateColor blends the player's colors
 * toward the pickup's and destroys the pickup when the blend reaches 1.
 */
using UnityEngine;

public class SFCollectible : MonoBehaviour
{
    public Transform gfx;
    public Animator anim;
    public Renderer ren;
    public ParticleSystem glow;
    public Transform spec;
    public Transform collect_effect;
    public ParticleSystem col_part;
    public int UniqueId = -1;

    Color inner_color = new Color(1f, 1f, 1f, 1f);
    Color rim_color = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Static, so all collectibles share one pickup clock and pitch, and quick pickups of different
    /// collectibles raise the pitch together.
    /// </summary>
    static float last_collected;
    static float pitch;
    bool collected = false;
    float rot;

    Color StartColor;
    Color StartRimColor;
    SFGoo Goo;
    bool _magnet = false;

    private Rigidbody2D _rigidBody;

    public bool IgnoreMagnet = false;

    /// <summary>
    /// Unity runs OnEnable before Start on the first activation, so this guard leaves the first
    /// coloring to Start and recolors only on later re-enables.
    /// </summary>
    bool _startCalled = false;

    void Start()
    {
        if (SFGooGlobals.GooPlayMode != SFGooPlayMode.Normal)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        _startCalled = true;

		RandomHue();
        glow.Play();

        gfx.eulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        spec.eulerAngles = new Vector3(0, 0, 0);
        anim.speed = Random.Range(0.75f, 1.25f);
        rot = Random.Range(-90f, 90f);

        _rigidBody = GetComponent<Rigidbody2D>();
    }

    public void OnEnable()
    {
        if(!_startCalled)
        {
            return;
        }

        //colors
        RandomHue();

        glow.Play();
    }

    public void RandomHue()
    {
        RandomHue(0.2f, 0.6f);
        ren.material.color = inner_color;
        ren.material.SetColor("_RimColor", rim_color);
        if (glow != null)
        {
            glow.startColor = rim_color * 0.5f + inner_color * 0.5f;
        }
    }

    /// <summary>
    /// The colors kept are those from the hue step at the end, which uses only the position, so
    /// pickups with the same x+y get the same colors.
    /// </summary>
    public void RandomHue(float minimum, float maximum)
    {
        //first color
        float[] c1 = new float[3];
        c1[0] = minimum;
        c1[1] = minimum;
        c1[2] = minimum;
        int channel = Random.Range(0, 3);
        int channel2 = Random.Range(0, 2);
        // channel2 is drawn from 0 to 1 and bumped past channel, so it always differs from it,
        // e.g. channel 1 and channel2 1 give channel2 2.
        while (channel2 == channel)
        {
            channel2++;
        }

        c1[channel] = maximum;
        c1[channel2] = Random.Range(minimum, maximum);
        inner_color = new Color(c1[0], c1[1], c1[2], 1);

        //second color
        c1[channel2] = Random.Range(minimum, maximum);
        rim_color = new Color(c1[0] + 0.2f, c1[1] + 0.2f, c1[2] + 0.2f, 1);

        //special color
        float plasma = Mathf.Abs(transform.position.x + transform.position.y);
        plasma /= 50;
        int cnt = (int)plasma;
        plasma -= cnt;

        //special color
        inner_color = SFHSLConverter.HSL2RGB(plasma, 0.6f, 0.2f);
        rim_color = SFHSLConverter.HSL2RGB(plasma, 1.0, 0.7f);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (collected)
        {
            return;
        }

        SFGoo goo = null;
        SFMount mount = other.GetComponentInParent<SFMount>();
        if (mount != null)
        {
            goo = mount.GetRider();
        }
        
        if(goo == null)
        {
            goo = other.GetComponentInParent<SFGoo>();
        }

        if(goo == null)
        {
            return;
        }

        if(goo.IsDead())
        {
            return;
        }

        if(goo.StaticGoo)
        {
            return;
        }

        // A magnet-tagged collider only flags the pickup; it is not collected, and IgnoreMagnet
        // pickups skip the flag too.
        if (other.gameObject.tag == "Magnet")
        {
            if (IgnoreMagnet)
            {
                return;
            }

            _magnet = true;
            return;
        }

        // This is the animator on the touching collider's parents, not this pickup's anim field,
        // and it receives the collect trigger.
        Animator anim = other.GetComponentInParent<Animator>();
        anim.SetTrigger("collect");

        //set scale for the particle effect
        col_part.startColor = rim_color * 0.5f + inner_color * 0.5f;
        transform.localScale = Vector3.one/2;

        //create effect        
        Transform effect = Instantiate(collect_effect, transform.position, Quaternion.identity) as Transform;

        //set lights color
        Light light = effect.GetComponentInChildren<Light>();
        light.enabled = true;
        light.color = inner_color;

        //play sound and destroy    
        if (Time.time - last_collected < 0.5f)
        {
            pitch += 0.075f;
            effect.GetComponent<AudioSource>().pitch = pitch;
        }
        else
        {
            pitch = 1f;
        }

        Destroy(effect.gameObject, 1f);


        //pulse blob colors
        if(goo != null)
        {
            // Drives AnimateColor from 0 to 1 over 0.25 seconds; the player's current colors
            // recorded below are where the blend starts.
            SFTimerManager.GetInstance().AddAnimator(0.0f, 1.0f, 0.25f, AnimateColor);
            StartColor = goo.Blob_Color;
            StartRimColor = goo.Blob_Rim;
            goo.IncrementCollectibles();
            Goo = goo;
        }

        //destroy glow particle system
        Destroy(glow.gameObject);

        // Zero scale hides the pickup while it stays alive for the pulse, and collected blocks any
        // further trigger.
        transform.localScale = Vector3.zero;
        collected = true;
        last_collected = Time.time;
    }

    public bool Magnetized()
    {
        return _magnet;
    }

    public Rigidbody2D GetRigidbody()
    {
        return _rigidBody;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    void AnimateColor(float val)
    {
        // The timer can call back after the pickup is destroyed; Unity's null check on this stops
        // the callback then.
        if(this == null)
        {
            return;
        }
        // Linear blend, e.g. val 0.5 gives the midpoint between the player's start color and this
        // pickup's inner color.
        Color c = StartColor + (inner_color - StartColor) * val;
        Color c2 = StartRimColor + (rim_color - StartRimColor) * val;
        Goo.ChangeColor(c, c2, 1f);
        // Destruction waits for the exact end value 1, and then a further 0.2 seconds.
        if (val == 1f)
        {
            Destroy(gameObject, 0.2f);
        }
    }

    /// <summary>
    /// Moves c1's hue by a toward c2 the shorter way round the hue circle, wraps it into 0–1, and
    /// keeps c2's saturation and lightness. E.g. c1 0.9, c2 0.1, a 0.2: the gap -0.8 crosses the
    /// wrap, so H = 1.1, which wraps to 0.1.
    /// </summary>
    Color InterpolateHue2(Color c1, Color c2, float a)
    {
        double c1H, c1S, c1L; SFHSLConverter.RGB2HSL(c1, out c1H, out c1S, out c1L);
        double c2H, c2S, c2L; SFHSLConverter.RGB2HSL(c2, out c2H, out c2S, out c2L);
        double H = 0;
        if (c2H - c1H < -0.5f || c2H - c1H > 0.5f)
        {
            if (c2H > c1H)
            {
                H = c1H - a;
            }
            else
            {
                H = c1H + a;
            }
        }
        else
        {
            if (c2H > c1H)
            {
                H = c1H + a;
            }
            else
            {
                H = c1H - a;
            }
        }

        //interpolate hue
        H++;
        // Adding one then dropping the integer part maps values from -1 up to 0 into 0–1, e.g.
        // -0.1 becomes 0.9.
        H -= (int)H;
        return SFHSLConverter.HSL2RGB(H, c2S, c2L);
    }

    /// <summary>
    /// Performs the same steps as InterpolateHue2, with the same hue wrap.
    /// </summary>
    Color InterpolateHue(Color c1, Color c2, float a)
    {
        double c1H, c1S, c1L; SFHSLConverter.RGB2HSL(c1, out c1H, out c1S, out c1L);
        double c2H, c2S, c2L; SFHSLConverter.RGB2HSL(c2, out c2H, out c2S, out c2L);
        double H = 0;
        if (c2H - c1H < -0.5f || c2H - c1H > 0.5f)
        {
            if (c2H > c1H)
            {
                H = c1H - a;
            }
            else
            {
                H = c1H + a;
            }
        }
        else
        {
            if (c2H > c1H)
            {
                H = c1H + a;
            }
            else
            {
                H = c1H - a;
            }
        }

        //interpolate hue
        H++;
        H -= (int)H;
        return SFHSLConverter.HSL2RGB(H, c2S, c2L);
    }

    /// <summary>
    /// Re-enables the component when a renderer on this object becomes visible to a camera.
    /// </summary>
    void OnBecameVisible()
    {
        enabled = true;
    }

    public bool IsCollected()
    {
        return collected;
    }
}
