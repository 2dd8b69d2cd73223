using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Trigger class in relation to the trigger type <see cref="SFAchievementTriggerType.VirtualItemEquipTrigger"/>.
	/// </summary>
	internal class SFVirtualItemEquipAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// The virtual item IDs of the virtual items to consider while tracking
		/// virtual item equip events that occur.
		/// </summary>
		private readonly string[] _virtualItemIds;

		/// <summary>
		/// List of all the virtual item IDs that have been equippedd already.
		/// </summary>
		private readonly List<string> _equippedItems = new List<string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="SFVirtualItemEquipAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">The trigger type.</param>
		/// <param name="score">The maximum score required to complete the associated achievement.</param>
		/// <param name="virtualItemIds">The virtual item IDs of teh items to consider for the equip event. Use this to identify the items that may have been equipped.</param>
		public SFVirtualItemEquipAchievementTrigger(SFAchievementTriggerType type, float score, string[] virtualItemIds) 
			: base(type, score)
		{
			// An empty list is treated as null, which makes every equip event count.
			this._virtualItemIds = virtualItemIds == null || !virtualItemIds.Any() ? null : virtualItemIds;
		}

		/// <summary>
		/// Calling this method, it is possible to update the state of the associated achievement.
		/// </summary>
		/// <remarks>
		/// At least one of the items needs to be present in the list of the virtual item IDs that
		/// this trigger tracks.
		/// </remarks>
		/// <param name="virtualItemIds">The virtual item IDs of the virtual items tht might have been equipped.</param>
		/// <returns><c>true</c> if at least one of the virtual item IDs is valid (i.e. present in the list of IDs) which causes the trigger to update the associated achievement, <code>false</code> otherwise.</returns>
		public bool NotifyVirtualItemEquiped(string[] virtualItemIds)
		{
			if (this._virtualItemIds == null)
			{
				// Without an ID list, each call adds exactly 1, however many items are passed, and
				// returns true even when the trigger has already completed.
				this.IncreaseScore(1);
				return true;
			}

			if (virtualItemIds == null || !virtualItemIds.Any())
			{
				return false;
			}

			bool equiped = false;

			foreach (string virtualItemId in virtualItemIds)
			{
				// Each tracked item counts only once per trigger, so equipping it again does not
				// add progress; the list is not cleared by Reset.
				if (this._equippedItems.Contains(virtualItemId))
				{
					continue;
				}

				if (this._virtualItemIds.Contains(virtualItemId))
				{
					// The score may already be complete here; the item is still recorded as
					// equipped.
					this.IncreaseScore(1);
					equiped = true;
					this._equippedItems.Add(virtualItemId);	
				}
			}

			if (equiped)
			{
				SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Score : " + this.GetScore() + " from : " + this.GetLimit());
			}

			return equiped;
		}
	}
}
