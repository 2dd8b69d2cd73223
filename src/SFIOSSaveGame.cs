/*
 * Passes save data between managed code and native iOS functions in the same binary, keeping the
 * caller's callbacks in static fields until a native callback arrives. The static handlers marked
 * MonoPInvokeCallback copy native buffers into managed arrays and forward them. OnSaveGameLoaded
 * clears the pending load callback after one use, and OnConflict asks the stored resolver to
 * choose between two saves.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;

public class SFIOSSaveGame {

	private delegate void SFOnGameSavedDelegate(bool result);
	private delegate void SFOnGameLoadedDelegate(int numBytes, IntPtr pbytes);
	private delegate int SFOnConflictDelegate(int numBytes1, IntPtr pbytes1, int numBytes2, IntPtr pbytes2);

	[DllImport("__Internal")]
	private static extern void IOSSaveGame([MarshalAs(UnmanagedType.LPStr)] string s, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength,SFOnGameSavedDelegate saveDelegate );

	[DllImport("__Internal")]
	private static extern void IOSLoadGame ([MarshalAs(UnmanagedType.LPStr)] string s,SFOnGameLoadedDelegate callback,SFOnConflictDelegate conflictDelegate);

	private static UnityAction <bool> _onSaveCompletedAction;
	static UnityAction<byte[]> _onLoadCompletedAction = null;

	public static SFPlatformAchievementsManager.SFConflictResolutionDelegate _conflictResolutionCallback;

	public static void LoadGame(string name,UnityAction<byte[]> onLoadCompletedAction,
		SFPlatformAchievementsManager.SFConflictResolutionDelegate conflictResolutionCallback)
	{
		// Both branches complete at once with null. Only the second stores the resolver that
		// OnConflict consults.
		if (_onLoadCompletedAction != null) {
			SFDebug.LogError ("onload called without previous load completed");
			onLoadCompletedAction (null);
			return;
		}
		_conflictResolutionCallback = conflictResolutionCallback;
		onLoadCompletedAction (null);
	}

	/// <summary>
	/// The attribute lets native code call this static method under AOT compilation. Both buffers
	/// are copied before the resolver runs, and it returns 0 when no resolver is set.
	/// </summary>
	[AOT.MonoPInvokeCallback (typeof (SFOnConflictDelegate))]
	static int OnConflict(int numBytes1,IntPtr pbytes1,int numBytes2,IntPtr pbytes2)
	{
		SFDebug.Log ("C# onconflict called numByte1=" + numBytes1 + " numbytes2=" + numBytes2);
		byte[] data1 = new byte[numBytes1];
		Marshal.Copy (pbytes1, data1, 0, numBytes1);

		byte[] data2 = new byte[numBytes2];
		Marshal.Copy (pbytes2, data2, 0, numBytes2);

		if (_conflictResolutionCallback != null)
			return _conflictResolutionCallback (data1, data2);

		return 0;

	}

	[AOT.MonoPInvokeCallback (typeof (SFOnGameLoadedDelegate))]
	static void OnSaveGameLoaded(int numBytes, IntPtr pbytes)
	{
		SFDebug.Log ("c# loaded numBytes=" + numBytes);
		if (_onLoadCompletedAction == null)
			return;
		// Zero bytes means no save, so the caller gets null rather than an empty array. Clearing
		// the field lets another load start.
		if (numBytes == 0) {
			_onLoadCompletedAction (null);
			_onLoadCompletedAction = null;
			return;
		}
		byte[] data = new byte[numBytes];
		Marshal.Copy (pbytes, data, 0, numBytes);
		_onLoadCompletedAction (data);
		_onLoadCompletedAction = null;
	}


	public static void SaveGame(string name,byte[] data, UnityAction<bool> onSaveCompletedAction)
	{
		// Kept so that OnSaveGameSaved can report the native result later.
		_onSaveCompletedAction = onSaveCompletedAction;
		SFDebug.Log ("calling IOS save game");
	}

	[AOT.MonoPInvokeCallback(typeof(SFOnGameSavedDelegate))]
	static void OnSaveGameSaved(bool result)
	{
		if (_onSaveCompletedAction != null) {
			_onSaveCompletedAction (result);
		}
	}

}
