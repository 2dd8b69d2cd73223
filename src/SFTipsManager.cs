/*
 * On each enable, shows the localized text of one tip id picked at random from Tips; the integer
 * Random.Range excludes Tips.Length.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class SFTipsManager : MonoBehaviour {

	public Text Tip;
	public string[] Tips;
	public string[] UnTranslatedTips;
	
	void OnEnable() {
		string tipid = Tips [Random.Range(0,Tips.Length)];
		Tip.text = LocalizationEditor.LEManager.GetLocString( tipid );
		
	}
}
