using UnityEngine;

public class SFUVScroller : MonoBehaviour {
	public Material[] Materials;

	public float USpeed;
	public float VSpeed;

	// Update is called once per frame
	void Update () {
		// The offset grows with absolute time, so the speeds are in UV units per second and the
		// scroll never resets.
		foreach(Material mat in this.Materials)
			mat.SetTextureOffset("_MainTex", new Vector2(Time.time * USpeed, Time.time * VSpeed));
	}
}
