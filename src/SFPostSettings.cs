/*
 * Holds a set of post-processing values and pushes them onto the SFPostProccessing component on
 * Camera.main. Without a 2D collider, the set is applied at Start. With one, it acts as a zone:
 * when an object carrying SFTentacle enters, depth, blur and noise blend from the camera's current
 * values over TransitionTime seconds, at most once per 8 seconds. ApplyPostSettingsInstant copies
 * those four values without blending. LastAppliedPostSettingsId records the unique id of the last
 * zone entered. Start does nothing while SFGooGlobals.GooEditor is set.
 */
using SFEventsHandling;
using SFTimer;
using UnityEngine;

public class SFPostSettings : MonoBehaviour
{
	[Header("Tonemapping")]
	public Texture toneRamp ;

	[Header("Bloom")]
	public float bloom_intensity = 0.2f ;
	public float bloom_blur = 0.001f;

	[Header("Depth Of Field")]
	public float min_depth;
	public float max_depth = 10 ;
	public float blur_amount = 0.001f ;

	[Header("Post Noise")]
	public Material noise_material;
	public float noise_amount;

	[Header("Transition")]
	public float TransitionTime = 2f;
	public static string LastAppliedPostSettingsId;
	/// <summary>
	/// Starts at -100 so the first entry passes the 8 second cooldown even at time 0.
	/// </summary>
	float _lastHitTime = -100;

	SFPostProccessing post_scr;

	void Start () 
	{
		if (SFGooGlobals.GooEditor) {
			return;
		}

		// A zone (with a collider) applies when a tentacle enters it, not at start.
		if (GetComponent<Collider2D>() != null) {
			post_scr = Camera.main.GetComponent<SFPostProccessing>();
			return;
		}

		ApplySettings();
	}

	public void ApplySettings()
	{
		// Needs Camera.main carrying SFPostProccessing. The trigger and instant paths use post_scr,
		// set here or, for a zone, in Start.
		post_scr = Camera.main.GetComponent<SFPostProccessing>();

		post_scr.toneRamp = toneRamp ;
		post_scr.min_depth = min_depth ;
		post_scr.max_depth = max_depth ;
		post_scr.blur_amount = blur_amount;
		post_scr.noisemat = noise_material;
		post_scr.noise_amount = noise_amount;
		post_scr.bloom_intensity = bloom_intensity;
		post_scr.bloom_blur = bloom_blur;
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.GetComponent<SFTentacle>() == null) {
			return;
		}

		// Example: a hit at 10 seconds blocks further entries until 18 seconds.
		if (Time.time < _lastHitTime + 8f) {
			return;
		}

		_lastHitTime = Time.time;

		var uniqueId = GetComponent<SFUniqueId>();

		if (uniqueId != null) {
			LastAppliedPostSettingsId = uniqueId.UniqueId;
		}

		// Start values are captured when the zone is entered, so each blend begins from whatever
		// the camera currently has.
		float depthMinStart = post_scr.min_depth ;
		float depthMaxStart = post_scr.max_depth ;
		float blurAmountStart = post_scr.blur_amount ;
		float noiseAmoundStart = post_scr.noise_amount ;

		// Only these four values blend. A zone leaves the tone ramp, bloom values and noise
		// material unchanged.
		SFTimerManager.GetInstance().AddAnimator (0, 1f, TransitionTime, (float val) => {
			post_scr.min_depth = Mathf.Lerp (depthMinStart, min_depth, val);
			post_scr.max_depth = Mathf.Lerp (depthMaxStart, max_depth , val);
			post_scr.blur_amount = Mathf.Lerp (blurAmountStart, blur_amount, val);
			post_scr.noise_amount = Mathf.Lerp (noiseAmoundStart, noise_amount, val);
		}, false, 0f, "default", false);

	}

	/// <summary>
	/// Relies on post_scr, which only Start or ApplySettings sets.
	/// </summary>
	public void ApplyPostSettingsInstant()
	{
		post_scr.min_depth = min_depth;
		post_scr.max_depth = max_depth;
		post_scr.blur_amount = blur_amount;
		post_scr.noise_amount = noise_amount;
	}


}
