/*
 * On start, makes the camera draw objects with the depth shader, chosen through their Depth tag.
 */
using UnityEngine;

public class SFDepthCamera : MonoBehaviour {
	
	public Camera cam;
	public Shader depth_shader;
	
	void Start()
	{
		cam.SetReplacementShader(depth_shader,"Depth");
	}
}
