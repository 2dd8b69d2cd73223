/*
 * Copies the current level name into a UI text at start.
 */
using UnityEngine;

public class SFLevelTitle : MonoBehaviour
{
	void Start()
	{
		text.text = SFGooGlobals.CurrentLevelName;
	}
	
	public UnityEngine.UI.Text text;
}
