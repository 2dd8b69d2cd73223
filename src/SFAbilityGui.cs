/*
 * One wheel icon, which tints its ring, hand and focus images with the ability colour and fills
 * the ring by level. Level changes animate the fill over 0.3 s from its current amount.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer events as AbilityClicked (down), AbilityDragged and AbilityReleased (up) with
/// this ability's Type, which the wheel listens for.
/// </summary>
public class SFAbilityGui : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public SFAbilityTypes Type;
	
	public Image CircleFillImage;
	public Image HandFillImage;
	
	public Image FocusImage;
	
	SFFocusableObject _focusableObject;
	
	void Awake()
	{
		_focusableObject = GetComponent<SFFocusableObject>();
	}
	
	public void OnPointerDown (PointerEventData data)
	{
		// The icon takes focus before the press is broadcast; a release does not change focus.
		_focusableObject.ForceFocus ();
		SFEventDelegator.Broadcast<PointerEventData, SFAbilityTypes>(SFEventTypes.AbilityClicked, data, Type);
	}
	
	public void OnPointerUp(PointerEventData data)
	{
		SFEventDelegator.Broadcast<PointerEventData, SFAbilityTypes>(SFEventTypes.AbilityReleased, data, Type);
	}
	
	public void OnDrag(PointerEventData data)
	{
		_focusableObject.ForceFocus ();
		SFEventDelegator.Broadcast<PointerEventData, SFAbilityTypes>(SFEventTypes.AbilityDragged, data, Type);
	}

	public void UpdateInfo(Color color, int currentLevel, int maxLevel)
	{
		CircleFillImage.color = color;
		HandFillImage.color = color;
		// Color channels range 0 to 1, so an alpha of 80 out of 255 is 80 / 255.
		FocusImage.color = new Color(color.r, color.g, color.b, 80f / 255f);
		
		// The fill is (level + 1) / levels; for example, level 2 of 5 gives 0.6 and level -1 gives
		// 0.
		CircleFillImage.fillAmount = (float)(currentLevel + 1) / maxLevel;
	}
	
	public void UpdateLevel(int currentLevel, int maxLevel)
	{
		float from = CircleFillImage.fillAmount;
		float to = (float)(currentLevel + 1) / maxLevel;
		
		SFTimerManager.GetInstance().AddAnimator(from, to, 0.3f, (float amount) =>
		{
			CircleFillImage.fillAmount = amount;
		}, false, 0, "default", false, null);
	}
}
