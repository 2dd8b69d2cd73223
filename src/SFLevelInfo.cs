/*
 * Holds a level's name and best time as editable data only.
 */
using UnityEngine;

public class SFLevelInfo : MonoBehaviour
{
	public string LevelName = "The Lab";
	public int BestTime = 100;

	void Start()
	{
	}
	
	void Update()
	{
	
	}
}
