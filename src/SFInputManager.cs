/*
 * Keeps one active input device for the game and the per-controller profiles it can switch
 * between. Awake loads controller configurations from a Resources prefab into profiles keyed by OS
 * joystick name, then overlays any mappings saved earlier in KeyValueStorage. Each frame, Update
 * first polls for joysticks that were attached or detached, which may swap the active device.
 * While the controls menu is assigning controls, Update passes it the first pressed joystick
 * button or deflected axis, and OnGUI does the same for keyboard keys. Edited or restored mappings
 * are written back to storage and mark the device as configured for the session.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla;

/// <summary>
/// Singleton MonoBehaviour. Most public queries return a neutral value (null, empty, 0, false or
/// "NONE") until Initialize has finished.
/// </summary>
public class SFInputManager : SFSingleton<SFInputManager>
{

	#region Attributes

	/// <summary>
	/// Resources path of the prefab whose SFControllersConfigurationManager supplies the default
	/// controller configurations; Initialize logs an error and stops if the prefab or the component
	/// is missing.
	/// </summary>
	private const string _gameControlsPrefab = "GameControls";

	#region Configuration

    /// <summary>
    /// Every configuration from the prefab, including disabled and other-platform ones.
    /// RestoreDefaults, the generic profile builder and the button-image lookup search this array,
    /// not the loaded profiles.
    /// </summary>
    private SFControllerConfiguration[] _defaultControllersConfiguration;

	/// <summary>
	/// An axis counts as deliberately moved during assignment only if its absolute value is
	/// strictly greater than this. For example, 0.5 and -0.5 are taken, while 0.4 itself and -0.3
	/// are not.
	/// </summary>
	private const  float _deadzone    = 0.4f;

	/// <summary>
	/// Gets the SF input device.
	/// </summary>
	/// <returns>The SF input device.</returns>
	public SFInputDevice GetInputDevice()
	{
        if (!_initiliazed)
            return null;

		// Only ConfigureInputDevice assigns the device, and it is reached from PollForControllers
		// and RestoreDefaults.
		if (_inputDevice == null)
			return null;

		return this._inputDevice;
	}

	/// <summary>
	/// Gets the name of the input device display.
	/// </summary>
	/// <returns>The input device display name.</returns>
	public string GetInputDeviceDisplayName()
	{
        // "NONE" is also the DisplayName of the placeholder profile PollForControllers sets when
        // no joystick is found, so callers see one label for both cases.
        if (!_initiliazed)
            return "NONE";

        if (_inputDevice == null)
            return "NONE";

		return this._inputDevice.DisplayName;
	}

	/// <summary>
	/// Determines whether this instance is input device keyboard.
	/// </summary>
	/// <returns><c>true</c> if this instance is input device keyboard; otherwise, <c>false</c>.</returns>
	public bool IsInputDeviceKeyboard()
	{
        if (!_initiliazed)
            return false;

		if (_inputDevice == null)
			return false;

		return this._inputDevice.ControllerType == SFControllerType.Keyboard;
	}

	#endregion

	[HideInInspector]
	private SFInputDevice _inputDevice;

    #endregion

    #region Monobehaviour

    /// <summary>
    /// Remembers the axis most recently passed to the controls menu and its value. Update uses it
    /// to ignore that axis while it stays deflected, instead of assigning it again every frame.
    /// </summary>
    private class SFLastInput
    {
        public string Axis;
        public float Value;
        public KeyCode ButtonCode;

        public SFLastInput()
        {
        }

        /// <summary>
        /// Called once the remembered axis reads zero or no axis is past the deadzone, which lets
        /// the same axis be assigned again.
        /// </summary>
        public void Reset()
        { 
            Axis = string.Empty;
            ButtonCode = 0;
            Value = 0;
        }
    }

    private SFLastInput _lastInput = new SFLastInput(); 

	/// <summary>
	/// Set at the end of Initialize and also on its early error exits, so a broken setup is not
	/// retried and Update still polls for controllers.
	/// </summary>
	private bool                            _initiliazed;
	/// <summary>
	/// KeyCode values whose names contain "JoystickButton", such as JoystickButton0, which Unity
	/// reports for any joystick; per-joystick codes like Joystick1Button0 lack that substring and
	/// are not included.
	/// </summary>
	private KeyCode[]                       _joystickKeyCodes;
    /// <summary>
    /// Profiles keyed by OS joystick name; generated profiles use the full reported joystick name.
    /// PollForControllers matches attached joysticks against these keys by case-insensitive
    /// substring.
    /// </summary>
    private Dictionary<string, SFInputDeviceProfile> _inputDevicesProfiles = new Dictionary<String, SFInputDeviceProfile>();

    /// <summary>
    /// Names of joysticks seen on the last poll, after blank, webcam and mtk-tpd names are filtered
    /// out. Compared with Input.GetJoystickNames on each poll to detect attach and detach.
    /// </summary>
    private List<string>                    _connectedControllers = new List<string>(); 

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
	{
		// Initialize guards itself, so a repeated call only logs.
		Initialize();
	}

    /// <summary>
    /// Assigned only in Initialize, to Windows, so once Initialize runs the platform switches in
    /// this class take their Windows branch.
    /// </summary>
    private SFRunningPlatform _runningPlatform;

	/// <summary>
	/// The following method will read and store the controller configuration from the prefab 
    /// and generate the input device settings to be used during the lifetime of the game.
    /// </summary>
    private void Initialize()
	{
		if (_initiliazed)
		{
			SFDebug.Log("Already initialized");
			return;
		}
			
        _runningPlatform = SFRunningPlatform.Windows;

		//Store all joystick keycodes
		this._joystickKeyCodes = ((KeyCode[])Enum.GetValues(typeof(KeyCode))).Where(x => x.ToString().Contains("JoystickButton")).ToArray();

		//Load controls prefab
		GameObject controlPrefab = Resources.Load(_gameControlsPrefab, typeof(GameObject)) as GameObject;
		if (controlPrefab == null)
		{
			SFDebug.LogError("Game Controls prefab : " + _gameControlsPrefab + " could not be found");
			_initiliazed = true;
			return;
		}

		//Load configuration from controls prefab
		SFControllersConfigurationManager controlConfiguration = controlPrefab.GetComponent<SFControllersConfigurationManager>();
		if (controlConfiguration == null)
		{
			SFDebug.LogError("Game Controls prefab : " + _gameControlsPrefab + " contains no control configuration manager.");
			_initiliazed = true;
			return;
		}

        // The prefab's Controllers array must hold at least one entry; if it is null or empty,
        // initialization ends with no profiles loaded.
        _defaultControllersConfiguration = controlConfiguration.Controllers;
        if (_defaultControllersConfiguration == null || _defaultControllersConfiguration.Length == 0)
        {
	        SFDebug.LogError("Game Controls prefab : " + _gameControlsPrefab + " does not contain any controller configuration.");
            _initiliazed = true;
            return;
        }

        //Load all profiles by scanning all controllers
        foreach (SFControllerConfiguration controller in _defaultControllersConfiguration)
        {
            if (!controller.Enabled)
            {
                SFDebug.Log("Input device : " + controller.ControllerType + " is not enabled.");
                continue;
            }

            // The running platform must appear in the configuration's compatibility list, so a
            // configuration listed only for Mac is skipped when running on Windows.
            var platformCompatibility = controller.PlatformCompatibility.Contains(_runningPlatform);
            if (!platformCompatibility)
            {
                SFDebug.Log("Input device : " + controller.ControllerType + " is not configured for platform : " + _runningPlatform);
                continue;
            }

            SFControlConfigurationItem[] controlItems = controller.ControlItems;
            // A configuration with no control items is logged and skipped, so no profile exists
            // for its OS name.
            if (controlItems == null || controlItems.Length == 0)
            {
                SFDebug.LogError("Input device : " + controller.ControllerType + " does not have any controls configured. SHOULD NOT HAPPEN.");
                continue;
            }

            SFInputDeviceProfile profile = CreateInputDeviceProfile(controller);
            if (profile == null)
                continue;

            // Keyed by OSName, so a later configuration with the same OSName replaces an earlier
            // one.
            _inputDevicesProfiles[profile.OSJoystickName] = profile;

            // Mappings saved in earlier sessions override the prefab defaults before any device
            // uses the profile.
            LoadInputDeviceProfilePersistence(profile);
        }
       
        switch (this._runningPlatform)
	    {
            case SFRunningPlatform.Windows:
            case SFRunningPlatform.Mac:
            {
                  //Keyboard is the default input for standalone builds
                  var keyboardProfile = _inputDevicesProfiles.FirstOrDefault(x => x.Value.ControllerType == SFControllerType.Keyboard);
                  ConfigureInputDevice(keyboardProfile.Value);
            }
            break;
            default:
            {
                var defaultProfile = _inputDevicesProfiles.FirstOrDefault(x => x.Value.ControllerType == SFControllerType.None);
                ConfigureInputDevice(defaultProfile.Value);
            }
            break;
        }

        _initiliazed = true;
    }

    /// <summary>
    /// Builds a profile directly from a prefab configuration, with one mapping per game action. The
    /// profile is marked configured for the session and not pending, so
    /// ShowControlsConfigurationDialog returns false for it.
    /// </summary>
    private SFInputDeviceProfile CreateInputDeviceProfile(SFControllerConfiguration controllerConfiguration)
	{
		Dictionary<SFControlGameAction, SFControlMapping> gameActionMappings = new Dictionary<SFControlGameAction, SFControlMapping>();

		foreach (var controlItem in controllerConfiguration.ControlItems)
		{
			SFControlGameAction controlActionType = controlItem.ControlActionType;
			string controlButtonText              = controlItem.ControlButtonText;

            // A repeated action in ControlItems overwrites the earlier entry. Axis items keep
            // their text as the Unity axis name, with KeyCode.None as the button. Button items
            // parse the text as a KeyCode name: "JoystickButton0" gives KeyCode.JoystickButton0,
            // and empty text gives KeyCode.None. Enum.Parse throws ArgumentException for text that
            // names no KeyCode.
            gameActionMappings[controlActionType] = new SFControlMapping()
		    {
                ControlActionType = controlActionType,
                KeyCodeButton     = (controlItem.IsAxis || !controlButtonText.Any()) ? KeyCode.None : (KeyCode)Enum.Parse(typeof(KeyCode), controlButtonText),
                KeyCodeAxis       = controlItem.IsAxis ? controlButtonText : null,
                IsAxis            = controlItem.IsAxis,
                IsInverted        = controlItem.IsInverted,
                NegativeAxis      = controlItem.IsNegativeAxis
		    };
		}

        SFInputDeviceProfile inputDeviceProfile = new SFInputDeviceProfile
        {
            OSJoystickName       = controllerConfiguration.OSName,
            DisplayName          = controllerConfiguration.DisplayName,
            PlatformCompatibility= controllerConfiguration.PlatformCompatibility,
            GameActionMappings   = gameActionMappings,
		    ControllerType       = controllerConfiguration.ControllerType,
            PendingConfiguration = false,
            ConfiguredForSession = true
        };

		return inputDeviceProfile;
	}

    /// <summary>
    /// Builds a profile for a joystick with no configuration of its own, reusing the control items
    /// of the first default configuration of controllerType, which must exist. Both names are the
    /// joystick's reported name. The profile starts pending and not configured for the session,
    /// which makes the dialog and auto-assignment queries true until saved mappings or a save clear
    /// that state.
    /// </summary>
    private SFInputDeviceProfile CreateInputDeviceProfile(string joystickOSName, SFControllerType controllerType)
    {
        var controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.ControllerType == controllerType);

        Dictionary<SFControlGameAction, SFControlMapping> gameActionMappings = new Dictionary<SFControlGameAction, SFControlMapping>();

        foreach (var controlItem in controllerConfiguration.ControlItems)
        {
            SFControlGameAction controlActionType = controlItem.ControlActionType;
            string controlButtonText = controlItem.ControlButtonText;

            // Same mapping rules as the configuration-based overload above.
            gameActionMappings[controlActionType] = new SFControlMapping()
            {
                ControlActionType = controlActionType,
                KeyCodeButton = (controlItem.IsAxis || !controlButtonText.Any()) ? KeyCode.None : (KeyCode)Enum.Parse(typeof(KeyCode), controlButtonText),
                KeyCodeAxis = controlItem.IsAxis ? controlButtonText : null,
                IsAxis = controlItem.IsAxis,
                IsInverted = controlItem.IsInverted,
                NegativeAxis = controlItem.IsNegativeAxis
            };
        }

        SFInputDeviceProfile inputDeviceProfile = new SFInputDeviceProfile
        {
            OSJoystickName = joystickOSName,
            DisplayName = joystickOSName,
            PlatformCompatibility = controllerConfiguration.PlatformCompatibility,
            GameActionMappings = gameActionMappings,
            ControllerType = controllerConfiguration.ControllerType,
            PendingConfiguration = true,
            ConfiguredForSession = false
        };

        return inputDeviceProfile;
    }

    /// <summary>
    /// Overlays saved values on a profile's mappings by looking up each action under
    /// "OSJoystickName:Action" in KeyValueStorage. Actions with no stored value, or with fewer than
    /// four fields, keep their current mapping.
    /// </summary>
    private void LoadInputDeviceProfilePersistence(SFInputDeviceProfile inputDeviceProfile)
    {
        var controlActionMappings = inputDeviceProfile.GameActionMappings;

        bool performedKeyLoad = false;
        //Modify all keycodes by the saved configurations
        foreach (var controlActionMapping in controlActionMappings.Values)
        {
            var controlAction = controlActionMapping.ControlActionType;

            string val = KeyValueStorage.GetValue(inputDeviceProfile.OSJoystickName + ":" + controlAction.ToString());
            if (val == null || !val.Any())
                continue;

            // The stored form is the one SaveInputDeviceProfile writes: button, axis, IsAxis,
            // IsInverted and NegativeAxis. For example, "JoystickButton1::False:False:False"
            // splits into five parts with an empty axis name, giving KeyCode.JoystickButton1, axis
            // "", not an axis, not inverted and not negative.
            var controlDetails = val.Split(':');
            if (controlDetails == null || controlDetails.Length < 4)
                continue;

            // Enum.Parse and bool.Parse throw on malformed stored text rather than skipping the
            // entry.
            controlActionMapping.KeyCodeButton = (KeyCode)Enum.Parse(typeof(KeyCode), controlDetails[0]);
            controlActionMapping.KeyCodeAxis   = controlDetails[1];
            controlActionMapping.IsAxis        = bool.Parse(controlDetails[2]);
            controlActionMapping.IsInverted    = bool.Parse(controlDetails[3]);

            //If five items are stored, we need to add the last one 
            if (controlDetails.Length > 4)
            {
                // A four-field value leaves NegativeAxis as it was.
                controlActionMapping.NegativeAxis = bool.Parse(controlDetails[4]);
            }

            performedKeyLoad = true;
        }

        // Pending stays true only for a profile that was already pending, is not configured this
        // session, and had no stored entry at all; a single loaded action clears it. Profiles
        // built from the prefab start not pending and stay that way.
        inputDeviceProfile.PendingConfiguration = performedKeyLoad == false 
                                               && inputDeviceProfile.PendingConfiguration == true
                                               && inputDeviceProfile.ConfiguredForSession == false;
    }

    /// <summary>
    /// Configures the input device.
    /// </summary>
    /// <param name="inputDeviceProfile">Input device profile.</param>
    private void ConfigureInputDevice(SFInputDeviceProfile inputDeviceProfile)
	{
        // Returns without any change until Initialize has set _initiliazed.
        if (_initiliazed == false)
            return;

        // Replaces the active device with a new SFInputDevice built from the profile; the profile
        // remains in _inputDevicesProfiles under its name.
        _inputDevice = new SFInputDevice(inputDeviceProfile);

		SFDebug.Log("Activating configuration for game controller : " + _inputDevice.OSJoystickName);

        //If running this method after the Navigator has been initialized, we need to reset the SFGameControlsWindow controls
        SFGameControlsWindow controlMenu = SFNavigationManager.Instance.GetControlsMenu();
        // A controls menu that already exists is reset to its defaults after the device is
        // replaced and before the connection-state event is broadcast.
        if (controlMenu != null)
            controlMenu.SetDefaults();

		SFDebug.Log("Game controller connection state changed.");
        SFEventDelegator.Broadcast(SFEventTypes.GameControllerConnectionStateChanged);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
	{
        //Nothing happens until initialization is complete.
        if (_initiliazed == false)
            return;

		// Polling runs before the device check because it is what selects a device when none
		// exists yet.
		PollForControllers ();

        //Nothing happens until the inputdevice configuration exists.
        if (_inputDevice == null)
			return;

		//Nothing happens until we request a input device configuration change
        SFNavigationManager navigationManager = SFNavigationManager.Instance;
        if (navigationManager == null)
            return;

		SFGameControlsWindow controlMenu = navigationManager.GetControlsMenu() ;
		if (controlMenu == null)
			return;

		// Capture happens only while the menu is waiting for a control assignment and is not
		// already handling an earlier input.
		if (controlMenu.ControlAssignementActive() == false)
			return;
		
		if (controlMenu.ConsumingInput())
			return;

		//Go over the experimental joystick keycodes
		foreach(KeyCode keycode in this._joystickKeyCodes)
		{
			// The first joystick button pressed this frame is passed on as a button with value 1
			// and also reported to the menu as a controller. A button press this frame takes
			// priority over any axis.
			if (Input.GetKeyDown(keycode))
			{
			    SFDebug.Log("Joystick button : " + keycode + " was pressed.");
                controlMenu.ConsumeInput(keycode, null, false, 1f);

			    controlMenu.AddController("Button pressed : " + keycode);
                return;
			}
		}

        //Go over all Axis available to find the right one
        for (int i = 1; i <= 28; i++)
		{
			// Scans Unity axes 1 to 28 by names such as "Joystick Axis 1". These names must be
			// defined in the project's Input settings, because Input.GetAxis throws for unknown
			// axis names.
			string axisDescription = "Joystick Axis " + i;

			float axisValue = Input.GetAxis(axisDescription);

			// An axis the device rejects ends the whole scan for this frame, not just that axis,
			// and leaves _lastInput unchanged.
			if (_inputDevice.IsAxisInputValid(axisDescription, i, axisValue) == false)
				return;

		    // Debounce: while the remembered axis and its current reading are both nonzero, the
		    // frame is ignored; once either is zero, the record is cleared. For example, axis 3
		    // read at 0.9 is assigned, still reads 0.9 next frame and is ignored, then returns to
		    // 0 and is cleared, so a new push assigns it again.
		    if (_lastInput.Axis == axisDescription)
		    {
                if (_lastInput.Value != 0 && axisValue != 0)
                {
                    SFDebug.LogWarning("Axis : " + axisDescription + " still pressed, ignoring....");
                    return;
                }

                _lastInput.Reset();
		    }

			// The axis is passed on with KeyCode 0 as the button and its signed value, and becomes
			// the remembered input.
			if (Math.Abs(axisValue) > _deadzone)
			{
			    _lastInput.Axis = axisDescription;
                _lastInput.Value = axisValue;
					
			    SFDebug.Log("Joystick axis : " + axisDescription + " value : " + axisValue);
				controlMenu.ConsumeInput(0, axisDescription, true, axisValue);
				return;
			}
		}

        // Reached only when no axis was past the deadzone and none was rejected, so the held-axis
        // record is dropped.
        _lastInput.Reset();
    }

    /// <summary>
    /// Raises the GUI event.
    /// </summary>
    private void OnGUI()
	{
        //Nothing happens until initialization is complete.
        if (_initiliazed == false)
            return;

		//Nothing happens until the inputdevice configuration exists.
		if (_inputDevice == null)
			return;

		//Nothing happens if the input device is not the keyboard
        if (_inputDevice.ControllerType != SFControllerType.Keyboard)
			return;

        //Nothing happens until we request a input device configuration change
        SFNavigationManager navigationManager = SFNavigationManager.Instance;
        if (navigationManager == null)
            return;

        SFGameControlsWindow controlMenu = navigationManager.GetControlsMenu();
        if (controlMenu == null)
            return;

        if (controlMenu.ControlAssignementActive() == false)
            return;

        if (controlMenu.ConsumingInput())
            return;

		// Keyboard keys are captured through IMGUI key events rather than Input polling. Any
		// non-None key on a KeyDown event is passed on as a button with value 1, and only while
		// the keyboard is the active device.
		if (Event.current != null && Event.current.type == EventType.KeyDown && Event.current.keyCode != KeyCode.None)
		{
			string keyCode = Event.current.keyCode.ToString();

            SFDebug.Log("Keyboard Pressed : " + keyCode);
            controlMenu.ConsumeInput(Event.current.keyCode, null, false, 1f);
		}
    }
    #endregion

    #region InputManagement

    /// <summary>
	/// Restores the defaults.
	/// </summary>
	/// <returns><c>true</c>, if defaults was restored, <c>false</c> otherwise.</returns>
	public bool RestoreDefaults()
	{
        if (_initiliazed == false)
            return false;

		if (this._inputDevice == null)
			return false;

		SFInputDeviceProfile inputDeviceProfile = null;

		// Defaults come from the prefab configuration whose OSName equals the device's name
		// exactly. A device with no such configuration, such as one named after a joystick, gets
		// the platform's generic configuration under its own name.
		SFControllerConfiguration controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.OSName == this._inputDevice.OSJoystickName);
		if (controllerConfiguration == null)
		{
			SFDebug.LogWarning("There is no default profile for joystick : " + this._inputDevice.OSJoystickName);

			switch (this._runningPlatform)
			{
			    case SFRunningPlatform.Windows:
			    case SFRunningPlatform.Android:
			    case SFRunningPlatform.AndroidTV:
				    inputDeviceProfile = CreateInputDeviceProfile (this._inputDevice.OSJoystickName, SFControllerType.GenericController);
				    break;
			    case SFRunningPlatform.iOS:
			    case SFRunningPlatform.Mac:
				    inputDeviceProfile = CreateInputDeviceProfile (this._inputDevice.OSJoystickName, SFControllerType.MFIGameControllerIos);
				    break;
			    default:
			        break;
			}
        }
		else
		{
			inputDeviceProfile = CreateInputDeviceProfile(controllerConfiguration);
		}

		//Reconfigure the overall device
		ConfigureInputDevice (inputDeviceProfile);
		// Replacing the stored profile means later polls reuse the defaults; the save that follows
		// overwrites the stored mappings and marks the device configured.
		_inputDevicesProfiles[inputDeviceProfile.OSJoystickName] = inputDeviceProfile;

		//Save the input device configuration
		SaveInputDeviceProfile ();

		return true;
	}

	/// <summary>
	/// Determines whether the controls configuration dialog should be shown.
	/// </summary>
	public bool ShowControlsConfigurationDialog()
	{
		if (!HasValidInputDevice())
			return false;

		// True only for a generated profile that had no saved mappings and has not been saved this
		// session; StartAutoAssignment uses the same test.
		return this._inputDevice.PendingConfiguration && !this._inputDevice.ConfiguredForSession;
	}

	/// <summary>
	/// Determines whether the automatic control assignment should start.
	/// </summary>
	public bool StartAutoAssignment()
	{
		if (!HasValidInputDevice())
			return false;

		return this._inputDevice.PendingConfiguration && !this._inputDevice.ConfiguredForSession;
	}

	/// <summary>
	/// Determines whether this is a standalone build.
	/// </summary>
	public bool IsStandAloneBuild()
	{
		return this._runningPlatform == SFRunningPlatform.Windows || this._runningPlatform == SFRunningPlatform.Mac;
	}

	/// <summary>
	/// Determines whether a usable input device is configured.
	/// </summary>
	public bool HasValidInputDevice()
	{
		if (_initiliazed == false)
			return false;

		if (this._inputDevice == null)
			return false;

		// The placeholder profile that PollForControllers sets when no joystick is found has type
		// None, so it counts as no device.
		if (this._inputDevice.ControllerType == SFControllerType.None)
			return false;

		return true;
	}

	/// <summary>
	/// Applies the pending mapping updates and saves them, or restores the defaults if they could not be applied.
	/// </summary>
	public void UpdateMappings(Dictionary<SFControlGameAction, SFControlMapping> pendingUpdates)
	{
		if (_initiliazed == false)
			return;

		if (this._inputDevice == null)
			return;

		// The device decides whether the updates apply. On failure, RestoreDefaults rebuilds the
		// device from its default profile and saves that instead.
		bool updated = this._inputDevice.UpdateMappings(pendingUpdates);
		if (!updated)
		{
			RestoreDefaults();
			return;
		}

		SaveInputDeviceProfile();
	}

	/// <summary>
    /// Saves the input device profile.
    /// </summary>
    private void SaveInputDeviceProfile()
	{
        if (_inputDevice == null)
            return;

		// Writes one entry per action under "OSJoystickName:Action", in the five-field form
		// LoadInputDeviceProfilePersistence reads. A null axis name is written as an empty field,
		// and booleans as "True" or "False".
		foreach (var controlMap in this._inputDevice.GameActionMappings.Values)
		{
			var key = controlMap.ControlActionType;

		    KeyValueStorage.SetValue(
                (this._inputDevice.OSJoystickName + ":" + key.ToString()),
                controlMap.KeyCodeButton + ":" + controlMap.KeyCodeAxis + ":" + controlMap.IsAxis + ":" + controlMap.IsInverted + ":" + controlMap.NegativeAxis
            );
		}

	    // These flags are what ShowControlsConfigurationDialog and StartAutoAssignment test, so
	    // both return false after a save.
	    this._inputDevice.PendingConfiguration = false;
	    this._inputDevice.ConfiguredForSession = true;
	}

	#endregion

	#region Query Actions

	/// <summary>
	/// Returns the device's value for the action, or 0 before initialization or when there is no
	/// device.
	/// </summary>
	public float ExecuteAction(SFControlGameAction actionType, bool navigationScreen = true, SFNavigationOrientation orientation = SFNavigationOrientation.None)
	{
        if (_initiliazed == false)
            return 0;

	    if (this._inputDevice == null)
			return 0;

	    float value = this._inputDevice.ExecuteAction(actionType, navigationScreen, orientation:orientation);
		if (value != 0)
			return value;

		return 0;
	}

	public string GetKeyCode(SFControlGameAction controlActionType)
	{
        if (_initiliazed == false)
            return string.Empty;

        if (this._inputDevice == null)
			return string.Empty;

		if (this._inputDevice.GameActionMappings == null)
			return string.Empty;

		SFControlMapping controlMapping;
		this._inputDevice.GameActionMappings.TryGetValue (controlActionType, out controlMapping);
		if (controlMapping == null)
			return string.Empty;

		// Axis mappings report their Unity axis name and button mappings report their KeyCode
		// name, such as "JoystickButton0"; an action with no mapping gives an empty string.
		return controlMapping.IsAxis ? controlMapping.KeyCodeAxis : controlMapping.KeyCodeButton.ToString();
	}

	/// <summary>
	/// Gets the key code controller button image.
	/// </summary>
	/// <returns>The key code controller button image.</returns>
	/// <param name="keyCode">Key code.</param>
	public Sprite[] GetKeyCodeControllerButtonImage(string keyCode, bool isAxis, bool isNegativeDirection)
	{
        if (_initiliazed == false)
            return null;

        if (keyCode == null)
			return null;

		if (this._inputDevice == null)
			return null;

		// Sprites come only from a prefab configuration whose OSName equals the device name
		// exactly, so a generated profile named after a joystick finds none unless the names
		// happen to match.
		var controllerConfiguration = _defaultControllersConfiguration.FirstOrDefault(x => x.OSName == this._inputDevice.OSJoystickName);
		if (controllerConfiguration == null || controllerConfiguration.InputDeviceControlProfile == null)
			return null;

		var inputDeviceControlProfileList = controllerConfiguration.InputDeviceControlProfile;
		// For a button, the first entry with matching text decides, returning only its control
		// sprite. For an axis, the entry's NegativeInput must also match the requested direction;
		// a match returns the control sprite followed by the input-source sprite, and entries for
		// the other direction are passed over.
		foreach (var inputDeviceControlProfile in inputDeviceControlProfileList)
		{
			if (inputDeviceControlProfile.ControlButtonText != keyCode)
				continue;
			
			if (!isAxis) 
			{
				return new Sprite[] { inputDeviceControlProfile.ControlSprite };
			}     
            else if (isNegativeDirection)
			{
				if (inputDeviceControlProfile.NegativeInput)
					return new Sprite[] { inputDeviceControlProfile.ControlSprite, inputDeviceControlProfile.InputSourceSprite };
			}
			else if (!inputDeviceControlProfile.NegativeInput)
			{
				return new Sprite[]{inputDeviceControlProfile.ControlSprite, inputDeviceControlProfile.InputSourceSprite};
			}
		}

		return null;
	}

	public SFControlMapping GetControlMapping(SFControlGameAction controlActionType)
	{
        if (_initiliazed == false)
            return null;

        if (this._inputDevice == null)
			return null;

		if (this._inputDevice.GameActionMappings == null)
			return null;
		
		SFControlMapping controlMapping;
		// When the action has no mapping, TryGetValue leaves the out value null, so null is
		// returned.
		this._inputDevice.GameActionMappings.TryGetValue (controlActionType, out controlMapping);

		return controlMapping;
	}

	public SFControlMapping GetControlMapping(string keyCode)
	{
        if (_initiliazed == false)
            return null;
		   
        if (this._inputDevice == null)
			return null;

		if (this._inputDevice.GameActionMappings == null)
			return null;

		// Picks the first mapping, in dictionary order, whose axis name or button name equals
		// keyCode. No match gives the default pair, whose Value is null.
		var keyvalue = this._inputDevice.GameActionMappings.FirstOrDefault(x => x.Value.KeyCodeAxis == keyCode || x.Value.KeyCodeButton.ToString() == keyCode);
		return keyvalue.Value;
	}

	#endregion

	#region OPT

	/// <summary>
	/// Next real time at which PollForControllers does work. The time advances by _checkDelay from
	/// its previous value, not from the current time, so a first poll at 10 s keeps running on
	/// later frames until the schedule reaches 10 s.
	/// </summary>
	private float 	_nextCheckTime = 0f;
	private float 	_checkDelay    = 0.5f;

	/// <summary>
	/// Detects joysticks attached or detached since the last poll. When the set changes, it picks
	/// the active device: the first attached joystick whose name contains a known profile key;
	/// otherwise a generated profile for the first joystick; otherwise, with no joystick, the
	/// keyboard on standalone platforms or a None placeholder.
	/// </summary>
	public void PollForControllers()
	{
		//Only check every offset OPT
		if (Time.realtimeSinceStartup < _nextCheckTime)
		{
			return;
		}
		_nextCheckTime += _checkDelay;

		bool refreshRequired = false;
		List<string> queueToRemove = new List<string>();

		string[] JoystickNames = Input.GetJoystickNames();
		if (JoystickNames != null && JoystickNames.Length > 0)
		{
			foreach (string joystickName in JoystickNames) 
			{
				//Ignore empty keys
				if (!string.IsNullOrEmpty (joystickName.Trim())) {

					// Webcam and mtk-tpd entries, matched case-insensitively anywhere in the name,
					// are never counted as controllers.
					if (joystickName.IndexOf ("webcam", System.StringComparison.OrdinalIgnoreCase) != -1) {
						continue;
					}
                    if (joystickName.IndexOf("mtk-tpd", System.StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        continue;
                    }

                    //Already handled
                    if (_connectedControllers.Contains (joystickName))
						continue;

					_connectedControllers.Add (joystickName);
					refreshRequired = true;

					SFDebug.Log ("Controller : " + joystickName + " has been attached.");
				}
			}
		}


		// Removals are queued and applied after this loop, because removing from a List while
		// enumerating it throws InvalidOperationException.
		foreach (string joystickName in _connectedControllers) 
		{
			//Controller remains active
			if (JoystickNames.Contains (joystickName))
				continue;

			//We need to remove this controller from all internal caches
			queueToRemove.Add (joystickName);

			refreshRequired = true;

			SFDebug.Log ("Controller : " + joystickName + " has been dettached.");
		}

		//Remove all dettached controllers
		foreach (string joystickName in queueToRemove) 
		{
			_connectedControllers.Remove (joystickName);
		}
		

		//If there are no controllers attached, and our input device is not already on keyboard, configure it
		if (_connectedControllers.Any() == false) 
		{
			// With no joystick left, standalone platforms switch to the keyboard and stop here. If
			// the keyboard is already active, the break falls through to the checks below.
			switch (this._runningPlatform) 
			{
				//Keyboard is the default input for standalone builds
				case SFRunningPlatform.Windows:
				case SFRunningPlatform.Mac:
					if (this._inputDevice != null && this._inputDevice.ControllerType == SFControllerType.Keyboard)
						break;
					var inputDeviceProfile = _inputDevicesProfiles.FirstOrDefault(x => x.Value.ControllerType == SFControllerType.Keyboard);
					ConfigureInputDevice (inputDeviceProfile.Value);
					return;
                default:
                        break;
			}
		}

		if (refreshRequired == false)
			return;

		//Lets check all of our profiles
		foreach (string joystickName in this._connectedControllers) 
		{
			SFDebug.Log ("Checking for : " + joystickName);
			//Find a profile that has our joystick name as a key.
			var profileEntry = _inputDevicesProfiles.FirstOrDefault(x => joystickName.IndexOf (x.Key, System.StringComparison.CurrentCultureIgnoreCase) != -1);
			var profile = profileEntry.Value;
			if (profile == null) 
			{
				//We have not found a profile for this controller... we will use the default controller for the OS
				continue;
			}

			//We found a profile, lets trigger a controller configuration change
			SFGameControlsWindow controlWindow = SFNavigationManager.Instance.GetControlsMenu();
			if (controlWindow != null)
				controlWindow.AddController (joystickName.Trim ());
			
			// Only the first connected joystick that has a profile becomes the device, since the
			// loop returns right after configuring it.
			ConfigureInputDevice (profile);

			return;
		}

        //Instead of using a default input profile we now generate a new profile for this joystick
        SFInputDeviceProfile noControllerProfile = new SFInputDeviceProfile()
		{
			ControllerType = SFControllerType.None,
			DisplayName = "NONE",
			GameActionMappings = null,
			OSJoystickName = "NONE",
			PendingConfiguration = false,
			PlatformCompatibility = new SFRunningPlatform[1]	
		};
		  
		// When no joystick matched, the first connected one, in attach order, gets a generic
		// profile for the platform, overlaid with its saved mappings, made active and stored under
		// its full name, so the next refresh finds it by the substring match above. With no
		// joystick at all, the placeholder of type None with no mappings becomes the device.
		if (_connectedControllers.Any())
        {
            string joystickName = _connectedControllers[0];
            SFInputDeviceProfile newProfile;

            switch (this._runningPlatform)
            {
                case SFRunningPlatform.Windows:
                case SFRunningPlatform.Android:
                case SFRunningPlatform.AndroidTV:
                    newProfile = CreateInputDeviceProfile (joystickName, SFControllerType.GenericController);
                    LoadInputDeviceProfilePersistence (newProfile);
                    ConfigureInputDevice (newProfile);
                    _inputDevicesProfiles[joystickName] = newProfile;
                    SFDebug.Log("Adding new profile for joystick : " + joystickName + " using the default profile from : " + SFControllerType.GenericController);
                    break;
                case SFRunningPlatform.iOS:
                case SFRunningPlatform.Mac:
                    newProfile = CreateInputDeviceProfile (joystickName, SFControllerType.MFIGameControllerIos);
                    LoadInputDeviceProfilePersistence (newProfile);
                    ConfigureInputDevice (newProfile);
                    _inputDevicesProfiles[joystickName] = newProfile;
                    SFDebug.Log("Adding new profile for joystick : " + joystickName + " using the default profile from : " + SFControllerType.MFIGameControllerIos);
                    break;
                default:
                        break;
            }
        }
        else
        {
            ConfigureInputDevice(noControllerProfile);
        }
    }

    /// <summary>
    /// Determines whether this instance is android tv.
    /// </summary>
    /// <returns><c>true</c> if this instance is android tv; otherwise, <c>false</c>.</returns>
    public bool isAndroidTv()
	{
        // Always returns false; no platform check is made.
        return false;
    }

	#endregion
}
