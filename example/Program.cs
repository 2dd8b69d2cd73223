using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part: registers the scenes, loads scene 0 and runs frames, calling the
/// animation events that the scenes' clips would call.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene] " + scene.buildIndex + " \"" + scene.name + "\" loaded");
        Scenes.Register();
        Start();
        RunSeconds(1f);
        Console.WriteLine("[engine] Screen.sleepTimeout = " + Screen.sleepTimeout);
    }

    /// <summary>Loads scene 0 and plays the logo clip to its end, which loads "main".</summary>
    public static void Start()
    {
        Application.LoadLevel(0);
        RunSeconds(Scenes.LogoClipLength);
        UnityEngine.Object.FindObjectOfType<SFLogo>().SendMessage("OnAnimationFinished");
        Engine.Step();
    }

    public static void RunSeconds(float seconds)
    {
        for (var i = 0; i < seconds / Engine.FrameTime; i++)
        {
            Engine.Step();
        }
    }
}
