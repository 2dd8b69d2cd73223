/*
 * Singleton MonoBehaviour that connects achievements, stats, leaderboards and cloud saves to
 * Steamworks. Awake keeps one instance alive across scenes. Start collects the child achievement
 * and leaderboard components, registers the Steam callbacks, requests stats and then authenticates
 * and syncs. Changes to stats and achievements only raise m_bStoreStats, and Update flushes them
 * once per frame. Posting a score takes two steps: FindLeaderboard's call result runs the stored
 * upload action.
 */
using UnityEngine;
using System.Linq;
using Steamworks;
using UnityEngine.Events;

public class SFPlatformAchievementsManager : MonoBehaviour
{
    //conflict resolution callback
    public delegate int SFConflictResolutionDelegate(byte[] data1, byte[] data2);
    /// <summary>
    /// SaveGame and LoadGame refuse to run while this is null.
    /// </summary>
    public SFConflictResolutionDelegate ConflictResolutionCallback;

    /// <summary>
    /// Set by the first Awake, so GetInstance returns null before that.
    /// </summary>
    static SFPlatformAchievementsManager _achievementsManager = null;

    public static SFPlatformAchievementsManager GetInstance()
    {
        return _achievementsManager;
    }

    // Our GameID
    private CGameID m_GameID;

    // Did we get the stats from Steam?
    private bool m_bStatsValid;

    // Has Authenticate reported success?
    private bool _authenticated;

    // Should we store stats this frame?
    private bool m_bStoreStats;

    // Callbacks
    private Callback<UserStatsReceived_t> m_UserStatsReceived;
    private Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    //on leaderboard found action
    UnityAction<SteamLeaderboard_t> _onLeaderboardFoundAction;

    /// <summary>
    /// Binds the handle returned by FindLeaderboard to OnLeaderboardFindResult.
    /// </summary>
    private CallResult<LeaderboardFindResult_t> _leaderboardFindResult;

    //store a reference to game center platform achievements
    [HideInInspector]
    public SFPlatformAchievement[] Achievements;

    //store a reference to game center platform leaderboards
    [HideInInspector]
    public SFPlatformLeaderboard[] Leaderboards;

    //action action implemented by consumer
    public UnityAction OnAuthenticatedAction;

    void Awake()
    {

        // A later copy destroys its whole GameObject, children included, so only the first
        // instance and its child achievements persist.
        if (_achievementsManager != null)
        {

            Destroy(this.gameObject);

        }
        else
        {

            DontDestroyOnLoad(this.gameObject);

            _achievementsManager = this;

        }

    }

    void Start()
    {

        //fetch all achievements and leaderboards in the scene on startup
        Achievements = GetComponentsInChildren<SFPlatformAchievement>();

        // Without arguments this skips inactive children, so disabled achievement or leaderboard
        // objects are not tracked.
        Leaderboards = GetComponentsInChildren<SFPlatformLeaderboard>();

        // OnUserStatsReceived compares against this to ignore stats for other app ids.
        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

        _leaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);

        //we need to request the current stats
        SteamUserStats.RequestCurrentStats();

        // Authenticate calls back synchronously with true, so everything here runs during Start.
        // Stats may not have arrived yet, so OnUserStatsReceived syncs again later.
        Authenticate((bool res) => {
            _authenticated = res;
            if (res && (OnAuthenticatedAction != null))
                OnAuthenticatedAction();

            SFDebug.Log("achievements social platform authenticate result=" + res);
            if (res)
            {
                this.SyncAchievements();
            }
        }
        );
    }

    /// <summary>
    /// Covers consumers that register after Start: the action fires at once if authentication
    /// already succeeded.
    /// </summary>
    public void SetOnAuthenticatedAction(UnityAction action)
    {
        OnAuthenticatedAction = action;
        if (_authenticated && OnAuthenticatedAction != null)
            OnAuthenticatedAction();
    }

    //presentation of the achievements UI, doesnt seem to fade the game
    public void ShowAchievementsPage()
    {
        Social.ShowAchievementsUI();
    }

    //presentation of the leaderboards UI, doesnt seem to fade the game
    public void ShowLeaderboardsPage()
    {
        Social.ShowLeaderboardUI();
    }

    //the user stats can be synced to/ from server on a regular basis
    public void RequestSteamStats()
    {
        SteamUserStats.RequestCurrentStats();
    }

    /// <summary>
    /// Needs stats received first. Example: a stat at 4 becomes 5 in memory and is stored on the
    /// next Update.
    /// </summary>
    public void IncrementSteamStat(string statId)
    {

        if (!m_bStatsValid)
        {
            SFDebug.LogError("Steam stats have not been received yet. Can not increment stat " + statId);
            return;
        }

        int curValue = 0;
        if (!SteamUserStats.GetStat(statId, out curValue))
        {
            SFDebug.LogError("could not find Steam Stat " + statId + ". please check!!!");
            return;
        }

        curValue++;

        SteamUserStats.SetStat(statId, curValue);

        //store stats during update
        m_bStoreStats = true;

    }

    /// <summary>
    /// FirstOrDefault takes the first match when ids repeat. Example: with TotalSteps 3 and
    /// CurrentStep 1 the step becomes 2 and nothing is reported. At 3 it reports, and later calls
    /// return early.
    /// </summary>
    public void IncrementAchievement(string achievementId)
    {
        if (!IsAuthenticated())
        {
            return;
        }


        SFDebug.Log("incrementing achievement " + achievementId);
        SFPlatformAchievement a = Achievements.FirstOrDefault(x => x.AchievementId == achievementId);

        if (a == null)
        {
            SFDebug.LogError("could not find achievement " + achievementId);
            return;
        }

        if (a.IsCompleted())
            return;

        a.CurrentStep++;

        ReportProgress(a);
    }

    /// <summary>
    /// Succeeds synchronously every time. No platform login happens.
    /// </summary>
    private void Authenticate(UnityAction<bool> onAuthenticatedAction)
    {
        if (onAuthenticatedAction != null) {
            onAuthenticatedAction (true);
        }

    }

    /// <summary>
    /// Failed results and other games' stats are ignored. Success enables IncrementSteamStat and
    /// marks achievements already unlocked on Steam.
    /// </summary>
    public void OnUserStatsReceived(UserStatsReceived_t data)
    {

        if (EResult.k_EResultOK != data.m_eResult)
        {
            return;
        }

        if ((ulong)m_GameID != data.m_nGameID)
        {
            return;
        }

        m_bStatsValid = true;
        SyncAchievements();
    }



    /// <summary>
    /// Batches any number of SetStat and SetAchievement calls in a frame into one StoreStats.
    /// </summary>
    public void Update()
    {
        if (m_bStoreStats)
        {
            SteamUserStats.StoreStats();
            m_bStoreStats = false;
        }
    }

    //if this achievement is fully completed, report progress to steam
    void ReportProgress(SFPlatformAchievement achievement)
    {
        // Exact equality, so only the step that reaches TotalSteps unlocks the achievement.
        if (achievement.CurrentStep == achievement.TotalSteps)
        {
            SFDebug.LogError("reporting progress to steam for achievement " + achievement.GetPlatformId());
            SteamUserStats.SetAchievement(achievement.GetPlatformId());
            m_bStoreStats = true;
        }
    }

    void SyncAchievements()
    {
        foreach (var achievement in Achievements)
        {
            bool achieved;
            // Only raises local progress to completed and never lowers it.
            SteamUserStats.GetAchievement(achievement.GetPlatformId(), out achieved);
            if (achieved)
                achievement.CurrentStep = achievement.TotalSteps;
        }
    }

    /// <summary>
    /// Each call replaces the pending upload action and call result, so only the latest lookup
    /// uploads. The unchecked cast to int keeps the low 32 bits of larger scores. KeepBest leaves a
    /// higher existing score in place.
    /// </summary>
    public void PostScore(SFPlatformLeaderboard leaderBoard, long score)
    {
        //platform specific post score
        _onLeaderboardFoundAction = (SteamLeaderboard_t lb) =>
        {
            SteamUserStats.UploadLeaderboardScore(lb,
                ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest,
                (int)score, new int[0], 0);
        };

        SteamAPICall_t t = SteamUserStats.FindLeaderboard(leaderBoard.GetPlatformId());
        _leaderboardFindResult.Set(t, null);

    }


    public void SaveGame(string fileName, byte[] data, UnityAction<bool> onSavedAction)
    {
        if (ConflictResolutionCallback == null)
        {
            SFDebug.LogError("you can not save without first specifying a conflict resolution callback");
            onSavedAction(false);
            return;
        }
        // Reports FileWrite's boolean directly. A null data array throws at data.Length.
        onSavedAction(SteamRemoteStorage.FileWrite(fileName, data, data.Length));
    }

    public void LoadGame(string fileName, UnityAction<bool, byte[]> onLoadedAction)
    {
        if (ConflictResolutionCallback == null)
        {
            SFDebug.LogError("you can't load a game without first specifying a conflict resolution callback");
            onLoadedAction(false, null);
            return;
        }
        // The buffer is sized from GetFileSize, and success means FileRead returned exactly that
        // many bytes.
        byte[] data = new byte[SteamRemoteStorage.GetFileSize(fileName)];
        onLoadedAction(SteamRemoteStorage.FileRead(fileName, data, data.Length) == data.Length, data);
    }

    /// <summary>
    /// Hard-coded true, so IncrementAchievement never stops here.
    /// </summary>
    public bool IsAuthenticated()
    {
        return true;
    }

    public void OnLeaderboardFindResult(LeaderboardFindResult_t result, bool ioFail)
    {
        // An I/O failure or missing leaderboard drops the score silently. The stored action stays
        // until the next PostScore.
        if (ioFail)
            return;

        if (result.m_bLeaderboardFound == 0)
            return;

        //we found the correct leaderboard, now we can upload the score
        if (_onLeaderboardFoundAction != null)
            _onLeaderboardFoundAction(result.m_hSteamLeaderboard);
    }

    public void OnGameOverlayActivated(GameOverlayActivated_t data)
    {
        // Pauses while the overlay is open and restores the saved scale when it closes.
        if (data.m_bActive == 1)
        {
            _oldTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }
        else
            Time.timeScale = _oldTimeScale;
    }

    /// <summary>
    /// Starts at 1 so that a close event with no earlier open restores normal speed.
    /// </summary>
    float _oldTimeScale = 1;
}
