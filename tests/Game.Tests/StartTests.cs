/*
 * Checks program start-up: Program.Start loads logo and then main, keeps the screen awake, and
 * sets up SFDebug so that only errors reach the Unity log. The scene and log handlers are static
 * events, so both are removed in finally. Test parallelization is turned off for the whole
 * assembly because every test shares static engine and server state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void ProgramStartShowsLogoThenMainWithDebugConfigured()
    {
        Session.Fresh();
        Scenes.Register();
        var scenes = new List<string>();
        var lines = new List<string>();
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => scenes.Add(scene.name);
        Application.LogCallback onLog = (text, stack, type) => lines.Add(text);
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            Program.Start();
            Assert.Equal(new[] { "logo", "main" }, scenes);
            Assert.Equal("main", Application.loadedLevelName);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

            // The log handler is attached only after start-up, so start-up messages are not
            // counted.
            Application.logMessageReceived += onLog;
            SFDebug.Log("Level message while messages are off");
            SFDebug.LogWarning("a warning matching no filter");
            SFDebug.LogError("Server error");
            // Only the error gets through: plain messages are switched off and the warning matches
            // no filter.
            Assert.Single(lines);
            Assert.Contains("Server error", lines[0]);
        }
        finally
        {
            SceneManager.sceneLoaded -= onLoaded;
            Application.logMessageReceived -= onLog;
        }
    }
}
