/*
 * Skins dialog whose close button is wired once in Awake. It shows the skin info tutorial the
 * first time it opens after a skin unlock. Closing it hides the dialog and restores the
 * selected-skin area and the power-up UI.
 */
using UnityEngine;
using Soomla;

public class SFSkinsDialog : MonoBehaviour {

    // Editor UnityObjects
    public SFTheButton CloseButton;
    public SFSelectedSkinArea SelectedSkinArea;
    public GameObject PowerUpsCrystal;
    public CanvasGroup PowerUpsCanvaGroup;
    public SFGoo PowerUpsGoo;

	void Awake()
	{
        // Hook up to some delegates
        CloseButton.OnClickAction = OnCloseButtonClicked;
	}

    void OnEnable() {

        // Value 1 is set by SFSkinManager on the first unlock; writing 2 makes this tutorial show
        // only once.
        if (PlayerPrefs.GetInt("SkinTutorial", 0) == 1) {
            SFTutorial.ShowTutorial("TutorialSkinInfo");
            PlayerPrefs.SetInt("SkinTutorial", 2);
        }
    }
	public void OnCloseButtonClicked()
	{
        var timerManager = SFTimerManager.GetInstance();

        // Without a timer manager the close runs at once; otherwise the same steps run after 0.15
        // seconds.
        if (timerManager == null)
        {
            gameObject.SetActive(false);
            SelectedSkinArea.Enable();

            // Alpha, interactable and blocksRaycasts are restored together so the power-up group
            // is visible and clickable again.
            PowerUpsCanvaGroup.alpha = 1;
            PowerUpsCanvaGroup.interactable = true;
            PowerUpsCanvaGroup.blocksRaycasts = true;
            PowerUpsGoo.gameObject.SetActive(true);
            PowerUpsCrystal.SetActive(true);
        }
        else
        {
            timerManager.AddTimer(0.15f, () =>
            {
                gameObject.SetActive(false);
                SelectedSkinArea.Enable();

                PowerUpsCanvaGroup.alpha = 1;
                PowerUpsCanvaGroup.interactable = true;
                PowerUpsCanvaGroup.blocksRaycasts = true;
                PowerUpsGoo.gameObject.SetActive(true);
                PowerUpsCrystal.SetActive(true);
            });
        }
	}
}
