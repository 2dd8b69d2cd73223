/*
 * Lets the user pick an editor user name: Show prefills the field from PlayerPrefs, and
 * OnOkButtonClicked hides the canvas, checks the length, sends the name to the server and reports
 * through OnNameChangedAction. The callback gets false on cancel, on a short name, on a failed
 * request or when the reply's success field is false. The name is saved to PlayerPrefs only after
 * the server accepts it, and true is passed once the confirmation message is dismissed.
 */
using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFEditorUserNameDialog : MonoBehaviour
{
    public Canvas UiCanvas;
    public InputField UserNameField;
    public UnityAction<bool> OnNameChangedAction;

    private void Start()
    {
    }

    public void Show()
    {
        string storedName = PlayerPrefs.GetString("UserName", string.Empty);
        // An empty stored name leaves whatever text the field already holds.
        if (!string.IsNullOrEmpty(storedName))
        {
            UserNameField.text = storedName;
        }
        UiCanvas.gameObject.SetActive(true);
    }

    public void OnOkButtonClicked(bool ok)
    {
        UiCanvas.gameObject.SetActive(false);
        if (!ok)
        {
            if (OnNameChangedAction != null)
            {
                OnNameChangedAction(false);
            }
            return;
        }

        if (!ValidateUserName(UserNameField.text))
        {
            SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
            if (messageBox != null)
            {
                messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_usernameshort));
            }
            if (OnNameChangedAction != null)
            {
                OnNameChangedAction(false);
            }
            return;
        }
        JSONObject data = new JSONObject();
        // The name sent is captured here, so the name saved on success is the one the server got
        // even if the field is edited while the reply is pending.
        string userName = UserNameField.text;
        data.AddField("UserName", userName);
        // The reply arrives later through this callback; result false means the request itself
        // failed, while a reply whose success field is false is shown as a taken name.
        SFCyvaFenServer.GetInstance().SendRequest("goolevelupdateusername", data, (bool result, JSONObject obj, byte[] d) =>
        {
            SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
            if (!result)
            {
                messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_failedtoconnect));
                if (OnNameChangedAction != null)
                {
                    OnNameChangedAction(false);
                }
            }
            else
            {
                bool success = false;
                obj.GetField(ref success, "success");
                if (!success)
                {
                    messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_nametaken));
                    if (OnNameChangedAction != null)
                    {
                        OnNameChangedAction(false);
                    }
                }
                else
                {
                    PlayerPrefs.SetString("UserName", userName);
                    // True is passed from the message box's callback, so listeners run only after
                    // the user closes the confirmation.
                    messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_usernameupdated), (b) =>
                    {
                        if (OnNameChangedAction != null)
                        {
                            OnNameChangedAction(true);
                        }
                    });
                }
            }
        });
    }

    /// <summary>
    /// Only the length is checked: "abc" is rejected, "abcd" is accepted.
    /// </summary>
    public bool ValidateUserName(string userName)
    {
        if (userName.Length < 4)
        {
            return false;
        }
        return true;
    }
}
