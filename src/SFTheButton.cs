using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's button: a click of the Button on the same object runs OnClickAction, which the menus
/// assign.
/// </summary>
public class SFTheButton : MonoBehaviour
{
    public UnityAction OnClickAction;

    private Button _button;

    void Awake()
    {
        HookButton();
    }

    void Start()
    {
        // Again in Start, for a Button added after this component.
        HookButton();
    }

    private void HookButton()
    {
        _button = GetComponent<Button>();
        if (_button != null)
        {
            _button.onClick.RemoveListener(OnClicked);
            _button.onClick.AddListener(OnClicked);
        }
    }

    /// <summary>
    /// Acts as a click; a non-interactable button ignores it.
    /// </summary>
    public void OnClicked()
    {
        if (_button != null && !_button.interactable)
        {
            return;
        }

        if (OnClickAction != null)
        {
            OnClickAction();
        }
    }

    public void PlayGlowEffect()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("Glow");
        }
    }
}
