using System;
using System.Linq;
using UnityEngine;
using Object = System.Object;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Trigger class associated with the survival object hit events.
	/// </summary>
	class SFSurvivalItemHitAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// The ID of the item to consider while tracking the hit events.
		/// </summary>
		private readonly string _itemId;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFSurvivalItemHitAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">The trigger type.</param>
		/// <param name="score">The maximum score needed for the associated achievement to complete.</param>
		/// <param name="itemId">The identifier of the item of which hit events to consider.</param>
		public SFSurvivalItemHitAchievementTrigger(SFAchievementTriggerType type, float score, string itemId) : base(type, score) 
		{
			this._itemId = itemId != null && itemId.Any() ? itemId : null;
		}

		/// <summary>
		/// Calling this method causes this trigger to check if the item hit matches
		/// the specified ID in this trigger. If the ID is matching the trigger associated achievement
		/// will progress (if further that is possible).
		/// </summary>
		/// <param name="itemId">The item ID that has beens hit.</param>
		/// <returns><c>true</c> if the tracked ID contains the specified id (i.e. <code>itemId</code>) and the associated achievement could be progressed, otherwise returns <c>false</c>.</returns>
		public bool NotifyItemHit(string itemId)
		{
			// Unlike avoid and bite, this is a substring test on the tracked ID, so "Shark" counts
			// hits on "Sha" and on an empty ID; a null argument throws.
			bool itemHit = (this._itemId == null || this._itemId.Contains(itemId)) && this.IncreaseScore(1);

			if (itemHit)
			{
				SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Score : " + this.GetScore() + " from : " + this.GetLimit());
			}

			return itemHit;
		}
	}
}
