using UnityEngine;
using UnityEngine.UI;

public class SFFps : MonoBehaviour
{
	public Text txt;
	private float fps;                      // The FPS achieved in the previous frame
	private float update;                   // Used to determine when the FPS should be recalculated
	private float frames;                    // The number of frames passed in the last updaterate
	private float updaterate = 1f;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Counts frames until the next whole second of Time.time, then shows the count.
		if (Time.time < update)
		{
			frames++;
		}
		
		else
		{
			// With updaterate 1 this equals the frame count over one second, for example 58 frames
			// shows "fps: 58".
			fps = frames * updaterate;
			txt.text = "fps: " + Mathf.Round(fps);
			frames = 0;
			update += updaterate;
		}
		
	}
}
