/*
 * Plays this object's AudioSource while its Rigidbody2D spins faster than 5 degrees per second in
 * either direction. It fades the volume up when playback starts and down before stopping. Both
 * components are fetched once in Start and then read in every Update. The volume ramps run as
 * SFTimerManager animators whose callbacks write back to the source. The _fadingOut flag keeps a
 * second fade-out from being queued until the first one's finishing callback clears it and stops
 * playback.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(AudioSource))]
public class SFPlaySoundOnRotation : MonoBehaviour
{
    private AudioSource _audioSource;
    private Rigidbody2D _rigidBody;
    private bool _fadingOut;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        _rigidBody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        float angularVelocity = Mathf.Abs( _rigidBody.angularVelocity );

        if( angularVelocity > 5.0f )
        {
            float currentVolume = _audioSource.volume;

            if( !_audioSource.isPlaying )
            {
                SFDebug.Log( "Start playing." );
                _audioSource.Play();

                // Ramps from whatever volume the source has now, for example 0.4 after an
                // interrupted fade-out, up to 1 over 0.9.
                SFTimerManager.GetInstance().AddAnimator( currentVolume, 1.0f, 0.9f, delegate (float volume)
                {
                    // Guards against the AudioSource having been destroyed before the ramp's
                    // callback runs.
                    if( _audioSource != null )
                    {
                        _audioSource.volume = volume;
                    }
                } );
            }
        }
        else
        {
            // One fade-out at a time while playing below the threshold; its callback stops the
            // sound.
            if( _audioSource.isPlaying && !_fadingOut )
            {
                _fadingOut = true;
                SFDebug.Log( "Stop playing." );
                float currentVolume = _audioSource.volume;
                SFTimerManager.GetInstance().AddAnimator( currentVolume, 0.0f, 0.9f, delegate (float volume)
                {
                    if( _audioSource != null )
                    {
                        _audioSource.volume = volume;
                    }
                }, false, 0.0f, "Default", false, delegate ()
                {
                    _fadingOut = false;
                    if( _audioSource != null )
                    {
                        _audioSource.Stop();
                    }
                } );
            }
        }
    }
}
