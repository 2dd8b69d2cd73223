/*
 * Drives an eight-slot ability wheel. Pointer input on the wheel, or forwarded from ability icons
 * through SFEventDelegator, makes the wheel follow the pointer. On release a target angle is
 * picked: the pressed icon's slot if the wheel barely moved, otherwise the nearest 45-degree step.
 * Update turns the wheel toward that target, enlarges the icon nearest the focus angle, and on
 * arrival plays the snap effects and refreshes the selected ability's texts. A crystal press sends
 * an upgrade request and keeps input blocked until the manager replies; a still tap on the icon
 * that is already selected sends a reset request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using System.Linq;
using LocalizationEditor;

public class SFAbilitiesWheelContainer : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	/// <summary>
	/// Every SFAbilityGui in the scene, sorted by Type; the list index is the slot number, and slot
	/// i is selected when the wheel's z rotation is 90 + 45*i degrees.
	/// </summary>
	private List<SFAbilityGui> _abilities;
	
	public Camera UICamera;
	public Transform CenterGooContainer;
	
	public Text AbilityNameText;
	public Text AbilityDescriptionText;
	public Text AbilityLevelText;
	public Text AbilityLevelUpCostText;
	public Transform[] Speculars;
	
	public Animator WheelAnimator;
	
	public AudioSource ResetAudioSource;
	public AudioSource WheelAudioSource;
	public AudioClip SnapSound;
	
	public Image Glow;
	public Image Glow2;
	
	/// <summary>
	/// True from press to release; Update plays the turning sound and hides the glow while it is
	/// set.
	/// </summary>
	private bool _dragging = false;
	/// <summary>
	/// Set by any drag and cleared only when a snap finishes, so a release counts as a reset tap
	/// only when no drag happened since the last snap.
	/// </summary>
	private bool _realDragging = false;
	/// <summary>
	/// Pointer angle at press minus the wheel's rotation at that moment, so that pointer angle
	/// minus this value keeps the grabbed point under the pointer.
	/// </summary>
	private float _startAngle;
	/// <summary>
	/// Set on release while Update rotates toward _targetRotation; upgrade and reset requests are
	/// ignored until the snap ends.
	/// </summary>
	private bool _snapToNearestSlot = false;
	/// <summary>
	/// Equals _selectedAbility only after a snap has finished; it is null during drags and snaps.
	/// </summary>
	private SFAbilityGui _realSelectedAbility = null;
	/// <summary>
	/// Slot picked at the last release, assigned before the snap animation reaches it.
	/// </summary>
	private SFAbilityGui _selectedAbility = null;
	/// <summary>
	/// Whole-degree rotation at press; release compares it with the current rotation to tell a tap
	/// (under 10 degrees) from a turn.
	/// </summary>
	private int _previousWheelRotation = 0;
	
	private int _prevAbilityZoom = 0;
	private float _prevAng;
	/// <summary>
	/// Completed snaps since the component was last enabled; the third one shows the tutorials.
	/// </summary>
	private int _numRotates = 0;
	
	/// <summary>
	/// Blocks press, drag and release handling only; a snap already under way still finishes in
	/// Update.
	/// </summary>
	private bool _wheelLocked = false;
	private bool _usable = true;
	
	/// <summary>
	/// Degrees per second used while snapping.
	/// </summary>
	private float _turningRate = 80f;
	private Quaternion _targetRotation = Quaternion.identity;
	private Quaternion _centerTargetRotation = Quaternion.identity;
	
	/// <summary>
	/// Ability type, as an int, of the icon last pressed; -1 means none.
	/// </summary>
	private int _abilityClicked = -1;
	
	private LELocalize _abilityNameTextLoc;
	private LELocalize _abilityDescriptionTextLoc;
	private SFNavigationScreen _navigationScreen;

	// Use this for initialization
	void Start ()
	{
		_navigationScreen = GetComponentInParent<SFNavigationScreen>();
		
		// Wheel initialization
		_abilities = FindObjectsOfType(typeof(SFAbilityGui)).Cast<SFAbilityGui>().OrderBy(x => x.Type).ToList();
		
		// Get the ability controller
		SortedDictionary<int, SFAbility> abilities = SFSingleton<SFAbilityManager>.Instance.GetAbilities();
		// Each ability known to the manager colours its icon and fills the ring to its level;
		// First throws if no icon has that ability's type.
		foreach(KeyValuePair<int, SFAbility> entry in abilities)
		{
			SFAbility ability = entry.Value;
			SFAbilityGui ctrl = _abilities.First(x => (x.Type == ability.GetType()));
			ctrl.UpdateInfo(ability.GetColor(), ability.GetCurrentLevel(), ability.GetLevels());
		}
 
		// We get all texts to localize
		_abilityNameTextLoc = AbilityNameText.GetComponent<LELocalize>();
		_abilityDescriptionTextLoc = AbilityDescriptionText.GetComponent<LELocalize>();
 
		// New Upg mechanism
		SFEventDelegator.AddListener<PointerEventData, SFAbilityTypes>(SFEventTypes.AbilityClicked, OnAbilityClicked);
		SFEventDelegator.AddListener<PointerEventData, SFAbilityTypes>(SFEventTypes.AbilityDragged, OnAbilityDragged);
		SFEventDelegator.AddListener<PointerEventData, SFAbilityTypes>(SFEventTypes.AbilityReleased, OnAbilityReleased);
		SFEventDelegator.AddListener<SFAbility>(SFEventTypes.AbilityUpdated, OnAbilityUpgraded);
		SFEventDelegator.AddListener<SFAbility>(SFEventTypes.AbilityUpdateFailed, OnAbilityUpgradeFailed);
		SFEventDelegator.AddListener(SFEventTypes.AbilityReseted, OnAbilityReseted);
		SFEventDelegator.AddListener(SFEventTypes.CrystalPressed, OnUpgradeAbilityRequest);

		// _targetRotation is still identity here, so angle is 0 and becomes 360, giving slot
		// 360/45 - 2 = 6 as the first selection.
		int angle = (int)_targetRotation.eulerAngles.z;
		if(angle == 0){ angle = 360; }
		int slot = (angle / 45) - 2;
		if(slot < 0){ slot = 8+slot; }
		_selectedAbility = _abilities[slot];
		_selectedAbility.transform.localScale = _selectedAbility.transform.localScale + new Vector3(0.05f,0.05f,0.05f);
		_realSelectedAbility = _selectedAbility;
		UpdateSelectedAbilityStats();

		// Gives the navigation screen the starting slot as its default focus.
		_navigationScreen.SetDefaultSelectableObjectIndex(slot);
	}

	private void OnEnable()
	{
		_numRotates = 0;
		UpdateCrystal();
	}

	/// <summary>
	/// The animator flag and the "x N" remaining-crystal text are shown only when at least one
	/// crystal is left; otherwise the text is emptied.
	/// </summary>
	private void UpdateCrystal()
	{
		bool hasEnoughCrystals = SFSingleton<SFAbilityManager>.Instance.HasEnoughCrystals(1);

		WheelAnimator.SetBool("HasCrystals", hasEnoughCrystals);
		
		AbilityLevelUpCostText.text = hasEnoughCrystals ? "x "+SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals() : string.Empty;
	}

	#region ABILITY_EVENTS
	/// <summary>
	/// Remembers which icon was pressed so that a tap release can turn that icon into place.
	/// </summary>
	private void OnAbilityClicked(PointerEventData data, SFAbilityTypes abilityType)
	{
		if(!_usable){ return; }
		
		_abilityClicked = (int)abilityType;
		OnWheelClicked(data);
	}
 
	private void OnAbilityDragged(PointerEventData data, SFAbilityTypes abilityType)
	{
		if(!_usable){ return; }
		
		OnWheelDragged(data);
	}
	
	private void OnAbilityReleased(PointerEventData data, SFAbilityTypes abilityType)
	{
		if(!_usable){ return;}
 		
		// A release on the already selected icon with no drag since the last snap asks for a
		// reset. This must run before OnWheelReleased, which sets _snapToNearestSlot and clears
		// _realSelectedAbility, either of which would block the request.
		if(_realSelectedAbility != null && _realSelectedAbility.Type == abilityType)
		{
			if(!_realDragging)
			{
				OnDegradeAbilityRequest();
			}
		}
		
		OnWheelReleased(data);
	}
	#endregion
 
	#region EVENTS
	/// <summary>
	/// Presses on the wheel itself go through the same path as icon presses, but they don't set
	/// _abilityClicked.
	/// </summary>
	public void OnPointerDown(PointerEventData data)
	{
		if(!_usable){ return; }
		
		OnWheelClicked(data);
	}
 
	public void OnDrag(PointerEventData data)
	{
		if(!_usable){ return; }
		
		OnWheelDragged(data);
	}
 
	public void OnPointerUp(PointerEventData data)
	{
		if(!_usable){ return; }
		
		OnWheelReleased(data);
	}

	public void OnWheelClicked(PointerEventData data)
	{
		if(_wheelLocked){ return; }
		
		WheelAudioSource.volume = 1f;
		
		_previousWheelRotation = (int)transform.rotation.eulerAngles.z;
		
		// Wheel center in screen pixels, with z dropped so that the pointer offset lies in the
		// screen plane.
		Vector3 center = UICamera.WorldToScreenPoint(transform.position);
		center.z = 0;
 
		Vector3 clickPos = new Vector3(data.position.x, data.position.y, 0) - center;
		// Vector2.Angle only returns 0 to 180, so points below the center become 360 minus that
		// angle; for example, a pointer straight below the center gives 90, then 270.
		_startAngle = Vector2.Angle(new Vector2(1, 0), clickPos);
		if(data.position.y < center.y)
		{
			_startAngle = 360 - _startAngle;
		}
		// Subtracting the current rotation means later drags apply only the change since the
		// press.
		_startAngle -= transform.rotation.eulerAngles.z;
 
		_dragging = true;
		_snapToNearestSlot = false;
	}
 
	public void OnWheelDragged(PointerEventData data)
	{
		if(_wheelLocked){ return; }
		
		_realDragging = true;
		// Clearing this stops a later release from being taken as a reset tap.
		_realSelectedAbility = null;

		Vector3 center = UICamera.WorldToScreenPoint(transform.position);
		center.z = 0;
 
		Vector3 clickPos = new Vector3(data.position.x, data.position.y, 0) - center;
		float angle = Vector2.Angle(new Vector2(1, 0), clickPos);
		if(data.position.y < center.y)
		{
			angle = 360 - angle;
		}

		// Example: pressed at 30 degrees with the wheel at 90 gives _startAngle -60; a pointer at
		// 75 then sets the wheel to 135.
		transform.eulerAngles = new Vector3(0f, 0f, angle - _startAngle);
		// The center container gets the opposite angle of the wheel.
		CenterGooContainer.eulerAngles = new Vector3(0f, 0f, -(angle - _startAngle));
	}
 
	public void OnWheelReleased(PointerEventData data)
	{
		if(_wheelLocked){ return; }
		
		_dragging = false;
		_snapToNearestSlot = true;
		_realSelectedAbility = null;
 
		int wheelRotation = (int)transform.rotation.eulerAngles.z;
		int rotation = 0;
 
		int slot = 0;
		
		// Treated as a tap when an icon was pressed and the rotation changed by less than 10 whole
		// degrees.
		if(_abilityClicked != -1 && Mathf.Abs(wheelRotation - _previousWheelRotation) < 10f)
		{
			SFAbilityGui gui = _abilities.FirstOrDefault(x => (int)x.Type == _abilityClicked);
			slot = _abilities.IndexOf(gui);

			// Slot i is reached at 90 + 45*i degrees; for example, slot 3 gives 225.
			rotation = 90 + (slot * 45);
			if(rotation == 0){ rotation = 360; }
			_targetRotation = Quaternion.Euler(new Vector3(transform.rotation.x,transform.rotation.y,rotation));
			_centerTargetRotation = Quaternion.Euler(new Vector3(transform.rotation.x,transform.rotation.y,-rotation));

			_abilityClicked = -1;
		}
		else
		{
			float remainder = Mathf.Abs(wheelRotation) % 45f;
			// Rounds to the nearest 45-degree step: 100 has remainder 10 and rounds down to 90,
			// while 120 has remainder 30 and rounds up to 135.
			rotation = remainder > 22.5f ? (int) (Mathf.Ceil(wheelRotation / 45f) * 45f) : (int) (Mathf.Floor(wheelRotation / 45f) * 45f);
			

			_targetRotation = Quaternion.Euler(new Vector3(transform.rotation.x,transform.rotation.y,rotation));
			_centerTargetRotation = Quaternion.Euler(new Vector3(transform.rotation.x,transform.rotation.y,-rotation)); 

			if(rotation == 0){ rotation = 360; }
			// Turns a step into a slot: 135 gives 1, 0 is read as 360 and gives 6, and 45 gives
			// -1, which wraps to 7.
			slot = (rotation / 45) - 2;
			if(slot < 0){ slot = 8+slot; }
		}
		
		// The selection changes now, before the snap finishes.
		_selectedAbility = _abilities[slot];
	}
	
	void OnUpgradeAbilityRequest()
	{
		if(_selectedAbility == null){ return; }
		
		if(_snapToNearestSlot){ return; }
		
		if(!_usable){ return; }
		
		SFAbility ability = SFSingleton<SFAbilityManager>.Instance.GetAbility(_selectedAbility.Type);
		// Nothing happens when the ability is at its top level or the next level's crystal cost
		// can't be paid.
		if(ability.HasMaxLevel())
		{
			return;
		}
		
		var hasEnoughCrystals = SFSingleton<SFAbilityManager>.Instance.HasEnoughCrystals(ability.GetLevelCost(ability.GetCurrentLevel() + 1));
		if(!hasEnoughCrystals)
		{
			return;
		}
		
		// Input stays blocked until the manager answers with AbilityUpdated or AbilityUpdateFailed;
		// without either reply the wheel stays unusable.
		_usable = false;
		SFDebug.Log("Setting _usabled : "+_usable);
		
		WheelAnimator.SetTrigger("InsertCrystal");
		
		// The request goes out 0.5 s after the crystal animation starts, and the lambda reads
		// _selectedAbility at that moment.
		SFTimerManager.GetInstance().AddTimer(0.5f, () =>
		{
			SFEventDelegator.Broadcast<SFAbilityTypes>(SFEventTypes.AbilityUpgradeRequest, _selectedAbility.Type);
		}, false, string.Empty);		
	}
	
	/// <summary>
	/// Any reply unblocks input, but texts, ring and crystal count refresh only when the reply is
	/// for the selected ability; with a null ability or no selection, input stays blocked.
	/// </summary>
	void OnAbilityUpgraded(SFAbility ability)
	{
		if(ability == null){ return; }
		
		if(_selectedAbility == null){ return; }
		
		_usable = true;
		SFDebug.Log("Setting _usabled : "+_usable);
		
		if(ability.GetType() != _selectedAbility.Type)
		{
			return;
		}
		
		UpdateSelectedAbilityStats();
		_selectedAbility.UpdateLevel(ability.GetCurrentLevel(), ability.GetLevels());
		
		UpdateCrystal();
	}
	
	void OnAbilityUpgradeFailed(SFAbility ability)
	{
		_usable = true;
	}
	
	void OnAbilityReseted()
	{
		if(_selectedAbility != null)
		{
			UpdateSelectedAbilityStats();
			// UpdateLevel(-1, 1) animates the ring to (-1 + 1) / 1 = 0, which empties it.
			_selectedAbility.UpdateLevel(-1, 1);
		}
		
		UpdateCrystal();
		
		if(ResetAudioSource != null)
		{
			ResetAudioSource.Play();
		}
	}
	
	/// <summary>
	/// Requests are dropped while an upgrade is pending or a snap is running.
	/// </summary>
	void OnDegradeAbilityRequest()
	{
		if(_selectedAbility == null){ return; }
		
		if(!_usable){ return; }
		
		if(_snapToNearestSlot){ return; }
		
		SFEventDelegator.Broadcast<SFAbilityTypes>(SFEventTypes.AbilityResetRequest, _selectedAbility.Type);
	}
	#endregion
	
	// Update is called once per frame
	void Update ()
	{
		// Maps rotation to a fractional slot and wraps it into -0.5 to 7.5, so rounding gives 0 to
		// 7. For example, z = 80 gives -0.22, then 7.78, then -0.22 again, which rounds to slot 0.
		float slotPosition = ((transform.eulerAngles.z / 45) - 2);
		if(slotPosition < 0){ slotPosition += 8; }
		if(slotPosition > 7.5f){ slotPosition -= 8; }
		
		int abilityFocus = Mathf.RoundToInt(slotPosition);

		// Scale is 1.3 when the icon is exactly aligned and falls to 0.8 at half a step off; an
		// offset of 0.22 gives 1.08.
		float zoomVal = 1.3f - (Mathf.Abs(slotPosition - abilityFocus));
		_abilities[abilityFocus].transform.localScale = new Vector3(zoomVal,zoomVal,zoomVal);

		// The icon that was focused last frame returns to 0.8 once focus moves on.
		if(abilityFocus != _prevAbilityZoom)
		{
			_abilities[_prevAbilityZoom].transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}
 
		_prevAbilityZoom = abilityFocus;
 
		// The speculars are given zero world rotation every frame, whatever the wheel's angle.
		for(int i=0; i< Speculars.Length; i++)
		{
			Speculars[i].eulerAngles = Vector3.zero;
		}
 
		if(_dragging)
		{	
			if(!WheelAudioSource.isPlaying)
			{
				WheelAudioSource.Play();
			}
			Glow.enabled = false;
			Glow2.enabled = false;
			
			// Pitch follows speed only for moves under 0.1 slot (4.5 degrees) per frame. The
			// target is 15 times the movement, so 0.05 slot gives 0.75; results under 0.2 go
			// silent and others are raised to at least 0.5.
			if(_prevAng != slotPosition && (Mathf.Abs(slotPosition -_prevAng)) * 10f < 1f)
			{
				WheelAudioSource.pitch = Mathf.Lerp(WheelAudioSource.pitch, Mathf.Abs(slotPosition - _prevAng) * 15, Time.deltaTime * 60f);
				
				if(WheelAudioSource.pitch < 0.2)
				{
					WheelAudioSource.pitch = 0;
				}
				else
				{
					WheelAudioSource.pitch = Mathf.Max(WheelAudioSource.pitch, 0.5f);
				}
			}
			
			_prevAng = slotPosition;
			_snapToNearestSlot = false;
		}
		else if(_snapToNearestSlot)
		{
			// RotateTowards lands exactly on the target once it is within one step, so this branch
			// ends and the arrival branch below runs once, because it clears _snapToNearestSlot.
			if(transform.rotation.eulerAngles.z != _targetRotation.eulerAngles.z)
			{
				WheelAudioSource.pitch = 1f;
				// At 80 degrees per second, a 22-degree correction takes about 0.28 s.
				transform.rotation = Quaternion.RotateTowards(transform.rotation, _targetRotation, _turningRate * Time.deltaTime);
				CenterGooContainer.rotation = Quaternion.RotateTowards(CenterGooContainer.rotation, _centerTargetRotation, _turningRate * Time.deltaTime);
				
			}else{
				
				SFTimerManager.GetInstance().FadeoutAudioSource(WheelAudioSource, 0.2f, false);
				
				WheelAnimator.SetTrigger("Click");
				
				WheelAudioSource.PlayOneShot(SnapSound, 1f);
				
				Glow.enabled = true;
				// The glow takes the colour of the focused icon's ring.
				Glow.color = _abilities[abilityFocus].CircleFillImage.color;
				Glow2.enabled = true;
				Glow2.color = Glow.color;

				_snapToNearestSlot = false;
				_realDragging = false;
				// The selection counts as settled only now, which allows a reset tap on it.
				_realSelectedAbility = _selectedAbility;
				UpdateSelectedAbilityStats();
				
				_numRotates++;
				if(_numRotates == 3)
				{	
					// The crystal tutorial is shown from the first tutorial's callback.
					SFTutorial.ShowTutorial("TutorialAbilityLevels", v =>
					{
						SFTutorial.ShowTutorial("TutorialUseCrystal", null, 0.5f, false);
					}, 0.5f, false);
				}
			}
		}		
	}
 
	/// <summary>
	/// The ability's lowercase name builds the localization keys. The level is shown 1-based, so
	/// level 0 of 5 reads "1/5" after the lvl_id text.
	/// </summary>
	void UpdateSelectedAbilityStats()
	{
		SFAbility selectedAbility = SFSingleton<SFAbilityManager>.Instance.GetAbility(_selectedAbility.Type);
		
		var name = LEManager.GetLocString("ability_"+selectedAbility.GetName().ToLower()+"_name");
		var description = LEManager.GetLocString("ability_"+selectedAbility.GetName().ToLower()+"_description");
		var level = LEManager.GetLocString("lvl_id");
		AbilityNameText.text = name+" <color=white>["+level+" "+(selectedAbility.GetCurrentLevel() + 1)+"/"+selectedAbility.GetLevels()+"]</color>";
		AbilityDescriptionText.text = description;
		
		int slot = _abilities.IndexOf(_selectedAbility);
		// The default navigation focus follows the selection only when no crystals remain.
		if(SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals() == 0)
		{
			_navigationScreen.SetDefaultSelectableObjectIndex(slot);
		}
	}
	
	/// <summary>
	/// Rounds up to the next multiple; (100, 45) has remainder 10 and returns 100 + 45 - 10 = 135.
	/// </summary>
	int roundUp(int numToRound, int multiple) 
	{
		 if (multiple == 0) { return numToRound; }
		
		 var remainder = numToRound % multiple;
		
		 if (remainder == 0) { return numToRound; }
		
		 return numToRound + multiple - remainder;
	}
	
	int roundDown(int numToRound, int multiple)
	{
		 if (multiple == 0) { return numToRound; }
		
		 var remainder = numToRound % multiple;
		
		 if (remainder == 0) { return numToRound; }
		
		 return numToRound - multiple + remainder;
	}
	
	/// <summary>
	/// Only locks rotation input; _usable and any snap in progress are unaffected.
	/// </summary>
	public void DisableWheel()
	{
		SFDebug.Log("disabling wheel");
		_wheelLocked = true;
	}
	
	public void EnableWheel()
	{
		SFDebug.Log("enabling wheel");
		_wheelLocked = false;
		
	}
}
