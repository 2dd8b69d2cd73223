using UnityEngine;

/// <summary>
/// Builds in code what each scene of the game holds (the scene files are not part of the
/// scripts) and registers the scenes in build order.
/// </summary>
public static class Scenes
{
    /// <summary>Length of the logo clip; its end calls SFLogo.OnAnimationFinished.</summary>
    public const float LogoClipLength = 2.5f;

    public static void Register()
    {
        Engine.AddScene("logo", BuildLogo);
        Engine.AddScene("main", BuildMain);
    }

    public static void BuildLogo()
    {
        new GameObject("Logo").AddComponent<SFLogo>();
    }

    public static void BuildMain()
    {
        var startUp = new GameObject("StartUpManager").AddComponent<SFStartUpManager>();
        startUp.LogMessages = false;
        startUp.Filters = new[] { "Level", "Server" };
    }
}
