using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
        Run(1f);
        Console.WriteLine("[engine] Screen.sleepTimeout = " + Screen.sleepTimeout);
        TryMenus();
    }

    /// <summary>
    /// Presses Play on the start screen: the first play shows the intro, a later one fades to the
    /// world map, where the first level is selected.
    /// </summary>
    public static void TryMenus()
    {
        var start = UnityEngine.Object.FindObjectOfType<SFStartScreen>();
        Click(start.PlayButton);
        Run(1f);
        if (!start || !start.MapScreen.gameObject.activeSelf)
        {
            Console.WriteLine("[menu] Play: first play, scene \"" + Application.loadedLevelName + "\"");
            return;
        }
        var map = start.MapScreen;
        Console.WriteLine("[menu] Play: world map, " + map.LevelButtons.Count(level => !level.IsLocked()) + " of " + map.LevelButtons.Length + " levels unlocked, crystals" + map.CrystalCountText.text);
        Click(map.LevelButtons[0]);
        Run(0.6f);
        Console.WriteLine("[menu] " + map.LevelButtons[0].LevelNameText.text + " selected: " + map.MissionText.text);
    }

    public static void Click(Component button)
    {
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>Loads scene 0 and plays the logo clip to its end, which loads "main".</summary>
    public static void Start()
    {
        Application.LoadLevel(0);
        Run(Scenes.LogoClipLength);
        UnityEngine.Object.FindObjectOfType<SFLogo>().SendMessage("OnAnimationFinished");
        Engine.Step();
    }

    /// <summary>Runs frames for the given seconds of game time.</summary>
    public static void Run(float seconds)
    {
        for (var i = 0; i < seconds / Engine.FrameTime; i++)
        {
            Engine.Step();
        }
    }
}
