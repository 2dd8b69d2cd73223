/*
 * Talks to the game's backend over HTTP: it first works out a two-letter country code and then
 * registers the device, and only after that are other requests sent. Registration starts once both
 * the country lookup and the shop initialization have finished, whichever comes last. A successful
 * registration stores server options in key-value storage. It also puts an AuthToken and AppId
 * into the shared header dictionary, which every later request sends. Requests made before
 * registration are queued as registration-completed handlers and sent again once it succeeds, or
 * failed if it does not.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SFBackEnd.App_Start;
using Assets.Common.Source.MultiLanguage;

public class SFCyvaFenServer : MonoBehaviour {

    public const string BaseUrl = "https://services.gameservices.example/services/";

	// alpha mobile server for offer wall
	public const string AlphaMobileUrl    = "http://203.0.113.10";
	public const string GetLanguageService = "getlanguage";

    // gameid/devid given by service provider
    public string GameId = "YOUR_GAME_ID";
    
    // game key/devkey given by service provider
    public string GameKey = "YOUR_GAME_KEY";

    /// <summary>
    /// Set only after a successful registration response; once true, requests go out directly and
    /// handlers are called at once.
    /// </summary>
    private bool _registrationCompleted = false;
    /// <summary>
    /// Multicast delegate collecting everyone waiting for registration; it is cleared after it
    /// fires, so each waiter runs at most once.
    /// </summary>
    private UnityEngine.Events.UnityAction<bool> _registrationCompletedHandler;

    /// <summary>
    /// Shared by every request: Content-Type is added in Start, and AuthToken and AppId are added
    /// after registration.
    /// </summary>
    private Dictionary<string, string> _headers = new Dictionary<string, string>();
    private bool                       _shopInitialized = false;
    private bool                       _gotCountry      = false;

    /// <summary>
    /// Static, so once any instance has been destroyed, GetInstance never creates a new one.
    /// </summary>
    private static bool                _ended       = false;

	private string                     _country = "US";
    /// <summary>
    /// Stops a second registration request while one is in flight; cleared as soon as the response
    /// arrives, so a failure can be retried.
    /// </summary>
    private bool                       _awaitingRegistrationResponse = false;

    static SFCyvaFenServer _instance = null;

    // alpha mobile token for offer wall
	public string AlphaMobileToken = string.Empty;

    public int    Role = 0;

    /// <summary>
    /// Lazily creates a hidden GameObject carrying this component on first use, unless an instance
    /// has already been destroyed.
    /// </summary>
    public static SFCyvaFenServer GetInstance() {
        if (_instance == null && !_ended) {
            GameObject obj = new GameObject("CyvaFenServer");
            _instance = obj.AddComponent<SFCyvaFenServer>();
        }
        return _instance;
    }

    void Awake() {
        // Keeps the instance, along with its registration state and headers, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
    }

    public void OnDestroy() {
        _ended = true;
    }

    public static string GetReferrer() {
        return string.Empty;
    }

    void Start() {
        // Uses Add, which works because Start runs only once for this component.
        _headers.Add("Content-Type", "application/json");
        SendCountryRequest();
    }

    public void SendCountryRequest() {
        // If the params object or its location address is missing, _gotCountry is never set, so
        // SendRegistrationRequest is only ever called from a failed request's retry path.
        if (SFServerParams.GetInstance() == null) {
            return;
        }
        if (SFServerParams.GetInstance().LocationServiceIp == null) {
            return;
        }
        WWW www = new WWW(SFServerParams.GetInstance().LocationServiceIp);
        StartCoroutine(GetCountryFromIp(www));
    }

    void OnShopInitialized() {
        _shopInitialized = true;
        // Registration needs both the shop and the country; whichever of the two finishes second
        // triggers it.
        if (_gotCountry) {
            SendRegistrationRequest();
        }
    }

    // this is done automatically
    public void SendRegistrationRequest() {

        // Makes repeated calls harmless; the shop path, the country path and queued requests can
        // all reach this.
        if (_registrationCompleted || _awaitingRegistrationResponse) {
            return;
        }

        int coins = 0;

        JSONObject data = new JSONObject();
        data.AddField("GameID", GameId);
        data.AddField("DeviceId", SystemInfo.deviceUniqueIdentifier);
        data.AddField("GoogleAccount", Application.version);
        data.AddField("Country", _country);
        data.AddField("DeviceModel", SystemInfo.deviceModel);
        data.AddField("OperatingSystem", SystemInfo.operatingSystem);
        data.AddField("ProcessorType", SystemInfo.processorType);
        data.AddField("SystemMemorySize", SystemInfo.systemMemorySize);
        data.AddField("TotalTime", SFTimeKeeping.GetInstance() != null ? SFTimeKeeping.GetInstance().TotalTime : 0);
        data.AddField("TotalTimePlaying", SFTimeKeeping.GetInstance() != null ? SFTimeKeeping.GetInstance().TotalTimePlaying : 0);
        data.AddField("Coins", coins);
        float bestTime = 0;
        var strBestTime = Soomla.KeyValueStorage.GetValue("BestTime");
        if (strBestTime != null && strBestTime.Length > 0) {
           // Parsed with invariant culture, so a stored "12.5" reads as 12.5 whatever the device
           // locale.
           bestTime = System.Convert.ToSingle(strBestTime, System.Globalization.CultureInfo.InvariantCulture);
        }
        data.AddField("BestScore", bestTime);
        // The "registeruser" name skips the registration check in SendRequest, so this goes out
        // immediately.
        SendRequest("registeruser", data, HandleRegistrationResponse);
        _awaitingRegistrationResponse = true;
    }
    
    void FailedToConnect() {
        // The handler is cleared before it is invoked, so a handler that starts a new request
        // starts from a clean slate.
        var handler = _registrationCompletedHandler;
        _registrationCompletedHandler = null;
        if (handler != null) {
            handler(false);
        }
    }

    void HandleRegistrationResponse(bool success, JSONObject obj, byte[] data) {
        // Cleared first so that any failure below leaves a later SendRegistrationRequest free to
        // retry.
        _awaitingRegistrationResponse = false;

        if (!success) {
            SFDebug.Log("offerworld server registration failed");
            FailedToConnect();
            return;
        }

        bool registered = false;
        obj.GetField(ref registered, "success");
        if (!registered) {
            string message = string.Empty;
            obj.GetField(ref message, "message");
            SFDebug.LogError("offerworld server registration failed success=false message=" + message);
            FailedToConnect();
            return;
        }

        obj.GetField(ref AlphaMobileToken, "AlphaMobileToken");
        SFDebug.Log("AlphaMobileToken received=" + !string.IsNullOrEmpty(AlphaMobileToken));

		// get salt
		var salt = string.Empty;
		obj.GetField(ref salt, "key");

        var dynamicOptions = obj.GetField("Options");

        if (dynamicOptions != null) {
            for (int i = 0; i < dynamicOptions.Count; i++) {
                var keyName = string.Empty;
                dynamicOptions[i].GetField(ref keyName, "KeyName");

                var value = string.Empty;
                dynamicOptions[i].GetField(ref value, "Value");

                // clear cache
                var lastValue = Soomla.KeyValueStorage.GetValue("Param" + keyName);
                // Each option is saved under "Param" plus its KeyName, replacing any value cached
                // by an earlier registration.
                if (lastValue != null) {
                    Soomla.KeyValueStorage.DeleteKeyValue("Param" + keyName);
                }

                SFDebug.Log("received from server key=" + keyName + " value=" + value);
                Soomla.KeyValueStorage.SetValue("Param" + keyName, value);
            }
        }

        obj.GetField(ref Role, "Role");

		// The salt arrives as Base64 and is hashed with GameKey; the result goes into the shared
		// headers and authenticates every later request.
		var salted = SFPasswordHash.CreateHash(System.Convert.FromBase64String(salt), GameKey);
        _headers["AuthToken"] = salted;
        _headers["AppId"]     = GameId;
        // Set before the handlers run, so queued SendRequest calls go out directly instead of
        // queueing again.
        _registrationCompleted = true;
        if (_registrationCompletedHandler != null) {
            _registrationCompletedHandler(true);
        }
        _registrationCompletedHandler = null;
    }

    // responseHandler can be null
    public void SendRequest(string name, JSONObject data, UnityEngine.Events.UnityAction<bool, JSONObject, byte[]> responseHandler) {
        SFDebug.Log("Cyvafen Server Sending Request : " + name + " data : " + data );
        // Crash reports and registration itself are sent without registration; any other request
        // waits for it.
        if (!name.Equals("crashreport") && !name.Equals("registeruser") && !_registrationCompleted) {
            AddRegistrationCompletedHandler((bool res) => {
                if (!res) {
                    SFDebug.LogError("registration failed again.");
                    if (responseHandler != null) {
                        responseHandler(false, null, null);
                    }
                    return;
                }
                // On success the same request is resubmitted, and this time it passes the check
                // because registration is complete.
                SendRequest(name, data, responseHandler);
            });
            // When a registration is already in flight, the request is queued but no second
            // registration is started.
            if (!_awaitingRegistrationResponse) {
                SendRegistrationRequest();
            }
            return;
        }
        var url = BaseUrl + name;

        // A null data object sends a null body.
        var bytes = data == null ? null : System.Text.Encoding.Default.GetBytes(data.ToString());

        WWW www = new WWW(url, bytes, _headers);

        StartCoroutine(HandleWWW(www, responseHandler));
    }

    IEnumerator <WWW> HandleWWW(WWW www, UnityEngine.Events.UnityAction<bool, JSONObject, byte[]> responseHandler) {
        SFDebug.Log("Cyvafen Server Got Response : " + www.ToString());
        // Resumes when the download finishes, so the log line above runs before the response
        // exists.
        yield return www;

        if (www.error != null) {
            SFDebug.LogError("www error=" + www.error + "text=" + www.text + " url=" + www.url);
            if (responseHandler != null) {
                responseHandler(false, null, null);
            }
        }
        else if (responseHandler != null) {
            // The raw bytes are passed to the handler as well as the parsed JSON.
            var result = System.Text.Encoding.Default.GetString(www.bytes);
            JSONObject obj = new JSONObject(result);
            responseHandler(true, obj, www.bytes);
        }
    }

    public void AddRegistrationCompletedHandler(UnityEngine.Events.UnityAction<bool> handler) {
        // A late subscriber is called at once with true instead of being stored.
        if (_registrationCompleted) {
            handler(true);
        }
        else if (_registrationCompletedHandler == null) {
            _registrationCompletedHandler = handler;
        }
        else {
            _registrationCompletedHandler = _registrationCompletedHandler + handler;
        }
    }

    public void RemoveRegistrationCompletedHandler(UnityEngine.Events.UnityAction<bool> handler) {
        if (_registrationCompleted) {
            return;
        }
        // Removal is skipped after completion because the delegate has already been cleared by
        // then.
        _registrationCompletedHandler = _registrationCompletedHandler - handler;
    }

    IEnumerator <WWW> GetCountryFromIp(WWW www) {
        yield return www;

        var success = true;
        if (www.error != null) {
            SFDebug.Log("failed to get country from ipinfo");
            SFDebug.Log(www.error);
            success = false;
        }
        else if (www.bytes != null) {
           // The response body is used as the country code itself; for example, " de\n" trims to
           // "de", which has length 2 and is kept.
           _country = System.Text.Encoding.Default.GetString(www.bytes);
           _country = _country.Trim();
           SFDebug.Log("got country id from ipinfo=" + _country + " length=" + _country.Length);
            // Any other length fails the check; for example, "USA" (length 3) falls back to the
            // system-language code. An empty body with no error keeps the default "US".
            if (_country == null || _country.Length != 2) {
                success = false;
            }
        }

        if (!success) {
            SFDebug.Log("got country id from ipinfo=" + _country + " length=" + _country.Length);
            _country = SFCountryCodes.Get2LetterIsoCodeFromSystemLanguage();
        }
        www.Dispose();
    
        SFDebug.Log("got country from ip=" + _country);
        // Marked done even on fallback, so a failed lookup never blocks registration.
        _gotCountry = true;
        if (_shopInitialized) {
            SendRegistrationRequest();
        }
    }

    public string GetCountryCode() {
        return _country;
    }

    public bool IsRegistrationCompleted() {
        return _registrationCompleted;
    }
    
    public void SendRequestAlphaMobile(string requestName, JSONObject data, UnityEngine.Events.UnityAction<bool, JSONObject, byte[]> responseHandler)
    {
    }
}
