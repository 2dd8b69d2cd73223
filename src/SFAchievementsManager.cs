using System.Collections.Generic;
using System.Linq;
using Soomla;

namespace Assets.Common.Source.Achievements
{
	/// <summary>
	/// Builds an achievement from each SFAchievementItem in the scene, keeps up to the configured
	/// number of them active. KeyValueStorage holds each achievement's storable under
	/// "Achievement_&lt;id&gt;".
	/// </summary>
	public class SFAchievementsManager : SFSingleton<SFAchievementsManager>
	{
		private readonly List<SFAchievement> _achievements = new List<SFAchievement>();
		private bool _allowActivationBeforeAllCompletion;
		private int _maxActiveAchievements;
		private bool _requeueAchievements;
		private bool _initialized;

		/// <summary>
		/// Only the first call counts, so a reloaded scene does not build the achievements twice.
		/// </summary>
		public void AwakeManager(bool allowActivationBeforeAllCompletion, int maxActiveAchievements, bool requeueAchievements)
		{
			if (_initialized)
			{
				return;
			}

			_initialized = true;
			_allowActivationBeforeAllCompletion = allowActivationBeforeAllCompletion;
			_maxActiveAchievements = maxActiveAchievements;
			_requeueAchievements = requeueAchievements;

			foreach (var item in FindObjectsOfType<SFAchievementItem>())
			{
				var trigger = item.Trigger != null ? SFAchievementTriggerFactory.CreateAchievementTrigger(item.Trigger) : null;
				if (trigger == null)
				{
					SFDebug.LogError("Achievement without a trigger : " + item.Id);
					continue;
				}

				var reward = item.Reward != null ? new SFReward(item.Reward.VirtualItemId, item.Reward.Quantity) : null;
				var achievement = new SFAchievement(item.Id, item.Icon, item.Name, item.Description, trigger, reward,
					item.ResetOnReload, item.NextAchievementID);
				trigger.SetParentAchievement(achievement);

				var storable = KeyValueStorage.GetValue(StorageKey(achievement));
				if (!string.IsNullOrEmpty(storable))
				{
					achievement.RestoreFromStorable(storable);
				}
				_achievements.Add(achievement);
			}

			ActivateAchievements();
			Save();
		}

		/// <summary>
		/// Fills the active slots with achievements not yet completed, those that follow a completed
		/// one first. Unless activation before completion is allowed, new ones start only when none
		/// is active; when all are completed they start over if requeueing is on.
		/// </summary>
		private void ActivateAchievements()
		{
			var active = _achievements.Count(a => a.IsActive());
			if (active > 0 && !_allowActivationBeforeAllCompletion)
			{
				return;
			}

			var candidates = _achievements.Where(a => !a.IsActive() && !a.IsCompleted()).ToList();
			if (candidates.Count == 0 && active == 0 && _requeueAchievements && _achievements.Count > 0)
			{
				foreach (var achievement in _achievements)
				{
					achievement.Reset();
				}
				candidates = _achievements.ToList();
			}

			foreach (var achievement in candidates.OrderBy(a => _achievements.Any(c => c.IsCompleted() && c.GetNextAchievementID() == a.GetId()) ? 0 : 1))
			{
				if (active >= _maxActiveAchievements)
				{
					break;
				}
				achievement.SetActive(true);
				active++;
			}
		}

		private void Save()
		{
			foreach (var achievement in _achievements)
			{
				KeyValueStorage.SetValue(StorageKey(achievement), achievement.GetStorable());
			}
		}

		private static string StorageKey(SFAchievement achievement)
		{
			return "Achievement_" + achievement.GetId();
		}
	}
}
