/*
 * Describes one goo skin as set up in the Unity inspector: its name, an eye texture set, body and
 * tentacle textures and an optional extra prefab. It also holds a runtime lock flag that starts
 * locked.
 */
using UnityEngine;

[System.Serializable]
public class SFGooSkin
{
    [SerializeField]
    public string SkinName;

    [Header("Eyes")]
    [SerializeField]
    public Eye EyesTextures;

    [SerializeField]
    public bool OverrideEyeColor;

    [Header("Body")]
    [SerializeField]
    public Texture2D InnerTexture;
    [SerializeField]
    public Texture2D RimTexture;
    [SerializeField]
    public Texture2D SpecularTexture;
    [SerializeField]
    public Texture2D GlowTexture;


    [Header("Tentacles")]
    [SerializeField]
    public Texture2D LegInnerTexture;
    [SerializeField]
    public Texture2D LegRimTexture;
    [SerializeField]
    public Texture2D LegExpandedInnerTexture;
    [SerializeField]
    public Texture2D LegExpandedRimTexture;

    [Header("Extra attachement")]
    [SerializeField]
    public GameObject Prefab;

    /// <summary>
    /// Private and not marked SerializeField, so this flag is not stored with the inspector data.
    /// Every instance starts locked until SetLockedState is called.
    /// </summary>
    private bool _locked = true;

    public void SetLockedState(bool locked)
    {
        _locked = locked;
    }

    public bool IsLocked()
    {
        return _locked;
    }
    /// <summary>
    /// Groups the main and rim textures for the normal, calm and mad eye states plus the eyeball
    /// sprite. Being serializable, it shows as nested fields under EyesTextures.
    /// </summary>
    [System.Serializable]
    public class Eye
    {
        [SerializeField]
        public Texture2D NormalMainTexture;
        [SerializeField]
        public Texture2D NormalRimTexture;
        [SerializeField]
        public Texture2D CalmMainTexture;
        [SerializeField]
        public Texture2D CalmRimTexture;
        [SerializeField]
        public Texture2D MadMainTexture;
        [SerializeField]
        public Texture2D MadRimTexture;
        [SerializeField]
        public Sprite EyeBallSprite;
    }
}
