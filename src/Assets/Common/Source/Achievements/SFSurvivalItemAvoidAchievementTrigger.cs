using System;
using System.Linq;
using UnityEngine;
using Object = System.Object;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Trigger class that is related to the survival object events if the user avoids an item.
	/// </summary>
	class SFSurvivalItemAvoidAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// The identifier of the item to avoid.
		/// </summary>
		private readonly string _itemId;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFSurvivalItemAvoidAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">The trigger type.</param>
		/// <param name="score">The maximum score (i.e. limit) to track to consider this trigger as completed.</param>
		/// <param name="itemId">The identifier of the item to avoid.</param>
		public SFSurvivalItemAvoidAchievementTrigger(SFAchievementTriggerType type, float score, string itemId) : base(type, score) 
		{
			// An empty ID is turned into null so it matches every item.
			this._itemId = itemId != null && itemId.Any() ? itemId : null;
		}

		/// <summary>
		/// Must be called if an item has been avoided by the user.
		/// </summary>
		/// <param name="itemId">The identifier of the item that was avoided.</param>
		/// <returns><c>true</c> if the ID matches the tracked item (or no item is tracked) and the score could be increased.</returns>
		public bool NotifyItemAvoided(string itemId)
		{
			// Any item counts when no ID is tracked; a tracked ID needs an exact match. Each avoid
			// adds 1.
			bool itemAvoided = (this._itemId == null || this._itemId.Equals(itemId)) && this.IncreaseScore(1);

			if (itemAvoided)
			{
				SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Score : " + this.GetScore() + " from : " + this.GetLimit());
			}

			return itemAvoided;
		}
	}
}
