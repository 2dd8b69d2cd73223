/*
 * Shows the current goo skin in a tappable area and, when pressed, hides the power-ups view and
 * opens the skins dialog. Enable refreshes the preview each time the object is enabled, and
 * SetInteractableState can switch off the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SFSelectedSkinArea : MonoBehaviour, IPointerDownHandler
{
    public SFGoo Goo;

    public GameObject SkinsDialog;

    public GameObject PowerUpsCrystal;

    public CanvasGroup PowerUpsCanvaGroup;

    public SFGoo PowerUpsGoo;

    public AudioSource ClickAudioSource;

    public SFNavigationScreen NavigationScreen;

    private bool _interactable = true;

    private void OnEnable()
    {
        Enable();
    }

    public void Enable()
    {
        // Runs before the skin lookup, so focus is regained even when no skin manager exists;
        // pairs with OnLostFocus in OnClick.
        NavigationScreen.OnGainFocus();

        SFSkinManager skinManager = SFSingleton<SFSkinManager>.Instance;

        if (skinManager == null)
        {
            return;
        }

        SFGooSkin skin = skinManager.GetCurrentSkin();

        if (skin == null)
        {
            // With no current skin, skin 0 is tried; if that is null too, an error is logged and
            // the goo keeps its old skin.
            skin = skinManager.GetSkin(0, false);

            if (skin == null)
            {
                SFDebug.LogError("Default skin is locked. CAN NOT HAPPEN.");
                return;
            }
        }

        Goo.SetGooSkin(skin);
        Goo.UpdateGooSkin();
    }

    public void OnPointerDown(PointerEventData data)
    {
        OnClick();
    }

    private void OnClick()
    {
        // While turned off through SetInteractableState, a press causes no focus loss, sound or
        // dialog.
        if (!_interactable)
        {
            return;
        }

        NavigationScreen.OnLostFocus();

        ClickAudioSource.Play();

        // Zero alpha only hides the group, so input and raycast blocking are turned off as well.
        PowerUpsCanvaGroup.alpha = 0f;
        PowerUpsCanvaGroup.interactable = false;
        PowerUpsCanvaGroup.blocksRaycasts = false;

        PowerUpsGoo.gameObject.SetActive(false);
        PowerUpsCrystal.SetActive(false);
        SkinsDialog.SetActive(true);
    }

    public void SetInteractableState(bool interactable)
    {
        _interactable = interactable;
    }
}
