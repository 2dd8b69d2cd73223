using System;
using UnityEngine;
using Object = System.Object;

namespace Assets.Common.Source.Achievements.Triggers
{
	/// <summary>
	/// Trigger cass of type SFAchievementTriggerType.LostTrigger.
	/// 
	/// The score (limit) defines a time. If the user loses
	/// within this time the achievement is completed.
	/// </summary>
	class SFLoseAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SFLoseAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">Trigger type.</param>
		/// <param name="score">The score defines the time limit within which the user has to lose.</param>
		public SFLoseAchievementTrigger(SFAchievementTriggerType type, float score) : base(type, score) {}

		/// <summary>
		/// NOTE: This method should only be called when the user get dead.
		/// 
		/// Causes this trigger to check if the user has lost within the 
		/// set limit.
		/// </summary>
		/// <param name="currentTime">The time at which the user lost.</param>
		/// <returns><c>true</c>, if the score and therefore the achivement is completed, <c>false</c> otherwise.</returns>
		public bool NotifyLost(float currentTime)
		{
			// The time is cut down to whole units before comparing, so with a limit of 30 a loss
			// at 30.9 still counts and one at 31.0 does not.
			if ((int)currentTime > this.GetLimit()) 
			{
				return false;
			}

			// Adding the full limit completes the trigger in one step.
			this.IncreaseScore(this.GetLimit());
			SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Current Time : " + this.GetScore() + " from : " + this.GetLimit());
			return true;
		}
	}
}
