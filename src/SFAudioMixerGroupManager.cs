/*
 * A singleton that holds the master audio mixer and the music, UI and SFX groups. Only the first
 * Initialize call takes effect: it keeps the references and applies volumes saved in
 * KeyValueStorage to the mixer's exposed parameters. The single sound volume drives three
 * parameters together, while music has its own. StoreVolumes writes the current music and sound
 * values back, and every volume method needs Initialize to have run first because it uses the
 * stored mixer.
 */
using JetBrains.Annotations;
using Soomla;
using System.Globalization;
using UnityEngine.Audio;

public class SFAudioMixerGroupManager : SFSingleton<SFAudioMixerGroupManager>
{
    private AudioMixer _masterAudioMixer;
    private AudioMixerGroup _musicMixerGroup;
    private AudioMixerGroup _uiMixerGroup;
    private AudioMixerGroup _sfxMixerGroup;

    private bool _initiliazed;

    public void Initialize(AudioMixer masterAudioMixer, AudioMixerGroup musicMixerGroup,
        AudioMixerGroup uiMixerGroup, AudioMixerGroup sFxMixerGroup)
    {
        if (_initiliazed)
        {
            return;
        }

        _initiliazed = true;
        _masterAudioMixer = masterAudioMixer;
        _musicMixerGroup = musicMixerGroup;
        _uiMixerGroup = uiMixerGroup;
        _sfxMixerGroup = sFxMixerGroup;


        var musicVolume = KeyValueStorage.GetValue("MusicVolume");
        if (!string.IsNullOrEmpty(musicVolume))
        {
            float result = -1000;
            float.TryParse(musicVolume, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            // Only a value above -1000 is written to the mixer.
            if (result > -1000)
            {
                _masterAudioMixer.SetFloat("MusicVolume", result);
            }
        }

        // sound volume works with all three sound groups

        var soundVolume = KeyValueStorage.GetValue("SoundVolume");
        if (!string.IsNullOrEmpty(soundVolume))
        {
            float result = -1000;
            float.TryParse(soundVolume, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            if (result > -1000)
            {
                _masterAudioMixer.SetFloat("SoundVolume", result);

                _masterAudioMixer.SetFloat("SFXSoundVolume", result);
                _masterAudioMixer.SetFloat("UISoundVolume", result);
            }
        }
    }

    [UsedImplicitly]
    public void SetMusicVolume(float musicVolume)
    {
        _masterAudioMixer.SetFloat("MusicVolume", musicVolume);
    }

    [UsedImplicitly]
    public void SetSoundVolume(float soundVolume)
    {
        _masterAudioMixer.SetFloat("SoundVolume", soundVolume);
        _masterAudioMixer.SetFloat("SFXSoundVolume", soundVolume);
        _masterAudioMixer.SetFloat("UISoundVolume", soundVolume);
    }

    public void StoreVolumes()
    {
        float musicVolume = 0;
        _masterAudioMixer.GetFloat("MusicVolume", out musicVolume);

        // Only SoundVolume is read back, because the setters keep SFX and UI at the same value.
        float soundVolume = 0;
        _masterAudioMixer.GetFloat("SoundVolume", out soundVolume);

        // The value is saved in the invariant culture's format, and restored by parsing with the
        // same culture.
        KeyValueStorage.SetValue("MusicVolume", musicVolume.ToString(CultureInfo.InvariantCulture));
        KeyValueStorage.SetValue("SoundVolume", soundVolume.ToString(CultureInfo.InvariantCulture));
    }

    public AudioMixerGroup GetMusicMixerGroup()
    {
        return _musicMixerGroup;
    }

    public AudioMixerGroup GetUiMixerGroup()
    {
        return _uiMixerGroup;
    }

    public AudioMixerGroup GetSfxMixerGroup()
    {
        return _sfxMixerGroup;
    }

    public float GetMusicVolume()
    {
        float musicVolume = 0;
        _masterAudioMixer.GetFloat("MusicVolume", out musicVolume);

        return musicVolume;
    }

    public float GetSoundVolume()
    {
        float soundVolume = 0;
        _masterAudioMixer.GetFloat("SoundVolume", out soundVolume);

        return soundVolume;
    }
}
