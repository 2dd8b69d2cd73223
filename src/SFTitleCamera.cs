/*
 * Makes the camera drift slowly around its start position using Perlin noise.
 */
using UnityEngine;

public class SFTitleCamera : MonoBehaviour {

	private Vector3 basepos;

	void Start () {
		basepos = transform.position;
	}

	void LateUpdate () {
		// Each axis offset is noise minus 0.5, divided by 4, so roughly ±0.125 units; y changes
		// faster than x.
		transform.position = basepos + new Vector3((-0.5f + Mathf.PerlinNoise(Time.time/6.0f,0)),(-0.5f + Mathf.PerlinNoise(0,Time.time/4.0f)),0) / 4.0f;
	}
}
