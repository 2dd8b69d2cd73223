/*
 * Keeps one persistent instance that listens to Unity's log and sends at most two exception
 * reports per session to the game server as JSON.
 */
using UnityEngine;

public class SFCrashReporter : MonoBehaviour
{
	int _sentCounter = 0;

    void Start()
	{
		// A later copy destroys itself, so only the first instance registers the log handler.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad (gameObject);

        Application.logMessageReceived += CaptureLog;
	}

	void CaptureLog(string condition, string stacktrace, LogType type)
	{
		if(type != LogType.Exception)
        {
            return;
        }

		// The counter lives on the single persistent instance, so reporting stops after two
		// exceptions.
		if(_sentCounter >= 2)
			return;

		string userName = string.Empty;
		// The user name is sent only when the local social user is authenticated; otherwise it
		// stays empty.
		if(UnityEngine.Social.localUser!=null && UnityEngine.Social.localUser.authenticated)
		{
			userName = UnityEngine.Social.localUser.userName;
		}

		JSONObject json = new JSONObject();
		json.AddField("Condition", condition);
		json.AddField("UserName", userName);
		json.AddField("Stacktrace", stacktrace);
		json.AddField ("DeviceTime", System.DateTime.Now.ToString("d/MM/yyyy HH:mm:ss"));
		json.AddField ("TimeFromStart", Time.realtimeSinceStartup);
		json.AddField("DeviceID", SystemInfo.deviceUniqueIdentifier);
		json.AddField("GameID", SFCyvaFenServer.GetInstance().GameId);
		json.AddField("Version", Application.version);

		SFCyvaFenServer.GetInstance().SendRequest("crashreport", json, null);
		_sentCounter++;
	}

	static SFCrashReporter _instance;
}
