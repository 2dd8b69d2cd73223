using UnityEngine;

public class SFPlatformLeaderboard : MonoBehaviour {

	public string Id;

	public string GooglePlayId;

	public int LevelId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// PostScore looks up the Steam leaderboard by this name.
	/// </summary>
	public string GetPlatformId()
	{
		return Id;
	}
}
