using System;
using System.Linq;
using UnityEngine;
using Object = System.Object;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Trigger class that is realted to the survival object if an item bites the user's fish.
	/// </summary>
	class SFSurvivalItemBiteAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// The ID of the item to identify if this item bite the player.
		/// </summary>
		private readonly string _itemId;

		/// <summary>
		/// If set, only the bites that kill the fish are counted.
		/// </summary>
		private readonly bool _dead;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFSurvivalItemBiteAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">The trigger type.</param>
		/// <param name="score">The maximum score needed to complete the associated achievement.</param>
		/// <param name="itemId">The item ID to in order to identify which item bites to considerer.</param>
		/// <param name="dead">If set to <c>true</c> the trigger will consider fish bites of item IDs only if the fish dies.</param>
		public SFSurvivalItemBiteAchievementTrigger(SFAchievementTriggerType type, float score, string itemId, bool dead) : base(type, score) 
		{
			this._itemId = itemId != null && itemId.Any() ? itemId : null;
			this._dead = dead;
		}

		/// <summary>
		/// Call this method to indicate that teh user's fish has been bitten by a survival item. The survival item
		/// will be identified by the item ID. If the item ID matches the tracked item (or no item is tracked)
		/// the trigger will update the achievement associated with this trigger.
		/// </summary>
		/// <param name="itemId">The item ID of the survival item the fish has been bitten by.</param>
		/// <param name="dead">If set to <c>true</c> the fish dies otherwise the fish survives.</param>
		/// <returns><c>true</c> if the trigger was able to update the associated achievement, <c>false</c> otherwise.</returns>
		public bool NotifyItemBite(string itemId, bool dead)
		{
			// With kill-only counting on, bites the fish survives are ignored before the ID check.
			if (this._dead && !dead)
			{
				return false;
			}

			bool itemBited = (this._itemId == null || this._itemId.Equals(itemId)) && this.IncreaseScore(1);

			if (itemBited)
			{
				SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Score : " + this.GetScore() + " from : " + this.GetLimit());
			}

			return itemBited;
		}
	}
}
