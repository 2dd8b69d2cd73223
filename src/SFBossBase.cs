/*
 * Shared boss ending: Start caches the player object, and OnDeath locks the player, ends the music
 * and shows the finish menu. After the menu's callback and a further 2.5-second timer, it loads
 * the cut-scene scene. Subclasses must call base.Start, or OnDeath has no player to use.
 */
using UnityEngine;

public class SFBossBase : MonoBehaviour
{
    [SerializeField]
    public string CutSceneToPlay;

    private SFGoo _goo;
    private int _ignoreLayer;

    /// <summary>
    /// Empty unless a subclass sets it in Start; it is passed to the achievements manager.
    /// </summary>
    protected string BossAchievement = string.Empty;

    public virtual void Start()
    {
        _goo = SFGooGlobals.FindGoo();
        _ignoreLayer = LayerMask.NameToLayer("Dead_Goo");
    }

    public virtual void OnDeath(float cutSceneDelay)
    {
        // If the player has already died, the boss's death brings no victory sequence.
        if (_goo.IsDead())
            return;

        _goo.SetInvincible(true);
        _goo.FreezeOnX();

        SFSingleton<SFMusicThemeManager>.Instance.StopPlaying(true, 3.0f);
        SFGooGlobals.IsBossLevel = true;
        SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelEnd(true);

        _goo.HUD.ShowFinishMenu(false, () =>
                                       {
                                           // The achievement is only counted when an achievements
                                           // manager exists.
                                           if (SFPlatformAchievementsManager.GetInstance() != null)
                                               SFPlatformAchievementsManager.GetInstance().IncrementAchievement(BossAchievement);

                                           SFTimerManager.GetInstance().AddTimer(2.5f, () =>
                                           {
                                               SFPlaySound[] s = FindObjectsOfType<SFPlaySound>();
                                               foreach (SFPlaySound p in s)
                                                   p.StopSound();

                                               SFEventDelegator.Broadcast(SFEventTypes.BossDisabled);

                                               SFGooGlobals.LevelCompleted = true;
                                               // CutSceneToPlay must name a scene in the build.
                                               Application.LoadLevel(CutSceneToPlay);
                                           }, true);
                                       });
    }

}
