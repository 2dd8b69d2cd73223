/*
 * Plays one clip from an array through the AudioSource on the same GameObject. Start caches that
 * source, so it must run before Play or Stop.
 */
using UnityEngine;
using UnityEngine.Events;

public class SFEditorMusic : MonoBehaviour {
    public AudioClip[] MusicClips;
    private AudioSource _audioSource;

    private void Start() {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Update() {
    }

    public void Play(int index) {
        // An index of -1 returns at once and leaves any current playback running.
        if(index==-1) {
            return;
        }

        // The index wraps by the clip count, e.g. 5 with 3 clips plays clip 2.
        AudioClip clip = MusicClips[index % MusicClips.Length];
        _audioSource.clip = clip;
        _audioSource.Play();
    }

    public void Stop() {
        _audioSource.Stop();
    }
}
