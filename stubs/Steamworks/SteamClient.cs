// Stand-in for the running Steam client (not a Steamworks.NET type): its in-memory stats, achievements and leaderboards, and the queue of callbacks it answers on the next frame; also the host's hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public static class SteamClient
    {
        /// <summary>The app id the client reports (Steam's public sample app).</summary>
        public const uint AppId = 480;

        private struct Pending
        {
            public object Result;
            public ulong Call;
            public int Frame;
        }

        private static string _session;
        private static readonly List<ISteamHandler> _handlers = new List<ISteamHandler>();
        private static readonly List<Pending> _queue = new List<Pending>();
        private static ulong _lastCall;
        private static SteamCallbackPump _pump;

        internal static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> Achievements = new HashSet<string>();
        internal static readonly List<string> Boards = new List<string>();
        internal static readonly Dictionary<string, int> BestScores = new Dictionary<string, int>();
        internal static bool StatsReceived;

        /// <summary>Host hook: the player opens or closes the Steam overlay; GameOverlayActivated_t follows on the next frame.</summary>
        public static void SetOverlayActive(bool active)
        {
            Post(new GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) }, false);
        }

        /// <summary>Host hook: the best score kept on a leaderboard, or null when none was uploaded.</summary>
        public static int? LeaderboardScore(string name)
        {
            Sync();
            int score;
            return BestScores.TryGetValue(name, out score) ? score : (int?)null;
        }

        /// <summary>A fresh data folder (Engine.Reset) starts a fresh Steam session.</summary>
        internal static void Sync()
        {
            if (_session == Application.persistentDataPath) return;
            _session = Application.persistentDataPath;
            Reset();
            Stats.Clear();
            Achievements.Clear();
            Boards.Clear();
            BestScores.Clear();
        }

        /// <summary>A new run of the program (Engine.Reset): callbacks, pending answers and received stats go; what the client keeps stays with the data folder.</summary>
        internal static void Reset()
        {
            _handlers.Clear();
            _queue.Clear();
            StatsReceived = false;
        }

        internal static void Register(ISteamHandler handler)
        {
            Sync();
            _handlers.Add(handler);
        }

        /// <summary>Queues a result for the next frame; a call result gets the returned handle, a callback handle 0.</summary>
        internal static SteamAPICall_t Post(object result, bool callResult)
        {
            Sync();
            if (!_pump)
            {
                var go = new GameObject("SteamClient (stand-in)");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _pump = go.AddComponent<SteamCallbackPump>();
            }
            var call = callResult ? ++_lastCall : 0;
            _queue.Add(new Pending { Result = result, Call = call, Frame = Time.frameCount });
            return new SteamAPICall_t(call);
        }

        internal static void Dispatch()
        {
            Sync();
            var due = _queue.Where(p => p.Frame < Time.frameCount).ToList();
            _queue.RemoveAll(p => p.Frame < Time.frameCount);
            foreach (var p in due)
            {
                if (p.Result is UserStatsReceived_t) StatsReceived = true;
                foreach (var handler in _handlers.ToArray())
                {
                    try { handler.Deliver(p.Result, p.Call); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    /// <summary>Hidden object that lets the client answer once a frame.</summary>
    internal sealed class SteamCallbackPump : MonoBehaviour
    {
        private void Update() { SteamClient.Dispatch(); }
    }
}
