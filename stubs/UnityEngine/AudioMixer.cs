// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerSnapshot: the mixer stores its exposed parameters by name and knows its groups; nothing is heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        internal readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        /// <summary>False (value 0) for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) { return _parameters.TryGetValue(name, out value); }

        /// <summary>Host reader (not Unity): the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot Snapshot { get; internal set; }

        /// <summary>The groups whose name contains the given text.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return _groups.Where(g => g.name != null && g.name.Contains(subPath)).ToArray();
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }

        public void TransitionTo(float timeToReach) { if (audioMixer) audioMixer.Snapshot = this; }
    }
}
