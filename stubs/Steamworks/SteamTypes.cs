// Stand-in for the Steamworks.NET handle types, enums and callback structs that src/ uses.
namespace Steamworks
{
    public enum EResult { k_EResultOK = 1 }

    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    /// <summary>A game id; for a plain app it is the app id.</summary>
    public struct CGameID
    {
        private readonly ulong _id;
        public CGameID(AppId_t appId) { _id = appId.m_AppId; }
        public static explicit operator ulong(CGameID id) { return id._id; }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
        public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }
}
