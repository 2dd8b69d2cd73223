using UnityEngine;

/// <summary>
/// The "main" scene: the start-up manager and the main menu.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
        var startUp = new GameObject("StartUpManager").AddComponent<SFStartUpManager>();
        startUp.LogMessages = false;
        startUp.Filters = new[] { "Level", "Server" };
    }
}
