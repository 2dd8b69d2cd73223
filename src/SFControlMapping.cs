/*
 * Serializable record that binds one game action to either a key code or a named input axis, with
 * flags for inversion and negative axis direction.
 */
using System;
using UnityEngine;

[Serializable]
public class SFControlMapping
{

	public SFControlGameAction ControlActionType;
	public bool IsAxis = false;
	public KeyCode KeyCodeButton;
	public string KeyCodeAxis = string.Empty;
    public bool IsInverted;

	public bool NegativeAxis;
}
