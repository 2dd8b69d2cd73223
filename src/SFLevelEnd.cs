/*
 * Ends the level the first time a living goo enters the trigger. It stops the music, fades and
 * stops the scene ambience, notifies the music manager outside editor mode, shows the finish menu
 * and calls goo.LevelEnd.
 */
using UnityEngine;

public class SFLevelEnd : MonoBehaviour
{
	private bool _isTriggered = false;
	
	private AudioSource _sceneAudioEffectSource;
	private SFEnvSoundRandom _envSoundRandom;
	
	void Start()
	{
		GameObject obj = GameObject.FindGameObjectWithTag("SceneAudioEffect");
		// Without an object tagged SceneAudioEffect, the ambience is left untouched at level end.
		if(obj)
		{
			_sceneAudioEffectSource = obj.GetComponent<AudioSource>();
			_envSoundRandom = obj.GetComponent<SFEnvSoundRandom>();
		}			
	}

	void OnTriggerEnter2D(Collider2D coll) {
		if (_isTriggered) {
			return;
		}
		SFGoo goo = coll.gameObject.GetComponentInParent<SFGoo> ();
		if (goo != null) {
			if (goo.IsDead()) {
				return;
			}
			_isTriggered = true;
			SFSingleton<SFMusicThemeManager>.Instance.StopPlaying(true, SFSingleton<SFMusicThemeManager>.Instance.FadeOutToLoader);
			
			if(_sceneAudioEffectSource)
			{
				SFTimerManager.GetInstance().FadeoutAudioSource(_sceneAudioEffectSource, 0.2f, false);
				
				if(_envSoundRandom)
				{
					_envSoundRandom.Stop();
				}
			}

			if(!SFGooGlobals.GooEditor)
			{
				SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelEnd(false);
			}
			goo.HUD.ShowFinishMenu(false, null);
			goo.LevelEnd();
		}
	}
}
