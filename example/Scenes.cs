using UnityEngine;

/// <summary>
/// Builds in code what each scene of the game holds (the scene files are not part of the
/// scripts) and registers the scenes in build order: the logo, the levels "1".."24" at build
/// indices 1..24, then "main", "intro", "credits", "editor" and the cut scenes "boss3" and "ending";
/// and the "Localization" resource every scene reads its texts from.
/// </summary>
public static class Scenes
{
    /// <summary>Length of the logo clip; its end calls SFLogo.OnAnimationFinished.</summary>
    public const float LogoClipLength = 2.5f;

    public const int LevelCount = 24;

    public static void Register()
    {
        Blocks.TextResource("Localization", "Localization.txt");
        Engine.AddScene("logo", BuildLogo);
        for (var level = 1; level <= LevelCount; level++)
        {
            var index = level;
            Engine.AddScene(index.ToString(), () => LevelScene.Build(index));
        }
        Engine.AddScene("main", MainScene.Build);
        Engine.AddScene("intro", CutScenes.BuildIntro);
        Engine.AddScene("credits", CutScenes.BuildCredits);
        Engine.AddScene("editor", EditorScene.Build);
        Engine.AddScene("boss3", CutScenes.BuildBoss3);
        Engine.AddScene("ending", CutScenes.BuildEnding);
    }

    public static void BuildLogo()
    {
        new GameObject("Logo").AddComponent<SFLogo>();
    }
}
