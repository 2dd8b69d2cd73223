/*
 * Handles one language entry: a touch focuses it, makes its GameObject name the current
 * localization set and notifies the manager. Focus changes paint its image white or black.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SFLanguageMenutItem : MonoBehaviour, IPointerDownHandler
{
	private Image _mainImage;
	private SFFocusableObject _focusableObject;

	/// <summary>
	/// Awake caches the components so FocusGain can work when the menu calls it from its Start.
	/// </summary>
	void Awake()
	{
		_mainImage = GetComponent<Image>();
		_focusableObject = GetComponent<SFFocusableObject>();
	}

	public void OnPointerDown(PointerEventData data)
	{
		_focusableObject.ForceFocus();
		LocalizationEditor.LEManager.CurrentLocSet = _mainImage.gameObject.name;
		LocalizationEditor.LEManager.LanguageChanged();
	}
	
	public bool FocusGain()
	{
		if (_mainImage != null) {
			_mainImage.color = Color.white;
		}
		_focusableObject.ForceFocus();
		return true;
	}
	
	public bool FocusLost()
	{
		if (_mainImage != null) {
			_mainImage.color = Color.black;
		}
		return true;
	}


}
