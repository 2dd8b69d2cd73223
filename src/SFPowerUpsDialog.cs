/*
 * While this upgrades dialog is enabled, it disables the level buttons found at Awake, hides the
 * crystal display and the listed buttons, and it restores them when disabled. Hiding is delayed
 * 0.15 seconds through the timer manager, while showing happens at once. Each button's active
 * state is recorded when it is hidden and restored from that record, so a button already hidden
 * before the dialog opened stays hidden. Closing is also delayed and is ignored while a tutorial
 * is showing.
 */
using UnityEngine;

public class SFPowerUpsDialog : MonoBehaviour
{
    public SFTheButton CloseButton;

    public SFTheButton[] ButtonsToHide;

    public RectTransform CrystalTransform;

    private bool[] _previousButtonsStates;

    private SFLevelButton[] _levelButtons;

    private void Awake()
    {
        CloseButton.OnClickAction = OnCloseButtonClicked;

        // Only level buttons present at Awake are collected; buttons created later are not
        // disabled.
        _levelButtons = FindObjectsOfType<SFLevelButton>();

        _previousButtonsStates = new bool[ButtonsToHide.Length];
    }

    private void OnEnable()
    {
        SFTutorial.ShowTutorial("TutorialWelcomeUpgrades", b => { SFTutorial.ShowTutorial("TutorialRotateWheel", null, 0.3f); }, 0.5f);

        // The skin button tutorial appears only when the stored SkinTutorial flag is 1.
        if (PlayerPrefs.GetInt("SkinTutorial", 0) == 1)
        {
            SFTutorial.ShowTutorial("TutorialSkinButton", null, 0, true);
        }


        foreach (var levelButton in _levelButtons)
        {
            levelButton.enabled = false;
        }

        SetObjectsActiveState(false);
    }

    private void OnDisable()
    {
        foreach (var levelButton in _levelButtons)
        {
            levelButton.enabled = true;
        }

        SetObjectsActiveState(true);
    }

    private void SetObjectsActiveState(bool active)
    {
        // With no buttons to hide, the crystal display is left alone as well.
        if (ButtonsToHide == null || ButtonsToHide.Length == 0)
        {
            return;
        }

        if (CrystalTransform != null)
        {
            CrystalTransform.gameObject.SetActive(active);
        }

        var timerManager = SFTimerManager.GetInstance();
        // Only hiding waits for the timer; without a timer manager, hiding happens at once.
        if (timerManager != null && !active)
        {
            timerManager.AddTimer(0.15f, () => UpdateButtonsState(active));
        }
        else
        {
            UpdateButtonsState(active);
        }
    }

    private void UpdateButtonsState(bool active)
    {
        var index = 0;
        foreach (var theButton in ButtonsToHide)
        {
            if (!active)
            {
                // The state is recorded just before hiding, and the array was sized to match
                // ButtonsToHide in Awake.
                _previousButtonsStates[index] = theButton.gameObject.active;
                theButton.gameObject.SetActive(active);
            }
            else
            {
                // Restores by position, so ButtonsToHide must keep the same order between hiding
                // and showing.
                var previousState = _previousButtonsStates[index];
                theButton.gameObject.SetActive(previousState);
            }

            index++;
        }
    }

    public void OnCloseButtonClicked()
    {
        // Closing is blocked while a tutorial is active, so the dialog cannot be dismissed under
        // it.
        if (SFTutorial.IsTutorialActive())
        {
            return;
        }

        var timerManager = SFTimerManager.GetInstance();
        if (timerManager != null)
        {
            // The deactivation waits 0.15 seconds when a timer manager is available.
            timerManager.AddTimer(0.15f, () => gameObject.SetActive(false));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
