/*
 * Builds the progress part of the scene in one pass. Build first registers the level resources,
 * then adds the cleanstate and Skins resources, then a platform achievements manager with one
 * child per achievement and one time-trial board per level. After that it adds the achievements
 * configuration, and finally wires the cloud menus and skin slots onto the start screen found in
 * the scene. SkinNames feeds both the Skins prefab and the skin slots, so slot i always previews
 * skin i.
 */
using Assets.Common.Source.Achievements;
using Assets.Common.Source.Achievements.Representation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Blocks;

/// <summary>
/// What "main" holds for the player's progress: the "cleanstate", "Skins" and (the level's) "Abilities" resources, the platform
/// achievements manager with its achievements and time-trial leaderboards, the achievements
/// configuration with its items, the cloud sync dialog prefab, the start screen's cloud buttons,
/// the cloud options menu (opened from the options menu) and the skin slots of the skins dialog.
/// </summary>
public static class ProgressScene
{
    /// <summary>Platform achievements as id:steps (steps are placeholders for the platform's settings).</summary>
    private const string Achievements = "BadEnding:1 GoodEnding:1 Checkpoints:10 Evolution1:1 Evolution2:8 Evolution3:16 Evolution4:24 " +
        "Bosses:4 Boss3:1 Boss4:1 Collector1:1 Collector2:10 Collector3:24 Survivalist1:1 Survivalist2:10 Survivalist3:24 SpeedDemon1:1 SpeedDemon2:10 " +
        "SpeedDemon3:24 SmashMachine1:10 SmashMachine2:100 SmashMachine3:500 Blobpods:10 UnboxArtist:3 SecretRooms:5 Skins:1";

    /// <summary>
    /// Shared by BuildSkins and BuildSkinSlots. An entry's position is its skin index, so adding a
    /// name adds both a skin and a slot.
    /// </summary>
    private static readonly string[] SkinNames = { "Goo", "Lava", "Frost" };

    public static void Build()
    {
        LevelScene.RegisterResources();
        // Both resources are added only when loading cleanstate returns null; if it loads, neither
        // cleanstate nor Skins is registered here.
        if (Resources.Load("cleanstate") == null)
        {
            TextResource("cleanstate", "cleanstate.bytes");
            Resources.Register("Skins", BuildSkins());
        }

        var platform = new GameObject("PlatformAchievementsManager");
        platform.AddComponent<SFPlatformAchievementsManager>();
        // Each entry is split at the colon: "Evolution2:8" gives a child named Evolution2 whose
        // AchievementId is that name and whose TotalSteps is 8. Entries need exactly one space
        // between them, since an empty entry has no second part and indexing [1] throws.
        foreach (var entry in Achievements.Split(' '))
        {
            var achievement = Child(entry.Split(':')[0], platform.transform).AddComponent<SFPlatformAchievement>();
            achievement.AchievementId = achievement.name;
            achievement.TotalSteps = int.Parse(entry.Split(':')[1]);
        }
        // Levels run from 1 through Scenes.LevelCount inclusive, so three levels give TimeTrial1,
        // TimeTrial2 and TimeTrial3, each with LevelId equal to its number.
        for (var level = 1; level <= Scenes.LevelCount; level++)
        {
            var board = Child("TimeTrial" + level, platform.transform).AddComponent<SFPlatformLeaderboard>();
            board.Id = board.name;
            board.LevelId = level;
        }

        var configuration = new GameObject("Achievements");
        configuration.AddComponent<SFAchievementsConfiguration>().AllowActivationBeforeAllCompletion = true;
        // QuickLoss uses its object name as both Id and Name, fires on the LostTrigger type and
        // rewards one crystal.
        var quickLoss = Child("QuickLoss", configuration.transform).AddComponent<SFAchievementItem>();
        quickLoss.Id = quickLoss.Name = quickLoss.name;
        quickLoss.Trigger = new SFAchievementTriggerItem(SFAchievementTriggerType.LostTrigger, 30, null, false, -1, false);
        quickLoss.Reward = new SFRewardItem { VirtualItemId = "crystal", Quantity = 1 };

        // Both steps look up the SFStartScreen in the scene, so it must exist before Build runs.
        BuildCloud();
        BuildSkinSlots();
    }

    /// <summary>
    /// Returns an inactive Skins object holding one SFGooSkin per SkinNames entry. Each skin has a
    /// 1x1 ARGB32 texture without mipmaps, named after the skin, and a new Eye.
    /// </summary>
    private static GameObject BuildSkins()
    {
        var prefab = new GameObject("Skins");
        prefab.SetActive(false);
        var skins = prefab.AddComponent<SFSkins>();
        skins.Skins = new SFGooSkin[SkinNames.Length];
        for (var i = 0; i < SkinNames.Length; i++)
        {
            skins.Skins[i] = new SFGooSkin { SkinName = SkinNames[i], InnerTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = SkinNames[i] }, EyesTextures = new SFGooSkin.Eye() };
        }
        return prefab;
    }

    /// <summary>
    /// The cloud options menu is placed under the start screen's parent with worldPositionStays
    /// false, so it keeps its local layout. Like the sync dialog, it starts inactive until
    /// something opens it.
    /// </summary>
    private static void BuildCloud()
    {
        var syncDialog = new GameObject("CloudSyncDialog");
        syncDialog.SetActive(false);

        var start = Object.FindObjectOfType<SFStartScreen>();
        start.CloudSyncDialog = syncDialog;
        Button(start.gameObject, "CloudSaveButton", start.OnSaveButttonClicked);
        Button(start.gameObject, "CloudLoadButton", start.OnLoadButtonClicked);
        var options = start.OptionsMenu.GetComponent<SFOptionsMenu>();
        var menuObject = options.CloudDialog = new GameObject("CloudOptionsMenu");
        menuObject.transform.SetParent(start.transform.parent, false);
        menuObject.SetActive(false);
        var menu = menuObject.AddComponent<SFCloudOptionsMenu>();
        menu.OptionsMenu = options.gameObject;
        // The options menu hides its cloud button (SFOptionsMenu.OnEnable); its scene entry opens this menu.
        options.CloudButton.GetComponent<Button>().onClick.AddListener(options.OnCloudButtonClicked);

        // The save and load buttons are stored on the menu as well as wired; reset and back are
        // only wired.
        menu.CloudSaveButton = Button(menuObject, "CloudSaveButton", menu.OnCloudSaveButtonClicked);
        menu.CloudLoadButton = Button(menuObject, "CloudLoadButton", menu.OnCloudLoadButtonClicked);
        Button(menuObject, "ResetProgressButton", menu.OnResetProgressButtonClicked);
        Button(menuObject, "BackButton", menu.OnBackButtonClicked);
        menu.CloudEnabledToggle = Child("CloudEnabledToggle", menuObject.transform).AddComponent<Toggle>();
        menu.CloudEnabledToggle.onValueChanged.AddListener(menu.OnCloudToggled);
        // All three confirmation dialogs, and the message panel's Ok button, share
        // OnResetProgressNo for dismissal; only the Yes handlers differ.
        menu.ConfirmationDialog = Dialog(menuObject, "ConfirmationDialog", menu.OnResetProgressYes, menu.OnResetProgressNo);
        menu.SaveConfirmationDialog = Dialog(menuObject, "SaveConfirmationDialog", menu.OnSaveGameYes, menu.OnResetProgressNo);
        menu.LoadConfirmationDialog = Dialog(menuObject, "LoadConfirmationDialog", menu.OnLoadGameYes, menu.OnResetProgressNo);
        var message = Child("MessagePanel", menuObject.transform);
        message.SetActive(false);
        menu.CloudMessageText = Add<Text>("Text", Child("Body", Child("Frame", message.transform).transform).transform);
        Button(message, "OkButton", menu.OnResetProgressNo);
    }

    /// <summary>The skins dialog's Frame / Row / Slot_i, each holding its container (with a preview goo), "Locked", "glow", "focus" and "Selected".</summary>
    private static void BuildSkinSlots()
    {
        // Transform.Find returns null when UpgradeDialog has no SkinsDialog child, and reading
        // gameObject then throws, so that child must exist.
        var dialog = Object.FindObjectOfType<SFStartScreen>().MapScreen.UpgradeDialog.transform.Find("SkinsDialog").gameObject;
        dialog.AddComponent<AudioSource>();
        var row = Child("Row", Child("Frame", dialog.transform).transform);
        for (var i = 0; i < SkinNames.Length; i++)
        {
            // Each slot's container gets SkinIndex i, matching Skins[i] in BuildSkins. The preview
            // goo is static and its component disabled.
            var slot = Child("Slot" + i, row.transform);
            var container = Child("Container", slot.transform);
            container.AddComponent<SFFocusableObject>();
            var goo = Child("PreviewGoo", container.transform).AddComponent<SFGoo>();
            goo.StaticGoo = true;
            goo.enabled = false;
            // These images and the Selected background are children of the slot, not of the
            // focusable container.
            foreach (var image in new[] { "Locked", "glow", "focus" })
            {
                Child(image, slot.transform).AddComponent<Image>();
            }
            var skinContainer = container.AddComponent<SFGooSkinContainer>();
            skinContainer.SkinIndex = i;
            skinContainer.SelectedBackground = Child("Selected", slot.transform);
        }
    }

    /// <summary>
    /// Adds a named Button under the parent, attaches the click handler and returns the button so
    /// callers can store it.
    /// </summary>
    private static Button Button(GameObject parent, string name, UnityAction onClick)
    {
        var button = Add<Button>(name, parent.transform);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Creates a hidden child with Yes and No buttons bound to the given handlers and returns it
    /// for the menu to show later.
    /// </summary>
    private static GameObject Dialog(GameObject parent, string name, UnityAction yes, UnityAction no)
    {
        var dialog = Child(name, parent.transform);
        dialog.SetActive(false);
        Button(dialog, "Yes", yes);
        Button(dialog, "No", no);
        return dialog;
    }
}
