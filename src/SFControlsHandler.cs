/*
 * Turns touches and keyboard or controller input into pressed and clicked flags for a set of UI
 * buttons. The buttons and the control states are parallel arrays matched by index. CheckInput
 * rewrites each state from the current Input snapshot, and IsButtonDown and IsButtonClicked read a
 * state by finding the button's index. A button that becomes non-interactable while held is locked
 * and stays unpressed until nothing holds it. SetIgnoreInputState freezes every state as it is.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SFControlsHandler
{
	private Camera _buttonCamera;
	private Button[] _buttons;
	/// <summary>
	/// Entry i is the state of button i; the loop runs over this array's length and indexes
	/// _buttons with it.
	/// </summary>
	private SFControlState[] _controlStates;
	private bool _ignoreInput = false;

	public SFControlsHandler(Camera buttonCamera, Button[] buttons, SFControlState[] controlStates)
	{
		_buttonCamera = buttonCamera;
		_buttons = buttons;
		_controlStates = controlStates;
	}

	/// <summary>
	/// usedFingers receives the finger id of each touch that counts toward a button; if buttons
	/// overlap, one finger can be added more than once.
	/// </summary>
	public void CheckInput(List<int> usedFingers)
	{
		if (_ignoreInput)
		{
			return;
		}

		if (_controlStates == null)
		{
			return;
		}


		for (int i = 0; i < _controlStates.Length; ++i)
		{
			SFControlState controlState = _controlStates [i];

			if (!_buttons [i].gameObject.activeSelf)
			{
				continue;
			}

			bool interactable = _buttons [i].IsInteractable () && _buttons [i].isActiveAndEnabled;
			// Locking happens only on the pass where the button stops being interactable. The
			// press is dropped so that a finger still held cannot fire the button once it becomes
			// interactable again.
			if (controlState.IsLockable && !interactable && controlState.WasInteractable)
			{
				controlState.Pressed = false;
				controlState.Locked = true;
			}
			controlState.WasInteractable = interactable;

			bool isButtonDown = false;
            for (int t = 0; t < Input.touches.Length; ++t)
			{
                Touch touch = Input.touches[t];
				RectTransform rTransform = _buttons [i].GetComponent<RectTransform> ();
				Vector2 pos = rTransform.InverseTransformPoint (touch.position);
				if (rTransform.rect.Contains (pos))
				{
					// A touch inside the rect counts if the button is already pressed, the touch
					// has just begun, or sliding in is allowed. With AllowSlideFromOutside false,
					// a finger dragged onto the button is ignored.
					if (controlState.Pressed || touch.phase == TouchPhase.Began || controlState.AllowSlideFromOutside)
					{
						isButtonDown = true;
						usedFingers.Add (touch.fingerId);
					}
				}
			}

			bool keyboardPressed = SFInputManager.Instance.ExecuteAction (controlState.ControlActionType, false, SFNavigationOrientation.Horizontal) != 0.0f;
			if (keyboardPressed)
			{
				isButtonDown = true;
			}

			// The lock clears only on a pass where no touch or key holds the button, so the user
			// must release and press again.
			if (!isButtonDown)
			{
				controlState.Locked = false;
			}
			if (controlState.Locked)
			{
				isButtonDown = false;
			}

			if (isButtonDown && _buttons [i].IsInteractable ())
			{
				// Clicked is set on the press edge and stays true until IsButtonClicked reads it.
				if (!controlState.Pressed)
				{
					controlState.Clicked = true;
				}
				controlState.Pressed = true;
			} else
			{
				controlState.Pressed = false;
			}
		}
    }

    public int GetButtonIndex(Button button)
    {
        if (_buttons == null)
        {
            return -1;
        }

        return Array.FindIndex(_buttons, delegate (Button item)
        {
            return item == button;
        });
    }

    public bool IsButtonDown(Button button)
    {
        int index = GetButtonIndex(button);
        if (index == -1)
        {
            return false;
        }
        
        return _controlStates[index].Pressed;
    }

    public bool IsButtonClicked(Button button)
    {
        int index = GetButtonIndex(button);
        if (index == -1)
        {
            return false;
        }

        // Reading the flag clears it, so a second call returns false until CheckInput sees a new
        // press.
        bool val = _controlStates[index].Clicked;

        _controlStates[index].Clicked = false;

        return val;
    }

	public void SetIgnoreInputState(bool ignoreInput)
	{
		_ignoreInput = ignoreInput;
	}
}
