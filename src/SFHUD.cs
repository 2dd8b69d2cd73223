/*
 * Runs the in-level HUD. Start wires four on-screen buttons into an SFControlsHandler, starts the
 * level's level-up record and reads the time-trial limit. Update then drives the level timer, the
 * time-trial countdown, the collectible counter and the pause toggle. Pause and resume ease
 * Time.timeScale through SFTimerManager animators. PauseMenuAnimationIsPlaying keeps a second
 * transition from starting while one is running. ShowFinishMenu runs once, guarded by _finished:
 * it writes completion flags to PlayerPrefs, sets level scores and achievements, then spawns the
 * end-level object and points its buttons back at this HUD. Controller and boss listeners are
 * added in OnEnable and removed in OnDisable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LocalizationEditor;
using Soomla.Levelup;

public class SFHUD : MonoBehaviour 
{
	/// <summary>
	/// These slot counts are static, so every HUD shares them. Unity does not serialize statics, so
	/// they never reach the inspector either way.
	/// </summary>
	[HideInInspector]
	public static int InitialHealthSlots = 3;
	[HideInInspector]
	public static int MaxHealthSlots = 6;
	[HideInInspector]
	public static int CurrentMaxHealthSlots = 3;
	
	public Button LeftButton;
	public Button RightButton;
	public Button JumpButton;
	public Button SmashButton;
	public Button CrouchButton;
	public SFVirtualPad VirtualPadRight;
	public SFVirtualPad VirtualPadLeft;

	[HideInInspector]
	public SFControlsHandler ButtonHandler = null;

	public Text LevelNameText;
	public Text JumpText;
	public GameObject CollectiblesGameObject;
	public GameObject TimeCountDownObject;
	public Text TimeText;
	public Text CollectibleText;
	public GameObject PauseMenu = null;
	public GameObject FinishMenu = null;
	public Text FinalCollectiblesText;
	public Text DeathCountText;
	public Text FinalTimeText;
	public Font PreloadFont;
	public Image[] Hearts;
	public Sprite HeartOff;
	public Sprite HeartOn;
	public bool Paused = false;
	public Animator anim;

	[HideInInspector]
	public int collectible_text = 0;
	SFGoo goo;
	
	/// <summary>
	/// The Time.time of the latest pickup. The collectible panel ends 5 seconds after the last one.
	/// </summary>
	float collect_time = 0;
	/// <summary>
	/// True while the collectible panel animation is showing. It keeps the opening "collectible"
	/// trigger from firing again for each pickup in a streak.
	/// </summary>
	bool collecting = false;

	[HideInInspector]
	public bool show_hearts = false;

	[HideInInspector]
	public float hearts_time;

	public Transform end_level;

	public SFHealthBar HealthBar;
	/// <summary>
	/// Records that UpdateHealthBarActiveState hid a visible boss bar. Showing the HUD again then
	/// restores only a bar that was visible before.
	/// </summary>
	private bool _healthBarWasActive = false;
	/// <summary>
	/// Latched by Update the first time the countdown goes below zero.
	/// </summary>
	private bool _runOutOfTime = false;

	/// <summary>
	/// Blocks pause and resume while a transition runs. Pausing clears it when the time-scale fade
	/// ends, and resuming clears it in its 1-second timer.
	/// </summary>
	private bool PauseMenuAnimationIsPlaying = false;

	private Button[] buttons;

	// Controls stuff
	public SFGameControlsWindow ControlsMenuWindow;
	public GameObject PauseImage;
	public GameObject ControllerGameObject;
	public Image ControllerImage;
	public Image DisconnectImage;

	/// <summary>
	/// Makes ShowFinishMenu run once, for example when time runs out and the level end is also
	/// reached.
	/// </summary>
	private bool _finished = false;

	/// <summary>
	/// Builds the input handler, shows the panel for the current play mode and starts the level
	/// record.
	/// </summary>
	void Start ()
	{
		buttons = PauseMenu.GetComponentsInChildren<Button>();

		Canvas canvas = GetComponent<Canvas>();
		
		// The button array and the state array are parallel: state i configures button i.
		// CrouchButton is not passed in.
		ButtonHandler = new SFControlsHandler(canvas.worldCamera,
		                                      new Button[] { 
			LeftButton,
			RightButton,
			JumpButton,
			SmashButton},
		                                      new SFControlState[] { new SFControlState {
				ControlActionType = SFControlGameAction.MoveLeft,
				AllowSlideFromOutside = true,
				IsLockable = true
			}, 
				new SFControlState {
				ControlActionType = SFControlGameAction.MoveRight,
				AllowSlideFromOutside = true,
				IsLockable = true
			}, 
				new SFControlState {
				ControlActionType = SFControlGameAction.JumpConfirm,
				AllowSlideFromOutside = true,
				IsLockable = true
			}, 
				new SFControlState {
				ControlActionType = SFControlGameAction.Smash,
				AllowSlideFromOutside = true,
				IsLockable = true
			}
		}
		                                      );
		
		
		// Non-normal modes hide the collectible panel. The block further down re-enables it only
		// in Normal mode.
		if (SFGooGlobals.GooPlayMode != SFGooPlayMode.Normal) {
			CollectiblesGameObject.SetActive(false);
		}
			
		// With no initial world, the level is not started and SFGooGlobals.TimeTrialTime keeps
		// whatever value it already held.
		if(SoomlaLevelUp.InitialWorld != null) {
			// IDs are built from the level index, so index 3 gives "Level3". Missions and scores
			// use the same pattern.
			Level level = SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			if(level != null) {
				SFDebug.Log("Starting level : "+level.Name);
				level.Start();
				
				Mission mission = SoomlaLevelUp.GetMission("TimeTrialMission" + SFGooGlobals.LevelIndex);
				SFDebug.Log("hudcanvas start get time trial mission. mission="+mission);
				if(mission != null) {
					// The gate is cast to RecordGate. Its DesiredRecord becomes the countdown
					// length, in seconds, that Update subtracts from.
					RecordGate gate = (RecordGate)mission.Gate;
					SFGooGlobals.TimeTrialTime = (float)gate.DesiredRecord;
					SFDebug.Log("hucanvas start timetrialtime="+SFGooGlobals.TimeTrialTime);
				}
			}
			
		}
		if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal && CollectiblesGameObject != null) {
			CollectiblesGameObject.SetActive(true);
		} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial && TimeCountDownObject != null) {
			TimeCountDownObject.SetActive(true);
		}
			
		// Cached once. Update, pause and finish all read the goo's collectible counts through it.
		goo = SFGooGlobals.FindGoo();

		// With useParameter false, the first argument is ignored and visibility comes from the
		// input device currently attached.
		SetOnScreenControlsVisibilityState(false, false);
	}

	/// <summary>
	/// Listener for controller connection changes. It recomputes the attached state, may open the
	/// controls configuration window, toggles the on-screen controls and fades the controller
	/// indicator.
	/// </summary>
	private void SetOnScreenControlsState()
	{
		SFInputManager inputManager = SFSingleton<SFInputManager>.Instance;
		if (inputManager == null)
		{
			return;
		}

		var inputDevice = inputManager.GetInputDevice();
		// A keyboard counts as no controller, so keyboard players on phone builds still get
		// on-screen buttons.
		bool controllerAttached = (inputDevice != null &&
		                           inputDevice.ControllerType != SFControllerType.None &&
		                           inputDevice.ControllerType != SFControllerType.Keyboard);
		// this should only affect showing on-screen buttons if it is a phone build
		bool showOnScreenGameButtons = !controllerAttached && !inputManager.IsStandAloneBuild() && !inputManager.isAndroidTv();

		if (inputManager.ShowControlsConfigurationDialog())
		{
			// disable following
			if (Paused == true) {
				// OnResumeButtonClicked returns early while a pause transition is still playing;
				// in that case the game stays paused under the controls window.
				OnResumeButtonClicked();
			}
			// Marks the menu as open before the window appears. The window's close callback
			// reverses it with false.
			OnControlsMenuStateChanged(true);
			
			if(ControlsMenuWindow != null)
				ControlsMenuWindow.Activate(inputManager.StartAutoAssignment(), () => OnControlsMenuStateChanged(false));
		}

		SetOnScreenControlsVisibilityState(showOnScreenGameButtons, true);

		// True only when the indicator's active state disagrees with the attached state. For
		// example, the indicator is shown but the controller has just been unplugged.
		bool animateControllerState = ((ControllerGameObject.active && !controllerAttached) ||
		                              (!ControllerGameObject.active && controllerAttached));
		if (!animateControllerState)
		{
			return;
		}
		
		SFTimerManager timers = SFTimerManager.GetInstance();
		if (timers != null)
		{
			if (controllerAttached)
			{
				// On connect the indicator is shown before the fade. On disconnect it is hidden
				// only in the completion callback after the fade.
				ControllerGameObject.SetActive(true);
			}
			
			const float transitionDuration = 2.0f; // in seconds
			Color controllerColor = ControllerImage.color;
			// The disconnect image is shown only for a disconnect, so it fades together with the
			// controller image.
			DisconnectImage.enabled = !controllerAttached;
			
			// Fades alpha from 1 to 0 over 2 seconds. Both images take their RGB from the
			// controller image's starting color, so the disconnect image is tinted with it too.
			timers.AddAnimator(1.0f,
			                   0.0f,
			                   transitionDuration,
			                   delegate(float value) {
				ControllerImage.color = new Color(controllerColor.r, controllerColor.g, controllerColor.b, value);
				DisconnectImage.color = new Color(controllerColor.r, controllerColor.g, controllerColor.b, value);
			},
		                   false,
		                   0.0f,
		                   "controllerStateChangedTimer",
		                   true,
		                   () => 
			               {
							if(!controllerAttached)
				               ControllerGameObject.SetActive(false);
			               });
		}
	}

	/// <summary>
	/// Applies one visibility flag to the tutorials, the four button images, the left virtual pad
	/// and the pause image.
	/// </summary>
	private void SetOnScreenControlsVisibilityState(bool showOnScreenButtons, bool useParameter)
	{
		if (!useParameter)
		{
			SFInputManager inputManager = SFSingleton<SFInputManager>.Instance;
			if (inputManager == null)
			{
				return;
			}
			
			var inputDevice = inputManager.GetInputDevice();
			bool controllerAttached = (inputDevice != null &&
			                           inputDevice.ControllerType != SFControllerType.None &&
			                           inputDevice.ControllerType != SFControllerType.Keyboard);
			// this should only affect showing on-screen buttons if it is a phone build
			showOnScreenButtons = !controllerAttached && !inputManager.IsStandAloneBuild() && !inputManager.isAndroidTv();
		}
			
		// Objects tagged Tutorial follow the same visibility as the buttons.
		GameObject[] goTutorials = GameObject.FindGameObjectsWithTag("Tutorial");
		if (goTutorials != null)
		{
			foreach (GameObject go in goTutorials)	
			{
				go.SetActive(showOnScreenButtons);
			}
		}

		// Passing true lets GetComponentInChildren return an Image on an inactive child. Only the
		// Image is toggled; the button GameObjects keep their state.
		Image jumpButtonImage = JumpButton.GetComponentInChildren<Image>(true);
		jumpButtonImage.enabled = showOnScreenButtons;

		Image leftButtonImage = LeftButton.GetComponentInChildren<Image>(true);
		leftButtonImage.enabled = showOnScreenButtons;

		Image rightButtonImage = RightButton.GetComponentInChildren<Image>(true);
		rightButtonImage.enabled = showOnScreenButtons;

		Image smashButtonImage = SmashButton.GetComponentInChildren<Image>(true);
		smashButtonImage.enabled = showOnScreenButtons;

		// Only the left pad is toggled here. VirtualPadRight is left as it is.
		VirtualPadLeft.gameObject.SetActive(showOnScreenButtons);
		
		PauseImage.SetActive(showOnScreenButtons);
	}

	/// <summary>
	/// True menuOpen (the controls menu is open) cuts touch input
	/// and hit-testing, lowers the music and broadcasts the game as paused.
	/// </summary>
	private void OnControlsMenuStateChanged(bool menuOpen)
	{
		// turn off on-screen controls as appropriate
		ButtonHandler.SetIgnoreInputState(menuOpen);
		// Both touch sources ignore input while the menu is open, and they are restored when it
		// closes.
		VirtualPadLeft.SetIgnoreInputState(menuOpen);

		// Hides the boss bar on open and restores it on close, after the 0.3-second delay in
		// UpdateHealthBarActiveState.
		UpdateHealthBarActiveState(!menuOpen);

		// make sure all on-screen controls are not hit-tested when a controller is attached
		CanvasGroup group = GetComponent<CanvasGroup>();
		// With both flags off, nothing on the HUD canvas can be clicked or hit by raycasts while
		// the menu is open.
		group.interactable = !menuOpen;
		group.blocksRaycasts = !menuOpen;

		if (!menuOpen)
			SFSingleton<SFMusicThemeManager>.Instance.RaiseVolume();
		else
			SFSingleton<SFMusicThemeManager>.Instance.LowerVolume();

		// notify all interested parties that the game state has changed
		SFEventDelegator.Broadcast<bool>(SFEventTypes.OnGameStateChanged, menuOpen);
	}

	void Update ()
	{
		// While the controls window is open, the whole frame is skipped: no pause toggle, no timer
		// text and no collectible updates.
		if (ControlsMenuWindow.IsWindowVisible () == true) 
		{
			return;
		}

		SFInputManager inputManager = SFSingleton<SFInputManager>.Instance;
		// A non-zero result means the game-state action fired this frame. It toggles between pause
		// and resume.
		if (inputManager.ExecuteAction(SFControlGameAction.ChangeGameState, true, SFNavigationOrientation.Horizontal) != 0)
		{
			if (!Paused)
			{
				OnPauseButtonClicked();
			}
			else
			{
				OnResumeButtonClicked();
			}
		}

		// Time.time advances with Time.timeScale, so the level clock stops once a pause has eased
		// the scale to 0.
		float levelTime = Time.time - SFGooGlobals.LevelStartTime;
		if (TimeCountDownObject != null && TimeCountDownObject.activeSelf) {
			// For example, a 60-second limit with 45.5 seconds elapsed leaves 14.5 seconds.
			float remainingTime = SFGooGlobals.TimeTrialTime - levelTime;
			if(remainingTime < 0) {
				// The flag makes the out-of-time finish fire once, even though Update keeps
				// running and remainingTime stays below zero every frame after that.
				if(!_runOutOfTime) {
					SFDebug.Log("hudcanvas time trial run out of time deltatime="+levelTime+" timetrialtime="+SFGooGlobals.TimeTrialTime);
					_runOutOfTime = true;
					ShowFinishMenu(true);
				}
				// Clamped so the countdown shows zero instead of a negative time.
				remainingTime = 0;
			}
			Text countDownText = TimeCountDownObject.GetComponentInChildren<Text>(true);
			countDownText.text = SFGooGlobals.FormatTime(remainingTime);
		}
		
		// Shows whole seconds, truncated. For example, 12.9 seconds displays as "12".
		TimeText.text = "" + (int)levelTime;
		
		// Only a rise in the count triggers this. A count that stays the same or drops changes
		// nothing.
		if(goo.CollectibleCount > collectible_text) {
			if(!collecting) {
				anim.SetTrigger("collectible");
				collecting = true;
			}
			
			// Fires on every pickup. Resetting collect_time pushes the 5-second hide back each
			// time.
			anim.SetTrigger("collectible_collect");
			collect_time = Time.time;
			collectible_text = goo.CollectibleCount;
			// The denominator is 80% of the total, truncated. For example, 23 collectibles gives
			// 18.4, shown as "5/18". This matches ShowFinishMenu's (80 * total) / 100.
			CollectibleText.text = goo.CollectibleCount + "/" + (int)(goo.TotalCollectibleCount*0.8f);
		}
		
		if(collecting && collect_time < Time.time - 5) {
			anim.SetTrigger("collectible_end");
			collecting = false;
		}
		
		// Time.time stops at timeScale 0, so this check does not end the hearts during a pause.
		// The resume timer does.
		if(show_hearts && hearts_time < Time.time - 5) {
			anim.SetTrigger("hearts_end");
			show_hearts = false;
		}
	}
	
	
	public void OnPauseButtonClicked()
	{
		if (PauseMenuAnimationIsPlaying)
		{
			return;
		}
		// The guard stays set until the 0.4-second time-scale fade below ends.
		PauseMenuAnimationIsPlaying = true;
			
		Paused = true;

		UpdateHealthBarActiveState(false);

		// Turns off interaction and raycasts on the HUD canvas so its on-screen controls are not
		// hit while the game is paused.
		CanvasGroup group = GetComponent<CanvasGroup>();
		group.interactable = false;
		group.blocksRaycasts = false;

		// The pause panel shows the full total, unlike the HUD's 80% target.
		FinalCollectiblesText.text = goo.CollectibleCount + "/" + goo.TotalCollectibleCount;
		
		float  levelTime = Time.time - SFGooGlobals.LevelStartTime;
		FinalTimeText.text = SFGooGlobals.FormatTime (levelTime);
		
	
		if(SoomlaLevelUp.InitialWorld != null) {
			Level level = SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
			if(level != null) {
				// For level 3 the localization key is "lvl_3_name". If the level is not found, the
				// text stays unchanged.
				LevelNameText.text = LEManager.GetLocString("lvl_" + SFGooGlobals.LevelIndex + "_name");
			}
		}
		
		DeathCountText.text = "" + SFGooGlobals.DeathCount;
		
		show_hearts = true;
		hearts_time = Time.time;
		anim.SetTrigger("hearts");

		UnityAction fadeFinishedAction = delegate {
			PauseMenuAnimationIsPlaying = false;
		};
			
		// Eases Time.timeScale from 1 to 0 over 0.4 seconds. fadeFinishedAction clears the guard
		// at the end.
		SFTimerManager.GetInstance().AddAnimator(
			1.0f,
			0.0f,
			0.4f,
			(value) =>
			{
				Time.timeScale = value;
			},
			false,
			0.0f,
			"default",
			true,
			fadeFinishedAction);

		PauseMenu.SetActive (true);
		
		// The menu object is activated first, and its Animator gets IsVisible 0.2 seconds later.
		SFTimerManager.GetInstance().AddTimer(0.2f,
		                                      delegate 
		{
			PauseMenu.GetComponent<Animator>().SetBool("IsVisible", true);
		},
		                                      true,
		                                      string.Empty);


		SFSingleton<SFMusicThemeManager>.Instance.LowerVolume();
		SFEventDelegator.Broadcast<bool>(SFEventTypes.OnGameStateChanged, true);
		// Time keeping is optional, so it is checked for null before each use.
		if (SFTimeKeeping.GetInstance() != null)
			SFTimeKeeping.GetInstance().SetPaused(true);
	}
	
	public void OnResumeButtonClicked()
	{
		if (PauseMenuAnimationIsPlaying)
		{
			return;
		}
		// Cleared only inside the 1-second timer below. A pause pressed during that second returns
		// early, even though Paused is still true.
		PauseMenuAnimationIsPlaying = true;
			
		UpdateHealthBarActiveState(true);
		
		CanvasGroup group = GetComponent<CanvasGroup>();
		group.interactable = true;
		group.blocksRaycasts = true;
		Animator pauseMenuAnim = PauseMenu.GetComponent<Animator>();
		// Starts the pause menu's hide animation. The menu object is deactivated 1 second later.
		pauseMenuAnim.SetBool("IsVisible", false);

		
		SFTimerManager.GetInstance().AddTimer(1.0f,
		                                      delegate 
		{
			PauseMenu.SetActive (false);
			Paused = false;
			anim.SetTrigger("hearts_end");
			show_hearts = false;	

			PauseMenuAnimationIsPlaying = false;
		},
		                                      true,
		                                      string.Empty);
		
		// Eases Time.timeScale back from 0 to 1 over 0.3 seconds. It has no completion action
		// because the 1-second timer clears the guard.
		SFTimerManager.GetInstance().AddAnimator(
			0.0f,
			1.0f,
			0.3f,
			(value) =>
			{
				Time.timeScale = value;
			},
			false,
			0.0f,
			"default",
			true,
			null);

		SFDebug.Log("OnResumeButtonclicked");

		SFSingleton<SFMusicThemeManager>.Instance.RaiseVolume();
		SFEventDelegator.Broadcast<bool>(SFEventTypes.OnGameStateChanged, false);
		if (SFTimeKeeping.GetInstance() != null)
			SFTimeKeeping.GetInstance().SetPaused(false);
	}
	
	/// <summary>
	/// In the editor, exiting is delegated to SFGooEditor. Otherwise it restores the time scale,
	/// which a pause may have left at 0, ends an in-progress level as not completed, resets the
	/// mode and loads "main".
	/// </summary>
	public void OnMainMenuClicked()
	{
		if (SFGooGlobals.GooEditor) {
			SFGooEditor edit;
			if((edit = FindObjectOfType<SFGooEditor>()) != null)
				edit.OnEndLevelExitButtonClicked();
		}
		else {
			SFCheckPoint.ClearCheckPoints();
			Time.timeScale = 1.0f;
			
			if(SoomlaLevelUp.InitialWorld != null) {
				Level level = SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
				// Only a level in the Started or KeyPending state is ended with false. A level in
				// any other state is left as it is.
				if(level.State == Level.LevelState.Started ||
				   level.State == Level.LevelState.KeyPending) {
					level.End(false);
				}
			}

			SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
			SFGooGlobals.ShowMapScreen = true;

			SFSingleton<SFMusicThemeManager>.Instance.SetWaterState(false);

			// Falls back to a direct scene load when no level loader instance exists.
			if (SFGooLevelLoader.GetInstance () != null) 
			{
				SFGooLevelLoader.GetInstance().LoadLevel ("main", null);
			} else {
				Application.LoadLevel ("main");
			}
		}
	}
	
	/// <summary>
	/// Cycles Normal to Survival, Survival to TimeTrial, and TimeTrial back to Normal, then reloads
	/// the current scene. Any other mode value is left unchanged.
	/// </summary>
	public void OnNextModeButtonClicked()
	{
		if (SFGooGlobals.GooEditor) {
			SFGooEditor edit = FindObjectOfType<SFGooEditor>();
			edit.OnEndLevelRetryButtonClicked();
		}
		else {
			Time.timeScale = 1.0f;
			SFGooGlobals.DeathCount = 0;
			SFGooGlobals.ShowMapScreen = true;
			SFGooGlobals.LevelCompleted = true;
			SFCheckPoint.ClearCheckPoints();
			switch(SFGooGlobals.GooPlayMode) {
			case SFGooPlayMode.Normal:
				SFGooGlobals.GooPlayMode = SFGooPlayMode.Survival;
				break;
			case SFGooPlayMode.Survival:
				SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;
				break;
			case SFGooPlayMode.TimeTrial:
				SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
				break;
			}

			if (SFGooLevelLoader.GetInstance () != null) 
			{
				// The loader takes the scene's build index as a string, so index 4 becomes "4".
				// The callback sets the time scale again after the load.
				SFGooLevelLoader.GetInstance().LoadLevel ("" + Application.loadedLevel, ()=>{
					Time.timeScale = 1.0f;
				});
			} else {
				Application.LoadLevel (Application.loadedLevel);
				// On the direct-load path, the music manager is told about the load explicitly.
				SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
			}
		}
	}
	
	public void OnQuitButtonClicked()
	{
		Time.timeScale = 1.0f;
		Application.Quit ();
	}

	/// <summary>
	/// Records the result of the run and then brings up the end-level gears. A non-null
	/// animFinishedAction switches Normal mode to scoring on the Flawless flag, and that finish
	/// shows hard-mode gears. runOutOfTime, passed by Update, skips the leaderboard post, the time
	/// score and JumpToEnd.
	/// </summary>
	public void ShowFinishMenu(bool runOutOfTime = false, UnityAction animFinishedAction = null)
	{
		if (_finished)
		{
			return;
		}
		_finished = true;

		SFCheckPoint.ClearCheckPoints();

		if (SFGooGlobals.GooEditor) {
			SFGooEditor edit = FindObjectOfType<SFGooEditor>();
			edit.NotifyLevelFinished();
		} else {


			int levelIndex = SFGooGlobals.LevelIndex;
			// Captured before this run's flags are written. The second HasCrystal call below can
			// then detect a crystal newly earned in this run.
			bool alreadyCompleted = SFMapScreen.HasCrystal(levelIndex);


			// A per-level completion counter that starts from 0 when the key is missing.
			int numTimesCompleted = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", levelIndex), 0);
			PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNumTimesLevelCompleted", levelIndex), numTimesCompleted + 1);


			// -1 means no next level is configured, so nothing is unlocked.
			int nextLevel = PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMNextLevel", levelIndex), -1);
			if(nextLevel != -1) {
				PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISLevelUnlocked", nextLevel), 1);
			}


			if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal) {

				// On the first level the collectible target always counts as reached
				int targetCollectibles = (80 * goo.TotalCollectibleCount) / 100;
				if(SFGooGlobals.LevelIndex == 1 && goo.CollectibleCount < targetCollectibles) {
					// Raising the count to the target also makes the score and gears below see the
					// target as reached.
					goo.CollectibleCount = targetCollectibles;
				}
				
				bool isNormalCompleted = false;
				if (animFinishedAction != null)
				{
					isNormalCompleted = goo.Flawless;
				}
				else 
				{
					isNormalCompleted = (goo.CollectibleCount >= targetCollectibles);
				}

				// The first level requires no completion in any mode to be considered completed
				if(levelIndex == 1)
					isNormalCompleted = true;


				if(isNormalCompleted) {
					PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISNormalCompleted", levelIndex), 1);
				}
			} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival) {
				PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISSurvivalCompleted", levelIndex), 1);
			} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial) {
				// The completion threshold comes from PlayerPrefs, defaulting to 10 seconds. It is
				// separate from the DesiredRecord that drives the countdown.
				float timeTrial = PlayerPrefs.GetFloat(SFGooGlobals.GetPrefId("PIMTimeTrialSecs", SFGooGlobals.LevelIndex), 10);
				float levelTime = Time.time-SFGooGlobals.LevelStartTime;
				
				if(levelTime <= timeTrial) {
					PlayerPrefs.SetInt(SFGooGlobals.GetPrefId("PISTimeTrialCompleted", levelIndex), 1);
				}

				if(!runOutOfTime && SFPlatformAchievementsManager.GetInstance() != null) {
					SFPlatformLeaderboard leaderboard = SFPlatformAchievementsManager.GetInstance().Leaderboards.FirstOrDefault(x => x.LevelId == SFGooGlobals.LevelIndex);
					if (leaderboard != null)
					{
						float multiplier = 1000f;
						// Posts the time in milliseconds, truncated. For example, 42.357 seconds
						// posts 42357.
						SFPlatformAchievementsManager.GetInstance().PostScore(leaderboard, (long)(levelTime * multiplier));
					}
				}
			}
			
			// GetInt returns 0 for a missing key, so a level without the key has no survival gear.
			bool hasSurvival = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasSurvival", levelIndex)) == 1);
			bool hasTimeTrial = (PlayerPrefs.GetInt(SFGooGlobals.GetPrefId("PIMHasTimeTrial", levelIndex)) == 1);

			if (!alreadyCompleted && SFPlatformAchievementsManager.GetInstance() != null)
			{
				// Read again after the flags above are written. A change from false to true counts
				// as a crystal earned in this run.
				bool earnedCrystal = SFMapScreen.HasCrystal(levelIndex);
				if (earnedCrystal)
				{
					SFDebug.Log("crystal obtained");
					SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatCrystals");
					SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution1");
					SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution2");
					SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution3");
					SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Evolution4");

					if(SFGooGlobals.IsBossLevel)
					{
						SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatBosses");
						SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Bosses");
					}
				}
			}
			IncrementAchievements();
			if(SoomlaLevelUp.InitialWorld != null) {
				Level crtLevel = SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
				Score collectibleScore = SoomlaLevelUp.GetScore("CollectibleScore" + SFGooGlobals.LevelIndex);
				Score survivalScore = SoomlaLevelUp.GetScore("SurvivalScore" + SFGooGlobals.LevelIndex);
				Score timeTrialScore = SoomlaLevelUp.GetScore("TimeTrialScore" + SFGooGlobals.LevelIndex);
				
				// Every score is reset to a fixed starting value first. Then only the current
				// mode's score is overwritten.
				collectibleScore.SetTempScore(0);
				if(survivalScore != null)
					survivalScore.SetTempScore(1000);
				if(timeTrialScore != null)
					timeTrialScore.SetTempScore(100000);
				if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal) {
					int targetCollectibles = (80 * goo.TotalCollectibleCount)/100;
					if(animFinishedAction != null)
					{
						collectibleScore.SetTempScore(goo.Flawless ? 100 : 0);
					}
					else
					{
						// This is a percentage of the 80% target, and it can go above 100. For
						// example, 20 collected against a target of 18 gives 111. A target of 0
						// (fewer than 2 collectibles) counts as reached, 100.
						int score = targetCollectibles > 0 ? (100 * goo.CollectibleCount) / targetCollectibles : 100; // 100%
						collectibleScore.SetTempScore(score);
					}
				} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival) {
					survivalScore.SetTempScore(0);
				} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial && !runOutOfTime) {
					float levelTime = Time.time-SFGooGlobals.LevelStartTime;
					
					// Stores the elapsed seconds as a float. A timed-out run keeps the starting
					// value set above.
					timeTrialScore.SetTempScore(levelTime);
				}
				// Ends the level as completed, with the temporary scores set above.
				crtLevel.End(true);
			}

			// Deactivating the HUD runs OnDisable, which pauses time keeping and removes every
			// event listener.
			this.gameObject.SetActive(false);

			goo.HasInput = false;
			// The goo is pushed only in Normal or Survival mode, and only without
			// animFinishedAction.
			goo.PushGoo = (SFGooGlobals.GooPlayMode != SFGooPlayMode.TimeTrial && animFinishedAction == null);
			
			// One second later, end_level is spawned at the origin. A nested 0.01-second timer
			// then sets up the gears component found in the scene.
			SFTimerManager.GetInstance().AddTimer(1.0f,
			                                      delegate 
			{
				Instantiate(end_level, Vector3.zero, Quaternion.identity);
				SFTimerManager.GetInstance().AddTimer(0.01f,
				                                      delegate 
				{
					// Unity's == treats a destroyed object as null, so the setup stops if this HUD
					// is gone by then.
					if(this == null)
						return;

					SFEndlevelgears levelGears = FindObjectOfType<SFEndlevelgears>();
					// The gears' buttons call back into this HUD's handlers.
					levelGears.RetryButton.OnClickAction = OnRetryButtonClicked;
					levelGears.NextButton.OnClickAction = OnContinueButtonClicked;
					levelGears.NextModeButton.OnClickAction = OnNextModeButtonClicked;
					levelGears.hard_mode = hasSurvival || (animFinishedAction != null);
					levelGears.time_trial = hasTimeTrial;
					levelGears.current_gear = 0;
					levelGears.ShowButtonsAction = animFinishedAction;
					
					// Selects gear 0, 1 or 2 for Normal, Survival or TimeTrial.
					if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal) {
						if (animFinishedAction == null)
						{
							levelGears.current_gear = 0;
							levelGears.max_collectibles = (80*goo.TotalCollectibleCount)/100;
							levelGears.collected_collectibles = goo.CollectibleCount;
						}
						else 
						{
							levelGears.current_gear = 0;
							levelGears.normal_mode = false;
							levelGears.hard_mode = true;
							levelGears.time_trial = false;
							
							// The hard finish shows a single item, 1/1 when flawless and 0/1
							// otherwise.
							levelGears.max_collectibles = 1;
							levelGears.collected_collectibles = goo.Flawless ? 1 : 0;
						}
					} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival) {
						levelGears.current_gear = 1;
						levelGears.max_collectibles = 1;
						levelGears.collected_collectibles = 1;
					} else if(SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial) {
						levelGears.current_gear = 2;
						
						levelGears.time_elapsed = Time.time-SFGooGlobals.LevelStartTime;
						RecordMission mission = (RecordMission)SoomlaLevelUp.GetMission("TimeTrialMission" + SFGooGlobals.LevelIndex);
						RecordGate gate = (RecordGate)mission.Gate;
						// The limit is truncated to whole seconds. For example, 59.9 becomes 59.
						levelGears.time_limit = (int)gate.DesiredRecord;
					}
					
					// Replays of an already-completed level skip to the end, unless time ran out.
					levelGears.JumpToEnd = alreadyCompleted && !runOutOfTime;
					
					// Called last, after every field above is set.
					levelGears.Initialize();
				},
				                                      true,
				                                      string.Empty);
			},
			                                      true,
			                                      string.Empty);
		}
	}
	
	/// <summary>
	/// Like the main-menu exit, but it resets the death count and reloads the current scene. The
	/// play mode is kept.
	/// </summary>
	public void OnRetryButtonClicked()
	{
		if (SFGooGlobals.GooEditor) {
			SFGooEditor edit = FindObjectOfType<SFGooEditor>();
			edit.OnEndLevelRetryButtonClicked();
		}
		else {
			Time.timeScale = 1.0f;

			if(SoomlaLevelUp.InitialWorld != null) {
				Level level = SoomlaLevelUp.GetLevel("Level" + SFGooGlobals.LevelIndex);
				if(level.State == Level.LevelState.Started ||
				   level.State == Level.LevelState.KeyPending) {
					level.End(false);
				}
			}
			
			SFGooGlobals.DeathCount = 0;
			SFCheckPoint.ClearCheckPoints();

			SFSingleton<SFMusicThemeManager>.Instance.SetWaterState(false);

			if (SFGooLevelLoader.GetInstance () != null) 
			{
				SFGooLevelLoader.GetInstance().LoadLevel ("" + Application.loadedLevel, ()=>
				{
					Time.timeScale = 1.0f;
				});
			} else {
				Application.LoadLevel (Application.loadedLevel);
				SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
			}
		}
	}

	/// <summary>
	/// Returns to the map in Normal mode and marks the level as completed.
	/// </summary>
	public void OnContinueButtonClicked()
	{
		Time.timeScale = 1.0f;
			SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
			SFGooGlobals.ShowMapScreen = true;
			SFGooGlobals.LevelCompleted = true;
			if (SFGooLevelLoader.GetInstance () != null) 
			{
				SFGooLevelLoader.GetInstance().LoadLevel ("main", null);
			} else {
				Application.LoadLevel ("main");
			}
	}
	

	/// <summary>
	/// Clears only the pause-transition guard. It changes no other state.
	/// </summary>
	public void OnPauseMenuAnimationFinished () {
		PauseMenuAnimationIsPlaying = false;
	}

	/// <summary>
	/// Unpauses time keeping and listens for controller changes. The boss listeners are added only
	/// when a HealthBar is assigned.
	/// </summary>
	void OnEnable()
	{
		SFDebug.Log("OnEnable");
		if (SFTimeKeeping.GetInstance() != null)
			SFTimeKeeping.GetInstance().SetPaused(false);

		SFEventDelegator.MarkAsPermanent(SFEventTypes.GameControllerConnectionStateChanged);
		SFEventDelegator.AddListener(SFEventTypes.GameControllerConnectionStateChanged, SetOnScreenControlsState);

		if (HealthBar == null)
		{
			return;
		}
		// The bar stays hidden until a BossEnabled event arrives.
		HealthBar.gameObject.SetActive(false);

		SFEventDelegator.MarkAsPermanent(SFEventTypes.BossEnabled);
		SFEventDelegator.MarkAsPermanent(SFEventTypes.BossLifeUpdated);
		SFEventDelegator.MarkAsPermanent(SFEventTypes.BossDisabled);

		SFEventDelegator.AddListener<float, Color, Color, float>(SFEventTypes.BossEnabled, OnBossEnabled);
		SFEventDelegator.AddListener<float>(SFEventTypes.BossLifeUpdated, OnBossHealthUpdated);
		SFEventDelegator.AddListener(SFEventTypes.BossDisabled, OnBossDisabled);
	}

	/// <summary>
	/// Pauses time keeping and removes all four listeners, including the boss ones OnEnable skipped
	/// when HealthBar was null.
	/// </summary>
	void OnDisable()
	{
		if (SFTimeKeeping.GetInstance() != null)
			SFTimeKeeping.GetInstance().SetPaused(true);
		SFEventDelegator.RemoveListener<float, Color, Color, float>(SFEventTypes.BossEnabled, OnBossEnabled);
		SFEventDelegator.RemoveListener<float>(SFEventTypes.BossLifeUpdated, OnBossHealthUpdated);
		SFEventDelegator.RemoveListener(SFEventTypes.BossDisabled, OnBossDisabled);
		SFEventDelegator.RemoveListener(SFEventTypes.GameControllerConnectionStateChanged, SetOnScreenControlsState);
	}

	/// <summary>
	/// Runs after a 0.3-second timer. Hiding records whether the bar was visible, and showing
	/// restores it only in that case. For example, a visible boss bar is hidden on pause with the
	/// flag set, then shown again on resume with the flag cleared.
	/// </summary>
	private void UpdateHealthBarActiveState(bool activate)
	{
		if (HealthBar == null)
		{
			return;
		}
		
		SFTimerManager.GetInstance().AddTimer(0.3f,
		                                      delegate 
		                                      {
			if(activate) {
				if(_healthBarWasActive)  {
					HealthBar.gameObject.SetActive(true);
					_healthBarWasActive = false;
				}
			}
			else {
				if(HealthBar.gameObject.active) {
					HealthBar.gameObject.SetActive(false);
					_healthBarWasActive = true;
				}
			}
		},
		                                      true,
		                                      string.Empty);
	}

	/// <summary>
	/// Color.clear for either color, or -1 for updateDuration, keeps the bar's current setting.
	/// </summary>
	void OnBossEnabled(float maxHealth, Color startColor, Color endColor, float updateDuration = -1)
	{
		if (HealthBar == null)
		{
			return;
		}

		HealthBar.gameObject.SetActive(true);
		HealthBar.SetHealth(maxHealth);
		if (startColor != Color.clear) HealthBar.StartColor = startColor;
		if (endColor != Color.clear) HealthBar.EndColor = endColor;
		if (updateDuration != -1) HealthBar.UpdateDuration = updateDuration;
	}

	void OnBossHealthUpdated(float newHealth)
	{
		if (HealthBar == null)
		{
			return;
		}

		// The bar's own UpdateHealth handles the change. This method adds nothing beyond the null
		// check.
		HealthBar.UpdateHealth(newHealth);
	}

	void OnBossDisabled()
	{
		if (HealthBar == null)
		{
			return;
		}

		HealthBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Awards each per-mode achievement once per level. A PlayerPrefs key such as "AchCollector3"
	/// records that level 3 already counted.
	/// </summary>
	void IncrementAchievements()
	{
		if (SFPlatformAchievementsManager.GetInstance() == null)
		{
			return;
		}

		if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
		{
			string achievementLevelCollectiblesKey = "AchCollector" + SFGooGlobals.LevelIndex;
			bool hasEarnedCollectErAchievement = PlayerPrefs.GetInt(achievementLevelCollectiblesKey, 0) == 1;					
			// Requires every collectible, not the 80% target.
			if (!hasEarnedCollectErAchievement && goo.CollectibleCount >= goo.TotalCollectibleCount)
			{
				PlayerPrefs.SetInt(achievementLevelCollectiblesKey, 1);
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatCollector");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Collector1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Collector2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Collector3");
			}
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.Survival)
		{
			string achievementLevelSurvivalKey = "AchSurvivalist" + SFGooGlobals.LevelIndex;
			bool hasEarnedSurvivalistAchievement = PlayerPrefs.GetInt(achievementLevelSurvivalKey, 0) == 1;
			if (!hasEarnedSurvivalistAchievement && goo.Flawless)
			{
				PlayerPrefs.SetInt(achievementLevelSurvivalKey, 1);
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatSurvivalist");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Survivalist1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Survivalist2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Survivalist3");
			}
		}
		else if (SFGooGlobals.GooPlayMode == SFGooPlayMode.TimeTrial)
		{
			float levelTime = Time.time - SFGooGlobals.LevelStartTime;
			float timeTrial = PlayerPrefs.GetFloat(SFGooGlobals.GetPrefId("PIMTimeTrialSecs", 
			                                                              SFGooGlobals.LevelIndex), 
			                                                              10);

			string achievementLevelSpeedDemonKey = "AchSpeedDemon" + SFGooGlobals.LevelIndex;
			bool hasEarnedSpeedDemonAchievement = PlayerPrefs.GetInt (achievementLevelSpeedDemonKey,0) == 1;
			// Requires finishing more than 10 seconds under the stored limit. For example, a limit
			// of 60 and a time of 48.2 leaves 11.8, which qualifies. With the default limit of 10,
			// it can never qualify.
			if (!hasEarnedSpeedDemonAchievement && timeTrial - levelTime > 10f)
			{
				PlayerPrefs.SetInt (achievementLevelSpeedDemonKey, 1);
				SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatSpeedDemon");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SpeedDemon1");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SpeedDemon2");
				SFPlatformAchievementsManager.GetInstance().IncrementAchievement("SpeedDemon3");
			}
		}
	}
}
