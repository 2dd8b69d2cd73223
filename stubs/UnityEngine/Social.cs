// Stand-in for UnityEngine.Social (the platform's social API): a local user who is not signed in; UI calls do nothing and score reports answer false.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalPlatform : ISocialPlatform, ILocalUser
        {
            /// <summary>
            /// This is always false and nothing here can change it, unlike Unity's ILocalUser,
            /// which is signed in through Authenticate.
            /// </summary>
            public bool authenticated { get { return false; } }
            public string userName { get { return "Player"; } }
            public ILocalUser localUser { get { return this; } }
            public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
            public void ShowLeaderboardUI() { }
        }

        public static ISocialPlatform Active { get; } = new LocalPlatform();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}
