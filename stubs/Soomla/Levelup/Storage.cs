// Stand-in for Soomla.Levelup's LevelStorage, GateStorage, ScoreStorage and MissionStorage: counters, flags and records persisted in KeyValueStorage.
using System;
using System.Globalization;

namespace Soomla.Levelup
{
    internal static class StorageValues
    {
        internal static long GetLong(string key) { var v = KeyValueStorage.GetValue(key); return v == null ? 0 : long.Parse(v, CultureInfo.InvariantCulture); }
        internal static double GetDouble(string key) { var v = KeyValueStorage.GetValue(key); return v == null ? -1 : double.Parse(v, CultureInfo.InvariantCulture); }
        internal static void Set(string key, long value) { KeyValueStorage.SetValue(key, value.ToString(CultureInfo.InvariantCulture)); }
        internal static void Set(string key, double value) { KeyValueStorage.SetValue(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        /// <summary>Adds delta to a counter that never goes below zero.</summary>
        internal static void Add(string key, int delta) { Set(key, Math.Max(0L, GetLong(key) + delta)); }
    }

    public static class LevelStorage
    {
        private static string Key(Level level, string what) { return "levels." + level.ID + "." + what; }

        public static int GetTimesStarted(Level level) { return (int)StorageValues.GetLong(Key(level, "started")); }
        public static void IncTimesStarted(Level level) { StorageValues.Add(Key(level, "started"), 1); }
        public static void DecTimesStarted(Level level) { StorageValues.Add(Key(level, "started"), -1); }

        public static int GetTimesPlayed(Level level) { return (int)StorageValues.GetLong(Key(level, "played")); }
        public static void IncTimesPlayed(Level level) { StorageValues.Add(Key(level, "played"), 1); }
        public static void DecTimesPlayed(Level level) { StorageValues.Add(Key(level, "played"), -1); }

        public static int GetTimesCompleted(Level level) { return (int)StorageValues.GetLong(Key(level, "completed")); }
        public static void IncTimesCompleted(Level level) { StorageValues.Add(Key(level, "completed"), 1); }
        public static void DecTimesCompleted(Level level) { StorageValues.Add(Key(level, "completed"), -1); }

        /// <summary>0 until a completed play has been timed.</summary>
        public static long GetFastestDurationMillis(Level level) { return StorageValues.GetLong(Key(level, "fastest")); }
        public static void SetFastestDurationMillis(Level level, long millis) { StorageValues.Set(Key(level, "fastest"), millis); }
        public static long GetSlowestDurationMillis(Level level) { return StorageValues.GetLong(Key(level, "slowest")); }
        public static void SetSlowestDurationMillis(Level level, long millis) { StorageValues.Set(Key(level, "slowest"), millis); }
    }

    public static class GateStorage
    {
        private static string Key(Gate gate) { return "gates." + gate.ID + ".open"; }

        public static bool IsOpen(Gate gate) { return KeyValueStorage.GetValue(Key(gate)) == "yes"; }

        /// <summary>notify: LevelUp raises no events here, so it changes nothing.</summary>
        public static void SetOpen(Gate gate, bool open, bool notify)
        {
            if (open) KeyValueStorage.SetValue(Key(gate), "yes");
            else KeyValueStorage.DeleteKeyValue(Key(gate));
        }
    }

    public static class ScoreStorage
    {
        private static string Key(Score score, string what) { return "scores." + score.ID + "." + what; }

        internal static bool HasRecord(Score score) { return KeyValueStorage.GetValue(Key(score, "record")) != null; }

        /// <summary>-1 until a record has been saved.</summary>
        public static double GetRecordScore(Score score) { return StorageValues.GetDouble(Key(score, "record")); }
        public static void SetRecordScore(Score score, double record) { StorageValues.Set(Key(score, "record"), record); }

        /// <summary>-1 until a score has been saved.</summary>
        public static double GetLatestScore(Score score) { return StorageValues.GetDouble(Key(score, "latest")); }
        public static void SetLatestScore(Score score, double latest) { StorageValues.Set(Key(score, "latest"), latest); }
    }

    public static class MissionStorage
    {
        private static string Key(Mission mission) { return "missions." + mission.ID + ".completed"; }

        public static int GetTimesCompleted(Mission mission) { return (int)StorageValues.GetLong(Key(mission)); }
        public static bool IsCompleted(Mission mission) { return GetTimesCompleted(mission) > 0; }

        /// <summary>Completing counts one more completion; un-completing takes one away (down to 0).</summary>
        public static void SetCompleted(Mission mission, bool completed, bool notify) { StorageValues.Add(Key(mission), completed ? 1 : -1); }
    }
}
