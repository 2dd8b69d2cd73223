using System;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Configures the achievements manager with the settings specified in the inspector.
	/// </summary>
	public class SFAchievementsConfiguration : MonoBehaviour 
	{
		/// <summary>
		/// Identify if the achievements should be requeued. If set to <c>true</c> all the achievements
		/// can be restarted after all of them have been completed.
		/// </summary>
		[Tooltip("Set it to true to allow to restart all the achievements after all of them have been completed.")]
		public bool RequeueAchievements;

		/// <summary>
		/// If set to <c>true</c> another achievement is activated each time an achievement
		/// has been completed.
		/// </summary>
		[Tooltip("Set it to true to allow the activation of another achievement each time one is completed.")]
		public bool AllowActivationBeforeAllCompletion;

		/// <summary>
		/// This field sets the maxiumum amount of achievements allowed in the list of active achievements
		/// that are actively in progress.
		/// </summary>
		[Tooltip("How many achievementscan can be active simultaneously")]
		public int MaxActiveAchievements = 3;
		
		/// <summary>
		/// Initializes the achievements with the settings specified in the inspector.
		/// </summary>
		private void Awake()
		{
			// Runs in Awake so the manager is configured before other components use it in their
			// Start methods.
			SFSingleton<SFAchievementsManager>.Instance.AwakeManager(this.AllowActivationBeforeAllCompletion, this.MaxActiveAchievements, this.RequeueAchievements);
		}
	}
}
