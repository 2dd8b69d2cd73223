// Stand-in for Steamworks.NET's SteamUserStats, SteamUtils and SteamRemoteStorage: stats, achievements and leaderboards held by SteamClient; cloud files kept under the data folder.
using System;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(SteamClient.AppId); }
    }

    public static class SteamUserStats
    {
        /// <summary>Asks for the player's stats; UserStatsReceived_t follows on the next frame, after which stats can be read and set.</summary>
        public static bool RequestCurrentStats()
        {
            SteamClient.Post(new UserStatsReceived_t { m_nGameID = SteamClient.AppId, m_eResult = EResult.k_EResultOK }, false);
            return true;
        }

        /// <summary>Every stat name exists and starts at 0.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            SteamClient.Sync();
            pData = 0;
            if (!SteamClient.StatsReceived) return false;
            SteamClient.Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            SteamClient.Sync();
            if (!SteamClient.StatsReceived) return false;
            SteamClient.Stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamClient.Sync();
            if (!SteamClient.StatsReceived) return false;
            SteamClient.Achievements.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            SteamClient.Sync();
            pbAchieved = SteamClient.StatsReceived && SteamClient.Achievements.Contains(pchName);
            return SteamClient.StatsReceived;
        }

        /// <summary>Stats are kept as set; storing only needs the stats to have been received.</summary>
        public static bool StoreStats()
        {
            SteamClient.Sync();
            return SteamClient.StatsReceived;
        }

        /// <summary>Every leaderboard name exists; LeaderboardFindResult_t follows on the next frame.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            SteamClient.Sync();
            int index = SteamClient.Boards.IndexOf(pchLeaderboardName);
            if (index < 0)
            {
                SteamClient.Boards.Add(pchLeaderboardName);
                index = SteamClient.Boards.Count - 1;
            }
            var result = new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1), m_bLeaderboardFound = 1 };
            return SteamClient.Post(result, true);
        }

        /// <summary>The game's boards are level times, so a lower score is better; KeepBest keeps the lowest.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            SteamClient.Sync();
            int index = (int)hSteamLeaderboard.m_SteamLeaderboard - 1;
            if (index < 0 || index >= SteamClient.Boards.Count) return new SteamAPICall_t(0);
            string name = SteamClient.Boards[index];
            int old;
            bool keepOld = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest
                && SteamClient.BestScores.TryGetValue(name, out old) && old <= nScore;
            if (!keepOld) SteamClient.BestScores[name] = nScore;
            return new SteamAPICall_t(0);
        }
    }

    /// <summary>Steam Cloud: files kept in the folder "SteamCloud" under Application.persistentDataPath.</summary>
    public static class SteamRemoteStorage
    {
        private static string PathOf(string file) { return Path.Combine(Application.persistentDataPath, "SteamCloud", file); }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(pchFile)));
            var bytes = new byte[cubData];
            Array.Copy(pvData, bytes, cubData);
            File.WriteAllBytes(PathOf(pchFile), bytes);
            return true;
        }

        public static int GetFileSize(string pchFile) { return File.Exists(PathOf(pchFile)) ? (int)new FileInfo(PathOf(pchFile)).Length : 0; }

        public static int FileRead(string pchFile, byte[] pubDataToRead, int cubDataToRead)
        {
            if (!File.Exists(PathOf(pchFile))) return 0;
            var bytes = File.ReadAllBytes(PathOf(pchFile));
            int count = Math.Min(cubDataToRead, bytes.Length);
            Array.Copy(bytes, pubDataToRead, count);
            return count;
        }
    }
}
