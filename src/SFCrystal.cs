/*
 * A press broadcasts CrystalPressed, which the wheel treats as an upgrade request.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SFCrystal : MonoBehaviour, IPointerDownHandler
{
	public void OnPointerDown(PointerEventData data)
	{
		SFEventDelegator.Broadcast(SFEventTypes.CrystalPressed);
	}
}
