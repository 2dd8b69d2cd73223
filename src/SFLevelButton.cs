using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A level on the map. A click (its Button, or the navigation's JumpConfirm) selects it through
/// OnSelected; a selected level shows its mode buttons ("legs": 0 normal, 1 survival, 2 time
/// trial), whose clicks go to OnLegClickedAction. The unlock and leg animations end in the
/// animation events OnUnLockAnimationFinished and OnLegAnimationFinished.
/// </summary>
public class SFLevelButton : MonoBehaviour
{
    /// <summary>
    /// 1-based position on the map, the same as the order of SFMapScreen.LevelButtons.
    /// </summary>
    public int LevelIndex;
    public int UniqueId;
    public string LevelName;
    public Text LevelNameText;
    public bool IsFirstLevel;
    public bool IsBossLevel;
    public bool IsBonusLevel;
    public bool HasSurvival;
    public bool HasTimeTrial;
    public float TimeTrialSecs = 10f;
    public Transform LegsParent;
    public Transform GearsParent;

    [HideInInspector] public bool NormalModeCompleted;
    [HideInInspector] public bool SurvivalModeCompleted;
    [HideInInspector] public bool TimetrialModeCompleted;

    public UnityAction<SFLevelButton> OnSelected;
    public UnityAction<SFLevelButton> OnUnLocked;
    public UnityAction<SFLevelButton> OnUnLockedFinished;
    public UnityAction<SFLevelButton> OnFocus;
    public UnityAction<int> OnLegClickedAction;
    public UnityAction OnLegAnimationFinishedAction;

    private bool _locked;
    private bool _selected;
    private GameObject[] _legs = new GameObject[3];

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.RemoveListener(OnButtonClicked);
            button.onClick.AddListener(OnButtonClicked);
        }
    }

    void OnEnable()
    {
        ShowLevelName();
        LEManager.OnLanguageChanged += ShowLevelName;
    }

    void OnDisable()
    {
        LEManager.OnLanguageChanged -= ShowLevelName;
    }

    private void ShowLevelName()
    {
        if (LevelNameText != null)
        {
            LevelNameText.text = LEManager.GetLocString("lvl_" + UniqueId + "_name");
        }
    }

    public void OnButtonFocus()
    {
        if (OnFocus != null)
        {
            OnFocus(this);
        }
    }

    public bool IsLocked()
    {
        return _locked;
    }

    /// <summary>
    /// Ignored while locked or while this component is disabled (the upgrades dialog disables the
    /// map's level buttons).
    /// </summary>
    public void OnButtonClicked()
    {
        if (_locked || !isActiveAndEnabled || OnSelected == null)
        {
            return;
        }

        OnSelected(this);
    }

    public void SetLocked(bool locked)
    {
        _locked = locked;
        SetAnimatorBool("IsLocked", locked);
    }

    public void SetSelected(bool selected)
    {
        _selected = selected;
        SetAnimatorBool("IsSelected", selected);
        foreach (GameObject leg in _legs)
        {
            if (leg != null)
            {
                leg.SetActive(selected);
            }
        }
    }

    /// <summary>
    /// Adds the button of a mode (once per mode); it shows while the level is selected.
    /// </summary>
    public void AttachButton(GameObject template, int mode, bool interactable)
    {
        if (template == null || mode < 0 || mode >= _legs.Length)
        {
            return;
        }

        if (_legs[mode] == null)
        {
            _legs[mode] = Attach(template, LegsParent);
            Button legButton = _legs[mode].GetComponent<Button>();
            if (legButton != null)
            {
                legButton.onClick.AddListener(() => OnLegClicked(mode));
            }
        }

        _legs[mode].SetActive(_selected);
        SetLegInteractable(mode, interactable);
    }

    /// <summary>
    /// Adds the gear of a mode, shown when that mode is completed.
    /// </summary>
    public void AttachGear(GameObject template, int mode, bool completed)
    {
        if (template == null)
        {
            return;
        }

        Attach(template, GearsParent).SetActive(completed);
    }

    /// <summary>
    /// Starts the unlock animation; its end (OnUnLockAnimationFinished) reports OnUnLockedFinished.
    /// </summary>
    public void UnLock()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("UnLock");
        }

        if (OnUnLocked != null)
        {
            OnUnLocked(this);
        }
    }

    /// <summary>
    /// Final unlocked state: clickable, with the normal mode playable.
    /// </summary>
    public void OnButtonUnLocked()
    {
        SetLocked(false);
        SetLegInteractable(0, true);
    }

    // Animation event at the end of the unlock clip.
    public void OnUnLockAnimationFinished()
    {
        if (OnUnLockedFinished != null)
        {
            OnUnLockedFinished(this);
        }
    }

    // Animation event at the end of the legs' show/hide clip.
    public void OnLegAnimationFinished()
    {
        if (OnLegAnimationFinishedAction != null)
        {
            OnLegAnimationFinishedAction();
        }
    }

    private void OnLegClicked(int mode)
    {
        Button legButton = _legs[mode].GetComponent<Button>();
        if (_locked || (legButton != null && !legButton.interactable) || OnLegClickedAction == null)
        {
            return;
        }

        OnLegClickedAction(mode);
    }

    private GameObject Attach(GameObject template, Transform parent)
    {
        GameObject clone = Instantiate(template);
        clone.transform.SetParent(parent != null ? parent : transform, false);
        return clone;
    }

    private void SetLegInteractable(int mode, bool interactable)
    {
        Button legButton = _legs[mode] != null ? _legs[mode].GetComponent<Button>() : null;
        if (legButton != null)
        {
            legButton.interactable = interactable;
        }
    }

    private void SetAnimatorBool(string name, bool value)
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetBool(name, value);
        }
    }
}
