using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Accumulates total run time and time spent unpaused, saving both to PlayerPrefs every 5 seconds.
/// </summary>
public class SFTimeKeeping : MonoBehaviour 
{
	private static SFTimeKeeping _instance = null;

	public static void Initialize()
	{
		if (_instance != null)
		{
			return;
		}
		var obj = new GameObject("TimeKeeping");
		_instance = obj.AddComponent<SFTimeKeeping>();
	}

	public static SFTimeKeeping GetInstance()
	{
		return _instance;
	}

	public float TotalTime = 0;
	public float TotalTimePlaying = 0;
	/// <summary>
	/// Starts paused, so play time only grows after SetPaused(false).
	/// </summary>
	bool _paused = true;
	float _lastSaveTime;

	UnityAction<bool> _gameStateChanged;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// Restores totals saved by Update, here so that the registration sent in the frame this
		// keeper is made carries them; up to 5 seconds since the last save can be lost on exit.
		TotalTime = PlayerPrefs.GetFloat("TotalTime", 0);
		TotalTimePlaying = PlayerPrefs.GetFloat("TotalTimePlaying", 0);
	}
	
	void Update () 
	{
		TotalTime += Time.deltaTime;
		if (!_paused)
		{
			TotalTimePlaying += Time.deltaTime;
		}

		if (Time.time - _lastSaveTime > 5)
		{
			PlayerPrefs.SetFloat("TotalTime", TotalTime);
			PlayerPrefs.SetFloat("TotalTimePlaying", TotalTimePlaying);
			_lastSaveTime = Time.time;
		}

	}

	/// <summary>
	/// Listeners receive the running state, the inverse of the paused flag.
	/// </summary>
	public void SetPaused(bool paused)
	{
		_paused = paused;

		if (_gameStateChanged != null)
		{
			_gameStateChanged(!_paused);
		}
	}

	public void NotifyGameStateChanged(bool running)
	{
		if (_gameStateChanged != null)
		{
			_gameStateChanged(running);
		}
	}

	public void AddOnGameStateChangedHandler(UnityAction<bool> onGameStateChangedHandler)
	{
		if (_gameStateChanged == null)
		{
			_gameStateChanged = onGameStateChangedHandler;
		}
		else
		{
			_gameStateChanged += onGameStateChangedHandler;
		}
	}
}
