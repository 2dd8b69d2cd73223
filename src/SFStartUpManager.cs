/*
 * Applies the inspector's logging switches to SFDebug and then initializes SFStatisticsManager
 * when the scene starts.
 */
using UnityEngine;

public class SFStartUpManager : MonoBehaviour {

    public bool TurnOffEverything;

    public string[] Filters;

    public bool GoogleNativeDebug = true;
    public bool GooglePlayDebug = true;
    public bool GooglePlayWarning = true;
    public bool FacebookDebug = true;

    public bool LogMessages = true;
    public bool LogWarnings = true;
    public bool LogErrors = true;

    void Start () {
        // Logging is configured first, so anything logged during statistics initialization already
        // follows these settings.
        SFDebug.Configure(TurnOffEverything, GoogleNativeDebug, GooglePlayDebug, GooglePlayWarning, FacebookDebug, LogMessages, LogWarnings, LogErrors, Filters);
        SFStatisticsManager.Initialize();
    }

}
