/// <summary>
/// Holds per-button touch state that SFControlsHandler updates on each CheckInput pass; Clicked is
/// consumed and cleared by IsButtonClicked.
/// </summary>
public class SFControlState
{
	public bool Pressed;
	public bool IsLockable = true;
	public bool Clicked;
	public bool Locked;
	public bool MovementControl;
	public bool Negative;
	public SFControlGameAction ControlActionType;
	public bool AllowSlideFromOutside = true;
	public bool WasInteractable = true;
}
