/*
 * Runs the title screen. It sets up the menu buttons, plays the music theme and registers with the
 * game server. It switches language-specific button images when the language changes and opens the
 * controller window when the input manager asks for it. Play sends a returning player to the map
 * with a fade, and sends a first-time player to the intro scene. The other buttons load the editor
 * or credits scenes, quit, or trigger cloud save and load.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Soomla;
using System.Collections.Generic;
using System.Linq;
using LocalizationEditor;

public class SFStartScreen : MonoBehaviour {

	public SFGooLevelLoader GooLevelLoader;
	public SFMapScreen MapScreen;

	public SFTheButton PlayButton;
	public SFTheButton EditorButton;
	public SFTheButton ExitButton;
	public SFTheButton OptionsButton;
	public SFTheButton CreditsButton;

	public GameObject OptionsMenu;

	public SFGameControlsWindow ControlsMenuWindow;

	public SFScreenFader ScreenFader;

	public Material LogoParticlesMat;
	public float LogoPartsAlpha = 1f;

	public Button AchievementsButton;
	public Button LeaderboardsButton;

	public GameObject CloudSyncDialog;
	[HideInInspector] public UnityAction OnFadeOutStarted;
	public UnityAction OnFadeOutEnded;

	// localization

	private List<Image> _localizationImages = new List<Image>();

	private static UnityAction lr;

	// functions

	void OnLevelWasLoaded() {
		// Theme 1 is used when arriving to show the map and theme 0 otherwise; the flag is cleared
		// so later loads start on this screen.
		SFSingleton<SFMusicThemeManager>.Instance.StartPlaying (SFGooGlobals.ShowMapScreen ? 1 : 0);
		if (SFGooGlobals.ShowMapScreen)	{
			SFGooGlobals.ShowMapScreen = false;
			FadeOut();
		}
	}

	void Start () {
		SFGooSaveGame.CloudSyncDialogPrefab = CloudSyncDialog;

		SFSkinManager sm = SFSingleton<SFSkinManager>.Instance;

		// Achievement and leaderboard buttons are made non-interactive and then hidden, so they
		// stay unavailable on this screen.
		if (AchievementsButton != null)	{ AchievementsButton.interactable = false; }
		if (LeaderboardsButton != null)	{ LeaderboardsButton.interactable = false; }

		MapScreen.SetupSoomlaWorld ();

		if(AchievementsButton != null)  { AchievementsButton.gameObject.SetActive(false); }
		if (LeaderboardsButton != null) { LeaderboardsButton.gameObject.SetActive(false);}

        // Sets the credentials on the shared server instance before sending its registration
        // request.
        SFCyvaFenServer.GetInstance().GameId = "YOUR_GAME_ID";
        SFCyvaFenServer.GetInstance().GameKey = "YOUR_GAME_KEY";
        SFCyvaFenServer.GetInstance().SendRegistrationRequest();

		PlayButton.OnClickAction = OnPlayButtonClicked;
		EditorButton.OnClickAction = OnEditorButtonClicked;
		ExitButton.OnClickAction = OnExitButtonClicked;

		// Children of the options and credits buttons whose names contain a dash are the language
		// variants switched by OnLanguageChange. Inactive children are included so hidden variants
		// are found too.
		Image[] locimages = OptionsButton.GetComponentsInChildren <Image> (true);
		if (locimages != null && locimages.Length > 0) {
			for (int i=0; i<locimages.Length; ++i)
			{
				Image img = locimages [i];

				if (img.name.Contains("-") ) {
					_localizationImages.Add (img);
				}
			}
		}

		locimages = CreditsButton.GetComponentsInChildren <Image> (true);
		if (locimages != null && locimages.Length > 0) {
			for (int i=0; i<locimages.Length; ++i)
			{
				Image img = locimages [i];

				if (img.name.Contains("-") ) {
					_localizationImages.Add (img);
				}
			}
		}
		// OnEnable runs before Start while the list is still empty, so the language is applied
		// again once the list is filled.
		OnLanguageChange();
	}

	void OnEnable() {
		OnLanguageChange ();
		RegisterForLEEvents ();

		// Checks the controller state once now, then again on every connection change until
		// disabled.
		OnGameControllerStateUpdated ();
		SFEventDelegator.AddListener(SFEventTypes.GameControllerConnectionStateChanged, OnGameControllerStateUpdated);
	}

	void OnDisable() {
		UnRegisterForLEEvents ();
		SFEventDelegator.RemoveListener(SFEventTypes.GameControllerConnectionStateChanged, OnGameControllerStateUpdated);
	}

	void OnGameControllerStateUpdated ()
	{
		SFInputManager inputManager = SFInputManager.Instance;
		if (inputManager == null)
			return;

		// The window opens only when an input manager exists, it asks for the configuration
		// dialog, and a window is assigned.
		if (!inputManager.ShowControlsConfigurationDialog ())
			return;

		if (ControlsMenuWindow == null)
			return;

        ControlsMenuWindow.AddController("IS ANDROID TV          : " + inputManager.isAndroidTv());
        ControlsMenuWindow.AddController("PENDING CONFIGURATION  : " + inputManager.GetInputDevice().PendingConfiguration);
        ControlsMenuWindow.AddController("CONFIGURED FOR SESSION : " + inputManager.GetInputDevice().ConfiguredForSession);

		ControlsMenuWindow.Activate (inputManager.StartAutoAssignment(), null);
	}

	private void RegisterForLEEvents() {
		LEManager.OnLanguageChanged += OnLanguageChange;
	}
	
	private void UnRegisterForLEEvents() {
		LEManager.OnLanguageChanged -= OnLanguageChange;
	}
	
	void OnLanguageChange() {
		string lang = LEManager.CurrentLocSet;

		int count = _localizationImages.Count();

		for (int i=0; i<count; ++i)
		{
			Image img = _localizationImages [i];
			// Only variants whose name contains the current set stay active. With set "en", an
			// image named "Credits-en" is shown and "Credits-de" is hidden.
			img.gameObject.SetActive (img.name.Contains (lang));
		}
	}

	/// <summary>
	/// OnFadeOutStarted fires first and the screen fades out over 0.2 s. This screen is then hidden
	/// and the map shown, and a 3 s fade-in ends with OnFadeOutEnded.
	/// </summary>
	public void FadeOut() {
		if (OnFadeOutStarted != null) {
			SFDebug.Log ("Fadeout started");
			OnFadeOutStarted();
		}
		SFScreenFader.GetInstance ().FadeOut (0.2f, 
		                                      delegate {
			                                      	gameObject.SetActive(false);
					MapScreen.gameObject.SetActive(true);
					SFScreenFader.GetInstance ().FadeIn (3f, delegate {
						if (OnFadeOutEnded != null) {
							SFDebug.Log ("Fadeout ended");
							OnFadeOutEnded();
						}
					});
				});
	}

	public void Update () {
	}

	public void OnExitButtonClicked () {
		Application.Quit ();
	}

	public void OnPlayButtonClicked () {
		// The assigned fader is activated only when no fader instance is registered yet.
		if (SFScreenFader.GetInstance () == null) {
			ScreenFader.gameObject.SetActive (true);
		}
		// A missing or unparsable value leaves playedBefore false and counts as a first play.
		string secondStart = KeyValueStorage.GetValue ("secondPlay");
		bool playedBefore = false;

		bool.TryParse (secondStart, out playedBefore);
		// A returning player goes to the map after 0.1 s with theme 1. A first play instead stores
		// the flag, starts at level 1 and loads the intro scene.
		if (playedBefore) {
			SFTimerManager.GetInstance ().AddTimer (1f / 10f, FadeOut, true, string.Empty);
			SFSingleton<SFMusicThemeManager>.Instance.StartPlaying (1);
			return;
		}

		KeyValueStorage.SetValue ("secondPlay", bool.TrueString);
		SFGooGlobals.LevelIndex = 1;

		MapScreen.SetupSoomlaWorld();
		Application.LoadLevel("intro");

	}
	
	void OnEditorButtonClicked()	{
		// After 0.05 s, the editor scene is loaded through the level loader when one exists,
		// otherwise directly by scene name.
		SFTimerManager.GetInstance ().AddTimer (1f / 20f, delegate {
			SFGooLevelLoader loader = SFGooLevelLoader.GetInstance ();
			if (loader != null) {
				loader.LoadLevel ("editor");	
			} else {
				UnityEngine.SceneManagement.SceneManager.LoadScene ("editor");
			}
		}, true, string.Empty);
	}

	public void OnOptionsMenuButtonClicked () {
		OptionsMenu.SetActive (true);
	}

	public void OnCreditsMenuButtonClicked () {
		SFGooGlobals.SkipCutScene = true;
		Application.LoadLevel ("credits");
		SFSingleton<SFMusicThemeManager>.Instance.PlayCreditsTheme ();
	}

	public void OnAchievementsButtonClicked () {
		if (SFPlatformAchievementsManager.GetInstance () != null) {
			SFPlatformAchievementsManager.GetInstance().ShowAchievementsPage ();
		}
	}

	public void OnLeaderBoardsButtonClicked () {
		if (SFPlatformAchievementsManager.GetInstance () != null) {
			SFPlatformAchievementsManager.GetInstance().ShowLeaderboardsPage ();
		}
	}
	
	public void OnSaveButttonClicked () {
		SFGooSaveGame.PerformCloudSave ();
	}
	
	public void OnLoadButtonClicked () {
		SFGooSaveGame.PerformCloudLoad ();
	}
}
