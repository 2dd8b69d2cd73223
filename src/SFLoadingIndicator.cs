using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spins the indicator image by 5 degrees a frame while the canvas is shown, so speed follows frame
/// rate.
/// </summary>
public class SFLoadingIndicator : MonoBehaviour {
    public Canvas TheCanvas;
    public Image Indicator;
    float _angle = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (!TheCanvas.enabled)
        {
            return;
        }

        Indicator.transform.rotation = Quaternion.Euler(0, 0, _angle);
        _angle += 5;
	}

    public void Enable(bool enable)
    {
        TheCanvas.enabled = enable;
    }
}
