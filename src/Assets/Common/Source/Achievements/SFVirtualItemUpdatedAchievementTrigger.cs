using UnityEngine;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// This trigger is related to the <see cref="SFAchievementTriggerType.VirtualItemUpdatedTrigger"/>
	/// trigger type.
	/// </summary>
	class SFVirtualItemUpdatedAchievementTrigger : SFAchievementTrigger
	{
		/// <summary>
		/// The virtual item ID that will be used while tracking virtual item transaction updates. This
		/// prevents the trigger from invoking the associated achievement upon every virtual item update.
		/// </summary>
		private readonly string _virtualItemId;

		/// <summary>
		/// Sets the consumption-tracking mode. (see below)
		/// </summary>
		private readonly bool _consume;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFVirtualItemUpdatedAchievementTrigger"/> class.
		/// </summary>
		/// <param name="type">Trigger type.</param>
		/// <param name="score">Limit to track.</param>
		/// <param name="virtualItemId">The virtual item identifier.</param>
		/// <param name="consume">If set to <c>true</c> (i.e. consume the virtual item) then the <code>NotifyVirtualItemUpdated</code>
		/// method progresses the associated achievement if the virtual item will dimish (take away) if the ID matches. Of course the condition
		/// that the ID needs to be equal to the ID specified to track must be true as well.</param>
		public SFVirtualItemUpdatedAchievementTrigger(SFAchievementTriggerType type, float score, string virtualItemId, bool consume) : base(type, score) 
		{
			// An empty ID becomes null so every item matches.
			this._virtualItemId = virtualItemId != null && virtualItemId.Length > 0 ? virtualItemId : null;
			this._consume = consume;
		}

		/// <summary>
		/// Called when a virtual item inventory transaction occurred.
		/// </summary>
		/// <param name="virtualItemId">The virtual item identifier of the updated Virtual item.</param>
		/// <param name="quantity">Quantity of the virtual item.</param>
		/// <returns><c>true</c> if the achievement could be updated, i.e. the ID matches the expected ID and the item could be 
		/// added without reaching the tracking limit, <code>false</code> otherwise.</returns>
		public bool NotifyVirtualItemUpdated(string virtualItemId, float quantity)
		{
			bool match = this._virtualItemId == null || this._virtualItemId == virtualItemId;

			if (!match)
			{
				return false;
			}

			// Consume mode counts only removals and normal mode counts only additions; a quantity
			// of zero never counts.
			bool update = this._consume ? quantity < 0 : quantity > 0;

			if (!update)
			{
				return false;
			}

			// The magnitude is added, so removing 5 coins in consume mode raises progress by 5.
			bool updated = this.IncreaseScore(Mathf.Abs(quantity));

			if (!updated)
			{
				return false;
			}

			SFDebug.Log("Achievement : " + this.GetAchievementName() + " has been triggered. Score : " + this.GetScore() + " from : " + this.GetLimit());
			return true;
		}
	}
}
