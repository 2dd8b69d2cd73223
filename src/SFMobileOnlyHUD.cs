using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SFMobileOnlyHUD : MonoBehaviour
{
	void Start () 
	{
		// Off mobile platforms, hides every active child Image, at Start only.
		if (Application.isMobilePlatform)
		{
			return;
		}
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		foreach(Image i in images)
		{
			i.enabled = false;
		}
	}
}
