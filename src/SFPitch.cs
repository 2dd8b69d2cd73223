/*
 * Each LateUpdate, projects pitch_object to screen pixels and writes its negated,
 * screen-normalized position to this Image's material as _PitchPos. For example, the centre of a
 * 1920x1080 screen gives (-0.5, -0.5).
 */
using UnityEngine;
using UnityEngine.UI;

public class SFPitch : MonoBehaviour
{
	public Transform pitch_object;
	private Material mat;

	private void Start () {
		mat = GetComponent<Image>().material;
	}

	private void LateUpdate () {
		var pos = Camera.main.WorldToScreenPoint (pitch_object.position);
		mat.SetVector("_PitchPos", new Vector4 ((-pos.x)/Screen.width,(-pos.y)/Screen.height,0,0));
	}
}
