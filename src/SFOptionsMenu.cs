/*
 * Runs an options menu. Each wired button waits 0.1 seconds on a timer, then hides this menu
 * object and shows its matching dialog; Back only hides the menu. OnEnable assigns the button
 * handlers, forces the graphics button visible and hides the cloud button. The controls button is
 * interactable only while the input manager reports a valid input device. That state is checked
 * again on enable, at Start, and whenever a controller connection event fires. OnDisable removes
 * the event listener.
 */
using SFEventsHandling;
using SFTimer;
using UnityEngine;
using UnityEngine.UI;

public class SFOptionsMenu : MonoBehaviour
{
    #region Public Fields

    public SFTheButton AudioButton;
    public SFTheButton ControlsButton;
    public SFTheButton LanguageButton;
    public SFTheButton BackButton;
    public SFTheButton CloudButton;
    public SFTheButton TipsButton;
    public SFTheButton GraphicsButton;
    public GameObject AudioDialog;
    public GameObject ControlsDialog;
    public GameObject LanguageDialog;
    public GameObject CloudDialog;
    public GameObject TipsDialog;
    public GameObject GraphicsDialog;


    #endregion Public Fields

    #region Private Fields

    /// <summary>
    /// Cached UI Button of ControlsButton. It stays null until Start runs, so until then the
    /// connection check changes nothing.
    /// </summary>
    private Button _controlsButton;

    #endregion Private Fields

    #region Unity Methods

    void Start()
    {
        // Unity calls Start after the first OnEnable, so the check in OnEnable found this
        // reference still null. This call applies the device state once the reference exists.
        _controlsButton = ControlsButton.GetComponent<Button>();
        OnGameControllerConnectionStateChanged();
    }

    void OnEnable()
    {
        // Handlers are assigned rather than added, so enabling the menu again replaces them
        // instead of stacking duplicates.
        AudioButton.OnClickAction = OnAudioButtonClickAction;
        ControlsButton.OnClickAction = OnControlsButtonClicked;
        LanguageButton.OnClickAction = OnLanguageButtonClicked;
        BackButton.OnClickAction = OnBackButtonClickAction;
        TipsButton.OnClickAction = OnTipsButtonClicked;
        GraphicsButton.OnClickAction = OnGraphicsButtonClicked;

        // Always show graphics and hide cloud button
        GraphicsButton.gameObject.SetActive(true);
        CloudButton.gameObject.SetActive(false);

        OnGameControllerConnectionStateChanged();
        // Paired with RemoveListener in OnDisable, so a hidden menu receives no connection events.
        SFEventDelegator.AddListener(SFEventTypes.GameControllerConnectionStateChanged, this.OnGameControllerConnectionStateChanged);
    }

    void OnDisable()
    {
        SFEventDelegator.RemoveListener(SFEventTypes.GameControllerConnectionStateChanged, this.OnGameControllerConnectionStateChanged);
    }
    #endregion Unity Methods
    #region Private Methods
    private void OnGameControllerConnectionStateChanged()
    {
        var inputManager = SFInputManager.Instance;

        if (_controlsButton != null)
        {
            // A missing input manager counts the same as having no valid device: the button is
            // disabled.
            _controlsButton.interactable = (inputManager != null && inputManager.HasValidInputDevice());
        }
    }
    #endregion
    #region Public Methods


    public void OnAudioButtonClickAction()
    {
        // Uses the same 0.1 second delay as the other handlers before swapping the menu for the
        // dialog.
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            // The menu is hidden and the dialog shown in the same callback, so the two swap within
            // one frame.
            this.gameObject.SetActive(false);
            AudioDialog.SetActive(true);
        });
    }

    public void OnControlsButtonClicked()
    {
        // Wait until button animation finishes
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            this.gameObject.SetActive(false);
            ControlsDialog.SetActive(true);
        });
    }

    public void OnLanguageButtonClicked()
    {
        // Wait until button animation finishes
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            this.gameObject.SetActive(false);
            LanguageDialog.SetActive(true);
        });
    }

    public void OnBackButtonClickAction()
    {
        // Wait until button animation finishes
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            // Only this menu is hidden here; no other object is shown.
            this.gameObject.SetActive(false);
        });
    }

    public void OnCloudButtonClicked()
    {
        // Wait until button animation finishes
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            this.gameObject.SetActive(false);
            CloudDialog.SetActive(true);

        });
    }

    public void OnTipsButtonClicked()
    {
        // Wait until button animation finishes
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            this.gameObject.SetActive(false);
            TipsDialog.SetActive(true);

        });
    }

    public void OnGraphicsButtonClicked()
    {
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            this.gameObject.SetActive(false);
            GraphicsDialog.SetActive(true);
        });
    }

    #endregion Methods
}
