/*
 * Singleton that plays a weighted random laugh clip, but only in scenes named in Initialize.
 * Initialize runs once, totals the clip chances and adds a 2D audio source. PlayRandomLaugh then
 * checks the active scene name and the total chance before it picks a clip.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class SFEvilLaughManager : SFSingleton<SFEvilLaughManager> {

	private SFLaughClip[] _evilLaughClips;
	
	private AudioSource _audioSource;

	private string[] _levelNames;
	private float _totalWeight;
	private bool _initialized;

	public void Initialize(SFLaughClip[] EvilLaughClips, string[] LevelNames)
	{
		// Later calls are ignored, even if the first call passed no clips.
		if (_initialized)
		{
			return;
		}
		
		_initialized = true;
		
		this._evilLaughClips = EvilLaughClips;
		this._levelNames = LevelNames;

		if (_evilLaughClips == null || _evilLaughClips.Length == 0)
		{
			return;
		}
		
		for (var i = 0; i < _evilLaughClips.Length; i++)
		{
			_totalWeight += _evilLaughClips[i].Chance;
		}
		
		Add2DAudioSource();
	}
	
	private void Add2DAudioSource()
	{
		_audioSource = gameObject.AddComponent<AudioSource>();
		_audioSource.outputAudioMixerGroup = SFAudioMixerGroupManager.Instance.GetSfxMixerGroup();
		_audioSource.bypassEffects = true;
		_audioSource.playOnAwake = false;
	}
	
	public void PlayRandomLaugh()
	{
		if (_levelNames == null || _levelNames.Length == 0)
		{
			return;
		}
		
		bool shouldPlayLaugh = _levelNames.FirstOrDefault(x => x == SceneManager.GetActiveScene().name) != null;
		
		if (!shouldPlayLaugh)
		{
			return;
		}
		
		var value = UnityEngine.Random.Range(0f, 1f);
		
		// The total weight doubles as the overall play chance: chances of 0.2 and 0.3 give a total
		// of 0.5, which lets about half the calls through; totals of 1 or more always pass.
		if (value > _totalWeight)
		{
			return;
		}
		
		// Scale our random from [0,1] into [0, _totalWeight]
		var random = UnityEngine.Random.Range(0f, _totalWeight);
		
		// Walks the cumulative weights: with 0.2 and 0.3, a draw of 0.35 skips the first clip,
		// drops to 0.15 and plays the second.
		for (var i = 0; i < _evilLaughClips.Length; i++)
		{
			var laughClip = _evilLaughClips[i];
			
			if (random < laughClip.Chance)
			{
				_audioSource.PlayOneShot(laughClip.Clip);
				break;
			}
			
			random -= laughClip.Chance;
		}
	}

	[Serializable]
	public class SFLaughClip
	{
		[SerializeField]
		public AudioClip Clip;
		[SerializeField]
		public float Chance;
	}
}
