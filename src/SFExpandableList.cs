/*
 * Keeps at most one child of a ScrollRect expanded by setting the "IsExpanded" bool on that
 * child's Animator and clearing it on the one before. A pointer release that barely moved finds
 * the Animator at or above the hit object, plays the optional expand sound and calls
 * ExpandElement. After ExpandDuration, a timer runs EnsureVisible, which reports the finished
 * expansion and eases the scroll position so the element sits inside the viewport. Every frame,
 * Update switches off the Text and Image components of children lying wholly outside the viewport.
 * A ScrollRect must be on the same object; the timer manager and event trigger are added when
 * needed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Audio;


public class SFExpandableList : MonoBehaviour 
{
	public float ExpandDuration = 0.13f;

	Animator _expandedElement = null;
	ScrollRect _scrollRect;

	public UnityAction<Animator> ElementExpandedHandler;
	public UnityAction<Animator> ElementExpandedFinishedHandler;

	public AudioClip ExpandSound;
	AudioSource _audioSource;

	SFAudioSystemManagerInitiliazer _audioMixer;

	public void Update()
	{
		var scrollViewport = new Vector3[4];
		_scrollRect.GetComponent<RectTransform>().GetWorldCorners(scrollViewport);

		var scrollViewportHeight = (scrollViewport[1].y - scrollViewport[0].y);

		// World corners come as bottom-left, top-left, top-right, bottom-right, so index 1 is the
		// top edge and index 0 the bottom. A child is hidden only when it lies wholly below or
		// wholly above the viewport; one that overlaps by a sliver keeps its graphics enabled.
		for (int i = 0; i < _scrollRect.content.childCount; i++)
		{
			var t = _scrollRect.content.GetChild(i) as RectTransform;
			
			var childCorners = new Vector3[4];
			t.GetWorldCorners(childCorners);

			var isInViewport = true;
			if (childCorners[1].y < scrollViewport[0].y)
			{
				isInViewport = false;
			}
			if (childCorners[0].y > scrollViewport[1].y)
			{
				isInViewport = false;
			}

			var texts = t.gameObject.GetComponentsInChildren<Text>();
			foreach (var text in texts)
			{
				text.enabled = isInViewport;
			}

			var images = t.gameObject.GetComponentsInChildren<Image>();
			foreach (var image in images)
			{
				image.enabled = isInViewport;
			}
		}
	}

	void Start()
	{
		_scrollRect = GetComponent<ScrollRect>();
		_audioMixer = FindObjectOfType<SFAudioSystemManagerInitiliazer>();

		AddEventHandler(EventTriggerType.PointerUp, OnPointerUp);

		if (ExpandSound != null)
		{
			_audioSource = gameObject.AddComponent<AudioSource>();
			_audioSource.clip = ExpandSound;
			if (_audioMixer != null)
			{
				var results = _audioMixer.MasterAudioMixer.FindMatchingGroups("Sound");
				_audioSource.outputAudioMixerGroup = results[0];
			}
			_audioSource.playOnAwake = false;
		}
	}

	public void ContractExpandedElement()
	{
		if (_expandedElement == null)
		{
			return;
		}
		_expandedElement.SetBool("IsExpanded", false);
		_expandedElement = null;

	}

	public void ExpandElement(Animator animator)
	{
		if (animator == null)
		{
			return;
		}

		// Returning for the element already expanded keeps a repeated tap from firing the handler
		// again and restarting the visibility timer.
		if (animator == _expandedElement)
		{
			return;
		}

		if (_expandedElement != null)
		{
			_expandedElement.SetBool("IsExpanded", false);
		}

		_expandedElement = animator;
		animator.SetBool("IsExpanded", true);

		if (ElementExpandedHandler != null)
		{
			ElementExpandedHandler(animator);
		}

		// Fetched again so that EnsureVisible has the ScrollRect even when this runs before Start.
		_scrollRect = GetComponent<ScrollRect>();
		GetTimerManager().AddTimer(ExpandDuration, EnsureVisible);
	}

	void EnsureVisible()
	{
		if (ElementExpandedFinishedHandler != null)
		{
			ElementExpandedFinishedHandler(_expandedElement);
		}

		var scrollViewport = new Vector3[4];
		_scrollRect.GetComponent<RectTransform>().GetWorldCorners(scrollViewport);

		var scrollViewportHeight = (scrollViewport[1].y - scrollViewport[0].y);

		var rect = _expandedElement.GetComponent<RectTransform>();
		var childCorners = new Vector3[4];
		rect.GetWorldCorners(childCorners);

		var content = _scrollRect.content.GetComponent<RectTransform>();
		
		var contentCorners = new Vector3[4];
		content.GetWorldCorners(contentCorners);

		var childHeight = (childCorners[1].y - childCorners[0].y);
		var contentHeight = (contentCorners[1].y - contentCorners[0].y);

		// Content no taller than the viewport cannot scroll, and returning here also keeps the
		// divisions below off a zero or negative span.
		if (contentHeight <= scrollViewportHeight)
		{
			return;
		}

		// -1000 marks that no scroll is needed, and val > -100 below tests for a real result. Each
		// branch divides the overshoot past a 30-unit margin by the scrollable span. Example: a
		// viewport from 0 to 500, content 1500 high, position 0.5 and child bottom at -70 give (0
		// + 30 + 70) / 1000 = 0.1, so val = 0.4. When both edges overshoot, the bottom branch runs
		// last and wins.
		float val = -1000;
		if (childCorners[1].y > scrollViewport[1].y - 30)
		{
			val = _scrollRect.verticalNormalizedPosition - (scrollViewport[1].y - 30 - childCorners[1].y) / (contentHeight - scrollViewportHeight); 
		}
		if (childCorners[0].y < scrollViewport[0].y + 30)
		{
			val = _scrollRect.verticalNormalizedPosition - (scrollViewport[0].y + 30 - childCorners[0].y) / (contentHeight - scrollViewportHeight); 
		}

		if (val > -100)
		{
			if (val < 0)
			{
				val = 0;
			}
			if (val > 1)
			{
				val = 1;
			}
			// Clamped to 0..1, then eased there over 0.1 seconds through UpdateScrollValue.
			GetTimerManager().AddAnimator(_scrollRect.verticalNormalizedPosition, val, 0.1f, UpdateScrollValue);
		}
	}

	public void UpdateScrollValue(float val)
	{
		_scrollRect.verticalNormalizedPosition = val;
	}

	SFTimerManager GetTimerManager()
	{
		var manager = GetComponent<SFTimerManager>();
		if (manager == null)
		{
			manager = gameObject.AddComponent<SFTimerManager>();
		}
		return manager;
	}

	void AddEventHandler(EventTriggerType triggerType, UnityAction<BaseEventData> callback)
	{
		var trigger = GetComponent<EventTrigger>();
		if (trigger == null)
		{
			trigger = gameObject.AddComponent<EventTrigger>();
		}
		if (trigger.triggers == null)
		{
			trigger.triggers = new List<EventTrigger.Entry>();
		}
		var entry = new EventTrigger.Entry();
		entry.eventID = triggerType;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(callback);
		trigger.triggers.Add(entry);
	}

	public void OnPointerUp(BaseEventData baseEventData)
	{
		SFDebug.Log ("OnPointerUp entering method");

		var eventData = (PointerEventData)baseEventData;
		var dist = (eventData.position - eventData.pressPosition).magnitude;
		// A release more than 3% of the screen height from its press counts as a drag and expands
		// nothing; on a 1080-high screen that is 32.4 pixels.
		if (dist > 0.03f * Screen.height)
		{
			return;
		}

		if (eventData.pointerCurrentRaycast.gameObject == null)
		{
			return;
		}

		// GetComponentInParent checks the hit object itself first, so the element is the nearest
		// Animator at or above it.
		var animator = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<Animator>();


		if (animator != null)
		{
			// The sound plays only when the tap changes which element is expanded.
			if (animator != _expandedElement && _audioSource != null)
			{
				_audioSource.Play();
			}

			ExpandElement(animator);
		}
		else
		{
			SFDebug.Log ("OnPointerUp animator is null");
		}
	}

	public Animator GetExpandedElement()
	{
		return _expandedElement;
	}
}
