using UnityEngine;

public class SFParallax : MonoBehaviour
{
	public Camera MainCamera ;
	public float CameraPos1;
	public float CameraPos2 = 100;

	public void Update()
	{
		// This is 0 with the camera at CameraPos1 and 1 at CameraPos2. It is not clamped, and the
		// two positions must differ.
		var lerpVal = (MainCamera.transform.position.x - CameraPos1) / (CameraPos2 - CameraPos1);

		var r = GetComponentInChildren<Renderer>();

		// Get left corner and right corner of the screen in the wrold position
		// 0.1 offset so it gets calculated by list corner, so it will always work with any camera near clip plane
		var sl = MainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0.1f));    
		var sr = MainCamera.ScreenToWorldPoint(new Vector3(MainCamera.pixelWidth, 0, 0.1f));

		float width = sr.x - sl.x; //Get the width of the camera world position

		var pos = transform.localPosition ;
		// Example: width 20, extents.x 5, lerpVal 0.5 gives x = -10 - 2.5 = -12.5.
		transform.localPosition = new Vector3( -width/2 - lerpVal*r.bounds.extents.x , pos.y , pos.z ) ;
	}
}
