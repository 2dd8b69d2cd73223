using JetBrains.Annotations;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Represents the reward to give when an achievement is completed (succeeded).
	/// </summary>
	[UsedImplicitly]
	public class SFReward
	{
		/// <summary>
		/// The ID of the virtual item to give when the achievement is completed.
		/// </summary>
		private readonly string _virtualItemId;

		/// <summary>
		/// How many units of the virtual item should be given.
		/// </summary>
		private readonly int _quantity;

		/// <summary>
		/// Initializes a new instance of the <see cref="SFReward"/> class.
		/// </summary>
		/// <param name="virtualItemId">The ID of the virtual item to give.</param>
		/// <param name="quantity">How many units of the virtual item to give.</param>
		public SFReward(string virtualItemId, int quantity)
		{
			this._virtualItemId = virtualItemId;
			this._quantity = quantity;
		}

		/// <summary>
		/// Identifies the virtual item to give.
		/// </summary>
		/// <returns>The ID of the virtual item to give.</returns>
		[UsedImplicitly]
		public string GetVirtualItemId()
		{
			return this._virtualItemId;
		}

		/// <summary>
		/// Identifies how many units of the virtual item to give when the achievement is complete.
		/// </summary>
		/// <returns>The quantity of the virtual item to give.</returns>
		[UsedImplicitly]
		public int GetQuantity()
		{
			return this._quantity;
		}
	}
}
