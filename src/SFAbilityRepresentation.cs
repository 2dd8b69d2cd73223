/*
 * Serializable inspector data for an ability: its type, name, colour, and a per-level description,
 * modifier and crystal cost.
 */
using UnityEngine;
using System;

[Serializable]
public class SFAbilityRepresentationLevel
{
	[SerializeField]
	public string Description;
	
	[SerializeField]
	public float LevelAbilityModifier;
	
	[Tooltip("Cost in crystals")]
	[SerializeField]
	public int LevelUpCost;
}

[Serializable]
public class SFAbilityRepresentation : MonoBehaviour
{	
	[SerializeField]
	public SFAbilityTypes Type;
	
	[SerializeField]
	public string Name;
	
	[SerializeField]
	public Color AbilityColor;
	
	[Header("Ability Levels")]
	[SerializeField]
	public SFAbilityRepresentationLevel[]	Levels;
	
	public string GetUniqueIdentifier()
	{
		// Lowercased object name with spaces turned into underscores, so "Fire Ball" becomes
		// "fire_ball".
		return gameObject.name.ToLower().Replace(" ", "_");
	}
}
