using UnityEngine;

/// <summary>
/// A menu item that takes navigation focus through the SFSelectableFocusable its screen built for
/// it; FocusHighlight, when set, is shown while it has focus.
/// </summary>
public class SFFocusableObject : MonoBehaviour
{
    public GameObject FocusHighlight;

    private SFSelectableFocusable _selectable;

    public void Init(SFSelectableFocusable selectable)
    {
        _selectable = selectable;
    }

    public bool FocusGain()
    {
        SetHighlight(true);
        return true;
    }

    public bool FocusLost()
    {
        SetHighlight(false);
        return true;
    }

    /// <summary>
    /// Moves the screen's focus here, e.g. on a touch; does nothing before a screen has called Init.
    /// </summary>
    public void ForceFocus()
    {
        if (_selectable != null)
        {
            _selectable.ForceFocus();
        }
    }

    private void SetHighlight(bool visible)
    {
        if (FocusHighlight != null)
        {
            FocusHighlight.SetActive(visible);
        }
    }
}
