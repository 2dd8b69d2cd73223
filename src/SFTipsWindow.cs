/*
 * Pages through tips in a fixed order. Each index selects a localized text id from a table, the
 * sprite at the same position in TipsImages and a "tip N" label counted from 1. Next and previous
 * wrap at NumberOfTips, and back returns to the options menu after 0.1 s.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFTipsWindow : MonoBehaviour {

	private int _currentTipIndex;

	public int NumberOfTips = 10;

	public Sprite[] TipsImages;

	private string[] _tipsIds = new string[12];

	public Text TipText;
	public Text TipNumber;
	public Image TipImage;

	public GameObject OptionsMenu;

	public SFTheButton BackButton;

	void Start () {
		BackButton.OnClickAction = OnBackButtonClickAction;

		_currentTipIndex = 0;

		// fixed order ids of the tips
		_tipsIds [0] = "tip_"+5;
		_tipsIds [1] = "tip_"+3;
		_tipsIds [2] = "tip_"+9;
		_tipsIds [3] = "tip_"+4;
		_tipsIds [4] = "tip_"+6;
		_tipsIds [5] = "tip_"+1;
		_tipsIds [6] = "tip_"+7;
		_tipsIds [7] = "tip_"+8;
		_tipsIds [8] = "tip_"+2;
		_tipsIds [9] = "tip_"+10;
		_tipsIds [10] = "tip_"+11;
		_tipsIds [11] = "tip_"+12;

		ShowTips ();
	}

	void OnEnable()	{
		// Reopening the window starts at the first tip again.
		_currentTipIndex = 0;

		ShowTips ();
	}

	public void OnNextButtonClicked() {
		_currentTipIndex++;
		if (_currentTipIndex >= NumberOfTips) {
			_currentTipIndex=0;
		}

		ShowTips ();
	}

	public void OnPreviousButtonClicked() {
		_currentTipIndex--;
		if (_currentTipIndex < 0) {
			// Stepping back from 0 wraps to the last tip, index 9 with the default of 10.
			_currentTipIndex=NumberOfTips-1;
		}

		ShowTips ();
	}

	public void OnBackButtonClickAction ()
	{
		SFTimerManager.GetInstance ().AddTimer (1f / 10f, delegate {
			gameObject.SetActive (false);
			OptionsMenu.SetActive (true);
		});
	}

	private void ShowTips() {
		TipText.text = LocalizationEditor.LEManager.GetLocString (_tipsIds [_currentTipIndex]);
		TipImage.sprite = TipsImages [_currentTipIndex];
		TipNumber.text = LocalizationEditor.LEManager.GetLocString ("tip") + " " + (_currentTipIndex + 1);
	}
}
