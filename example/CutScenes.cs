using UnityEngine;
using UnityEngine.UI;
using static Blocks;

/// <summary>
/// The cut scenes: the intro (then level 1), the credits (then the main menu), boss 3's cut scene
/// "boss3" (then the main menu) and the ending "ending", whose clip picks the good or the bad
/// ending and then shows the credits. Each is a canvas with the clip's Animator, a touch notifier
/// and a hidden skip button; the clip's events are called by the host by name.
/// </summary>
public static class CutScenes
{
    public static void BuildIntro()
    {
        CutScene("Intro", "1");
    }

    public static void BuildCredits()
    {
        CutScene("Credits", "main");
    }

    public static void BuildBoss3()
    {
        CutScene("Boss3Ending", "main");
    }

    public static void BuildEnding()
    {
        var scene = CutScene("Ending", "credits");
        scene.GoodEndingClip = new AudioClip { name = "GoodEnding" };
        scene.BadEndingClip = new AudioClip { name = "BadEnding" };
        scene.DisableObjectsOnBadEnding = new[] { Ui("GoodEnding", scene.transform) };
        Tutorial("TutorialBadEnding", scene.transform);
    }

    /// <summary>A tutorial overlay (hidden canvas, hand) dismissed by a tap.</summary>
    public static SFTutorial Tutorial(string name, Transform parent)
    {
        var tutorial = Ui(name, parent).AddComponent<SFTutorial>();
        tutorial.UiCanvas = Ui("Canvas", tutorial.transform).AddComponent<Canvas>();
        tutorial.UiGroup = tutorial.UiCanvas.gameObject.AddComponent<CanvasGroup>();
        tutorial.HandAnimator = Ui("Hand", tutorial.UiCanvas.transform).AddComponent<Animator>();
        tutorial.DismissOnTap = tutorial.DeactivateOnDismiss = true;
        return tutorial;
    }

    private static SFCutScene CutScene(string name, string returnTo)
    {
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        var root = Ui(name, null);
        root.AddComponent<Canvas>();
        root.AddComponent<Animator>();
        var scene = root.AddComponent<SFCutScene>();
        scene.LevelNameToReturn = returnTo;
        root.AddComponent<SFTouchNotifier>().CutScene = scene;
        var skip = Ui("SkipButton", root.transform);
        skip.AddComponent<Image>();
        skip.AddComponent<Button>();
        skip.AddComponent<CanvasGroup>();
        skip.AddComponent<SFTheButton>();
        return scene;
    }
}
