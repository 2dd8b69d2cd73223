/*
 * Drives one slot of a skin picker: the goo shows the skin at SkinIndex, or the current skin when
 * SkinIndex is -1. Awake finds sibling images named "Locked", "glow" and "focus" under the parent,
 * collects the containers of every slot in the row (the children of the parent's parent) and takes
 * an audio source from the object above the row. A press makes this slot's skin current in
 * SFSkinManager and tells each collected container whether it is now selected, so one glow and
 * background stay lit. OnEnable resyncs that state from the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SFGooSkinContainer : MonoBehaviour, IPointerDownHandler
{
    #region Public Properties

    /// <summary>
    /// The index of the skin to select in the skin list. If this variable is not set, then the goo will show the current skin.
    /// </summary>
    public int SkinIndex = -1;

    /// <summary>
    /// The background that will be shown when this skin is selected.
    /// </summary>
    public GameObject SelectedBackground;

    #endregion

    #region Private Fields

    private Image _lockedImage;
    private Image _glowImage;
    private Image _focusImage;

    private SFGoo _goo;

    private AudioSource _audioSource;

    private SFFocusableObject _focusableObject;

    private List<SFGooSkinContainer> _containers = new List<SFGooSkinContainer>();
    private List<Image> _glowImages = new List<Image>();

    #endregion

    private void Awake()
    {
        var skinManager = SFSingleton<SFSkinManager>.Instance;
        if (skinManager == null)
        {
            return;
        }

        _focusableObject = GetComponent<SFFocusableObject>();

        // A null skin hides the goo and shows the Locked image instead.
        var skin = SkinIndex != -1 ? skinManager.GetSkin(SkinIndex) : skinManager.GetCurrentSkin();

        _goo = GetComponentInChildren<SFGoo>(true);

        if (_goo != null)
        {
            _goo.gameObject.SetActive(skin != null);
        }

        // Assumes this object sits inside a slot object whose parent is the row, with the named
        // images as the slot's children.
        var parentTransform = transform.parent;

        var lockedTransform = parentTransform.Find("Locked");
        if (lockedTransform != null)
        {
            _lockedImage = lockedTransform.GetComponent<Image>();
            _lockedImage.gameObject.SetActive(skin == null);
        }

        var glowTransform = parentTransform.Find("glow");
        if (glowTransform != null)
        {
            _glowImage = glowTransform.GetComponent<Image>();
        }

        var focusTransform = parentTransform.Find("focus");
        if (focusTransform != null)
        {
            _focusImage = focusTransform.GetComponent<Image>();
        }

        // Every child of the row is collected, this slot included, so that a selection can switch
        // off the glow on all the others. A child without a container is skipped.
        var parent = parentTransform.parent;
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            var container = child.GetComponentInChildren<SFGooSkinContainer>();
            if (container != null)
            {
                _containers.Add(container);
            }

            var glowChildTransform = child.Find("glow");
            if (glowChildTransform != null)
            {
                _glowImages.Add(glowChildTransform.GetComponent<Image>());
            }
        }

        var greatParent = parent.parent;
        if (greatParent != null)
        {
            var grandParent = greatParent.parent;
            if (grandParent != null)
            {
                // The audio source is taken from the row's grandparent, three levels above this
                // object's parent.
                _audioSource = parent.parent.parent.GetComponent<AudioSource>();
            }
        }

        // With no skin, the goo keeps its prefab look and is not given a skin.
        if (skin == null)
        {
            return;
        }

        _goo.SetGooSkin(skin);
        _goo.ApplyState(0f);
    }

    private void OnEnable()
    {
        // A null _goo means Awake returned early or found no goo, and then the selection state is
        // not refreshed.
        if (_goo == null)
        {
            return;
        }

        _goo.ApplyState(0f);

        SetSelectedSkin();
    }

    public void OnPointerDown(PointerEventData data)
    {
        var skinManager = SFSingleton<SFSkinManager>.Instance;
        if (skinManager == null)
        {
            return;
        }

        _focusableObject.ForceFocus();

        // A slot with SkinIndex -1 only previews the current skin, so pressing it just takes
        // focus.
        if (SkinIndex != -1)
        {
            var skin = skinManager.GetSkin(SkinIndex);
            if (skin == null)
            {
                return;
            }

            skinManager.SetCurrentSkin(skin);
            // The list includes this slot, so it receives true and all others false.
            for (var index = 0; index < _containers.Count; index++)
            {
                var container = _containers[index];
                container.OnSelectedStateChanged(container == this);
            }

            if (_audioSource != null)
            {
                _audioSource.Play();
            }
        }
    }

    private void SetSelectedSkin()
    {
        // The glow is cleared first, so an early return below leaves this slot unlit.
        _glowImage.gameObject.SetActive(false);

        var skinManager = SFSingleton<SFSkinManager>.Instance;
        if (skinManager == null)
        {
            return;
        }

        var currentSkin = skinManager.GetCurrentSkin();
        if (currentSkin == null)
        {
            // Falls back to skin 0 when nothing is current, so that slot shows as selected.
            currentSkin = skinManager.GetSkin(0);
        }

        var thisSkin = skinManager.GetSkin(SkinIndex);
        if (thisSkin == null)
        {
            return;
        }

        // Skins are matched by SkinName, not by reference.
        var isCurrentSkin = currentSkin.SkinName == thisSkin.SkinName;
        _glowImage.gameObject.SetActive(isCurrentSkin);

        SelectedBackground.SetActive(isCurrentSkin);

        _focusableObject.ForceFocus();
    }

    public void OnSelectedStateChanged(bool selected)
    {
        _glowImage.gameObject.SetActive(selected);

        SelectedBackground.SetActive(selected);
    }
}
