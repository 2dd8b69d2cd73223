/*
 * Shows a rating dialog for a level, with a row of star toggles for rating and a row of skull
 * toggles for difficulty. On confirm it sends the level id, rating and difficulty as JSON in the
 * goolevelrate request and reports the outcome in a message box.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFRateDialog : MonoBehaviour {

    #region Properties
    public Canvas MainCanvas;
    public SFToggleable[] StarToggles;
    public SFToggleable[] SkullToggles;
    public Text TitleText;
    #endregion

    #region Fields
    SFEditorLevelInfo _levelInfo;
    /// <summary>
    /// Both values are 1-based counts of the toggles turned on in their row.
    /// </summary>
    int _rating = 3;
    int _difficulty = 3;
    #endregion

    #region Start/Update
    void Start ()
    {
        foreach (var toggle in StarToggles)
            toggle.OnToggleAction = OnToggleStar;
        foreach (var toggle in SkullToggles)
            toggle.OnToggleAction = OnToggleSkull;
    }
    #endregion

    #region Show dialog
    public void Show(SFEditorLevelInfo levelInfo)
    {
        _levelInfo = levelInfo;
        MainCanvas.gameObject.SetActive(true);

        // Applies the third toggle of each row as the default each time the dialog opens.
        this.OnToggleStar(StarToggles[2], true);
        this.OnToggleSkull(SkullToggles[2], true);
        TitleText.text = "Rate '" + _levelInfo.Name + "' by " + _levelInfo.AuthorName;
    }
    #endregion

    #region Close dialog
    public void OnClose(bool cancel)
    {
        MainCanvas.gameObject.SetActive(false);
        // Cancelling only hides the dialog; nothing is sent.
        if (cancel)
            return;

        JSONObject obj = new JSONObject();
        obj.AddField("LevelId", _levelInfo.Id);
        obj.AddField("Rating", _rating);
        obj.AddField("Difficulty", _difficulty);
        SFCyvaFenServer.GetInstance().SendRequest("goolevelrate", obj, (success, response, data) =>
        {
            // A failed request shows a localized connection error; a successful one shows a
            // localized thanks with the level name.
            var box = FindObjectOfType<SFEditorMessageBox>();
            if (!success)
            {
                box.ShowMessage(LocalizationEditor.LEManager.GetLocString(LocalizationEditor.LEKeys.editor_txt_failedtoconnect), null);
                return;
            }

            box.ShowMessage(LocalizationEditor.LEManager.GetLocString(LocalizationEditor.LEKeys.editor_txt_thanksrate) + " '" + _levelInfo.Name + "'", null);
        });
    }
    #endregion

    #region UI toggles
    private void OnToggleStar(SFToggleable togglable, bool isOn)
    {
        // The rating comes from the toggle's Index. Every toggle at a lower array position is
        // turned on and the rest off, so Index 3 gives rating 4 with toggles 0 to 3 on. isOn is
        // not read, so tapping a lit star still sets the rating to that star.
        _rating = togglable.Index + 1;
        for (int i=0; i<StarToggles.Length; i++)
        {
            StarToggles[i].GetComponent<Toggle>().isOn = i < _rating;
        }
    }

    private void OnToggleSkull(SFToggleable toggleable, bool isOn)
    {
        // Same scheme as the stars, applied to difficulty over the skull row.
        _difficulty = toggleable.Index + 1;
        for (int i=0; i<SkullToggles.Length; i++)
        {
            SkullToggles[i].GetComponent<Toggle>().isOn = i < _difficulty;
        }
    }
    #endregion
}
