using UnityEngine;
using UnityEngine.UI;

public class SFProgressBar : MonoBehaviour
{
	public Image Bar;
	public Text ProgressText;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Progress is in tenths of a percent: 0 to 1000 maps to fill 0 to 1, e.g. 505 shows "50.5%"
	/// and fills half the bar.
	/// </summary>
	public void SetProgress(int progress)
	{
		float percent = ((float)progress/10);
		ProgressText.text = percent.ToString("n1")+"%";
		
		Bar.fillAmount = (float)progress/1000;
	}
	
}
