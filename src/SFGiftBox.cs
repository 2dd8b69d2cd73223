/*
 * Chooses one weighted prefab in Awake and instantiates it when SpawnItem is called, announcing
 * any collectibles inside it; GetNumCollectibles reports the count set for that choice.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SFGiftBox : MonoBehaviour, SFSpawingBox {
	
	[SerializeField]
	public SFSpawnable[] Prefabs;
	
	private Transform _transform;
	private bool _isShuttingDown;
	private int _selectedSpawnable;

	public int UniqueId = -1;

	void Awake()
	{
		_transform = GetComponent<Transform>();
		var totalWeight = 0;
		foreach (var spawnable in Prefabs)
		{
			totalWeight += spawnable.Weight;
		}
		
		_selectedSpawnable = GetSpawnable(totalWeight);
	}

	public void SpawnItem()
	{
		SFDebug.Log("Lets spawn the gift : " + _isShuttingDown);
		// The counters go up before the quit check, so a gift opened while quitting still counts.
		if (SFPlatformAchievementsManager.GetInstance() != null)
		{
			SFPlatformAchievementsManager.GetInstance().IncrementAchievement("UnboxArtist");
			SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatCrates");
		}

		// Dont spawn if the application is quitting. Otherwise it spawns black empty throw outside the scene after
		// closing the game
		if (_isShuttingDown)
		{
			return;
		}
		
		SFSpawnable spawnable = _selectedSpawnable == -1 ? null : Prefabs[_selectedSpawnable];
		if (spawnable != null && spawnable.Spawnable != null)
		{
			GameObject itemGO = Instantiate(spawnable.Spawnable, _transform.position, Quaternion.identity) as GameObject;
			SFCollectible[] collectibles = itemGO.GetComponentsInChildren<SFCollectible>();
			if (collectibles != null && collectibles.Length > 0)
			{
				SFEventDelegator.Broadcast(SFEventTypes.CollectiblesSpawned, collectibles);
			}
		}
	}

	private int GetSpawnable(int totalWeight)
	{
		// The int Range leaves out totalWeight. Entries with no prefab are skipped without
		// subtracting their weight, so their share picks nothing: weights 3, 2 (empty) and 5 total
		// 10, a draw of 4 falls to 1 after the first entry and picks index 2, and a draw of 8 ends
		// at -1.
		var randomNumber = UnityEngine.Random.Range(0, totalWeight);
		
		for (var i = 0; i < Prefabs.Length; i++)
		{
			var spawnable = Prefabs[i];
			
			if (spawnable.Spawnable == null)
			{
				continue;
			}
			
			if (randomNumber < spawnable.Weight)
			{
				return i;
			}
			
			randomNumber -= spawnable.Weight;
		}

		// -1 means nothing spawns; with all weights 0, Range(0,0) gives 0 and no entry matches.
		return -1;
	}

	void OnApplicationQuit()
	{
		_isShuttingDown = true;
	}

	public int GetNumCollectibles()
	{
		if (_selectedSpawnable == -1)
		{
			return 0;
		}
		
		var spawnable = Prefabs[_selectedSpawnable];

		if (spawnable == null || spawnable.Spawnable == null)
		{
			return 0;
		}

		return spawnable.NumCollectibles;
	}

	[Serializable]
	public class SFSpawnable
	{
		public GameObject Spawnable;
		public int Weight;
		public int NumCollectibles;
	}
}	
