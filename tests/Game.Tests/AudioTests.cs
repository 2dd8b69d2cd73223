/*
 * Drives the game's sound through scripted play and checks it at the mixer and the audio sources.
 * Each test starts the game through the statically imported Program and Session helpers and moves
 * between scenes with Load, LoadThroughLoader or the pause menu. It lets time pass with Run or
 * single Engine.Step calls, then reads mixer parameters and snapshots, the clip and volume of the
 * source Music() returns, and the LastOneShot of effect sources. Timed checks depend on fixed Run
 * lengths, so the wait before each assert is part of what is checked.
 */
using System.Linq;
using Soomla;
using UnityEngine;
using Xunit;
using static Program;
using static Session;

public class AudioTests
{
    private static void Load(string scene)
    {
        // One Engine.Step after the load lets the new scene take effect before the caller inspects
        // it.
        Application.LoadLevel(scene);
        Engine.Step();
    }

    /// <summary>What the map does for a chosen level: the loader shows, loads on its clip's events and hides.</summary>
    private static void LoadThroughLoader(string level)
    {
        SFGooLevelLoader.GetInstance().LoadLevel(level);
        // The second of Run comes before PlayLoader, so the loader has been shown before its clip
        // is played through.
        Run(1f);
        PlayLoader();
    }

    /// <summary>The pause key, then the pause menu's show animation.</summary>
    private static void Pause()
    {
        // P is down for a single step and released before the wait, so only one frame sees the
        // press.
        Input.SetKey(KeyCode.P, true);
        Engine.Step();
        Input.SetKey(KeyCode.P, false);
        Run(0.5f);
    }

    private static float MixerValue(string name)
    {
        float value;
        // GetFloat must report that the exposed name exists; a misspelt name fails here instead of
        // yielding an unset value.
        Assert.True(AudioScene.Mixer.GetFloat(name, out value));
        return value;
    }

    [Fact]
    public void AudioStartUpSetsStoredVolumesAndThemesOnce()
    {
        Session.Fresh();
        Scenes.Register();
        // Stored before Program.Start so that start-up reads them; the single SoundVolume value is
        // applied to both the UI and SFX parameters below.
        KeyValueStorage.SetValue("MusicVolume", "-10");
        KeyValueStorage.SetValue("SoundVolume", "-20");
        Program.Start();
        Assert.Equal(-10f, MixerValue("MusicVolume"));
        Assert.Equal(-20f, MixerValue("UISoundVolume"));
        Assert.Equal(-20f, MixerValue("SFXSoundVolume"));
        Assert.Equal("Title", Music().clip.name);
        Assert.Same(AudioScene.MusicGroup, Music().outputAudioMixerGroup);

        // A changed stored value must not reach the mixer on a later scene load, and the theme
        // manager must still own exactly one AudioSource, so the start-up audio work happens once
        // per session.
        KeyValueStorage.SetValue("MusicVolume", "-30");
        Load("3");
        Assert.Equal(-10f, MixerValue("MusicVolume"));
        Assert.Single(SFSingleton<SFMusicThemeManager>.Instance.GetComponents<AudioSource>());
    }

    [Fact]
    public void MusicPlaysTheStartScreenThenALevelThemeQuieterWhilePausedThenTheEndLevelTheme()
    {
        StartMain();
        Assert.Equal("Title", Music().clip.name);
        LoadThroughLoader("3");
        Assert.Contains(Music().clip, AudioScene.Themes.CommonNormalThemes.Select(t => t.Clip));
        Assert.True(Music().loop);
        // A little over a second lets the level theme reach full volume before the pause lowers
        // it.
        Run(1.1f);
        Assert.Equal(1f, Music().volume);

        var hud = Object.FindObjectOfType<SFHUD>();
        Pause();
        // While the game is paused the theme plays at 0.3 (to three decimals); the resume click
        // restores 1 with no wait.
        Assert.Equal(0.3f, Music().volume, 3);
        Program.Click(hud.PauseMenu.transform.Find("ResumeButton"));
        Assert.Equal(1f, Music().volume);
        Run(1.1f);
        Pause();
        Program.Click(hud.PauseMenu.transform.Find("MainMenuButton"));
        PlayLoader();
        Run(1.1f);
        Assert.Equal("Map", Music().clip.name);
        Assert.Equal(1f, Music().volume); // no longer lowered as while paused

        LoadThroughLoader("3");
        Run(1.1f);
        var levelTheme = Music().clip;
        // Reaching LevelEnd fades out the running theme before switching: 0.4 s in, the same clip
        // is between 0.1 and 0.9 volume, and by 1 s the end-level theme has replaced it and is
        // playing.
        GameObject.Find("LevelEnd").SendMessage("OnTriggerEnter2D", Ball());
        Run(0.4f);
        Assert.Same(levelTheme, Music().clip);
        Assert.InRange(Music().volume, 0.1f, 0.9f);
        Run(0.6f);
        Assert.Same(AudioScene.Themes.EndLevelTheme.Clip, Music().clip);
        Assert.True(Music().isPlaying);
    }

    [Fact]
    public void MusicPlaysASpecialLevelsThemesInTurnAndTheTimeTrialTheme()
    {
        StartMain();
        LoadThroughLoader("24");
        Assert.Equal("Final boss intro", Music().clip.name);
        // The intro is still playing after 5.5 s, and the main boss theme has taken over within
        // the next second.
        Run(5.5f);
        Assert.Equal("Final boss intro", Music().clip.name);
        Run(1f);
        Assert.Equal("Final boss", Music().clip.name);

        // The mode is TimeTrial only during the load and is restored at once, which shows that the
        // theme is picked when the level loads.
        SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
        LoadThroughLoader("3");
        SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
        Assert.Same(AudioScene.Themes.TimeTrialTheme.Clip, Music().clip);
    }

    [Fact]
    public void MusicPlaysTheCreditsThemeAndACutScenesClip()
    {
        var start = StartMain();
        Program.Click(start.CreditsButton);
        Run(1f);
        Assert.Same(AudioScene.Themes.CreditsTheme.Clip, Music().clip);
        Assert.True(Music().isPlaying);

        Load("ending");
        // The cut scene's clip is chosen only when OnDecideEndingClip arrives; in this fresh
        // session it is BadEnding, played once rather than looped.
        Object.FindObjectOfType<SFCutScene>().SendMessage("OnDecideEndingClip");
        Assert.Equal("BadEnding", Music().clip.name);
        Assert.False(Music().loop);
    }

    [Fact]
    public void MusicGoesUnderWaterAndCarriesOnThroughADeathReload()
    {
        StartMain();
        LoadThroughLoader("12");
        Run(1f);
        // Acid kills the goo; after 3.1 s it is alive again, and the reload has kept the Boss
        // theme at full volume.
        GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", Ball());
        Run(3.1f);
        Assert.False(Object.FindObjectOfType<SFGoo>().IsDead());
        Assert.Equal("Boss", Music().clip.name);
        Assert.Equal(1f, Music().volume);

        LoadThroughLoader("2");
        var water = GameObject.Find("Water");
        // Every ball of the goo enters the water before the snapshot check; one ball leaving
        // afterwards is enough to bring back the normal snapshot.
        foreach (var ball in Object.FindObjectOfType<SFGoo>().Balls)
        {
            water.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
        }
        Assert.Same(AudioScene.UnderWaterSnapshot, AudioScene.Mixer.Snapshot);
        water.SendMessage("OnTriggerExit2D", Ball());
        Assert.Same(AudioScene.NormalSnapshot, AudioScene.Mixer.Snapshot);
    }

    [Fact]
    public void SoundEffectsPlayIn2DAnd3DPauseWithTheGameStopAndGoQuietForTheLoader()
    {
        StartMain();
        var click = new AudioClip { name = "Click" };
        // Both menu sounds go out as one-shots on the shared SoundPlayer source, which routes to
        // the UI mixer group.
        GameObject.Find("MenuSounds").SendMessage("PlaySoundUI", click);
        var shared = GameObject.Find("SoundPlayer").GetComponent<AudioSource>();
        Assert.Same(click, shared.LastOneShot);
        var tick = new AudioClip { name = "Tick" };
        GameObject.Find("MenuSounds").SendMessage("PlaySoundRandomPitch", tick);
        Assert.Same(tick, shared.LastOneShot);
        Assert.Same(AudioScene.UiGroup, shared.outputAudioMixerGroup);

        LoadThroughLoader("3");
        Run(1f);
        var clank = new AudioClip { name = "Clank" };
        var machine = GameObject.Find("Machine");
        machine.SendMessage("PlaySoundRandomPitch", clank);
        var source = machine.transform.Find("DefaultAudioSource").GetComponent<AudioSource>();
        Assert.Same(clank, source.LastOneShot);
        // The machine's own DefaultAudioSource gets a random pitch from 0.9 to 1.2 and routes to
        // the SFX group, unlike the menu sounds.
        Assert.InRange(source.pitch, 0.9f, 1.2f);
        Assert.True(source.isActiveAndEnabled);
        Assert.Same(AudioScene.SfxGroup, source.outputAudioMixerGroup);

        Pause();
        // Pausing stops both the level source and the shared UI source.
        Assert.False(source.isPlaying || shared.isPlaying);
        machine.SendMessage("PlaySound", clank); // started while paused: the resume keeps it on
        var menu = Object.FindObjectOfType<SFHUD>().PauseMenu.transform;
        Program.Click(menu.Find("ResumeButton"));
        // The resume restarts both, including the sound begun while paused.
        Assert.True(source.isPlaying && shared.isPlaying);
        var machineSound = machine.GetComponent<SFPlaySound>();
        machineSound.enabled = false;
        Run(1.1f); // the resume's animation
        Pause();
        Assert.True(shared.isPlaying); // a disabled sound does not answer the pause
        Program.Click(menu.Find("ResumeButton"));
        Run(1.1f);
        machineSound.enabled = true;
        // With the component enabled again, StopSound silences both sources.
        machine.SendMessage("StopSound");
        Assert.False(source.isPlaying || shared.isPlaying);

        machine.SendMessage("PlaySound", clank);
        Pause();
        Program.Click(menu.Find("MainMenuButton"));
        // Leaving for the main menu while the sound plays brings the level source to volume 0 as
        // the loader comes in.
        Assert.Equal(0f, source.volume);
    }

    [Fact]
    public void EvilLaughPlaysWhenATrapKillsTheGooInListedLevels()
    {
        foreach (var level in new[] { 3, 14 })
        {
            Play(level);
            var goo = Object.FindObjectOfType<SFGoo>();
            GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", Ball());
            Assert.True(goo.IsDead());
            var laugh = SFSingleton<SFEvilLaughManager>.Instance.GetComponent<AudioSource>().LastOneShot;
            // Level 3 is in the list, so the laugh manager's last one-shot is one of the scene's
            // laugh clips; level 14 is not, so nothing was played there.
            if (level == 3) Assert.Contains(laugh, AudioScene.Laughs.Select(l => l.Clip));
            else Assert.Null(laugh);
        }
    }

    [Fact]
    public void AmbientAndMotionSoundsPlayAndStop()
    {
        Play(3);
        var ambience = GameObject.FindGameObjectWithTag("SceneAudioEffect").GetComponent<AudioSource>();
        // Ambience starts at once, with a clip taken from its SFEnvSoundRandom list.
        Assert.Contains(ambience.LastOneShot, ambience.GetComponent<SFEnvSoundRandom>().sounds);
        var pitch = ambience.pitch;
        Run(8.1f);
        // Within 8.1 s the ambience's pitch has been set anew.
        Assert.NotEqual(pitch, ambience.pitch);
        // After the level end the ambience stops changing pitch and stays at volume 0.
        GameObject.Find("LevelEnd").SendMessage("OnTriggerEnter2D", Ball());
        Run(0.3f);
        pitch = ambience.pitch;
        Run(8.1f);
        Assert.Equal(pitch, ambience.pitch);
        Assert.Equal(0f, ambience.volume);

        var wheel = GameObject.Find("SpinningWheel");
        var wheelSound = wheel.GetComponent<AudioSource>();
        // At -90 degrees a second the wheel's sound plays at full volume; at 2 it is stopped and
        // at 0.
        wheel.GetComponent<Rigidbody2D>().angularVelocity = -90f;
        Run(1f);
        Assert.True(wheelSound.isPlaying);
        Assert.Equal(1f, wheelSound.volume);
        wheel.GetComponent<Rigidbody2D>().angularVelocity = 2f;
        Run(1f);
        Assert.False(wheelSound.isPlaying);
        Assert.Equal(0f, wheelSound.volume);

        // The pipe's pitch and the propeller's animator speed are both set away from 1, and the
        // pipe's pitch stays within 0.8 to 1.2.
        Assert.InRange(GameObject.Find("LeakyPipe").GetComponent<AudioSource>().pitch, 0.8f, 1.2f);
        Assert.NotEqual(1f, GameObject.Find("LeakyPipe").GetComponent<AudioSource>().pitch);
        Assert.NotEqual(1f, GameObject.Find("Propeller").GetComponent<Animator>().speed);
    }

    [Fact]
    public void FogIsSetOnMaterialsBlendsInAZoneAndIsSetAgainAfterACheckpointRespawn()
    {
        Play(3);
        var material = AudioScene.FogMaterials[1];
        // Material 1 of the fog set starts at the level's fog distance of 8.
        Assert.Equal(8f, material.GetFloat("_FogMaxDistance"));
        GameObject.Find("FogZone").SendMessage("OnTriggerEnter2D", Ball());
        // Entering FogZone blends the distance towards 4: it is partway there after 1 s, and by
        // 2.1 s it has reached 4 along with the zone's fog colour, green 0.3.
        Run(1f);
        Assert.InRange(material.GetFloat("_FogMaxDistance"), 4.1f, 7.9f);
        Run(1.1f);
        Assert.Equal(4f, material.GetFloat("_FogMaxDistance"));
        Assert.Equal(0.3f, material.GetColor("_Fog").g, 4);

        // The checkpoint is taken inside the fog zone, so after the acid death and respawn the fog
        // must be applied again at 4 rather than falling back to 8.
        GameObject.Find("CheckPoint").SendMessage("OnTriggerEnter2D", Ball());
        GameObject.Find("Acid").SendMessage("OnTriggerEnter2D", Ball());
        Run(3.1f);
        Assert.False(Object.FindObjectOfType<SFGoo>().IsDead());
        Assert.Equal(4f, material.GetFloat("_FogMaxDistance"));
    }
}
