/*
 * Forwards pointer clicks on this object to the assigned cut scene's Touch method.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SFTouchNotifier : MonoBehaviour, IPointerClickHandler {
	public SFCutScene CutScene;
	
	public void OnPointerClick (PointerEventData data)
	{
		CutScene.Touch ();
	}
}
