/*
 * Plays clips through one of two paths. 2D sounds use a single static AudioSource that every
 * instance shares and that persists across scene loads. 3D sounds use either the ExternalSource
 * entry at the current index or, when ExternalSource is empty, a child instantiated from a
 * Resources prefab. Sources are created lazily on the first play. The UI or SFX mixer group is
 * chosen from flags that PlaySoundUI or PlaySoundSfx set just before the call and that are cleared
 * afterwards. While enabled, the component listens for the loader event, which silences its local
 * 3D source, and for the game-state event, which pauses or resumes sources when opted in.
 */
using UnityEngine;
using UnityEngine.Audio;
using SFEventsHandling;
using SFTimer;

/// <summary>
/// SFPlaySound play sounds:
/// usage - you can call PlaySoundUI to play ui sounds (button sounds for example) or PlaySoundSfx for the rest
/// you can setup an external sound source bu changing the ExternalSource.
/// </summary>
public class SFPlaySound : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Resources path of the prefab instantiated as the local 3D source. The prefab must carry an
    /// AudioSource.
    /// </summary>
    private const string DefaultAudioSourcePrefab = "AudioDefaultSource";

    #endregion Constants


    #region Private Fields
    /// <summary>
    /// Static, so one 2D source serves every instance. Its mixer group is fixed by whichever call
    /// created it.
    /// </summary>
    private static AudioSource _audioSource = null;
    /// <summary>
    /// Child 3D source made by AddDefault3DAudioSource. It is used only while ExternalSource is
    /// empty.
    /// </summary>
    AudioSource aud_local ;
    public bool isSound2D = false ;
    public bool UseDistanceMultiplier = false;
    public float DistanceMultiplier = 1;
    public AudioSource[] ExternalSource = null;
    /// <summary>
    /// Index into ExternalSource for the next play. After each external play it is reset to
    /// _defaultSource, so SetAudioSource affects one sound only. Example: SetDefaultAudioSource(0),
    /// then SetAudioSource(2) and PlaySound: entry 2 plays and the index returns to 0.
    /// </summary>
    int _targetSource = 0;
    int _defaultSource = 0;
    /// <summary>
    /// These two flags are read only when a source is created and are cleared at the end of
    /// PlaySound. A direct PlaySound call therefore routes any newly created source to the SFX
    /// group.
    /// </summary>
    bool _isUiSound = false;
    bool _isExternalCall = false;

    public bool StopAudioOnDisable = false;
    /// <summary>
    /// Set in OnApplicationQuit so that the disable and loader handlers leave audio alone during
    /// shutdown.
    /// </summary>
    bool _applicationIsQuiting = false;

    public bool PauseAnimationAudioOnGamePause;

    #endregion Private Fields

    #region Unity Methods

    public void PlaySoundUI(AudioClip clip)
    {
        _isExternalCall = true;
        _isUiSound = true;
        PlaySound(clip);
    }

    public void PlaySoundSfx(AudioClip clip)
    {
        _isExternalCall = true;
        _isUiSound = false;
        PlaySound(clip);
    }

    void OnEnable()
    {
        SFEventDelegator.AddListener(SFEventTypes.LoaderEnabled , OnLoaderEnabled );
        SFEventDelegator.AddListener<bool>(SFEventTypes.OnGameStateChanged, OnGameStateChanged);
    }

    private void OnGameStateChanged(bool paused)
    {
        // Game-state events are ignored unless this component opted in.
        if (!PauseAnimationAudioOnGamePause)
        {
            return;
        }

        if (paused)
        {

            if (_audioSource)
            {
                _audioSource.Pause();
            }
            if (aud_local)
            {
                aud_local.Pause();
            }

            if (ExternalSource != null)
            {
                foreach (AudioSource aux in ExternalSource)
                {
                    aux.Pause();
                }
            }
        }
        else
        {
            if (_audioSource)
            {
                _audioSource.UnPause();
            }
            if (aud_local)
            {
                aud_local.UnPause();
            }

            if (ExternalSource != null)
            {
                foreach (AudioSource aux in ExternalSource)
                {
                    aux.UnPause();
                }
            }
        }
    }


    // do not remove, used to stop this sound if level is still loading ...
    void OnLoaderEnabled()
    {
        // Only the local 3D source is affected, and only on components that are not 2D and have
        // StopAudioOnDisable off. The source's volume is zeroed as well as stopped.
        if (_applicationIsQuiting)
            return;

        if (isSound2D)
            return;

        if (StopAudioOnDisable)
            return;

        if (aud_local != null)
        {
            aud_local.volume = 0;
            aud_local.Stop();
        }
    }

    void OnDisable()
    {
        SFEventDelegator.RemoveListener(SFEventTypes.LoaderEnabled, OnLoaderEnabled);
        SFEventDelegator.RemoveListener<bool>(SFEventTypes.OnGameStateChanged, OnGameStateChanged);
        // Runs after unsubscribing. The fade acts only on the shared 2D source.
        FadeOutAudio();
    }

    void FadeOutAudio()
    {
        if (_applicationIsQuiting)
            return;

        if (_audioSource == null)
            return;

        // The 2D source is shared, so disabling any instance with StopAudioOnDisable fades out
        // sounds started by other instances too.
        if (!StopAudioOnDisable)
            return;

        if (_audioSource != null)
        {
            // Animates volume from its current value to 0 over 0.2 seconds. On completion the
            // source is stopped and volume reset to 1 so the next PlayOneShot is audible. The null
            // checks cover the source being destroyed during the fade.
            SFTimerManager.GetInstance().AddAnimator(_audioSource.volume, 0, 0.2f, (float value) =>
            {
                if (_audioSource != null)
                {
                    _audioSource.volume = value;
                }
            }, false, 0f, "default", true, () =>
            {

                if (_audioSource != null)
                {
                    _audioSource.Stop();
                    _audioSource.volume = 1;
                }
            });
        }
    }
    #endregion Unity Methods

    #region Public Methode

    /// <summary>
    /// Selects the ExternalSource index for the next PlaySound only.
    /// </summary>
    public void SetAudioSource(int source)
    {
        _targetSource = source;
    }

    /// <summary>
    /// Also sets the index that PlaySound restores after each external play.
    /// </summary>
    public void SetDefaultAudioSource(int source)
    {
        _targetSource = source;
        _defaultSource = source;
    }

    public void PlaySoundRandomPitch(AudioClip clip)
    {
        // Sets pitch on the same source PlaySound will use. With no external sources, aud_local
        // is made here if it does not exist yet. 2D sounds keep the pitch of the source every
        // instance shares. The pitch range is 0.9 to 1.2.
        if (ExternalSource.Length == 0 && !isSound2D)
        {
            if (!aud_local)
            {
                AddDefault3DAudioSource();
            }
            aud_local.pitch = Random.Range(0.9f, 1.2f);
        }
        else if (ExternalSource.Length > 0)
        {
            // The new pitch stays on that source for later plain PlaySound calls too.
            ExternalSource[_targetSource].pitch = Random.Range(0.9f, 1.2f);
        }
        PlaySound(clip);
    }

    public void PlaySound(AudioClip clip)
    {
        // A disabled component plays nothing, whoever calls it.
        if (enabled == false)
            return;

        // A source is created only when the one needed is missing: the shared 2D source for 2D
        // sounds, or the local child for 3D sounds when ExternalSource is empty.
        if (((isSound2D && _audioSource == null) || (!isSound2D && !aud_local)))
        {
            if (isSound2D)
            {

                var go = new GameObject();
                go.name = "SoundPlayer";
                // Kept across scene loads so the static reference still points at a live source
                // after a load.
                DontDestroyOnLoad(go);
                _audioSource = go.AddComponent<AudioSource>();

                // The mixer group is chosen once, at creation; later calls with other flags reuse
                // it.
                _audioSource.outputAudioMixerGroup = _isExternalCall && _isUiSound ? SFSingleton<SFAudioMixerGroupManager>.Instance.GetUiMixerGroup() :
                                                                                    SFSingleton<SFAudioMixerGroupManager>.Instance.GetSfxMixerGroup();
            }

            else if (ExternalSource.Length == 0)
            {
                AddDefault3DAudioSource();
            }
        }

        switch (isSound2D)
        {
            case true :
                if (_audioSource != null)
                {
                    _audioSource.PlayOneShot(clip);
                }
                break;
            case false :

                if (ExternalSource.Length == 0)
                {

                    aud_local.PlayOneShot(clip);
                }
                else
                {
                    ExternalSource[_targetSource].PlayOneShot(clip);
                    // Returns the index to the default so a one-off SetAudioSource does not
                    // persist.
                    _targetSource = _defaultSource;
                }

                break;
        }

        // Clears the routing flags so a later direct PlaySound does not inherit UI routing.
        _isExternalCall = false ;
        _isUiSound = false;

    }

    public void StopSound()
    {
        if (aud_local)
        {
            aud_local.Stop();
        }

        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
    }

    #endregion Public Method

    #region Private Method

    /// <summary>
    /// Instantiates the prefab as a child at the local origin, so the 3D sound follows this object.
    /// If the prefab is missing, it logs an error and leaves aud_local unchanged.
    /// </summary>
    private void AddDefault3DAudioSource()
    {
        var prefabToAdd = Resources.Load(DefaultAudioSourcePrefab, typeof(GameObject)) as GameObject;
        
        if (prefabToAdd == null)
        {
            SFDebug.LogError("Default audio prefab : " + DefaultAudioSourcePrefab + " could not be found");
            return;
        }

        var addedDefaultSource = Instantiate(prefabToAdd);
        addedDefaultSource.name = "DefaultAudioSource";
        addedDefaultSource.transform.SetParent(gameObject.transform, false);
        addedDefaultSource.transform.localPosition = Vector3.zero;

        aud_local = addedDefaultSource.GetComponent<AudioSource>();

        if (UseDistanceMultiplier)
        {
            // Example: prefab distances of 1 and 20 with a multiplier of 2 become 2 and 40.
            aud_local.minDistance *= DistanceMultiplier;
            aud_local.maxDistance *= DistanceMultiplier;
        }
        // Uses the same UI or SFX routing rule as the 2D source.
        if (_isExternalCall && _isUiSound)
        {
            aud_local.outputAudioMixerGroup = SFSingleton<SFAudioMixerGroupManager>.Instance.GetUiMixerGroup();
        }
        else {
            aud_local.outputAudioMixerGroup = SFSingleton<SFAudioMixerGroupManager>.Instance.GetSfxMixerGroup();
        }
    }
    
    void OnApplicationQuit()
    {
        _applicationIsQuiting = true;
    }

    #endregion Private Method
}
