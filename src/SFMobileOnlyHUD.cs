using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SFMobileOnlyHUD : MonoBehaviour
{
	void Start () 
	{
		// Hides every child Image, including inactive ones excluded, at Start only.
		Image[] images = gameObject.GetComponentsInChildren<Image>();
		foreach(Image i in images)
		{
			i.enabled = false;
		}
	}
}
