/*
 * Keeps the list of goo skins, their locked state and the current skin, and persists unlock flags
 * and the selection in KeyValueStorage. On Awake it loads the Skins prefab from Resources, copies
 * its SFSkins array, then restores state. Skin 0 is always unlocked, each other skin reads a "gs_"
 * + index value, and the selection is read from "gcs". The selection falls back to skin 0 when
 * missing, out of range or locked. If the prefab, component or array is missing or empty, the
 * manager is marked initialized but disabled, and its getters return null or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla;
using UnityEngine;
using UnityEngine.Events;

public class SFSkinManager : SFSingleton<SFSkinManager>
{
    // Constants
    private const string SkinsPrefab = "Skins";

    // Private properties
    private bool _initiliazed;
    private bool _enabled;
    private SFGooSkin _currentSkin;
    /// <summary>
    /// List order follows the prefab array; a skin's list index is the number used in its "gs_" key
    /// and the value stored under "gcs".
    /// </summary>
    private List<SFGooSkin> _skins = new List<SFGooSkin>();

    // Use this for initialization
    private void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        // Prevents the skin list from being filled twice if Initialize runs again.
        if (_initiliazed)
        {
            SFDebug.Log("Already initialized");
            return;
        }

        // Load the prefab
        var skinsPrefab = Resources.Load(SkinsPrefab, typeof(GameObject)) as GameObject;

        // Check if prefab exists
        if (skinsPrefab == null)
        {
            SFDebug.LogError("Skins prefab : Skins could not be found");
            // Marking it initialized but disabled stops retries and makes the public getters
            // return null or 0.
            _initiliazed = true;
            _enabled = false;
            return;
        }

        // Get the skins
        var skins = skinsPrefab.GetComponent<SFSkins>();

        // Check if it contains the component
        if (skins == null)
        {
            SFDebug.LogError("Skins prefab : Skins contains no goo skins");
            _initiliazed = true;
            _enabled = false;
            return;
        }

        var skinsAsArray = skins.Skins;

        // Check if it contains any skins
        if (skinsAsArray == null || skinsAsArray.Length == 0)
        {
            SFDebug.LogError("Skins prefab : Skins contains no gooSkins");
            _initiliazed = true;
            _enabled = false;
            return;
        }

        for (var i = 0; i < skinsAsArray.Length; ++i)
        {
            // Add to the skins list
            _skins.Add(skinsAsArray[i]);
        }

        _initiliazed = true;
        _enabled = true;

        RestorePersistence(); // Must run after _enabled flag is set. GetSkin() enabled check.
    }

    public void CheckAchievement()
    {
        // Once this flag is set the check does nothing, so this path increments the achievement at
        // most once.
        if (PlayerPrefs.GetInt("SkinAchievement", 0) != 0) return;

        var isAllUnlocked = true;

        foreach (var goo in _skins)
        {
            if (goo.IsLocked())
            {
                isAllUnlocked = false;
            }
        }

        if (SFPlatformAchievementsManager.GetInstance() != null && isAllUnlocked)
        {
            SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Skins");
            PlayerPrefs.SetInt("SkinAchievement", 1);
        }
    }

    public void RestorePersistence() {
        
        // Get the rest from the kvstore
        for (var i = 0; i < _skins.Count(); ++i)
        {
            // First goo is always unlocked
            if (i == 0) {
                _skins[i].SetLockedState(false);
                SFDebug.Log("Skin : " + _skins[i].SkinName + " is unlocked");
                continue;
            }

            // Example: skin 3 reads key "gs_3"; an absent or empty value leaves that skin's
            // current locked state untouched.
            var state = KeyValueStorage.GetValue("gs_" + i);

            if (state == null || state.Any() == false) {
                SFDebug.Log("Skin : " + _skins[i].SkinName + " is locked.");
                continue;
            }

            bool isUnlocked = false;
            // Text that doesn't parse leaves isUnlocked false and locks the skin; "True" or "true"
            // unlocks it.
            bool.TryParse(state, out isUnlocked);

            _skins[i].SetLockedState(!isUnlocked);

            if (isUnlocked)
                SFDebug.Log("Skin : " + _skins[i].SkinName + " is unlocked");
        }

        var currentIndex = KeyValueStorage.GetValue("gcs");
        var currentIndexAsInt = 0;

        // A missing or non-numeric value parses to 0, which selects the first skin.
        int.TryParse(currentIndex, out currentIndexAsInt);

        // if skin is locked, set the first one
        var skin = GetSkin(currentIndexAsInt);

        if (skin == null) {
            SFDebug.Log("Current active skin : " + currentIndexAsInt + " is locked. Setting the default as active");
            // Skin 0 was unlocked in the loop above, so this returns it while the manager is
            // enabled.
            skin = GetSkin(0);
        }

        _currentSkin = skin;
    }

    public void SetCurrentSkin(SFGooSkin skin)
    {
        // Check if initialized
        if (!_initiliazed)
            return;

        // Check if enabled
        if (!_enabled)
            return;

        if (skin == null)
        {
            SFDebug.LogError("NULL Skin");
            return;
        }

        if (skin.IsLocked())
        {
            SFDebug.LogError("Skin : " + skin.SkinName + " is locked.");
            return;
        }

        _currentSkin = skin;
        // A skin not in the list gives IndexOf -1; that value is stored, and on restore GetSkin
        // rejects it and falls back to skin 0.
        KeyValueStorage.SetValue("gcs", _skins.IndexOf(_currentSkin).ToString());
    }

    public SFGooSkin GetCurrentSkin()
    {
        // Check if initialized
        if (!_initiliazed)
            return null;

        // Check if enabled
        if (!_enabled)
            return null;

        return _currentSkin;
    }

    /// <summary>
    /// With IgnoreLock false, locked and out-of-range indices both return null; true returns locked
    /// skins as well.
    /// </summary>
    public SFGooSkin GetSkin(int index, bool IgnoreLock = false)
    {
        // Check if initialized
        if (!_initiliazed)
            return null;

        // Check if enabled
        if (!_enabled)
            return null;

        if (index < 0 || index >= _skins.Count())
        {
            return null;
        }

        // Get skin at the given index
        if (!IgnoreLock && _skins[index].IsLocked())
        {
            return null;
        }

        return _skins[index];
    }

    public void UnLockSkin(int index)
    {
        // The lock must be ignored because the skin being unlocked is expected to be locked; null
        // here means out of range or disabled.
        var skin = GetSkin(index, true);

        if (skin == null)
            return;

        // Check if skin is locked
        if (!skin.IsLocked())
        {
            SFDebug.LogError("Skin : " + skin.SkinName + " is not locked.");
            return;
        }

        skin.SetLockedState(false);

        var isAllUnlocked = true;

        foreach (var goo in _skins)
        {
            if (goo.IsLocked())
            {
                isAllUnlocked = false;
            }
        }

        // The first unlock moves SkinTutorial from 0 to 1; the skins dialog shows its tutorial at
        // 1 and then sets it to 2.
        if (PlayerPrefs.GetInt("SkinTutorial", 0) == 0)
            PlayerPrefs.SetInt("SkinTutorial", 1);

        // This path neither reads nor sets the SkinAchievement flag that CheckAchievement uses.
        if (SFPlatformAchievementsManager.GetInstance() != null && isAllUnlocked)
        {
            SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Skins");
        }

        // Stores "True", which RestorePersistence parses back as unlocked.
        KeyValueStorage.SetValue("gs_" + index, true.ToString());

        SFDebug.Log("Skin : " + skin.SkinName + " is has been unlocked.");
    }

    public int GetNumberOfSkins()
    {
        // Check if initialized
        if (!_initiliazed)
            return 0;

        // Check if enabled
        if (!_enabled)
            return 0;

        return _skins.Count();
    }
}
