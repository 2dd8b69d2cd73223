// Stand-in for Soomla.Levelup.SoomlaLevelUp: registry of the initial world's worlds, levels, scores, missions and gates, looked up by id.
using System.Collections.Generic;

namespace Soomla.Levelup
{
    public static class SoomlaLevelUp
    {
        private static readonly Dictionary<string, World> _worlds = new Dictionary<string, World>();
        private static readonly Dictionary<string, Score> _scores = new Dictionary<string, Score>();
        private static readonly Dictionary<string, Mission> _missions = new Dictionary<string, Mission>();
        private static readonly Dictionary<string, Gate> _gates = new Dictionary<string, Gate>();

        public static World InitialWorld { get; private set; }

        public static void Initialize(World initialWorld)
        {
            Reset();
            InitialWorld = initialWorld;
            Register(initialWorld);
        }

        private static void Register(World world)
        {
            _worlds[world.ID] = world;
            if (world.Gate != null) _gates[world.Gate.ID] = world.Gate;
            foreach (var score in world.Scores) _scores[score.ID] = score;
            foreach (var mission in world.Missions)
            {
                _missions[mission.ID] = mission;
                _gates[mission.Gate.ID] = mission.Gate;
            }
            foreach (var inner in world.InnerWorlds) Register(inner);
        }

        private static T Find<T>(Dictionary<string, T> map, string id) where T : class
        {
            T value;
            return id != null && map.TryGetValue(id, out value) ? value : null;
        }

        internal static World GetWorld(string id) { return Find(_worlds, id); }
        public static Level GetLevel(string id) { return Find(_worlds, id) as Level; }
        public static Score GetScore(string id) { return Find(_scores, id); }
        public static Mission GetMission(string id) { return Find(_missions, id); }
        public static Gate GetGate(string id) { return Find(_gates, id); }

        /// <summary>After a level completes: opens every closed gate whose condition holds, then completes the missions whose gate is open.</summary>
        internal static void Refresh()
        {
            // In this stub, gates open and missions complete only when a completed level calls
            // this method, unlike Soomla LevelUp, where a RecordGate watches score-record events
            // and opens when one reaches its target.
            foreach (var gate in _gates.Values)
                if (!gate.IsOpen()) gate.Open();
            foreach (var mission in _missions.Values)
                if (!mission.IsCompleted() && mission.Gate.IsOpen()) MissionStorage.SetCompleted(mission, true, true);
        }

        /// <summary>For Engine.Reset: forgets the world (its stored progress lives in PlayerPrefs).</summary>
        internal static void Reset()
        {
            InitialWorld = null;
            _worlds.Clear();
            _scores.Clear();
            _missions.Clear();
            _gates.Clear();
        }
    }
}
