using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Central class for the achievement logic. When an achievement is successfully completed (which
	/// is defined by a <c>SFAchievementTrigger</c>) then a reward will be given to the user.
	/// 
	/// Example: Record of a high score. When the high score is being broken then the user
	/// should get an achievement and reward.
	/// </summary>
	[UsedImplicitly]
	public class SFAchievement
	{
		/// <summary>
		/// An ID to identify an achievement (i.e. creating two identical achievements at once doesn't work).
		/// The achievement IDs must be unique!
		/// </summary>
		private readonly string _id;

		/// <summary>
		/// The icon that provides a nice visual appearance for this achievement.
		/// </summary>
		private readonly Sprite _icon;

		/// <summary>
		/// The name of this achievement.
		/// </summary>
		private readonly string _name;

		/// <summary>
		/// A description that will explain the reason for this achievement to the user.
		/// </summary>
		private readonly string _description;

		/// <summary>
		/// If <c>true</c> then the achievement will be resetted when the game has been reloaded.
		/// Sometimes this make sense (i.e. a user played not for a certain amount of time) and
		/// sometimes not (somebody achieved a high score in the past and the high score still stands).
		/// </summary>
		private readonly bool _resetOnReload;

		/// <summary>
		/// Each achievement has a trigger (condition that needs to be fulfilled to complete this achievement).
		/// </summary>
		private readonly SFAchievementTrigger _trigger;

		/// <summary>
		/// Reward to give the player in case the achievement succeeds.
		/// </summary>
		private readonly SFReward _reward;

		/// <summary>
		/// Defines the next achievement to unlock after this achievement is complete.
		/// </summary>
		private readonly string _nextAchievementId;

		/// <summary>
		/// The total number this achievement reached the requirements to be 
		/// completed (i.e. triggered).
		/// </summary>
		private int _completedTimes;

		/// <summary>
		/// Signals if this achievement is active (i.e. still in progress).
		/// </summary>
		private bool _active;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFAchievement"/> class (i.e. a new achievement).
		/// </summary>
		/// <param name="id">The identifier of this achievement.</param>
		/// <param name="icon">The icon image.</param>
		/// <param name="name">The name.</param>
		/// <param name="description">The description.</param>
		/// <param name="trigger">A trigger (condition that needs to be fulfilled to complete the achievement).</param>
		/// <param name="reward">The reward in case the trigger and therefore the achievement is complete.</param>
		/// <param name="resetOnReload">If set to <c>true</c> [reset on reload].</param>
		/// <param name="nextAchievementId">The next achievement identifier.</param>
		public SFAchievement(string id, [NotNull] Sprite icon, [NotNull] string name, [NotNull] string description, [NotNull] SFAchievementTrigger trigger, [NotNull] SFReward reward, bool resetOnReload, [CanBeNull] string nextAchievementId)
		{
			// The trigger is not linked back to this achievement here; SetParentAchievement must
			// be called on it before any score is added, or completing the trigger will fail on
			// the missing parent.
			this._id = id;
			this._icon = icon;
			this._name = name;
			this._description = description;
			this._trigger = trigger;
			this._reward = reward;
			this._resetOnReload = resetOnReload;
			this._nextAchievementId = nextAchievementId;
		}

		/// <summary>
		/// Gets the Identifier for this achievement.
		/// </summary>
		/// <returns>The ID of this achievement.</returns>
		[UsedImplicitly]
		public string GetId()
		{
			return this._id;
		}

		/// <summary>
		/// Returns the name of this achievement.
		/// </summary>
		/// <returns>The name of this achievement.</returns>
		public string GetName()
		{
			return this._name;
		}

		/// <summary>
		/// Gets the description of this achievement.
		/// </summary>
		/// <returns>The description of this achievement.</returns>
		[UsedImplicitly]
		public string GetDescription()
		{
			return this._description;
		}

		/// <summary>
		/// This method allows to identify if the achievement is activated or not.
		/// </summary>
		/// <returns><c>true</c>, if the achievement is activated, <c>false</c> otherwise.</returns>
		[UsedImplicitly]
		public bool IsActive()
		{
			return this._active;
		}

		/// <summary>
		/// This method allows to activate/deactivate an achievement.
		/// </summary>
		/// <param name="active">If set to <c>true</c> the achievement will be active, otherwise it will be deactivated.</param>
		[UsedImplicitly]
		public void SetActive(bool active)
		{
			this._active = active;
		}

		/// <summary>
		/// Decides if this achievement is completed or not (e.g. lets the trigger decide if the achivement is completed).
		/// </summary>
		/// <returns><c>true</c> if this achievement (completion condition)
		/// is  completed, <c>false</c> otherwise</returns>
		[UsedImplicitly]
		public bool IsCompleted()
		{
			return this._trigger.IsCompleted();
		}

		/// <summary>
		/// Identifies if this achievement will be resetted upon reload (i.e. freshly loaded).
		/// </summary>
		/// <returns><c>true</c> if this achievement will be resetted upon reload, <c>false</c> otherwise.</returns>
		[UsedImplicitly]
		public bool ResetOnReload()
		{
			return this._resetOnReload;
		}

		/// <summary>
		/// Gets the next achievement identifier. This is the achievement that follows this achievement
		/// in case this achievement is successfully completeed.
		/// </summary>
		/// <returns>The ID of the following achievement.</returns>
		[UsedImplicitly]
		public string GetNextAchievementID()
		{
			return this._nextAchievementId;
		}

		/// <summary>
		/// Returns the trigger of this achievement.
		/// </summary>
		/// <returns>The trigger (i.e. completion condition) of this achievement.</returns>
		public SFAchievementTrigger GetTrigger()
		{
			return this._trigger;
		}

		/// <summary>
		/// Returns the reward for this achievement. This reward will be given
		/// to the user if this achievement succeeds (is completed).
		/// </summary>
		/// <returns>The reward for of this achievement.</returns>
		[UsedImplicitly]
		public SFReward GetReward()
		{
			return this._reward;
		}

		/// <summary>
		/// NOTE: This method is called whenever the achievement succeeds and should never be called otherwise! 
		/// 
		/// Completes the achievement. Calling this method deactivates the achievement
		/// and increases the counter of how many times this archievement succeeded (i.e. completed).
		/// </summary>
		public void NotifyTriggerCompleted()
		{
			// Only reached from the trigger when its score first crosses the limit, so the
			// achievement is deactivated and the counter rises exactly once per completion.
			this._active = false;
			this._completedTimes++;
		}

		/// <summary>
		/// Resets the achievement.
		/// </summary>
		/// <remarks>This means start over with an empty achievement</remarks>
		public void Reset()
		{
			// Only the trigger score is cleared; the active flag and the completion count stay as
			// they are.
			_trigger.Reset();
		}

		/// <summary>
		/// Returns a string representation of this achievement.
		/// </summary>
		/// <returns>A string that represents the current achievement instance data.</returns>
		public override string ToString()
		{
			return this._name;
		}

		/// <summary>
		/// Returns the current progress (score) of the completion condition that is associated with this achievement.
		/// </summary>
		/// <returns>The progress as "score/limit".</returns>
		[UsedImplicitly]
		public string GetProgression()
		{
			// Both numbers are floats, so a half-done limit of 10 prints as "5/10".
			return this._trigger.GetScore() + "/" + this._trigger.GetLimit();
		}

		//Sets the data for this achievement from the storable
		/// <summary>
		/// Restores the achievement from storable data.
		/// </summary>
		/// <param name="storableData">The storable data.</param>
		/// <returns><c>true</c>, if from storable was restored, <c>false</c> otherwise.</returns>
		public bool RestoreFromStorable(string storableData)
		{
			if(storableData == null)
			{
				SFDebug.LogError("NULL DATA");
				return false;
			}
			
			// The stored format is "score:active:completedTimes", for example "3:True:1", as
			// written by GetStorable.
			string[] data = storableData.Split(':');
			
			// Extra or missing colons reject the whole record without changing any state.
			if(data.Length != 3)
			{
				SFDebug.LogError("Invalid data format : "+storableData);
				return false;
			}
			
			try{
				// The saved score is added to the current score rather than assigned, so restoring
				// is meant for a freshly reset trigger; restoring twice doubles the progress. If
				// the added score reaches the limit, the parent is notified and the achievement is
				// deactivated before the active flag is set.
				// All three are parsed before any is applied, so a malformed record changes nothing.
				float score = float.Parse(data[0]);
				bool active = bool.Parse(data[1]);
				int completedTimes = int.Parse(data[2]);
				this._trigger.IncreaseScore(score);
				// Set after the score so the saved flag overrides the deactivation a completing
				// restore may have caused.
				this._active = active;
				this._completedTimes = completedTimes;	
			}catch(Exception){
				SFDebug.LogError("Invalid data : "+storableData);
				return false;
			}
			
			return true;
		}
		
		//Returns the storable data for this achievement
		/// <summary>
		/// Gets the storable data which allows this achievement to be restored from storage (e.g. SD card).
		/// </summary>
		/// <returns>The storable data for this achievement.</returns>
		public string GetStorable()
		{
			// An incomplete achievement that resets on reload saves a score of 0, while completed
			// ones keep their score so they stay completed after reload; limit 10, score 4 and
			// reset on, for instance, gives "0:True:0".
			return (this._resetOnReload && !IsCompleted() ? 0 : this._trigger.GetScore())+":"+this._active+":"+this._completedTimes;
		}

		/// <summary>
		/// Gets the icon that is associated with this achievement.
		/// </summary>
		/// <returns>The icon representing this achievement visually.</returns>
		public Sprite GetImage()
		{
			return _icon;
		}
	}
}
