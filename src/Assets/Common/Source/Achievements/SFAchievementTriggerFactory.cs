/*
 * Builds the concrete trigger for a designer-configured trigger item by switching on its type and
 * passing on only the fields that type reads. Each case calls a different subclass constructor. An
 * unhandled type is logged and yields no trigger.
 */
using System;
using Assets.Common.Source.Achievements.Triggers;
using UnityEngine;
using System.Linq;
using Object = System.Object;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Factory class for achievement triggers.
	/// </summary>
	internal static class SFAchievementTriggerFactory
	{
		/// <summary>
		/// Creates an achievement trigger based on the data provided in the <code>triggerItem</code>.
		/// </summary>
		/// <param name="triggerItem">The trigger item configuration.</param>
		/// <returns>A new instance of an achievement trigger.</returns>
		public static SFAchievementTrigger CreateAchievementTrigger(SFAchievementTriggerItem triggerItem)
		{
			// A single item ID is taken only when exactly one is listed. None or several give
			// null, which the single-item triggers treat as matching any item.
			string virtualItemId = triggerItem.VirtualItemIds != null && triggerItem.VirtualItemIds.Count() == 1 ? triggerItem.VirtualItemIds[0] : null;

			switch (triggerItem.TriggerType)
			{
				case SFAchievementTriggerType.VirtualItemUpdatedTrigger:
					return new SFVirtualItemUpdatedAchievementTrigger(triggerItem.TriggerType, triggerItem.Score, virtualItemId, triggerItem.Consume);
				case SFAchievementTriggerType.RecordTrigger:
					return new SFRecordAchievementTrigger(triggerItem.TriggerType, triggerItem.Score, triggerItem.FishBites);
				case SFAchievementTriggerType.LostTrigger:
					return new SFLoseAchievementTrigger(triggerItem.TriggerType, triggerItem.Score);
				case SFAchievementTriggerType.SurvivalItemAvoidTrigger:
					return new SFSurvivalItemAvoidAchievementTrigger(triggerItem.TriggerType, triggerItem.Score, virtualItemId);
				case SFAchievementTriggerType.SurvivalItemBiteTrigger:
					return new SFSurvivalItemBiteAchievementTrigger(triggerItem.TriggerType, triggerItem.Score, virtualItemId, triggerItem.Lose);
				case SFAchievementTriggerType.SurvivalItemHitTrigger:
					return new SFSurvivalItemHitAchievementTrigger(triggerItem.TriggerType, triggerItem.Score, virtualItemId);
				// The equip trigger is the only one that takes the whole ID list, so several items
				// can be tracked.
				case SFAchievementTriggerType.VirtualItemEquipTrigger:
					return new SFVirtualItemEquipAchievementTrigger(triggerItem.TriggerType, triggerItem.Score, triggerItem.VirtualItemIds);
				// The caller receives null here and must handle it.
				default:
					SFDebug.LogError("Unimplemented trigger type : " + triggerItem.TriggerType);
					return null;
			}
		}
	}
}
