/*
 * Shows the language list with the current language highlighted, and goes back to the options menu
 * from its back button.
 */
using UnityEngine;

public class SFLanguageMenu : MonoBehaviour
{
	public GameObject OptionsMenu;
	public SFTheButton BackButton;
	public SFLanguageMenutItem[] LanguageItems;

	private const string _defaultLanguageId = "en-US";

	void Start()
	{
		BackButton.OnClickAction = OnBackButtonClickAction;

		var currentLanguageId = LocalizationEditor.LEManager.CurrentLocSet;
		if (currentLanguageId != null) {
			foreach (var item in LanguageItems) {
				// Items are matched by GameObject name, which serves as the language id.
				if (item.gameObject.name == currentLanguageId) {
					item.FocusGain();
					break;
				}
			}
		}
	}

	public void OnBackButtonClickAction()
	{
		SFTimerManager.GetInstance ().AddTimer(0.1f, delegate() {
			gameObject.SetActive(false);
			OptionsMenu.SetActive(true);
		}, false);
	}
}
