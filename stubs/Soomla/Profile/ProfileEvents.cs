// Stand-in for Soomla.Profile.ProfileEvents: the static handlers SoomlaProfile raises (plain delegate fields, so callers may += or =).
using System;
using System.Collections.Generic;

namespace Soomla.Profile
{
    public static class ProfileEvents
    {
        /// <summary>
        /// Each handler starts as null, so raising one with no handler attached throws, unlike
        /// Soomla's events, which start as empty delegates.
        /// </summary>
        public static Action<Provider, bool, string> OnLoginStarted;
        public static Action<UserProfile, bool, string> OnLoginFinished;
        public static Action<Provider, bool, string> OnLoginCancelled;
        public static Action<Provider, string, bool, string> OnLoginFailed;
        public static Action<Provider, SocialActionType, string> OnSocialActionFinished;
        public static Action<Provider, SocialActionType, string> OnSocialActionCancelled;
        public static Action<Provider, SocialActionType, string, string> OnSocialActionFailed;
        public static Action<Provider, string, List<string>, string> OnInviteFinished;

        internal static void Reset()
        {
            OnLoginStarted = null;
            OnLoginFinished = null;
            OnLoginCancelled = null;
            OnLoginFailed = null;
            OnSocialActionFinished = null;
            OnSocialActionCancelled = null;
            OnSocialActionFailed = null;
            OnInviteFinished = null;
        }
    }
}
