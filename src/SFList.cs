/*
 * Lays out a vertical list by hand. Items stack downward, each moved by Spacing plus the tallest
 * rect among itself and its children, and all are offset by a scroll amount that dragging changes
 * and that is clamped to the content overflow. A tap moving less than 5 units on an item with a
 * child Animator expands it and collapses the previous one. For ExpandDuration seconds afterwards,
 * Update lays the list out every frame so positions follow the animated heights.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using System.Linq;
using LocalizationEditor;

public class SFList : MonoBehaviour
{
	public RectTransform[] Items;
	public float Spacing = 5.0f;
	
	public float ExpandDuration = 1.0f;
	/// <summary>
	/// Time of the last expansion; Update re-lays out while less than ExpandDuration has passed
	/// since then.
	/// </summary>
	private float _lastExpandTime = -1;
	
	/// <summary>
	/// Upward offset added to every item's y, kept between 0 and _totalHeight.
	/// </summary>
	private float _scrollPosition;
	private float _lastPosY;
	/// <summary>
	/// How far the stacked content extends beyond the list's own height; 0 when everything fits.
	/// </summary>
	private float _totalHeight;
	
	private RectTransform _rectTransform;
	
	private Vector2 _clickPos;
	
	private Animator _expandedItem;
	
	private void Start()
	{
		Debug.Log ("testStart");
		_rectTransform = GetComponent<RectTransform>();
		AddEventHandler(EventTriggerType.Drag, OnDrag);
		AddEventHandler(EventTriggerType.BeginDrag, OnDragStart);
		AddEventHandler(EventTriggerType.EndDrag, OnDragEnd);
		AddEventHandler(EventTriggerType.PointerDown, OnPointerDown);
		AddEventHandler(EventTriggerType.PointerUp, OnPointerUp);
		UpdatePositions();
	}
	
	private void AddEventHandler(EventTriggerType triggerType, UnityAction<BaseEventData> callback)
	{
		
		// Reuses an EventTrigger on the object or adds one; each call appends a new entry.
		EventTrigger trigger = GetComponent<EventTrigger>();
		
		if (trigger == null) {
			trigger = gameObject.AddComponent<EventTrigger>();
		}
		
		if (trigger.triggers == null) {
			trigger.triggers = new List<EventTrigger.Entry>();
		}

		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = triggerType;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(callback);
		
		trigger.triggers.Add(entry);
	}
	
	// Update is called once per frame
	private void Update()
	{
		if(Time.time - _lastExpandTime < ExpandDuration)
		{
			UpdatePositions();	
		}
	}
	
	public void UpdatePositions()
	{
		if (Items.Length == 0){ return; }

		float currentPos = 0.0f;
		
		foreach (RectTransform item in Items)
		{
			// GetComponentsInChildren includes the item itself, so its height is the largest of
			// its own rect and its descendants'.
			RectTransform[] components = item.GetComponentsInChildren<RectTransform>();

			float maxHeight = 0;

			foreach (RectTransform rectT in components)
			{
				if (rectT.rect.height > maxHeight){ maxHeight = rectT.rect.height; }
			}
			
			currentPos -= Spacing;

			Vector2 position = item.anchoredPosition;
			position.y = currentPos + _scrollPosition;
			item.anchoredPosition = position;
			// Example: spacing 5 and heights 40 and 60 put the items at -5 and -50 and end at
			// -110; with an 80-unit list this gives a _totalHeight of 30.
			currentPos -= maxHeight;
		}
		
		// Before Start has run, _totalHeight keeps its last value.
		if (_rectTransform == null){ return; }
		
		_totalHeight = -currentPos - _rectTransform.rect.height;
		
		if (_totalHeight < 0){ _totalHeight = 0; }
		
		return;
	}
	
	public void OnPointerDown(BaseEventData baseEventData)
	{
		PointerEventData eventData = (PointerEventData) baseEventData;
		_clickPos = transform.InverseTransformPoint(eventData.position);
	}
	
	public void OnPointerUp(BaseEventData baseEventData)
	{
		PointerEventData eventData = (PointerEventData) baseEventData;
		
		// Movement over 5 units counts as a drag, not a tap.
		if(((Vector2)transform.InverseTransformPoint(eventData.position) - _clickPos).magnitude > 5)
		{
			return;	
		}
		
		foreach (RectTransform item in Items)
		{
			Animator anim = item.GetComponentInChildren<Animator>();
			// The expanded item is skipped, so tapping it again does nothing.
			if(anim == _expandedItem)
			{
				continue;
			}
			RectTransform[] components = item.GetComponentsInChildren<RectTransform>();

			foreach (RectTransform rectT in components)
			{
				// Each rect is hit-tested in its own local space; the first hit ends the search
				// even when the item has no Animator.
				if(rectT.rect.Contains(rectT.InverseTransformPoint(eventData.position)))
				{
					if(anim != null)
					{
						if(_expandedItem != null)
						{
							_expandedItem.SetBool("IsExpanded", false);
						}
						_expandedItem = anim;
						anim.SetBool("IsExpanded", true);
						_lastExpandTime = Time.time;
					}

					return;
				}
			}	
		}
	}

	public void OnDragStart(BaseEventData baseEventData)
	{
		PointerEventData eventData = (PointerEventData) baseEventData;
		Vector2 pos = transform.InverseTransformPoint(eventData.position);
		_lastPosY = pos.y;
	}
	
	public void OnDrag(BaseEventData baseEventData)
	{
		PointerEventData eventData = (PointerEventData) baseEventData;
		Vector2 pos = transform.InverseTransformPoint(eventData.position);
		
		// Moving the pointer up increases the offset and shifts items up; the clamp that follows
		// keeps the scroll inside the content.
		_scrollPosition += pos.y - _lastPosY;
		_lastPosY = pos.y;
		
		if(_scrollPosition < 0){ _scrollPosition = 0; }
		if(_scrollPosition > _totalHeight){ _scrollPosition = _totalHeight; }
		
		UpdatePositions();
	}
	
	public void OnDragEnd(BaseEventData baseEventData)
	{

	}
}
