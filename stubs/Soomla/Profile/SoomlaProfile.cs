// Stand-in for Soomla.Profile.SoomlaProfile: social sign-in answered at once through ProfileEvents, as a fixed local user ("local-user", "Player"); nothing is posted anywhere.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Profile
{
    public static class SoomlaProfile
    {
        private static readonly HashSet<Provider> _loggedIn = new HashSet<Provider>();

        /// <summary>Nothing to set up: no provider is logged in until Login.</summary>
        public static void Initialize() { }

        public static void Login(Provider provider, string payload = "", Reward reward = null)
        {
            ProfileEvents.OnLoginStarted?.Invoke(provider, false, payload);
            _loggedIn.Add(provider);
            ProfileEvents.OnLoginFinished?.Invoke(new UserProfile(provider, "local-user", "Player", string.Empty), false, payload);
        }

        public static void Logout(Provider provider)
        {
            _loggedIn.Remove(provider);
        }

        public static bool IsLoggedIn(Provider provider) { return _loggedIn.Contains(provider); }

        public static void UpdateStory(Provider provider, string message, string name, string caption, string description, string link, string pictureUrl, string payload = "", Reward reward = null)
        {
            Answer(provider, SocialActionType.UPDATE_STORY, payload);
        }

        public static void UploadImage(Provider provider, string message, string fileName, Texture2D texture, string payload = "", Reward reward = null)
        {
            Answer(provider, SocialActionType.UPLOAD_IMAGE, payload);
        }

        /// <summary>Nobody is there to pick: finishes at once with no one invited.</summary>
        public static void Invite(Provider provider, string inviteMessage, string dialogTitle, string payload = "", Reward reward = null)
        {
            ProfileEvents.OnInviteFinished?.Invoke(provider, "local-request", new List<string>(), payload);
        }

        private static void Answer(Provider provider, SocialActionType action, string payload)
        {
            if (!IsLoggedIn(provider))
                ProfileEvents.OnSocialActionFailed?.Invoke(provider, action, "not logged in", payload);
            else
                ProfileEvents.OnSocialActionFinished?.Invoke(provider, action, payload);
        }

        /// <summary>For Engine.Reset: logs out everywhere and drops every handler.</summary>
        internal static void Reset()
        {
            _loggedIn.Clear();
            ProfileEvents.Reset();
        }
    }
}
