using UnityEngine;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// A storable achievement that can be stored on the device. This is a general class that
	/// maintains the ID of the achievement and the progress it's making (score).
	/// </summary>
	class SFAchievementStorable : SFStorable
	{
		/// <summary>
		/// The achievement ID. Archievements are identified using their ID.
		/// </summary>
		private string _id;

		/// <summary>
		/// The current progress of this achievement.
		/// </summary>
		private float _score;
	}
}
