/*
 * Marks a camera region that SFCamera uses while its target is inside a box of ±distance. Inside
 * it, the camera pins to this point, or keeps following the target when zoom_point is set, shifted
 * by offset and at zoom -11 + zoom_level. Editor gizmos draw the region and the fixed aim.
 */
using UnityEngine;

public class SFCameraPoint : MonoBehaviour
{
	public Vector2 offset = new Vector2(0.0f,0.0f);// координаты камеры
	public float zoom_level;
	public bool zoom_point;//зум по игле или зумить по камере
	/// <summary>
	/// Added to the free camera's zoom; whichever point's Start runs last with a nonzero
	/// global_zoom sets it.
	/// </summary>
	public static float gzoom;//глобальный зум если не указан в камеры
	public Vector2 distance = new Vector2(10.0f,10.0f);//дистанция работы зума в зависимости
	public float global_zoom = 0.0f;
	
	void Start(){
		// A global_zoom of 0 leaves the shared value untouched.
		if (global_zoom != 0.0f)
			gzoom = global_zoom;
	}

	void OnDrawGizmosSelected(){
		// The four cyan lines outline the region in which the point is active.
		Debug.DrawLine(new Vector3(transform.position.x + distance.x,transform.position.y + distance.y,0.0f),new Vector3(transform.position.x - distance.x,transform.position.y + distance.y,0.0f),Color.cyan);
		Debug.DrawLine(new Vector3(transform.position.x + distance.x,transform.position.y - distance.y,0.0f),new Vector3(transform.position.x - distance.x,transform.position.y - distance.y,0.0f),Color.cyan);
		
		Debug.DrawLine(new Vector3(transform.position.x + distance.x,transform.position.y - distance.y,0.0f),new Vector3(transform.position.x + distance.x,transform.position.y + distance.y,0.0f),Color.cyan);
		Debug.DrawLine(new Vector3(transform.position.x - distance.x,transform.position.y - distance.y,0.0f),new Vector3(transform.position.x - distance.x,transform.position.y + distance.y,0.0f),Color.cyan);
		
		// Fixed points also get a yellow cross where the camera will aim.
		if (!zoom_point){
			Vector2 rotat = new Vector2(1.0f,1.0f);
			Debug.DrawLine(new Vector3(transform.position.x + offset.x + rotat.x,transform.position.y + offset.y + rotat.y,0.0f),new Vector3(transform.position.x + offset.x - rotat.x,transform.position.y + offset.y - rotat.y,0.0f),Color.yellow);
			Debug.DrawLine(new Vector3(transform.position.x + offset.x + rotat.x,transform.position.y + offset.y - rotat.y,0.0f),new Vector3(transform.position.x + offset.x - rotat.x,transform.position.y + offset.y + rotat.y,0.0f),Color.yellow);
		}
	}
}
