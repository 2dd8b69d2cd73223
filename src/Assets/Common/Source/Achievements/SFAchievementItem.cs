using System;
using Assets.Common.Source.Achievements.Representation;
using JetBrains.Annotations;
using UnityEngine;
using Object = System.Object;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// 
	/// <para>
	/// This is a represenatation of an achievement in the design/UI.
	/// Represents the representation (view, component)
	/// of an achievement game object in the scene. This class represents the achievement GameObject.
	/// An achievement prefab is being used to represent the achievements in the UI of the game.
	/// </para>
	/// 
	/// <para>
	/// Such a prefab defines the visual appearance as well as the actual triggers, which will be used to trigger this achievement.
	/// The fields in this class will be set via the Unity editor.
	/// </para> 	
	/// 
	/// <para>
	/// The <code>Trigger</code> defines when this achievement should be triggered (i.e. the achievement is complete). A <code>Reward</code> defines what the user
	/// will be rewarded with after his/her achievement has been unlocked. It's possible to set an indicator whether the achievement should reset the goal surpassed
	/// when it got reloaded (i.e. next time the user start the app). The <code>NextAchievementID</code> defines the achievement to trigger after this
	/// achievement has been completed (i.e. this achievement is element of a chain of different achievements where some achievement follow another one).
	/// </para> 
	/// </summary>
    class SFAchievementItem : MonoBehaviour
    {
		/// <summary>
		/// <para>
		/// Represents (a link to a) visual representation of the achievement. This field tells the achievement component in the game
		/// what icon (image) to us to represent this achievement.
		/// </para> 	
		/// <para>It's highly recommended to link icons that reflects the achievement it will present!</para> 
		/// </summary>
		[UsedImplicitly]
        public Sprite Icon;

		/// <summary>
		/// Represents the name of the achievement. The name helps the UI to show an easy understandable title.
		/// </summary>
		[UsedImplicitly]
		public string Name;

		/// <summary>
		/// 
		/// <para>
		/// Represents the description of the achievement. This field some how describes what the achievement should and can do. The
		/// creator of the achievement specifies this field.
		/// </para>
		/// 
		/// <para>
		/// As the <code>Name</code> property of this class a description helps the UI to show an understandable achievement description.
		/// In addition, it gives the designer a detail description of the achievement (rather than only reading the title of the achievement).
		/// </para> 
		/// </summary>
		[UsedImplicitly]
	    public string Description;

		/// <summary>
		/// 
		/// <para>
		/// Represents the ID of the achievement.
		/// </para>
		/// 
		/// <para>
		/// Each achievement has a different ID in case there are multiple achievements active simultaneously. There are achievements that depend
		/// on other achievements (via the <code>NextAchievementId</code> property).
		/// </para>
		/// </summary>
		[UsedImplicitly]
	    public string Id;

		/// <summary>
		/// The trigger of this achievement is the condition that needs to be completed for this achievement to succeed. Once the trigger is completed
		/// the reward associated with the achievement will be rewarded to the user.
		/// </summary>
		[UsedImplicitly]
	    public SFAchievementTriggerItem Trigger;

		/// <summary>
		/// <para>
		/// When the achievement will be completed the specified reward will be give to the user.
		/// </para> 
		/// </summary>
		[UsedImplicitly]
	    public SFRewardItem Reward;

		/// <summary>
		/// <para>
		/// If this field is set to <code>true</code> the achievement progress will be reset when the game is reloaded, otherwise
		/// the achievement progress will be resumed when the user closes and re-opens the game.
		/// </para>
		/// 
		/// <para>
		/// Resetting an achievement means starting the it awarding process from the beginning again. So an achievement will be as fresh as a newly created achievement.
		/// </para>
		/// </summary>
		[UsedImplicitly]
	    public bool ResetOnReload;

		/// <summary>
		/// 
		/// <para>
		/// This field sets the ID of the next achievement to be triggered once this achievement will be completed. Such a functionality allows achievement to depend
		/// on other achievements (see the <code>Id</code> property).
		/// </para>
		/// </summary>
		[UsedImplicitly]
	    public string NextAchievementID;
    }
	
	/// <summary>
	/// A trigger (completion condition) of an achievement. The trigger defines the condition
	/// that needs to be fulfilled (i.e. trigger type and in some cases trigger score [limit]) to
	/// finish this achievement.
	/// </summary>
	[Serializable]
	class SFAchievementTriggerItem
	{
		/// <summary>
		/// The type of the trigger. The type of the trigger defines the heart of this
		/// completion condition implementation, which will be used to decide if this
		/// achievement is completed or not (i.e. what to do with the data that will be fed
		/// into this achievement).
		/// </summary>
		[UsedImplicitly]
		public SFAchievementTriggerType TriggerType;

		/// <summary>
		/// <para>
		/// The maximum allowed score. This field is of a very general type and will be
		/// used in various ways. Here are some examples:
		/// </para>
		/// 
		/// <para>
		/// If the trigger type is <see cref="SFAchievementTriggerType.LostTrigger"/> then this
		/// sets the time limit within which the user has to lose.
		/// </para>
		/// </summary>
		[UsedImplicitly]
		public float Score;

		/// <summary>
		/// <para>
		/// Represents the virtual item IDs which will be used to track this
		/// achievement. Whenever a change occurs in the virtual item API related
		/// to virtual items that have IDs that match the IDs that are listed in
		/// this field then the achievement will advance/progress.
		/// </para>
		/// 
		/// <para>
		/// For example, if this field contains a list of <code>Gold</code> and
		/// <code>Bullet</code> virtual items and a virtual item call
		/// <code>IncreaseVirtualItem(...)</code> is being triggered for a bullet item
		/// then the achievement will check to see if the newly added bullet is listed
		/// in the specified list. If so, the achievement will update itself (progress or complete).
		/// </para>
		/// 
		/// <para>
		/// This field is only relevant to those achievements who rely on changes of
		/// virtual items and virtual items inventory. The achievement doesn't know
		/// about the meaning of the virtual items, i.e. the names of the virtual items.
		/// An achievement is supposed to be secured in the sense (except for obvious mistakes)
		/// that the achievement designer isn't supposed to know the names of the virtual items.
		/// It doesn't make any sense since the meaning of the item isn't important
		/// to the achievement itself at all. For example, when a virtual item (whatever item it is)
		/// is being given then an achievement that is related to giving virtual items
		/// is supposed to update itself.
		/// </para>
		/// </summary>
		[UsedImplicitly]
		public string[] VirtualItemIds;

		/// <summary>
		/// <para>
		/// This field contains additional information about the trigger type. If this field
		/// is set to <code>true</code> and the trigger type is a virtual item related trigger
		/// then the achievement counts about the negative effects of the virtual item. For
		/// example, taking away <i><b>5 coins</b></i> lowers the achievement progress
		/// by <i><b>5</b></i>.
		/// </para>
		/// 
		/// <para>
		/// This field is only relevant to those achievements who rely on changes of
		/// virtual items and virtual items inventory. The achievement doesn't know
		/// about the meaning of the virtual items, i.e. the names of the virtual items.
		/// An achievement is supposed to be secured in the sense (except for obvious mistakes)
		/// that the achievement designer isn't supposed to know the names of the virtual items.
		/// It doesn't make any sense since the meaning of the item isn't important
		/// to the achievement itself at all. For example, when a virtual item (whatever item it is)
		/// is being given then an achievement that is related to giving virtual items
		/// is supposed to update itself.
		/// </para>
		/// </summary>
		[UsedImplicitly]
		public bool Consume;

		/// <summary>
		/// 
		/// <para>
		/// This field is being used in relation to the trigger type <see cref="SFAchievementTriggerType.RecordTrigger"/>. It
		/// sets the number of fish bites at which the time record is tracked.
		/// </para>
		/// 
		/// <para>
		/// If <code>FishBites</code> is equal to <code>-1</code> then the score/progress counts the
		/// total time regardless of the fish bites.
		/// </para>
		/// 
		/// <para>
		/// Otherwise the record counts the time from the start of the attempt that reports the given number of fish bites.
		/// </para>
		/// </summary>
		[UsedImplicitly]
		public int FishBites;

		/// <summary>
		/// This field is used in relation to the trigger type <see cref="SFAchievementTriggerType.SurvivalItemBiteTrigger"/>. If
		/// set to <code>true</code> only the bites that kill the user's fish are counted.
		/// </summary>
		[UsedImplicitly]
		public bool Lose;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFAchievementTriggerItem"/> class.
		/// </summary>
		/// <param name="triggerType">Type of the associated trigger.</param>
		/// <param name="score">The score of this trigger.</param>
		/// <param name="virtualItemIds">A list of virtual item IDs.</param>
		/// <param name="consume">If set to <c>true</c> the achievement gets updated only if the number added to the achievement is negative and vice versa.</param>
		/// <param name="fishBites">The number of fish bites.</param>
		/// <param name="lose">If set to <c>true</c> only bites that kill the fish count.</param>
		public SFAchievementTriggerItem(SFAchievementTriggerType triggerType, float score, string[] virtualItemIds, bool consume, int fishBites, bool lose)
		{
			// Stored as given; a null VirtualItemIds array is allowed here and is handled by the
			// factory and the triggers, which treat a missing or empty list as "match any item".
			this.TriggerType = triggerType;
			this.Score = score;
			this.VirtualItemIds = virtualItemIds;
			this.Consume = consume;
			// A value of -1 makes the record trigger measure total time; any other value ties the
			// record to the attempts that report exactly this many bites.
			this.FishBites = fishBites;
			this.Lose = lose;
		}
	}
}

namespace Assets.Common.Source.Achievements.Representation
{
	/// <summary>
	/// A reward (item) that will be given to the user if the achievement completes. Currently
	/// only virtual items are supports (configurable via the identifier).
	/// </summary>
	[Serializable]
	class SFRewardItem
	{
		/// <summary>
		/// The virtual item ID. This is the ID of the virtual item that will be given to the
		/// user when the achievement succeeds (complete).
		/// </summary>
		[UsedImplicitly]
		public string VirtualItemId;

		/// <summary>
		/// The amount (quantity) of the virtual item to give when the achievement completes.
		/// </summary>
		[UsedImplicitly]
		public int Quantity;
	}
}
