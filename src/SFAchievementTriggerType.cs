namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// The kinds of completion condition; SFAchievementTriggerFactory makes a trigger class for each.
	/// </summary>
	public enum SFAchievementTriggerType
	{
		VirtualItemUpdatedTrigger,
		RecordTrigger,
		LostTrigger,
		SurvivalItemAvoidTrigger,
		SurvivalItemBiteTrigger,
		SurvivalItemHitTrigger,
		VirtualItemEquipTrigger
	}
}
