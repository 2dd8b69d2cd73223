/*
 * Queues player actions in PlayerPrefs as numbered sets of keys, with NumActions counting them,
 * and stamps each with the time totals from SFTimeKeeping and the current tick count. Once
 * registration with the server is complete and more than 10 seconds have passed since the last
 * attempt, all queued actions go out as one JSON array in a "saveactions" request. Only one upload
 * runs at a time. A failed upload leaves the queue as it was, and a successful one removes just
 * the entries it sent. Initialize must run first, since it creates the time keeper and the single
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SFStatisticsManager : MonoBehaviour 
{
	private static SFStatisticsManager _instance = null;
	float _lastPushTime = 0;
	bool _pushing = false;
	int _numPushed = 0;

	public static SFStatisticsManager GetInstance()
	{
		return _instance;
	}

	public static void Initialize()
	{
		SFTimeKeeping.Initialize();
		var obj = new GameObject("StatisticsManager");
		_instance = obj.AddComponent<SFStatisticsManager>();
	}

	void Start()
	{
		SFDebug.Log("long date string=" + DateTime.Now.ToLongDateString());
		SFDebug.Log("long time string=" + DateTime.Now.ToLongTimeString());
		SFDebug.Log("millis filetime=" + DateTime.Now.ToFileTime());
		SFDebug.Log("millis filetime UTC=" + DateTime.Now.ToFileTimeUtc());
		SFDebug.Log("Ticks=" + DateTime.Now.Ticks);
	}

	// Update is called once per frame
	void Update () 
	{
		// _lastPushTime advances even when PushStatistics returns early for an empty queue or a
		// running upload, so attempts stay more than 10 seconds apart.
		if (Time.time - _lastPushTime > 10 && SFCyvaFenServer.GetInstance().IsRegistrationCompleted())
		{
			PushStatistics();
			_lastPushTime = Time.time;
		}
	}


	public void RecordAction(string action, string actionDataString1, int actionDataInt1, float actionDataFloat1 = 0f)
	{
		// A missing NumActions reads as 0, so the first action fills slot 0, and the counter is
		// written only after the slot.
		int numStats = PlayerPrefs.GetInt("NumActions");
		PlayerPrefs.SetString("ActionType" + numStats, action);
		PlayerPrefs.SetFloat("TotalTime" + numStats, SFTimeKeeping.GetInstance().TotalTime);
		PlayerPrefs.SetFloat("TotalTimePlaying" + numStats, SFTimeKeeping.GetInstance().TotalTimePlaying);
		PlayerPrefs.SetString("TimeStamp" + numStats, string.Empty + DateTime.Now.Ticks);
		PlayerPrefs.SetString("ActionDataString1" + numStats, actionDataString1);
		PlayerPrefs.SetInt("ActionDataInt1" + numStats, actionDataInt1);
		PlayerPrefs.SetFloat("ActionDataFloat1" + numStats, actionDataFloat1);

		numStats++;
		PlayerPrefs.SetInt("NumActions", numStats);
	}

	void PushStatistics()
	{
		int numStats = PlayerPrefs.GetInt("NumActions");
		if (numStats == 0)
		{
			return;
		}
		if (_pushing)
		{
			return;
		}

		_pushing = true;
		// Records how many entries this upload covers, since more actions may be recorded before
		// the response arrives.
		_numPushed = numStats;
		var jsStats = new List<JSONObject>();
		for (int i = 0; i < numStats; i++)
		{
			var stats = new JSONObject();

			jsStats.Add(stats);

			stats.AddField("ActionType", PlayerPrefs.GetString("ActionType" + i));
			stats.AddField("TotalTime", PlayerPrefs.GetFloat("TotalTime" + i));
			stats.AddField("TotalTimePlaying", PlayerPrefs.GetFloat("TotalTimePlaying" + i));
			stats.AddField("TimeStamp", PlayerPrefs.GetString("TimeStamp" + i));
			stats.AddField("ActionDataString1", PlayerPrefs.GetString("ActionDataString1" + i));
			stats.AddField("ActionDataInt1", PlayerPrefs.GetInt("ActionDataInt1" + i));
			stats.AddField("ActionDataFloat1", PlayerPrefs.GetFloat("ActionDataFloat1" + i));
		}

		var obj = new JSONObject(jsStats.ToArray());
		SFCyvaFenServer.GetInstance().SendRequest("saveactions", obj, HandlePushResponse);
	}

	void HandlePushResponse(bool success, JSONObject obj, byte[] data)
	{
		// Cleared on failure too, so the next interval retries with the same entries.
		_pushing = false;
		if (!success)
		{
			return;
		}
		OnPushCompleted();
	}

	/// <summary>
	/// Re-reads NumActions, so actions recorded while the upload was running move down to the
	/// front and are kept for the next upload; only the sent ones are deleted.
	/// </summary>
	void OnPushCompleted()
	{
		int numStats = PlayerPrefs.GetInt("NumActions");
		for (int i = 0; i < numStats; i++)
		{
			// Example: with 5 sent and 7 stored, slots 0 to 4 are deleted, slots 5 and 6 are
			// copied to 0 and 1 and then deleted, and NumActions becomes 2. The target j is always
			// below i, so it was already cleared and never overwrites an entry not yet read.
			if (i >= _numPushed)
			{
				int j = i - _numPushed;
				PlayerPrefs.SetString("ActionType" + j, PlayerPrefs.GetString("ActionType" + i));
				PlayerPrefs.SetFloat("TotalTime" + j, PlayerPrefs.GetFloat("TotalTime" + i));
				PlayerPrefs.SetFloat("TotalTimePlaying" + j, PlayerPrefs.GetFloat("TotalTimePlaying" + i));
				PlayerPrefs.SetString("TimeStamp" + j, PlayerPrefs.GetString("TimeStamp" + i));
				PlayerPrefs.SetString("ActionDataString1" + j, PlayerPrefs.GetString("ActionDataString1" + i));
				PlayerPrefs.SetInt("ActionDataInt1" + j, PlayerPrefs.GetInt("ActionDataInt1" + i));
				PlayerPrefs.SetFloat("ActionDataFloat1" + j, PlayerPrefs.GetFloat("ActionDataFloat1" + i));
			}
			PlayerPrefs.DeleteKey("ActionType" + i);
			PlayerPrefs.DeleteKey("TotalTime" + i);
			PlayerPrefs.DeleteKey("TotalTimePlaying" + i);
			PlayerPrefs.DeleteKey("TimeStamp" + i);
			PlayerPrefs.DeleteKey("ActionDataString1" + i);
			PlayerPrefs.DeleteKey("ActionDataInt1" + i);
			PlayerPrefs.DeleteKey("ActionDataFloat1" + i);
		}
		PlayerPrefs.SetInt("NumActions", numStats - _numPushed);
	}
}
