using UnityEngine;
using UnityEngine.Events;

public class SFPlatformAchievement : MonoBehaviour
{

	//you can rename this to avoid confusion, but do not change it to id
	public string AchievementId = string.Empty;

	public string GooglePlayId = string.Empty;

	public int CurrentStep;
	//1 means a simple achievement, where in a single action, one reaches the completed state, if 2+ -> incremental
	public int TotalSteps = 1;

	/// <summary>
	/// Exact equality, so a CurrentStep above TotalSteps would not count as completed.
	/// IncrementAchievement stops at completion for this reason.
	/// </summary>
	public bool IsCompleted()
	{
		return CurrentStep == TotalSteps;
	}

	//generally, we use the same name, as the achievement id
	public string GetPlatformId()
	{
		return AchievementId;
	}
		
}
