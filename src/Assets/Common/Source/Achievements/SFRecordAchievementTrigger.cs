using UnityEngine;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// <para>
	/// A trigger in relation to the <see cref="SFAchievementTriggerType.RecordTrigger"/> trigger type.
	/// For more information see <see cref="SFAchievementTriggerItem.FishBites"/> how this trigger works.
	/// </para>
	/// </summary>
	class SFRecordAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// Represents the number of fish bites to track. If the number is
		/// -1 then the user won't be watched for fish bites at all.
		/// </summary>
		private readonly int _fishBites;

		/// <summary>
		/// The start time to consider. This is handy for the consideration
		/// of the <c>_fishBites value</c>. It holds the start time of the attempt
		/// last updated with the tracked number of fish bites.
		/// </summary>
		private float _startTime = -1;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFRecordAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">Trigger type.</param>
		/// <param name="score">The score defines the time limit of the record.</param>
		/// <param name="fishBites">The fish bites to track. A value of -1 disables the consideration of fish bites.</param>
		public SFRecordAchievementTrigger(SFAchievementTriggerType type, float score, int fishBites) : base(type, score)
		{
			this._fishBites = fishBites;
		}

		/// <summary>
		/// Causes this trigger to check if the record has improved. A trigger is being completed if it has reached the maximum score.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="currentTime">The current time.</param>
		/// <param name="numberOfFishBites">The number of fish bites occurred.</param>
		/// <returns><c>true</c>, if the record has been updated, <c>false</c> otherwise.</returns>
		public bool NotifyRecordUpdated(float startTime, float currentTime, int numberOfFishBites)
		{
			// When a bite count is tracked, only updates with exactly that count are considered.
			if (this._fishBites != -1 && this._fishBites != numberOfFishBites)
			{
				return false;
			}

			if (this._fishBites == -1)
			{
				// The score stores the time truncated, so the truncated time is compared: a time of
				// 12.4 over a score of 12 is no new record.
				if ((int)currentTime <= this.GetScore()) 
				{
					return false;
				}
				
				// The score is raised to the whole-unit time, so it always equals the best time so
				// far; a current score of 12 and a time of 15.7 add 3.
				this.IncreaseScore((int)currentTime - this.GetScore());
			}
			else
			{
				// The start time is that of the attempt being updated.
				this._startTime = startTime;

				// The elapsed time is measured from the startTime argument.
				if ((int)(currentTime - this._startTime) <= this.GetScore()) 
				{
					return false;
				}
				
				this.IncreaseScore((int)(currentTime - this._startTime) - this.GetScore());
			}

			SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Current Time : " + this.GetScore() + " from : " + this.GetLimit());
			return true;
		}
	}
}
