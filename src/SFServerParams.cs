/*
 * Holds tunable game parameters, using the field values as defaults and overriding them with
 * strings from Soomla's key-value storage. The constructor records the instance as the static
 * global returned by GetInstance. Start loads the values and subscribes to the server's
 * registration event, a successful registration reloads them, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System;

public class SFServerParams : MonoBehaviour {

    public float ApkVersion;
    public float OfferMultiplier = 3f;
    public int OfferReward = 200;
    public int VideoReward = 25;
    public int VideoAllowedPeriod = 86400; // 24 hours in seconds
    public string LocationServiceIp = "http://ipinfo.io/country";
    public string[] ApkUrls = new string[0];
    public string AutoUpdateCountries = string.Empty;

    /// <summary>
	/// Only one instance of the SFServerParams should exit (singleton). we don't use DontDestroyOnLoad so sholld use
	/// the initial instance as the global instabnce
	/// </summary>
    public SFServerParams()
    {
        // The last constructed instance becomes the global one; an earlier instance only triggers
        // an error log.
        if (_instance != null)
        {
            Debug.LogError("Errror!!!! multiple instances of SFServerParams detected. please do something about this");
        }

        _instance = this;
    }

    protected static SFServerParams _instance = null;

    public static SFServerParams GetInstance()
    {
        return _instance;
    }

    // Use this for initialization
    void Start () {
        LoadParamsFromConfig();
        SFCyvaFenServer.GetInstance().AddRegistrationCompletedHandler(OnRegistrationCompleted);
    }
	
	// Update is called once per frame
	void Update () {
	    	
	}

    void OnRegistrationCompleted(bool success)
    {
        // Unity's overloaded equality reports a destroyed component as null, so a callback
        // arriving after destruction does nothing.
        if (this==null) {
            return;
        }

        if (success)
        {
            LoadParamsFromConfig();
        }
        else
        {
            // A failure clears the server's handlers, so this waits again for a later registration.
            SFCyvaFenServer.GetInstance().AddRegistrationCompletedHandler(OnRegistrationCompleted);
        }
    }


    public virtual void LoadParamsFromConfig()
    {
        // Each key that is absent or empty keeps the field's current value, so defaults or earlier
        // loaded values survive.
        GetValue("ParamVideoReward", ref VideoReward);
        GetValue("ParamVideoAllowedPeriod", ref VideoAllowedPeriod);
        GetValue("ParamLocationServiceIp", ref LocationServiceIp);
        GetValue("ParamOfferReward", ref OfferReward);
        GetValue("ParamOfferMultiplier", ref OfferMultiplier);
        GetValue("ParamApkVersion", ref ApkVersion);        
        GetValue("ParamAutoUpdateCountries", ref AutoUpdateCountries);

        int apkUrlCount = 0;
        GetValue("ParamApkUrlCount", ref apkUrlCount);

        // A missing count leaves zero and an empty array; with a count of 2, ParamApkUrl1 and
        // ParamApkUrl2 fill indices 0 and 1, and a missing URL key leaves that entry null.
        ApkUrls = new string[apkUrlCount];
        
        for (int i = 0; i < apkUrlCount;++i)
        {
            GetValue("ParamApkUrl" + (i + 1), ref ApkUrls[i]);
        }
    
    }

    protected static void GetValue(string key, ref int val)
    {
        var json = Soomla.KeyValueStorage.GetValue(key);
        if (json == null || json.Length == 0)
            return;

        try
        {
            // On a parse failure val keeps its prior value, and the log line below still reports
            // that value.
            val = Convert.ToInt32(json);
        }
        catch (Exception)
        {
            SFDebug.LogError("parameter " + key + " failed to parse value " + json);
        }

        SFDebug.Log("ServerParams loaded int " + key + "=" + val);
    }

    protected static void GetValue(string key, ref float val)
    {
        var json = Soomla.KeyValueStorage.GetValue(key);
        if (json == null || json.Length == 0)
            return;

        try
        {
            // Invariant culture makes "1.5" parse as 1.5 even on devices whose locale uses a comma
            // decimal separator.
            val = Convert.ToSingle(json, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            SFDebug.LogError("parameter " + key + " failed to parse value " + json);
        }

        SFDebug.Log("ServerParams loaded float " + key + "=" + val);
    }

    protected static void GetValue(string key, ref string val)
    {
        var json = Soomla.KeyValueStorage.GetValue(key);
        if (json == null || json.Length == 0)
            return;

        val = json;

        SFDebug.Log("ServerParams loaded string " + key + "=" + val);
    }

    /// <summary>
    /// Unsubscribing stops the server from keeping a handler bound to this destroyed component;
    /// this is skipped when no server instance exists.
    /// </summary>
    public void OnDestroy()
    {
        if (SFCyvaFenServer.GetInstance() != null)
		{
			SFCyvaFenServer.GetInstance().RemoveRegistrationCompletedHandler(OnRegistrationCompleted);
		}
    }

}
