/*
 * Drives an options panel for cloud save, cloud load, a cloud-enabled preference and progress
 * reset. Each action button opens a confirmation dialog, its Yes handler does the work, and the
 * shared No handler closes every dialog. Save and load report through callbacks that put localized
 * text into a message element whose great-grandparent object is the popup. The save and load
 * buttons are re-evaluated on each enable from the platform achievements manager's authentication
 * state.
 */
using Soomla;
using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;

public class SFCloudOptionsMenu : MonoBehaviour
{
    public GameObject OptionsMenu;
    public GameObject ConfirmationDialog;
    public GameObject SaveConfirmationDialog;
    public GameObject LoadConfirmationDialog;
    public Text CloudMessageText;
    public Button CloudSaveButton;
    public Button CloudLoadButton;
    public Toggle CloudEnabledToggle;

	void Start()
	{
        // A missing key defaults to 1, so cloud counts as enabled until the player turns it off;
        // only a stored value of exactly 1 turns the toggle on.
        int cloudEnabled = PlayerPrefs.GetInt("CloudEnabled", 1);
        CloudEnabledToggle.isOn = (cloudEnabled == 1);
	}

    public void OnEnable()
    {
        // With no achievements manager, both buttons keep whatever interactable state they already
        // had.
        if (SFPlatformAchievementsManager.GetInstance() == null)
            return;

        bool isPlatformAuthenticated = SFPlatformAchievementsManager.GetInstance().IsAuthenticated();
        CloudSaveButton.interactable = isPlatformAuthenticated;
        CloudLoadButton.interactable = isPlatformAuthenticated;
    }

    public void OnBackButtonClicked()
    {
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
                                                    {
                                                        gameObject.SetActive(false);
                                                        OptionsMenu.SetActive(true);
                                                    });
    }

    public void OnResetProgressButtonClicked()
    {
        ConfirmationDialog.gameObject.SetActive(true);
    }

    public void OnResetProgressYes()
    {
        var saveGame = new SFGooSaveGame();

        ConfirmationDialog.SetActive(false);
        gameObject.SetActive(false);

        // Progress reset overwrites save data with the bytes of the cleanstate text asset from
        // Resources, after the dialog and panel are closed, then reloads the main level so play
        // resumes from that state.
        var cleanState =
            (TextAsset)Resources.Load("cleanstate");

        saveGame.Load2(cleanState.bytes);

        // Load main with sideload scenes
        SFGooLevelLoader.GetInstance().LoadLevel("main");
    }

    public void OnResetProgressNo()
    {
        // One handler closes the reset, save and load dialogs and the message popup, so it serves
        // as the dismiss action for all of them.
        SFTimerManager.GetInstance().AddTimer(0.2f, () =>
        {
            ConfirmationDialog.SetActive(false);
            SaveConfirmationDialog.SetActive(false);
            LoadConfirmationDialog.SetActive(false);
            // The popup root sits three levels above the message text, so the text must stay at
            // that depth in the hierarchy.
            CloudMessageText.transform.parent.parent.parent.gameObject.SetActive(false);
        }, true);
    }

    public void OnCloudToggled(bool val)
    {
        PlayerPrefs.SetInt("CloudEnabled", val ? 1 : 0);
    }

    public void OnCloudSaveButtonClicked()
    {
        SaveConfirmationDialog.SetActive(true);
    }

    public void OnSaveGameYes()
    {
        // The confirmation closes after 0.2 seconds, independently of when the save callback
        // fires.
        SFTimerManager.GetInstance().AddTimer(0.2f, () =>
                                                    {
                                                        SaveConfirmationDialog.SetActive(false);
                                                    }, true);

        // The callback receives true on success; in both cases the popup is shown with the
        // matching localized message.
        SFGooSaveGame.PerformCloudSave2(res =>
        {
            if (res)
            {
                CloudMessageText.text = LEManager.GetLocString(LEKeys.txt_cloud_save_success);
            }
            else
            {
                CloudMessageText.text = LEManager.GetLocString(LEKeys.txt_cloud_save_failed);
            }

            CloudMessageText.transform.parent.parent.parent.gameObject.SetActive(true);
        });
    }

    public void OnCloudLoadButtonClicked()
    {
        LoadConfirmationDialog.SetActive(true);
    }

    public void OnLoadGameYes()
    {
        SFTimerManager.GetInstance().AddTimer(0.2f, () =>
                                                    {
                                                        LoadConfirmationDialog.SetActive(false);
                                                    }, true);

        SFGooSaveGame.PerformCloudLoad2(res =>
        {
            // A successful load only hides this panel and shows no message; a failure shows the
            // failure text in the popup.
            if (res)
            {
               gameObject.SetActive(false);
            }
            else
            {
                CloudMessageText.text = LEManager.GetLocString(LEKeys.txt_cloud_load_failed);
                CloudMessageText.transform.parent.parent.parent.gameObject.SetActive(true);
            }
        });
    }
}
