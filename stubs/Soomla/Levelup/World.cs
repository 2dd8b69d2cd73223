// Stand-in for Soomla.Levelup.World and Level: a tree of worlds holding scores, missions and an entry gate; a level times its plays and records them in LevelStorage.
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Levelup
{
    public class World
    {
        internal readonly List<World> InnerWorlds = new List<World>();
        internal readonly List<Score> Scores = new List<Score>();
        internal readonly List<Mission> Missions = new List<Mission>();

        public string ID { get; private set; }
        public Gate Gate { get; set; }

        public World(string id) { ID = id; }

        public void AddInnerWorld(World world) { InnerWorlds.Add(world); }
        public void AddScore(Score score) { Scores.Add(score); }
        public void AddMission(Mission mission) { Missions.Add(mission); }

        /// <summary>A world is completed when it has inner worlds and all of them are.</summary>
        internal virtual bool IsCompleted() { return InnerWorlds.Count > 0 && InnerWorlds.TrueForAll(w => w.IsCompleted()); }
    }

    public class Level : World
    {
        /// <summary>KeyPending: started while the level's gate was still closed (its key not yet earned); the play still counts.</summary>
        public enum LevelState { Idle, Started, KeyPending, Ended, Completed }

        private float _startTime;

        public string Name { get; set; }
        public LevelState State { get; private set; }

        public Level(string id) : base(id) { }

        internal override bool IsCompleted() { return LevelStorage.GetTimesCompleted(this) > 0; }

        /// <summary>Counts a start and starts the clock; false when the gate is closed and can't open yet.</summary>
        public bool Start()
        {
            _startTime = Time.time;
            LevelStorage.IncTimesStarted(this);
            State = Gate == null || Gate.IsOpen() || Gate.Open() ? LevelState.Started : LevelState.KeyPending;
            return State == LevelState.Started;
        }

        /// <summary>
        /// Ends a started play: counts it, and when completed times it, counts the completion and saves
        /// the scores' temporary values (else they are dropped); then opens the gates and completes the
        /// missions whose conditions now hold. Ignored when the level isn't running.
        /// </summary>
        public void End(bool completed)
        {
            if (State != LevelState.Started && State != LevelState.KeyPending)
                return;
            long millis = (long)System.Math.Round((Time.time - _startTime) * 1000.0);
            LevelStorage.IncTimesPlayed(this);
            if (completed)
            {
                long fastest = LevelStorage.GetFastestDurationMillis(this);
                if (fastest <= 0 || millis < fastest) LevelStorage.SetFastestDurationMillis(this, millis);
                if (millis > LevelStorage.GetSlowestDurationMillis(this)) LevelStorage.SetSlowestDurationMillis(this, millis);
                LevelStorage.IncTimesCompleted(this);
            }
            foreach (var score in Scores)
                score.Reset(completed);
            State = completed ? LevelState.Completed : LevelState.Ended;
            if (completed)
                SoomlaLevelUp.Refresh();
        }
    }
}
