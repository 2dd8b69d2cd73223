/*
 * Edits a saved sort choice and two text filters in a modal canvas: Show copies the saved values
 * into the fields and toggles, and OnOkButtonClicked copies them back only when confirmed, then
 * hides the canvas and reports the outcome through OnFinishedAction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFEditorSortingDialog : MonoBehaviour
{
    public Canvas UiCanvas;

    public InputField LevelNameInputField;
    public InputField AuthorInputField;

    /// <summary>
    /// Index into SortingToggles; Show turns on the toggle at this index, so it must stay below the
    /// array length.
    /// </summary>
    [HideInInspector]
    public int Sorting;

    [HideInInspector]
    public string AuthorFilter = string.Empty;

    [HideInInspector]
    public string LevelNameFilter = string.Empty;

    public UnityAction<bool> OnFinishedAction;

    public UnityEngine.UI.Toggle[] SortingToggles;

    private void Start()
    {
    }

    public void Show()
    {
        UiCanvas.gameObject.SetActive(true);
        LevelNameInputField.text = LevelNameFilter;
        AuthorInputField.text = AuthorFilter;
        SortingToggles[Sorting].isOn = true;
    }

    public void OnOkButtonClicked(bool res)
    {
        // On cancel nothing is stored, and the unsaved edits are overwritten the next time Show
        // runs.
        if (res)
        {
            AuthorFilter = AuthorInputField.text;
            LevelNameFilter = LevelNameInputField.text;
            // If several toggles are on, the last one wins; if none is on, Sorting keeps its
            // earlier value.
            for (int i = 0; i < SortingToggles.Length; i++)
            {
                if (SortingToggles[i].isOn)
                {
                    Sorting = i;
                }
            }
        }
        UiCanvas.gameObject.SetActive(false);
        if (OnFinishedAction != null)
        {
            OnFinishedAction(res);
        }
    }

    public void OnClearNameButtonClicked()
    {
        LevelNameInputField.text = string.Empty;
    }

    public void OnClearAuthorButtonClicked()
    {
        AuthorInputField.text = string.Empty;
    }
}
