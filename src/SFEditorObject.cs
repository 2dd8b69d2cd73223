/*
 * Builds, for one placed level object, the lists of editable values and buttons that the level
 * editor UI shows, and lets the editor add or remove a small set of component types by string key.
 * On Start, InitializeVariables clears the variable, action and category lists and then runs each
 * Add...Variables method in a fixed order. Each of those looks for one kind of component on this
 * object or its children and, if it finds one, opens a category, appends SFEditorVariable entries
 * with get and set delegates and SFEditorAction entries with callbacks, then closes the category.
 * The delegates capture the components found at that moment, so later UI reads and writes go
 * straight to those components. Categories are index ranges into the two lists, so entries may
 * only be appended between a MarkCategoryStart and its matching MarkCategoryEnd.
 */
using System.Collections.Generic;
using LocalizationEditor;
using UnityEngine;
using UnityEngine.Events;

/**
 * Represents how an object would be transfered to the game.
 */
public class SFEditorObject : MonoBehaviour
{
	// Maps a component key string to an component type
	static public Dictionary<string, System.Type> ComponentTypes = new Dictionary<string, System.Type>
	{ 
		{"group", typeof(SFEditorGroup) },
		{"spin", typeof(SFSpinner) },
		{"physics", typeof (Rigidbody2D) },	
		{"animator", typeof (SFMover) },
		{"trap", typeof(SFTrap) },
        {"light", typeof(Light) }
	};

	/// <summary>
	/// String keys from ComponentTypes, appended by AddComponent only when it actually added a
	/// component. A key whose component was already on the object is therefore never listed here.
	/// RemoveComponent drops the first matching entry.
	/// </summary>
	public List<string> Components = new List<string>();

	// Stores info and function calls that should be displayed in the editor UI
	public List<SFEditorVariable> EditorVariables = new List<SFEditorVariable>();
	/// <summary>
	/// Buttons and shortcuts for the UI, filled by the same Add...Variables methods as
	/// EditorVariables. VariableCategories refers into both lists by index.
	/// </summary>
	public List<SFEditorAction> EditorActions = new List<SFEditorAction>();

	// Stored info from MarkCategoryStart() that is used to nest actions and variables into categories
    public List<SFVariableCategory> VariableCategories = new List<SFVariableCategory>();

    public bool IgnoreAdditive = true;

    // The time when this object was selected or deselected. Used to sort the list.
    [HideInInspector]
    public float LastSelectionTime = 0f;

	/// <summary>
	/// Builds the lists once when Unity starts the object. HideInGame is read during this pass, so
	/// it must be set before Start runs for it to hide the Color variable.
	/// </summary>
	void Start()
	{
		InitializeVariables();
	}

    // Add a new component from string name, and add it to the Components list
	public void AddComponent(string comp)
	{
		// An unknown key leaves type null, and the method logs and returns without changing
		// anything.
		System.Type type = null;
		ComponentTypes.TryGetValue(comp, out type);
		if(type == null)
		{
            SFDebug.LogError("failed to find compnent type " + comp);
			return;
		}
		// Adds the component only if none of that type already exists on this GameObject itself;
		// components on children are not checked. This keeps the object from gaining duplicate
		// components.
		Component c = gameObject.GetComponent(type);
		if(c == null)
		{
			gameObject.AddComponent(type);
			// Only keys whose components were actually added are recorded, so Components lists
			// what this method added.
			Components.Add(comp);
		}
	}

    // Remove a component on the object that matches comp
	public void RemoveComponent(string comp)
	{
		// An unknown key leaves type null. In that case nothing is destroyed, but the key is still
		// removed from Components below.
		System.Type type = null;
		ComponentTypes.TryGetValue(comp, out type);
		if (type != null)
		{
			Component c = gameObject.GetComponent(type);
			if(c != null)
			{
				// Unity's Destroy is deferred until the end of the frame, so GetComponent can
				// still return this component during the rest of the current frame.
				Destroy(c);
			}
		}
		// This runs whether or not a component was found, so the list stays in step with the
		// removal request. List.Remove only drops the first matching string.
		Components.Remove(comp);
	}

    // Generic call that returns the GameObject targeted by a button trigger
	public GameObject GetTarget()
	{
		// Uses the first SFButtonTrigger found on this object or its children and reports the
		// GameObject that owns its Animator target. It returns null when there is no trigger or no
		// target.
		SFButtonTrigger button = GetComponentInChildren<SFButtonTrigger>();
		if(button != null && button.Target != null)
		{
			return button.Target.gameObject;
		}
		return null;
	}

    // Generic call to set the target of a component
	public void SetTarget(GameObject go)
	{
		// Sets the first SFButtonTrigger's Target to go's Animator. If go has no Animator, the
		// trigger's Target becomes null. With no trigger present, nothing happens.
		SFButtonTrigger button = GetComponentInChildren<SFButtonTrigger>();
		if (button != null)
		{
			button.Target = go.GetComponent<Animator>();
		}
	}

    // Adds variables and actions to the EditorVariables and EditorActions lists, providing delegates and callbacks to the UI.
	public void InitializeVariables()
	{
		// All three lists are cleared first, so calling this again rebuilds them instead of adding
		// duplicate entries. Old categories would otherwise point at indices that no longer match.
		VariableCategories.Clear();
		EditorVariables.Clear();
		EditorActions.Clear();

		// The order of these calls is the order in which categories, variables and actions appear
		// in the lists. Each method returns early when its component is missing, so only relevant
		// sections appear.
		AddCommonVariables();
		AddColliderVariables();
		AddWaterVariables();
		AddGroupVariables();
		AddFogSettingsVariables();
		AddButtonTriggerVariables();
		AddSplineVariables();
		AddRigidBodyVariables();
		AddSpinnerVariables();
		AddCameraPointVariables();
		AddMoverVariables();
		AddTrapVariables();
        AddEnemyVariables();
        AddForceFieldVariables();
        AddLightVariables();
	}

    // Variables common to all objects
	void AddCommonVariables()
	{
        // The Object category is opened before the actions below. MarkCategoryEnd then counts
        // them, and it drops the category if nothing was added.
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_object));
        // Clone, like Delete and Reset Transform below, looks up SFGooEditor when the button runs
        // rather than when the list is built. It acts on the editor's current selection, not only
        // on this object. Ctrl+D is the shortcut.
        EditorActions.Add(new SFEditorAction()
        {
            Name = LEManager.GetLocString(LEKeys.editor_btn_clone),
			OnExecute = delegate() 
			{
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.OnCloneSelection();
			} , Code = KeyCode.D, Ctrl = true
		});
        EditorActions.Add(new SFEditorAction()
		{
			Name = LEManager.GetLocString(LEKeys.editor_btn_delete),
			OnExecute = delegate() 
			{
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.OnDeleteSelection();
			} , Code = KeyCode.Delete
		}
		);
		EditorActions.Add(new SFEditorAction()
		{
			Name = "Reset Transform",
			OnExecute = delegate() 
			{
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.ResetSelectedTransform();
			}
		}
		);
		
		// The sprite array is captured once here. Sprites added to children later are not tinted
		// by the setter below unless InitializeVariables runs again.
		var sprites = GetComponentsInChildren<SpriteRenderer>();
		// The Color variable appears only when there is at least one sprite and HideInGame is
		// false.
		if(sprites != null && sprites.Length > 0 && HideInGame == false)
        {
            EditorVariables.Add(new SFEditorVariable()
            {
                InternalName = "Color",
                Name = LEManager.GetLocString(LEKeys.editor_txt_color),
				Type = SFEditorVariableType.Color,
                GetValueMethod = delegate() { return _tintColor; },
                SetValueMethod = delegate(object val) 
				{ 
					_tintColor = (Color)val;
					SFFogSettings[] settings = GameObject.FindObjectsOfType<SFFogSettings>();
					foreach(SpriteRenderer spriteRenderer in sprites)
					{
						// Accessing .material gives each renderer its own material instance. That
						// instance is then registered with SFFogSettings so fog settings can reach
						// the tinted material too.
						spriteRenderer.material.SetColor("_Color", _tintColor);
						SFFogSettings.AddDynamicMaterial(spriteRenderer.material);
					}
				}
			});
        }
        MarkCategoryEnd();
	}
		

	/// <summary>
	/// Backing value for the sprite Color variable, shared by the getter and setter above. It
	/// starts at white.
	/// </summary>
	Color _tintColor = Color.white;
	
	// Water
	void AddWaterVariables()
	{
		// The water section needs both an SFWater and a BoxCollider2D in the children; if either
		// is missing the category is skipped.
		SFWater water = GetComponentInChildren<SFWater>();
		if(water == null)
		{
			return;
		}
        BoxCollider2D box = GetComponentInChildren<BoxCollider2D>();
        if (box == null)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_water));
        EditorVariables.Add(new SFEditorVariable()
        {
            Type = SFEditorVariableType.Rectangle,
            InternalName = "Area",
            Name = LEManager.GetLocString(LEKeys.editor_btn_area),
            GetValueMethod = delegate() 
			{ 
                // The rectangle's top-left corner is the transform position, and the box hangs
                // below it. Example: position (2,5) and box size (4,3) give Rect(2,2,4,3),
                // spanning y 2 to 5.
                Rect r = new Rect(transform.position.x, transform.position.y - box.size.y, box.size.x, box.size.y);
                return r; 
			},
            SetValueMethod = delegate(object val) 
			{
                Rect r = (Rect)val;
                Rect old = new Rect(transform.position.x, transform.position.y - box.size.y, box.size.x, box.size.y);
                // Pinning xMin and yMax to the old values keeps the top-left corner fixed at the
                // transform, so the user can only resize to the right and downward. The UI
                // rectangle's position otherwise has no effect.
                r.xMin = old.xMin;
                r.yMax = old.yMax;
                
                box.size = r.size;
				// The offset centres the box below and to the right of the transform, matching the
				// getter. Example: size (6,2) gives offset (3,-1), so the box covers x 0 to 6 and
				// y -2 to 0 relative to the transform. CreateWater then rebuilds the water for the
				// new area.
				box.offset = new Vector2(r.size.x * 0.5f, -r.size.y * 0.5f);
				water.CreateWater();
			}
		});
		MarkCategoryEnd();
	}

    // Collider
	void AddColliderVariables()
	{
		// This array decides only whether the section exists. The Collision delegates search the
		// children again on every call.
		Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
		if(colliders == null || colliders.Length == 0)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_collider));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Collision",
			Name = LEManager.GetLocString(LEKeys.editor_txt_collision),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() 
			{ 
				// Searching again on each read means colliders added or removed after
				// initialization are still counted. The value is true if at least one collider is
				// enabled.
				colliders = GetComponentsInChildren<Collider2D>();

				bool anyEnabled = false;
				foreach(Collider2D col in colliders)
				{
					if(col.enabled)
					{
						anyEnabled = true;
					}
				}
				return anyEnabled; 
			},
			SetValueMethod = delegate(object v) 
			{
				colliders = GetComponentsInChildren<Collider2D>();

				foreach(Collider2D col in colliders)
				{
                    // Every collider found gets the same enabled state, so a mixed state collapses
                    // to all on or all off after any write.
                    col.enabled = (bool)v;
				}
			}
		});

		// Trigger and Slippery act only on the first Collider2D found, unlike Collision, which
		// covers all colliders.
		Collider2D col = GetComponentInChildren<Collider2D>();
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Trigger",
			Name = LEManager.GetLocString(LEKeys.editor_txt_trigger),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return col.isTrigger; },
			SetValueMethod = delegate(object v) { col.isTrigger = (bool)v; }
		});

		// The editor is looked up once and captured. The Slippery value is true only when the
		// collider uses exactly the editor's SlipperyMaterial, and setting it false clears the
		// material to null.
		SFGooEditor gooEditor = GameObject.FindObjectOfType<SFGooEditor>();
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Slippery",
			Name = LEManager.GetLocString(LEKeys.editor_txt_slippery),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return col.sharedMaterial == gooEditor.SlipperyMaterial;  },
			SetValueMethod = delegate(object v) 
			{
				bool slippery = (bool)v;
				col.sharedMaterial = slippery ? gooEditor.SlipperyMaterial : null;

                // Toggle collider to update changes if its active in the world
                if (col.enabled)
                {
                    // Disabling and re-enabling the collider makes the physics engine pick up the
                    // new shared material on a live collider. A disabled collider is left
                    // disabled.
                    col.enabled = false;
                    col.enabled = true;
                }
			}
		});
        MarkCategoryEnd();
	}

	// Add a button to edit nested objects in a group
	void AddGroupVariables()
	{
		// Unlike most sections, this searches only this GameObject, not its children, so a group
		// nested in a child does not add the button.
		SFEditorGroup group = GetComponent<SFEditorGroup>();
        if (group == null)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_group));
        EditorActions.Add(new SFEditorAction()
		{
			Name = LEManager.GetLocString(LEKeys.editor_btn_groupedit),
			OnExecute = delegate() 
			{
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.OnEditGroupButtonClicked(group);
			}
		});
		MarkCategoryEnd();
	}

	// Fog settings
	void AddFogSettingsVariables()
	{
		// Each fog setter below changes one field and then calls ApplyFog with all three current
		// values, so the fog is always reapplied as a complete set.
		SFFogSettings fogSettings = GetComponentInChildren<SFFogSettings>();
		if(fogSettings == null)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_fogsettings));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "FogColor",
			Name = LEManager.GetLocString(LEKeys.editor_txt_fog_color),
			Type = SFEditorVariableType.Color,
			GetValueMethod = delegate() { return fogSettings.FogColor;},
			SetValueMethod = delegate(object val) 
			{ 
				fogSettings.FogColor = (Color)val;		
				fogSettings.ApplyFog(fogSettings.FogColor, fogSettings.FogMinDistance, fogSettings.FogMaxDistance);
			}
		});
		// The minimum fog distance ranges from -10 to 12 in the UI. The maximum below sets only
		// MaxValue 12.
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "MinFogDist",
			Name = LEManager.GetLocString(LEKeys.editor_txt_minfogdist),
			Type = SFEditorVariableType.Float,
			MinValue = -10f,
			MaxValue = 12f,
			GetValueMethod = delegate() { return fogSettings.FogMinDistance;},
			SetValueMethod = delegate(object val) 
			{ 
				fogSettings.FogMinDistance = (float)val;		
				fogSettings.ApplyFog(fogSettings.FogColor, fogSettings.FogMinDistance, fogSettings.FogMaxDistance);
			}
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "MaxFogDist",
			Name = LEManager.GetLocString(LEKeys.editor_txt_maxfogdist),
			Type = SFEditorVariableType.Float,
			MaxValue = 12f,
			GetValueMethod = delegate() { return fogSettings.FogMaxDistance;},
			SetValueMethod = delegate(object val) { fogSettings.FogMaxDistance = (float)val;
				fogSettings.ApplyFog(fogSettings.FogColor, fogSettings.FogMinDistance, fogSettings.FogMaxDistance);
			}
		});
		MarkCategoryEnd();
	}

	// Target, AutoReset, AutoResetTime and AutoResetTarget for button types
	void AddButtonTriggerVariables()
	{
		// A button trigger and a lever share one section. Both are looked up, and either one is
		// enough to show it.
		SFLever lever = GetComponentInChildren<SFLever>();
		SFButtonTrigger buttonTrigger = GetComponentInChildren<SFButtonTrigger>();
		if(buttonTrigger == null && lever == null)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_buttontrigger));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Target",
			Name = LEManager.GetLocString(LEKeys.editor_txt_target),
			Type = SFEditorVariableType.Reference,
			GetValueMethod = delegate() 
			{ 
				// The button trigger is checked before the lever, and a mover target is preferred
				// over an animator target. Example: a trigger with both TargetMover and Target set
				// reports the mover's GameObject.
				if(buttonTrigger != null)
				{
					if(buttonTrigger.TargetMover != null) 
						return buttonTrigger.TargetMover.gameObject;
					if(buttonTrigger.Target != null) 
						return buttonTrigger.Target.gameObject;
				}
				if(lever != null)
				{
					if(lever.TargetMover != null) 
						return lever.TargetMover.gameObject;
					if(lever.TargetAnimator != null) 
						return lever.TargetAnimator.gameObject;
				}
				return null;
			},
			SetValueMethod = delegate(object val) 
			{ 
				// The new target's mover and animator are each assigned only if present. A
				// component the new target lacks leaves the old reference in place, so a trigger
				// can still hold a mover from a previous target.
				GameObject newTarget = (GameObject)val;
                SFMover mover = newTarget.GetComponent<SFMover>();
				if(buttonTrigger != null)
				{
                    if (mover != null)
                        buttonTrigger.TargetMover = mover;
                    Animator anim = newTarget.GetComponent<Animator>();
                    if (anim != null)
                        buttonTrigger.Target = anim;
                }
				if(lever != null)
				{
                    if (mover != null)
                        lever.TargetMover = mover;
                    Animator animator = newTarget.GetComponent<Animator>();
                    if (animator != null)
                        lever.TargetAnimator = animator;
                }
			},
			IsValidReferenceMethod = delegate(GameObject go) 
			{ 
				// The UI accepts as a target only objects that carry an Animator or an SFMover on
				// the object itself.
				Animator animator = go.GetComponent<Animator>();
				if(animator != null)
				{
					return true;
				}
                SFMover mover = go.GetComponent<SFMover>();
                if (mover != null)
                {
                    return true;
                }
                return false;
			}
		});


		// AutoReset is shown only for button triggers; levers get just the reset-target and time
		// values below.
		if (buttonTrigger != null)
		{
            EditorVariables.Add(new SFEditorVariable()
            {
                InternalName = "AutoReset",
                Name = LEManager.GetLocString(LEKeys.editor_btn_autoreset),
                Type = SFEditorVariableType.Bool,
                GetValueMethod = delegate() { return buttonTrigger.AutoReset; },
                SetValueMethod = delegate(object val) { buttonTrigger.AutoReset = (bool)val; }
            });
        }

		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "ResetTarget",
			Name = LEManager.GetLocString(LEKeys.editor_btn_resettarget),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() 
			{ 
				// If neither component is present any more, the UI sees true as the default;
				// AutoResetTime below falls back to 1.
				if(buttonTrigger != null)
					return buttonTrigger.AutoResetTarget; 
				if(lever != null)
					return lever.AutoResetTarget; 
				return true;
			},
			SetValueMethod = delegate(object val) 
			{ 
				// When both a trigger and a lever are present, both receive the same value, while
				// the getter reports only the trigger's.
				if(buttonTrigger != null)
					buttonTrigger.AutoResetTarget = (bool)val; 
				if(lever != null)
					lever.AutoResetTarget = (bool)val; 
			}
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "AutoResetTime",
			Name = LEManager.GetLocString(LEKeys.editor_txt_autoresettime),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() 
			{ 
				if(buttonTrigger != null)
					return buttonTrigger.AutoResetTime; 
				if(lever != null)
					return lever.AutoResetTime; 
				return 1f;
			},
			SetValueMethod = delegate(object val) 
			{ 
				if(buttonTrigger != null)
					buttonTrigger.AutoResetTime = (float)val; 
				if(lever != null)
					lever.AutoResetTime = (float)val; 
			}
		});
        MarkCategoryEnd();
	}
		
	// Spline Tools
	void AddSplineVariables()
	{
		// The Shape section needs an SFSpline in the children; its variables and actions all work
		// on that one spline.
		SFSpline spline = GetComponentInChildren<SFSpline>();

		if(spline == null)
		{
			return;
		}
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_shape));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Fill",
			Name = LEManager.GetLocString(LEKeys.editor_txt_fill),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return spline.Fill; },
			SetValueMethod = delegate(object val) 
			{
				bool oldFill = spline.Fill;
				
				spline.Fill = (bool)val;

				// The mesh is rebuilt only when the fill value actually changes, so setting the
				// same value again costs nothing.
				if((bool)val != oldFill)
				{
					spline.BuildMesh(spline.RenderPoints);
				}
			}
		});

		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Color",
			Name = LEManager.GetLocString(LEKeys.editor_txt_color),
			Type = SFEditorVariableType.Color,
            GetValueMethod = delegate() 
            { 
                // OriginalColor is an object, so a Color stored there is boxed and the null test
                // tells whether any color has been set. If none has, the MeshRenderer's material
                // color is used, and red if there is no renderer.
                if(OriginalColor != null)
                    return OriginalColor;


                MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
                if(mr != null && mr.material != null)
                    return mr.material.color;
			
                return Color.red;
            },
			SetValueMethod = delegate(object val) 
			{ 
				Color col = (Color)val;
				MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();

				// The color is remembered even if this GameObject itself has no MeshRenderer, so
				// the getter still returns it.
				OriginalColor = col;

				if(mr != null && mr.material != null)
				{
					mr.material.color = col;
					SFFogSettings.AddDynamicMaterial(mr.material);
				}
			}
		});

		EditorActions.Add(new SFEditorAction()
		{
			Name = LEManager.GetLocString(LEKeys.editor_btn_editshape),
			OnExecute = delegate() 
			{
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.OnEditShape();
			}
		});
		
		EditorActions.Add(new SFEditorAction()
		{
			Name = LEManager.GetLocString(LEKeys.editor_btn_shapesmooth),
			OnExecute = delegate() 
			{
				// Smoothing changes RenderPoints, so the mesh is rebuilt from them. The object is
				// then cleared and reselected so the selection gizmo refreshes around the new
				// shape.
				spline.SmoothRenderPoints();
				spline.BuildMesh(spline.RenderPoints);
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.SelectionGizmo.ClearSelection();
				goo.SelectionGizmo.AddToSelection(transform);	
			}, Code = KeyCode.F, Ctrl = true
		});
		
		EditorActions.Add(new SFEditorAction()
		{
			Name = "Update UVs",
			OnExecute = delegate() 
			{
				// Rebuilds the mesh from the current points without smoothing, then reselects the
				// object the same way as Smooth. R is the shortcut, with no Ctrl.
				spline.BuildMesh(spline.RenderPoints);
				SFGooEditor goo = GameObject.FindObjectOfType<SFGooEditor>();
				goo.SelectionGizmo.ClearSelection();
				goo.SelectionGizmo.AddToSelection(transform);	
			}, Code = KeyCode.R
		});
		MarkCategoryEnd();
	}

	// RigidBody Variables
	void AddRigidBodyVariables()
	{
		// Also finds Rigidbody2D components added through AddComponent with the "physics" key.
		Rigidbody2D rigidBody = GetComponentInChildren<Rigidbody2D>();
		if(rigidBody == null)
		{
			return;
		}
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_physics));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Animated",
			Name = LEManager.GetLocString(LEKeys.editor_txt_animated),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return rigidBody.isKinematic; },
			SetValueMethod = delegate(object val) 
			{
				// The Animated value is the rigidbody's isKinematic flag.
				rigidBody.isKinematic = (bool)val;
			}
		});

		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Mass",
			Name = LEManager.GetLocString(LEKeys.editor_txt_mass),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() { return rigidBody.mass; },
			SetValueMethod = delegate(object val) 
			{ 
				// The UI sets only a maximum of 20 for mass; no minimum is given.
				rigidBody.mass = (float)val;
			},
			MaxValue = 20f
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Fixed Angle",
			Name = LEManager.GetLocString(LEKeys.editor_txt_fixedangle),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return rigidBody.fixedAngle;},
			SetValueMethod = delegate(object val) { rigidBody.fixedAngle = (bool)val;}
		});
		MarkCategoryEnd();
	}

	// Spin Controls
	void AddSpinnerVariables()
	{
		// A spin component and an SFSpinner share this section; either is enough.
		spin spin = GetComponentInChildren<spin>();
		SFSpinner spinner = GetComponentInChildren<SFSpinner>();
		if(spinner == null && spin == null)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_spin));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Speed",
			Name = LEManager.GetLocString(LEKeys.editor_txt_spin_speed),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() 
			{ 
				// SFSpinner's speed is preferred when both exist, and the setter below writes the
				// value to both.
				if(spinner != null)
				{
					return spinner.speed; 
				}
				if(spin != null)
				{
					return spin.speed; 
				}
				return 0;
			},
			SetValueMethod = delegate(object val) 
			{ 
				if(spinner != null)
				{
					spinner.speed = (float)val;
				}
				if(spin != null)
				{
					spin.speed = (float)val;
				}
			},
			MaxValue = 50f,
			MinValue = -50f
		});

		// Spin Change Time exists only for the spin type and ranges from -1 to 5.
		if(spin != null) 
		{
			EditorVariables.Add(new SFEditorVariable()
			{
				InternalName = "SpinChangeTime",
				Name = "Spin Change Time",
				Type = SFEditorVariableType.Float,
				GetValueMethod = delegate() 
				{ 
					return spin.ChangeTimer; 
				},
				SetValueMethod = delegate(object val) 
				{ 
					spin.ChangeTimer = (float)val;
				},
				MaxValue = 5f,
				MinValue = -1f
			});
		}
        MarkCategoryEnd();
	}

	// Camera Controls
	void AddCameraPointVariables()
	{
		SFCameraPoint cameraPoint = GetComponentInChildren<SFCameraPoint>();
		if(cameraPoint == null)
        {
            return;
        }
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_camera));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Area",
			Name = LEManager.GetLocString(LEKeys.editor_btn_area),
			Type = SFEditorVariableType.Rectangle,
			GetValueMethod = delegate() 
			{ 
				// cameraPoint.distance is a half-size around the camera point's position. Example:
				// position (10,4) and distance (3,2) give Rect(7,2,6,4).
				Vector2 min = (Vector2)cameraPoint.transform.position - cameraPoint.distance;
				Vector2 max = (Vector2)cameraPoint.transform.position + cameraPoint.distance;
				return new Rect(min.x, min.y, max.x - min.x, max.y - min.y); 
			},
			SetValueMethod = delegate(object val) 
			{ 
				Rect r = (Rect)val;
				// Only the size is used: half of it becomes the new distance, and the rectangle's
				// position is ignored, so the area stays centred on the camera point. Taking
				// absolute values keeps the distance positive when a rectangle is dragged inside
				// out, e.g. size (-6,4) becomes distance (3,2).
				cameraPoint.distance = r.size * 0.5f;
                cameraPoint.distance.x = Mathf.Abs(cameraPoint.distance.x);
                cameraPoint.distance.y = Mathf.Abs(cameraPoint.distance.y);
            }
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Zoom",
			Name = LEManager.GetLocString(LEKeys.editor_txt_zoom),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() { return -cameraPoint.zoom_level;},
			SetValueMethod = delegate(object val) { cameraPoint.zoom_level = -(float)val;},
			MinValue = 1f,
			MaxValue = 30f
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "OnlyZoom",
			Name = LEManager.GetLocString(LEKeys.editor_txt_onlyzoom),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return cameraPoint.zoom_point;},
			SetValueMethod = delegate(object val) { cameraPoint.zoom_point = (bool)val;}
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "OffsetX",
			Name = LEManager.GetLocString(LEKeys.editor_txt_offsetx),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() { return cameraPoint.offset.x;},
			SetValueMethod = delegate(object val) { cameraPoint.offset.x = (float)val;},
			MinValue = -8f,
			MaxValue = 8f
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "OffsetY",
			Name = LEManager.GetLocString(LEKeys.editor_txt_offsety),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() { return cameraPoint.offset.y;},
			SetValueMethod = delegate(object val) { cameraPoint.offset.y = (float)val;},
			MinValue = -8f,
			MaxValue = 8f
		});
        MarkCategoryEnd();
	}

	// Mover Controls
	void AddMoverVariables()
	{
		// The SFMover must be on this GameObject itself, where AddComponent with the "animator"
		// key puts it.
		SFMover mover = GetComponent<SFMover>();
		if (mover == null)
		{
			return;
		}
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_animator));
        SFGooEditor gooEditor = GameObject.FindObjectOfType<SFGooEditor>();
		
		EditorActions.Add(new SFEditorAction()
		{
			Name = LEManager.GetLocString(LEKeys.editor_btn_animate),
			OnExecute = delegate() 
			{
				// Opening the animator tool hides the top buttons and the create toolbar. The tool
				// is therefore expected to restore them when it closes.
				gooEditor.AnimatorTool.SetMover(mover);
				gooEditor.AnimatorTool.gameObject.SetActive(true);

				gooEditor.TopButtons.gameObject.SetActive(false);
				gooEditor.CreateToolbar.gameObject.SetActive(false);
			}
		});

		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Velocity",
			Name = LEManager.GetLocString(LEKeys.editor_txt_spin_speed),
			Type = SFEditorVariableType.Float,
			GetValueMethod = delegate() 
			{ 
				// Velocity is limited to 0 to 20 in the UI, so the direction comes from the
				// Forward flag rather than a negative speed.
				return mover.Velocity; 
			},
			SetValueMethod = delegate(object val) 
			{ 
				mover.Velocity = (float)val;
			},
			MaxValue = 20f,
			MinValue = 0f
		});

		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Forward",
			Name = LEManager.GetLocString(LEKeys.editor_txt_forward),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return mover.MovesForward;},
			SetValueMethod = delegate(object val) { mover.MovesForward = (bool)val;}
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Auto",
			Name = LEManager.GetLocString(LEKeys.editor_txt_auto),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return mover.AutoPlay;},
			SetValueMethod = delegate(object val) { mover.AutoPlay = (bool)val;}
		});
		EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Loop",
			Name = LEManager.GetLocString(LEKeys.editor_txt_loop),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() { return mover.Looping;},
			SetValueMethod = delegate(object val) { mover.Looping = (bool)val;}
		});
        MarkCategoryEnd();
	}

	// Trap controls
	void AddTrapVariables()
	{
		// The trap section needs an SFTrap in the children; both variables write straight to it.
		SFTrap trap = GetComponentInChildren<SFTrap>();
		if (trap == null)
		{
			return;
		}
        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_trap));
        EditorVariables.Add(new SFEditorVariable()
		{
			Type = SFEditorVariableType.Bool,
			InternalName = "InstantDeath",
			Name = LEManager.GetLocString(LEKeys.editor_txt_instantdeath),
			GetValueMethod = delegate() 
			{ 
				// Instant Death is the inverse of InjureGoo: a trap that injures goo is shown as
				// not instantly deadly, and setting it true turns InjureGoo off.
				return !trap.InjureGoo; 
			},
			SetValueMethod = delegate(object val) 
			{ 
				trap.InjureGoo = !(bool)val;
				
			}
		});

		EditorVariables.Add(new SFEditorVariable()
		{
			Type = SFEditorVariableType.Bool,
			InternalName = "Affect Enemies",
			Name = LEManager.GetLocString(LEKeys.editor_txt_affectenemies),
			GetValueMethod = delegate() 
			{ 
				return trap.InjureEnemies; 
			},
			SetValueMethod = delegate(object val) 
			{ 
				trap.InjureEnemies = (bool)val;
				
			}
		});
        MarkCategoryEnd();
	}

	void AddEnemyVariables()
	{
		// Either an SFCrawler or an SFEnemy on this object itself enables the section, and Flipped
		// applies to both.
		SFCrawler crawler = GetComponent<SFCrawler>();
		SFEnemy enemy = GetComponent<SFEnemy>();
		if (enemy == null && crawler == null)
		{
			return;
		}
		

        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_enemy));
        EditorVariables.Add(new SFEditorVariable()
		{
			InternalName = "Flipped",
			Name = LEManager.GetLocString(LEKeys.editor_txt_flipped),
			Type = SFEditorVariableType.Bool,
			GetValueMethod = delegate() 
			{ 
				// Unity reports eulerAngles.y in the range 0 to 360, so any yaw above 90 counts as
				// flipped. The setter only ever writes 0 or 180.
				float angle = transform.rotation.eulerAngles.y;
				SFDebug.Log("Angle=" + angle);
				if ( angle > 90f)
				{
					return true;
				}
				return false;
			},
			SetValueMethod = delegate(object val) 
			{ 
				// The x and z rotations are kept, and only the yaw is snapped to 180 for flipped
				// or 0 for not flipped.
				Vector3 vec = transform.rotation.eulerAngles;
				if ((bool)val == true)
				{
					vec.y = 180f;
				}
				else
				{
					vec.y = 0f;
				}
				transform.rotation = Quaternion.Euler(vec);
			}
		});

		// Start Reversed exists only for crawlers.
		if (crawler != null)
		{
			EditorVariables.Add(new SFEditorVariable()
			{
				InternalName = "StartReversed",
				Name = LEManager.GetLocString(LEKeys.editor_txt_start_reversed),
				Type = SFEditorVariableType.Bool,
				GetValueMethod = delegate() 
				{ 
					return crawler.StartReversed;
				},
				SetValueMethod = delegate(object val) 
				{ 
					crawler.StartReversed = (bool)val;
				}
			});
		}
		MarkCategoryEnd();
	}

    void AddForceFieldVariables()
    {
        // The force field section needs an AreaEffector2D on this object. Its area uses the
        // BoxCollider2D on the same object.
        AreaEffector2D effector = GetComponent<AreaEffector2D>();
        if (effector == null)
        {
            return;
        }

        BoxCollider2D collider = GetComponent<BoxCollider2D>();

        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_force_field));
        EditorVariables.Add(new SFEditorVariable()
        {
            InternalName = "Force",
            Name = LEManager.GetLocString(LEKeys.editor_txt_force),
            Type = SFEditorVariableType.Float,
            GetValueMethod = delegate() { return effector.forceMagnitude; },
            SetValueMethod = delegate(object val) { effector.forceMagnitude = (float)val; },
            MinValue = -10f,
            MaxValue = 10f
        });
        EditorVariables.Add(new SFEditorVariable()
        {
            InternalName = "Angle",
            Name = LEManager.GetLocString(LEKeys.editor_txt_angle),
            Type = SFEditorVariableType.Float,
            GetValueMethod = delegate() { return effector.forceAngle; },
            SetValueMethod = delegate(object val) { effector.forceAngle = (float)val; },
            MinValue = 0,
            MaxValue = 360
        });
        EditorVariables.Add(new SFEditorVariable()
        {
            InternalName = "Area",
            Name = LEManager.GetLocString(LEKeys.editor_btn_area),
            Type = SFEditorVariableType.Rectangle,
            GetValueMethod = delegate() 
            { 
                // Collider bounds are in world space, so the rectangle shown is the world-space
                // box.
                Bounds b = collider.bounds; 
                return new Rect(b.min.x, b.min.y, b.size.x, b.size.y); 
            },
            SetValueMethod = delegate(object val) 
            { 
		        Rect r = (Rect)val;
                // The offset is measured from the transform position. Example: position (1,1) and
                // rectangle (0,0,4,2), centred at (2,1), give offset (1,0) and size (4,2).
                collider.offset = r.center - (Vector2)transform.position;
		        collider.size = r.size;
            }
        });
        MarkCategoryEnd();
    }

    void AddLightVariables()
    {
        // The first Light in the children is used. It can come from AddComponent with the "light"
        // key.
        Light light = GetComponentInChildren<Light>();
        if (light == null)
        {
            return;
        }

        MarkCategoryStart(LEManager.GetLocString(LEKeys.editor_txt_light));
        EditorVariables.Add(new SFEditorVariable()
        {
            InternalName = "LightColor",
            Name = LEManager.GetLocString(LEKeys.editor_txt_color),
            Type = SFEditorVariableType.Color,
            GetValueMethod = delegate() { return light.color; },
            SetValueMethod = delegate(object val)
            {
                light.color = (Color)val;
            }
        });
        EditorVariables.Add(new SFEditorVariable()
        {
            InternalName = "Range",
            Name = LEManager.GetLocString(LEKeys.editor_txt_range),
            Type = SFEditorVariableType.Float,
            GetValueMethod = delegate() { return light.range; },
            SetValueMethod = delegate(object val)
            {
                light.range = (float)val;
            },
            MinValue = 0.1f,
            MaxValue = 20f
        });
        EditorVariables.Add(new SFEditorVariable()
        {
            InternalName = "Intensity",
            Name = LEManager.GetLocString(LEKeys.editor_txt_intensity),
            Type = SFEditorVariableType.Float,
            GetValueMethod = delegate() { return light.intensity; },
            SetValueMethod = delegate(object val)
            {
                light.intensity = (float)val;
            },
            MinValue = 0f,
            MaxValue = 5f
        });
        MarkCategoryEnd();
    }

    void MarkCategoryStart(string name)
    {
        SFVariableCategory category = new SFVariableCategory();
        category.Name = name;
        // A category stores where its entries begin in both lists. Example: with 3 variables and 1
        // action already present, VarStart is 3 and ActionStart is 1.
        category.VarStart = EditorVariables.Count;
        category.ActionStart = EditorActions.Count;
        VariableCategories.Add(category);
    }

    void MarkCategoryEnd()
    {
        // The last category added is taken to be the one the matching MarkCategoryStart opened, so
        // calls must not nest. This requires a preceding MarkCategoryStart; with an empty list the
        // index would be -1.
        SFVariableCategory category = VariableCategories[VariableCategories.Count - 1];
        // The counts are whatever was appended since the start. Example: VarStart 3 and 5
        // variables now give VarCount 2.
        category.VarCount = EditorVariables.Count - category.VarStart;
        category.ActionCount = EditorActions.Count - category.ActionStart;

        // Remove empty categories
        if(category.VarCount == 0 && category.ActionCount == 0)
        {
            // A section that added nothing leaves no empty heading in the UI.
            VariableCategories.RemoveAt(VariableCategories.Count - 1);
        }
    }

    // Color for objects that don't use Editor Variables (platforms etc)
    public object OriginalColor = null;

    // Whether to show color variables in-game
    public bool HideInGame = false;
}
