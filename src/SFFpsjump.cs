using UnityEngine;
using UnityEngine.UI;

public class SFFpsjump : MonoBehaviour {

    private float fps = 0f;
    private float update = 0f;
    private float updaterate = 1f;  // How often should the number update
    private float frames = 0f;

    public Text txt;

    // Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Counts frames until the next one-second boundary, then shows that count.
        if (Time.time < update)
        {
            this.frames++;
        }
        else
        {
            this.fps = this.frames / updaterate;
            txt.text = "fps: " + Mathf.Round(fps);
            this.frames = 0f;
            // Moves ahead by a fixed step rather than from the current time, so the counter stays
            // aligned to whole seconds.
            this.update += updaterate;
        }
	}
}
