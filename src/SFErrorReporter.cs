/*
 * Hooks Unity's log stream on Awake. For the first logged exception only, it sends a JSON crash
 * report to the server with the condition, stack trace, device time, uptime, device ID and game
 * ID.
 */
using System;

using UnityEngine;
using Object = System.Object;

public class SFErrorReporter : SFSingleton<SFErrorReporter> 
{
	/// <summary>
	/// Counts the sent crash reports; only one report is sent.
	/// </summary>
	private int _sentCounter;

	private void Awake() 
	{
		Application.logMessageReceived += CaptureLog;
	}
	
	private void CaptureLog(string condition, string stacktrace, LogType type) 
	{
		if (type != LogType.Exception) 
		{
			return;
		}

		// The counter is raised after sending, so every exception after the first returns here.
		if (_sentCounter >= 1)
		{
			return;
		}

		JSONObject jsonObject = new JSONObject();
		jsonObject.AddField("Condition", condition);
		jsonObject.AddField("Stacktrace", stacktrace);
		jsonObject.AddField("DeviceTime", DateTime.Now.ToString("d/MM/yyyy HH:mm:ss"));
		jsonObject.AddField("TimeFromStart", Time.realtimeSinceStartup);
		jsonObject.AddField("DeviceID", SystemInfo.deviceUniqueIdentifier);
		jsonObject.AddField("GameID", SFCyvaFenServer.GetInstance().GameId);

        SFCyvaFenServer.GetInstance().SendRequest("crashreport", jsonObject, null);

        _sentCounter++;

		// The follow-up step runs only in player builds, not in the editor.
		if (!Application.isEditor) 
		{
			SomethingReallyBadHappened();
		}
    }

	private void SomethingReallyBadHappened() 
	{
	}
}
