/*
 * Each late frame, copies a glow sprite's clamped color into a light, then tints a lens flare by
 * that light's intensity.
 */
using UnityEngine;

public class SFFlare : MonoBehaviour
{
	public LensFlare 	flare;
	public Light 		source_light;
	public SpriteRenderer	parentGlow;
	public float		multiplier = 1.0f;
	
	
	void LateUpdate()
	{
		if (parentGlow)
		{
			source_light.color = new Color(Mathf.Max(parentGlow.color.r,0), Mathf.Max(parentGlow.color.g,0), Mathf.Max(parentGlow.color.b,0));
		}
			
		// With intensity 8 and multiplier 1, the flare gets exactly the light's color.
		flare.color = source_light.color * (source_light.intensity / 8) * multiplier;
	}
}
