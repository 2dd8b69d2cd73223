using JetBrains.Annotations;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// A trigger (completion condition) for an achievement. The score of a trigger
	/// needs to be reached to complete the achievement. Each trigger has a certain
	/// limit.
	/// </summary>
	[UsedImplicitly]
	public abstract class SFAchievementTrigger
	{
		/// <summary>
		/// The parent achievement of this achievement trigger.
		/// </summary>
		private SFAchievement _parentAchievement;

		/// <summary>
		/// The type of the trigger. Each trigger has a certain type which defines the trigger.
		/// </summary>
		private readonly SFAchievementTriggerType _type;

		/// <summary>
		/// The maximum score and limit to reach to complete the achievement this trigger is a completion
		/// condition of.
		/// </summary>
		private readonly float _score;

		/// <summary>
		/// The current progress of this achievement (i.e. the current score relative to the limit).
		/// </summary>
		private float _currentScore;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">The type of the trigger.</param>
		/// <param name="score">The score which defines the limit and need to be reached for this achievement to complete successfully.</param>
		protected SFAchievementTrigger(SFAchievementTriggerType type, float score)
		{
			this._type = type;
			this._score = score;
		}

		/// <summary>
		/// Sets the parent achievement of this trigger.
		/// </summary>
		/// <param name="parentAchievement">The parent achievement this trigger should to be a completion condition of.</param>
		public void SetParentAchievement(SFAchievement parentAchievement)
		{
			this._parentAchievement = parentAchievement;
		}

		/// <summary>
		/// Increases the score (or anything else in the trigger).
		/// </summary>
		/// <param name="increament">The increament to add to the score.</param>
		/// <returns><c>true</c>, if the score could be increased, <c>false</c> otherwise (e.g. trigger already complete).</returns>
		public bool IncreaseScore(float increament)
		{
			// Once the limit is reached, further increments are refused, so the parent is notified
			// only once.
			if (this.IsCompleted())
			{
				return false;
			}
			else
			{
				// The increment may be negative; nothing here clamps the score at zero or at the
				// limit.
				_currentScore += increament;

				if (this.IsCompleted())
				{
					// The parent must have been set, otherwise this throws the first time the
					// trigger completes.
					this._parentAchievement.NotifyTriggerCompleted();
				}

				return true;
			}
		}

		/// <summary>
		/// Check if the score defined by the limit is reached.
		/// </summary>
		/// <returns><c>true</c>, if score is reached, <c>false</c> otherwise.</returns>
		public bool IsCompleted()
		{
			// A limit of zero or less makes the trigger complete from the start, so IncreaseScore
			// always returns false for it.
			return _currentScore >= _score;
		}

		/// <summary>
		/// Identifies the current score.
		/// </summary>
		/// <returns>The current score.</returns>
		[UsedImplicitly]
		public float GetScore()
		{
			return this._currentScore;
		}

		/// <summary>
		/// Identifies the limit of the score (i.e. maximum score for this trigger).
		/// </summary>
		/// <returns>The limit.</returns>
		[UsedImplicitly]
		public float GetLimit()
		{
			return this._score;
		}

		/// <summary>
		/// Resets this trigger (complete new start).
		/// </summary>
		public void Reset()
		{
			this._currentScore = 0;
		}

		/// <summary>
		/// Returns the name of the parent achievement associated with this trigger.
		/// </summary>
		/// <returns>The name of the parent achievement.</returns>
		protected string GetAchievementName()
		{
			return this._parentAchievement.GetName();
		}

		/// <summary>
		/// Gets the type of the trigger.
		/// </summary>
		/// <returns>The type of this trigger.</returns>
		[UsedImplicitly]
		public SFAchievementTriggerType GetTriggerType()
		{
			return this._type;
		}

	}
}
