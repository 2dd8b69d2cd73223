/*
 * A focusable pointer whose click hides its tutorial, but only when that tutorial is set to
 * dismiss on tap.
 */
using UnityEngine;

public class SFTutorialNextPointer : SFFocusableObject
{
	public SFTutorial Tutorial;

    public void OnClick()
    {
        if (Tutorial == null)
            return;

        if (Tutorial.DismissOnTap)
            Tutorial.Hide();
    }
}
