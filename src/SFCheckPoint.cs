/*
 * Records a respawn snapshot in static fields when a living player touches a checkpoint, and hands
 * it back when the same scene is loaded again. OnTriggerEnter2D finds the player, trying a mount's
 * rider first. It plays feedback and, when this checkpoint differs from the last one recorded,
 * stores the spawn point, collectible count, mount state, ids of uncollected collectibles and
 * living enemies, fog and post settings ids, and elapsed time. GetSpawnPosition returns the
 * snapshot only while the loaded scene index matches the recorded one, then reapplies the matching
 * fog and post settings. The fields are static, so every checkpoint instance writes to one shared
 * snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFCheckPoint : MonoBehaviour
{
    /// <summary>
    /// A negative value leaves the checkpoint without a stored key, so touching it never updates
    /// the stat or achievement counters.
    /// </summary>
    public int PersistentId = -1;

    /// <summary>
    /// These fields belong to the class rather than an instance, so they survive scene reloads and
    /// are shared by all checkpoints.
    /// </summary>
    static Vector3 _lastCheckPointPos;
    static int _lastCheckPointLevelId = -1;
    static int _lastCheckPointCollectibleCount = 0;
    static List<int> _lastCheckPointAliveCollectibles = new List<int>();
    static List<int> _lastCheckPointAliveEnemies = new List<int>();
    static float _lastCheckPointTime = 0;
    static string _lastCheckPointFogSettings = null;
    static string _lastCheckPointPostSettings = null;
    /// <summary>
    /// Holds the position-derived UniqueId of the last recorded checkpoint; -1 means none is
    /// recorded.
    /// </summary>
    static int _lastCheckPointId = -1;
    static bool _gooMounted = false;

    public int UniqueId = -1;
    public Transform SpawnPosition;
    /// <summary>
    /// Set per instance, so a checkpoint reacts to one valid touch until the object is created
    /// again.
    /// </summary>
    private bool _used = false;
    public Animator anim;
    public ParticleSystem parts;

    private string _uniqueId = string.Empty;

    private void Start()
    {
        if (SFGooGlobals.GooPlayMode != SFGooPlayMode.Normal)
        {
            GameObject.Destroy(gameObject);
        }

        // Derived from position in truncated tenths of a unit so it is stable across reloads, e.g.
        // (12.3, 4) gives 123 * 20000 + 40; checkpoints in other tenths get other ids.
        UniqueId = (int)(transform.position.x * 10f) * 20000 + (int)(transform.position.y * 10f);
        if (PersistentId >= 0)
        {
            // The key combines level index and PersistentId, e.g. level 3 and id 5 give "Chkp3_5",
            // so the same PersistentId can be reused in different levels.
            _uniqueId = "Chkp" + SFGooGlobals.LevelIndex + "_" + PersistentId;
        }
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (_used)
        {
            return;
        }

        if (!string.IsNullOrEmpty(_uniqueId))
        {
            // The stored flag limits the stat and achievement increments to once per key across
            // sessions, not once per play.
            bool wasUsed = PlayerPrefs.GetInt(_uniqueId, 0) == 1;
            if (!wasUsed && SFPlatformAchievementsManager.GetInstance() != null && !string.IsNullOrEmpty(_uniqueId))
            {
                SFPlatformAchievementsManager.GetInstance().IncrementSteamStat("StatCheckpoints");
                SFPlatformAchievementsManager.GetInstance().IncrementAchievement("Checkpoints");
                PlayerPrefs.SetInt(_uniqueId, 1);
            }
        }

        SFGoo goo = null;
        // A mounted player touches through the mount's collider, so the rider is looked up first.
        SFMount mount = collider.GetComponentInParent<SFMount>();
        if (mount != null)
        {
            goo = mount.GetRider();
        }

        if (goo == null)
        {
            goo = collider.gameObject.GetComponentInParent<SFGoo>();
        }

        if (goo != null)
        {
            // A dead player neither activates the checkpoint nor marks it used, so a later living
            // touch still counts.
            if(goo.IsDead())
            {
                return;
            }

            if(anim != null)
            {
                anim.SetTrigger("OnActivate");
            }

            if(parts != null)
            {
                parts.Play();
            }

            _used = true;

            // After a respawn, the reloaded checkpoint at the same position has the same id, so
            // touching it again keeps the earlier snapshot instead of overwriting it.
            if (_lastCheckPointId != UniqueId)
            {
                _lastCheckPointId = UniqueId;
                _lastCheckPointPos = SpawnPosition.position;
                _lastCheckPointLevelId = Application.loadedLevel;
                _lastCheckPointCollectibleCount = goo.CollectibleCount;
                // The mount state is remembered for respawn, on foot as well as mounted.
                _gooMounted = goo.GetMount() != null;

                // The list is cleared and refilled in place because GetSpawnPosition hands callers
                // these same list objects.
                _lastCheckPointAliveCollectibles.Clear();
                // Gift boxes and hearts count as alive simply by still being found in the scene;
                // no collected test is made for them.
                SFGiftBox[] giftBoxes = FindObjectsOfType<SFGiftBox>();
                foreach(SFGiftBox giftBox in giftBoxes)
                {
                    _lastCheckPointAliveCollectibles.Add(giftBox.UniqueId);
                }

                SFHeartCollectible[] hearts = FindObjectsOfType<SFHeartCollectible>();
                foreach (SFHeartCollectible heart in hearts)
                {
                    _lastCheckPointAliveCollectibles.Add(heart.UniqueId);
                }

                List<SFCollectible> list = SFGooGlobals.Collectibles;
                foreach(SFCollectible collectible in list)
                {
                    // Null entries and id -1 are skipped, so only identifiable, uncollected
                    // collectibles are listed.
                    if(collectible != null && collectible.gameObject != null && collectible.UniqueId != -1 && !collectible.IsCollected())
                    {
                        _lastCheckPointAliveCollectibles.Add(collectible.UniqueId);
                    }
                }

                _lastCheckPointAliveEnemies.Clear();
                List<SFEnemy> enemies = SFGooGlobals.Enemies;
                foreach(SFEnemy enemy in enemies)
                {
                    if(enemy != null && enemy.gameObject != null && enemy.UniqueId != -1 && !enemy.dead)
                    {
                        _lastCheckPointAliveEnemies.Add(enemy.UniqueId);
                    }
                }

                _lastCheckPointFogSettings = SFFogSettings.LastAppliedFogSettingsId;
                _lastCheckPointPostSettings = SFPostSettings.LastAppliedPostSettingsId;
                _lastCheckPointTime = (Time.time - SFGooGlobals.LevelStartTime);
            }
        }
    }

    /// <summary>
    /// The ref parameters are written only when true is returned; on false the caller's values stay
    /// as they were.
    /// </summary>
    static public bool GetSpawnPosition(ref Vector3 pos, ref int collectibleCount, ref List<int> aliveCollectibles, ref List<int> aliveEnemies, ref bool gooMounted)
    {
        // ClearCheckPoints sets the recorded id to -1, so this test fails for any scene with a
        // real index.
        if (_lastCheckPointLevelId != Application.loadedLevel)
        {
            return false;
        }

        pos = _lastCheckPointPos;
        collectibleCount = _lastCheckPointCollectibleCount;
        aliveCollectibles = _lastCheckPointAliveCollectibles;
        aliveEnemies = _lastCheckPointAliveEnemies;
        gooMounted = _gooMounted;

        SFFogSettings[] settings = GameObject.FindObjectsOfType<SFFogSettings>();
        foreach (SFFogSettings set in settings)
        {
            SFUniqueId id = set.GetComponent<SFUniqueId>();
            // A null recorded id reapplies nothing and leaves the scene's defaults; only settings
            // that carry an SFUniqueId can match.
            if (_lastCheckPointFogSettings != null && id != null)
            {
                if (_lastCheckPointFogSettings == id.UniqueId)
                {
                    set.ApplyFog(set.FogColor, set.FogMinDistance, set.FogMaxDistance);
                }
            }
        }

        SFPostSettings[] vignetteSettings = GameObject.FindObjectsOfType<SFPostSettings>();
        foreach (SFPostSettings set in vignetteSettings)
        {
            SFUniqueId id = set.GetComponent<SFUniqueId>();
            if (_lastCheckPointPostSettings != null && id != null)
            {
                if (_lastCheckPointPostSettings == id.UniqueId)
                {
                    set.ApplyPostSettingsInstant();
                }
            }
        }

        // Moves the start time back by LastDeathTime so elapsed time resumes from that value, e.g.
        // time 200 and LastDeathTime 45 give a start of 155.
        SFGooGlobals.LevelStartTime = Time.time - SFGooGlobals.LastDeathTime;
        return true;
    }

    /// <summary>
    /// Only the level id, checkpoint id and mount flag are reset; the position, lists and settings
    /// ids remain, but GetSpawnPosition refuses them once the level id is -1.
    /// </summary>
    static public void ClearCheckPoints()
    {
        _lastCheckPointLevelId = -1;
        _lastCheckPointId = -1;
        _gooMounted = false;
    }

    static public int GetLastCheckPointLevelId()
    {
        return _lastCheckPointLevelId;
    }
}
