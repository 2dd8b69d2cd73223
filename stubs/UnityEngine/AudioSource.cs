// Stand-in for UnityEngine.AudioSource and AudioClip: they hold what they are given and whether they are playing; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool bypassEffects { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        private bool _paused;

        /// <summary>Host reader (not Unity): the clip of the last PlayOneShot.</summary>
        public AudioClip LastOneShot { get; private set; }

        /// <summary>A source on an inactive object or a disabled source does not play.</summary>
        public void Play() { if (!isActiveAndEnabled) return; isPlaying = true; _paused = false; }
        public void Stop() { isPlaying = _paused = false; }
        public void Pause() { _paused |= isPlaying; isPlaying = false; }
        public void UnPause() { if (_paused) isPlaying = true; _paused = false; }
        /// <summary>Plays on beside the clip: isPlaying until Stop, as clips here never end.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!isActiveAndEnabled) return;
            LastOneShot = clip;
            isPlaying = true;
            _paused = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        private AudioMixer _audioMixer;

        /// <summary>The mixer holding this group; setting it (the host's part) adds the group to that mixer.</summary>
        public AudioMixer audioMixer
        {
            get { return _audioMixer; }
            set
            {
                _audioMixer?._groups.Remove(this);
                _audioMixer = value;
                _audioMixer?._groups.Add(this);
            }
        }
    }
}
