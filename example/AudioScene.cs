using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The audio and the look of the scenes: the audio system (mixer with its groups and snapshots,
/// music themes, evil laughs) that the main scene and every level hold, and in a level its
/// ambient, spin and effect sounds, its fog, its post-processing settings and a lamp. The assets
/// (mixer, clips, fog materials, the "AudioDefaultSource" resource) belong to the project, so they
/// are made once per engine run.
/// </summary>
public static class AudioScene
{
    public static readonly string[] SpecialLevelNames = { "12", "24" };
    public static readonly string[] LaughLevelNames = Enumerable.Range(2, 10).Select(i => i.ToString()).ToArray();

    public static AudioMixer Mixer { get; private set; }
    public static AudioMixerGroup MusicGroup, SoundGroup, UiGroup, SfxGroup;
    public static AudioMixerSnapshot NormalSnapshot, UnderWaterSnapshot;
    public static SFLevelMusicThemes Themes { get; private set; }
    public static SFLevelMusic[] LevelMusics { get; private set; }
    public static SFEvilLaughManager.SFLaughClip[] Laughs { get; private set; }
    public static Material[] FogMaterials { get; private set; }

    /// <summary>The main scene's part: the audio system and the menu's 2D sound player.</summary>
    public static void BuildMain()
    {
        BuildAudioSystem();
        var menuSounds = new GameObject("MenuSounds").AddComponent<SFPlaySound>();
        menuSounds.isSound2D = true;
        menuSounds.ExternalSource = new AudioSource[0];
    }

    /// <summary>
    /// A level's part: the audio system, its sounds and its fog. Built first, so the base fog's
    /// Start comes before the goo's, which sets a checkpoint's fog zone again.
    /// </summary>
    public static void BuildLevel(int level)
    {
        BuildAudioSystem();

        var ambience = new GameObject("SceneAudio") { tag = "SceneAudioEffect" };
        var ambienceSource = ambience.AddComponent<AudioSource>();
        ambienceSource.clip = Clip("Ambience " + level);
        ambienceSource.loop = true;
        ambienceSource.Play(); // play on awake
        var randomSounds = ambience.AddComponent<SFEnvSoundRandom>();
        randomSounds.audsrc = ambienceSource;
        randomSounds.sounds = new[] { Clip("Drip"), Clip("Creak"), Clip("Wind") };
        randomSounds.min_delay = 3f;
        randomSounds.max_delay = 8f;

        var machine = new GameObject("Machine");
        machine.transform.position = new Vector3(20f, 2f, 0f);
        machine.AddComponent<Animator>();
        var machineSound = machine.AddComponent<SFPlaySound>();
        machineSound.ExternalSource = new AudioSource[0];
        machineSound.PauseAnimationAudioOnGamePause = true;

        var wheel = new GameObject("SpinningWheel", typeof(Rigidbody2D), typeof(AudioSource));
        wheel.transform.position = new Vector3(30f, 0f, 0f);
        var wheelSource = wheel.GetComponent<AudioSource>();
        wheelSource.clip = Clip("Wheel spin");
        wheelSource.loop = true;
        wheelSource.volume = 0f;
        wheel.AddComponent<SFPlaySoundOnRotation>();

        var pipe = new GameObject("LeakyPipe");
        pipe.transform.position = new Vector3(12f, 4f, 0f);
        var pipeSource = pipe.AddComponent<AudioSource>();
        pipeSource.clip = Clip("Pipe drip");
        pipe.AddComponent<SFRandomPitch>().aud = pipeSource;

        var propeller = new GameObject("Propeller", typeof(Animator));
        propeller.transform.position = new Vector3(16f, 6f, 0f);
        propeller.AddComponent<SFRandomAnimatorSpeed>();

        var fog = new GameObject("FogSettings").AddComponent<SFFogSettings>();
        fog.FogColor = new Color(0.4f, 0.45f, 0.5f, 1f);
        fog.FogMinDistance = 2f;
        fog.FogMaxDistance = 8f;
        fog.FogMaterials = FogMaterials;

        var zone = new GameObject("FogZone");
        zone.transform.position = new Vector3(26f, 0f, 0f);
        var zoneArea = zone.AddComponent<BoxCollider2D>();
        zoneArea.isTrigger = true;
        zoneArea.size = new Vector2(10f, 10f);
        var zoneFog = zone.AddComponent<SFFogSettings>();
        zoneFog.FogColor = new Color(0.1f, 0.3f, 0.1f, 1f);
        zoneFog.FogMinDistance = 1f;
        zoneFog.FogMaxDistance = 4f;
        zoneFog.FogMaterials = FogMaterials;

        BuildLook();
    }

    /// <summary>The post-processing settings the level's camera takes, a zone of its own, and a lamp whose light and flare follow its glow.</summary>
    private static void BuildLook()
    {
        var post = new GameObject("PostSettings").AddComponent<SFPostSettings>();
        post.toneRamp = new Texture2D(256, 1, TextureFormat.ARGB32, false);
        post.noise_material = new Material(new Shader { name = "Goo/Noise" });
        post.noise_amount = 0.1f;

        var zone = new GameObject("PostZone", typeof(SFUniqueId));
        zone.transform.position = new Vector3(36f, 0f, 0f);
        var zoneArea = zone.AddComponent<BoxCollider2D>();
        zoneArea.isTrigger = true;
        zoneArea.size = new Vector2(10f, 10f);
        var zonePost = zone.AddComponent<SFPostSettings>();
        zonePost.min_depth = 1f;
        zonePost.max_depth = 4f;
        zonePost.blur_amount = 0.01f;
        zonePost.noise_amount = 0.5f;

        var lamp = new GameObject("Lamp", typeof(SpriteRenderer));
        lamp.transform.position = new Vector3(8f, 6f, 0f);
        lamp.GetComponent<SpriteRenderer>().color = new Color(1f, 0.6f, 0.2f, 0.8f);
        var lampLight = new GameObject("LampLight", typeof(Light), typeof(LensFlare));
        lampLight.GetComponent<Light>().intensity = 4f;
        lampLight.AddComponent<SFAttachedLight>().parentObject = lamp.transform;
        var flare = lampLight.AddComponent<SFFlare>();
        flare.flare = lampLight.GetComponent<LensFlare>();
        flare.source_light = lampLight.GetComponent<Light>();
        flare.parentGlow = lamp.GetComponent<SpriteRenderer>();
    }

    private static void BuildAudioSystem()
    {
        if (!Resources.Load("AudioDefaultSource"))
        {
            MakeAssets();
        }
        var audio = new GameObject("AudioSystemManager").AddComponent<SFAudioSystemManagerInitiliazer>();
        audio.MasterAudioMixer = Mixer;
        audio.MusicMixerGroup = MusicGroup;
        audio.UiMixerGroup = UiGroup;
        audio.SfxMixerGroup = SfxGroup;
        audio.NormalAudioSnapShot = NormalSnapshot;
        audio.UnderWaterAudioSnapShot = UnderWaterSnapshot;
        audio.SpecialLevelNames = SpecialLevelNames;
        audio.LevelMusicThemes = Themes;
        audio.MusicThemes = LevelMusics;
        audio.EvilLaughClips = Laughs;
        audio.LevelNames = LaughLevelNames;
    }

    /// <summary>The project's assets, made anew after Engine.Reset (which empties the resources).</summary>
    private static void MakeAssets()
    {
        Mixer = new AudioMixer { name = "Master" };
        MusicGroup = Group("Master/Music");
        SoundGroup = Group("Master/Sound");
        UiGroup = Group("Master/Sound/UI");
        SfxGroup = Group("Master/Sound/SFX");
        NormalSnapshot = new AudioMixerSnapshot { name = "Normal", audioMixer = Mixer };
        UnderWaterSnapshot = new AudioMixerSnapshot { name = "UnderWater", audioMixer = Mixer };

        Themes = new SFLevelMusicThemes
        {
            CommonNormalThemes = new[] { Theme("Normal 1", true), Theme("Normal 2", true), Theme("Normal 3", true) },
            TimeTrialTheme = Theme("Time trial", true),
            EndLevelTheme = Theme("End level", true),
            CreditsTheme = Theme("Credits", true, true),
        };
        LevelMusics = new[]
        {
            new SFLevelMusic { LevelName = "main", MusicThemes = new[] { Theme("Title", true), Theme("Map", true) } },
            new SFLevelMusic { LevelName = "12", MusicThemes = new[] { Theme("Boss", true, true) } },
            new SFLevelMusic { LevelName = "24", MusicThemes = new[] { Theme("Final boss intro", false, true), Theme("Final boss", true, true) }, SecondThemeStartSecond = 6f },
        };
        Laughs = new[]
        {
            new SFEvilLaughManager.SFLaughClip { Clip = Clip("Laugh short"), Chance = 0.6f },
            new SFEvilLaughManager.SFLaughClip { Clip = Clip("Laugh long"), Chance = 0.4f },
        };
        FogMaterials = new[] { new Material(new Shader { name = "Goo/Fog" }), new Material(new Shader { name = "Goo/FogSprite" }) };

        // The prefab is active, so its clones play; an inactive holder keeps it out of the scene.
        var holder = new GameObject("Assets");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        var source = new GameObject("AudioDefaultSource", typeof(AudioSource));
        source.transform.SetParent(holder.transform);
        Resources.Register("AudioDefaultSource", source);
    }

    private static AudioMixerGroup Group(string name) { return new AudioMixerGroup { name = name, audioMixer = Mixer }; }

    private static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    private static SFMusicTheme Theme(string name, bool loop, bool playUntilEnd = false)
    {
        return new SFMusicTheme { Clip = Clip(name), Loopable = loop, PlayUntilEnd = playUntilEnd };
    }
}
