/*
 * Sets fog color and distances on a list of materials and on a shared static list of dynamic
 * materials. An instance without a collider applies its fog at Start. One with a collider acts as
 * a zone: when a tentacle enters, it animates the fog from the first material's current values to
 * its own over TransitionTime and records its SFUniqueId in LastAppliedFogSettingsId.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class SFFogSettings : MonoBehaviour
{
	// public
	public Color FogColor;
	public float FogMinDistance;
	public float FogMaxDistance = 6f;
	public float TransitionTime = 2f;
	public Material[] FogMaterials;
	
	private float _lastHitTime = -100f;
	public static string LastAppliedFogSettingsId;
	
	/// <summary>
	/// This list is static, so registered materials are shared by every instance and stay until
	/// ClearDynamicMaterials.
	/// </summary>
	static List<Material> _dynamicMaterialList = new List<Material>();

	public void Start()
	{
		Collider2D col = GetComponent<Collider2D>();
		if (col == null)
		{
			ApplyFog(FogColor, FogMinDistance, FogMaxDistance);
		}
		else
		{
			// col will be null on actual fog manager GameObject
			SFUniqueId uniqueId = GetComponent<SFUniqueId>();
			if (uniqueId == null)
			{
				gameObject.AddComponent<SFUniqueId>();
			}
		}
	}
	
	public void ApplyFog(Color fogColor, float fogMin, float fogMax)
	{
		foreach (Material material in FogMaterials)
		{
			if (material == null)
			{
				continue;
			}
			// Materials whose shader lacks _Fog are left untouched.
			if (material.HasProperty("_Fog"))
			{
				material.SetColor("_Fog", fogColor);
				material.SetFloat("_FogMinDistance", fogMin);
				material.SetFloat("_FogMaxDistance", fogMax);
			}
		}
		foreach (Material material in _dynamicMaterialList)
		{
			if (material == null)
			{
				continue;
			}
			if (material.HasProperty("_Fog"))
			{
				material.SetColor("_Fog", fogColor);
				material.SetFloat("_FogMinDistance", fogMin);
				material.SetFloat("_FogMaxDistance", fogMax);
			}
		}
	}
	
	public void OnTriggerEnter2D(Collider2D collider)
	{
		SFTentacle tentacleBase = collider.GetComponent<SFTentacle>();
        if (tentacleBase == null)
		{
        	return;
		}
		
        // A zone retriggers at most once every 8 seconds; _lastHitTime starts at -100, so the
        // first entry always passes.
        if (Time.time < _lastHitTime + 8f)
        {
            return;
        }
        _lastHitTime = Time.time;
        
		// warp from previous fog
		SFUniqueId uniqueId = GetComponent<SFUniqueId>();
		if (uniqueId != null)
		{
			LastAppliedFogSettingsId = uniqueId.UniqueId;
		}

		// The start values are read from FogMaterials[0] alone, so it must exist and stands in for
		// the whole set.
		var minDistanceStart = FogMaterials[0].GetFloat("_FogMinDistance");
		var maxDistanceStart = FogMaterials[0].GetFloat("_FogMaxDistance");
		Color startFogColor = FogMaterials[0].GetColor("_Fog");
		// The timer calls back with values from 0 to 1; at 0.5 every setting is halfway between
		// the start and this zone's fog.
		SFTimerManager.GetInstance().AddAnimator(0f, 1f, TransitionTime, delegate(float val)
		{
			Color color = Color.Lerp(startFogColor, FogColor, val);
			ApplyFog(color, Mathf.Lerp(minDistanceStart, FogMinDistance, val),
				Mathf.Lerp(maxDistanceStart, FogMaxDistance, val));
		});
	}

	public static void AddDynamicMaterial(Material dynamicMaterial)
	{
		// Duplicates are skipped by reference comparison.
		foreach (Material material in _dynamicMaterialList)
		{
			if (material == dynamicMaterial)
			{
				return;
			}
		}

		if (dynamicMaterial.HasProperty("_DestBlendMode"))
		{
			var blendOp = dynamicMaterial.GetInt("_DestBlendMode");
			// 1 = add, 2 = sub, 0 = default
			// add can be ignored as its black, can't be seen with fog anyway
			if (blendOp == 1)
			{
				return;
			}
		}

		_dynamicMaterialList.Add(dynamicMaterial);
		// update the fog for dynamic materials
		SFFogSettings[] fogSettings = FindObjectsOfType<SFFogSettings>();
		// Reapplies each scene fog so the new material matches right away; instances under
		// SFPrefabSpace are skipped.
		foreach (SFFogSettings setting in fogSettings)
		{
			// prefab instance
			if (setting.GetComponentInParent<SFPrefabSpace>() != null)
			{
				continue;
			}
			setting.ApplyFog(setting.FogColor, setting.FogMinDistance, setting.FogMaxDistance);
		}
	}

	public static void ClearDynamicMaterials()
	{
		_dynamicMaterialList.Clear();
	}
}
