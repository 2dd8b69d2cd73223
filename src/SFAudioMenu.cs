/*
 * Binds two sliders to the music and sound volumes of an audio mixer group manager and returns to
 * the options menu when Back is pressed. On enable the sliders take the singleton manager's
 * current volumes. Listeners then forward each change to the manager found in the scene. On
 * disable the listeners are removed and the manager is asked to store the volumes.
 */
using Soomla;
using UnityEngine;
using UnityEngine.UI;

public class SFAudioMenu : MonoBehaviour
{
    private SFAudioMixerGroupManager _audioMixerGroupManager;

    public GameObject OptionsMenu;
    public SFTheButton BackButton;
    public Slider MusicSlider;
    public Slider SoundSlider;

    /// <summary>
    /// Listeners are added on every enable and removed on disable.
    /// </summary>
    private void OnEnable()
    {
        _audioMixerGroupManager = FindObjectOfType<SFAudioMixerGroupManager>();
        // Slider values are set before the listeners are attached, so seeding them does not write
        // back to the mixer.
        MusicSlider.value = SFSingleton<SFAudioMixerGroupManager>.Instance.GetMusicVolume();
        SoundSlider.value = SFSingleton<SFAudioMixerGroupManager>.Instance.GetSoundVolume();

        MusicSlider.onValueChanged.AddListener(OnMusicSliderEventChange);
        SoundSlider.onValueChanged.AddListener(OnSoundSliderEventChange);
        // The action is assigned rather than added, so repeated enables replace it instead of
        // stacking handlers.
        BackButton.OnClickAction = OnBackButtonClickAction;
    }

    public void OnBackButtonClickAction()
    {
        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
                                                    {
                                                        gameObject.SetActive(false);
                                                        OptionsMenu.SetActive(true);
                                                    });
    }

    private void OnMusicSliderEventChange(float value)
    {
        _audioMixerGroupManager.SetMusicVolume(value);
    }

    private void OnSoundSliderEventChange(float value)
    {
        _audioMixerGroupManager.SetSoundVolume(value);
    }

    private void OnDisable()
    {
        MusicSlider.onValueChanged.RemoveListener(OnMusicSliderEventChange);
        SoundSlider.onValueChanged.RemoveListener(OnSoundSliderEventChange);
        // Volumes are persisted once when the menu closes, not on every slider movement.
        _audioMixerGroupManager.StoreVolumes();
    }
}
