/*
 * Marks a secret room as found the first time a non-static SFGoo part enters its trigger. With a
 * PersistentId of 0 or more, the found state is saved in PlayerPrefs under a key built from the
 * level index and the id. Start loads it, so a room already found never counts again. Each first
 * entry increments the secret-room achievement and stat when the achievements manager exists. With
 * a negative id the state lasts only for this session and nothing is awarded.
 */
using UnityEngine;

public class SFSecretRoom : MonoBehaviour
{
    #region Public Fields

    public int PersistentId = -1;

    #endregion Public Fields

    #region Private Fields

    private bool _entered = false;
    /// <summary>
    /// Stays empty for negative ids, which skips both saving and awards.
    /// </summary>
    private string _uniqueId = string.Empty;

    #endregion Private Fields


    #region Unity Methods

    public void Start()
    {
        if (PersistentId >= 0)
        {
            _uniqueId = "SecretRoom" + SFGooGlobals.LevelIndex + "_" + PersistentId;
            // Example: level 3 with id 2 uses the key "SecretRoom3_2".
            _entered = (PlayerPrefs.GetInt(_uniqueId, 0) == 1);
        }
    }

    // Going to use a trigger so it;s 100% sure that the whole goo is inside
    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (_entered)
        {
            return;

        }

        // Searching parents lets a child collider of the goo count.
        var gooManager = collider.gameObject.GetComponentInParent<SFGoo>();

        if (gooManager == null)
        {
            return;
        }

        if (gooManager.StaticGoo)
        {
            return;
        }

        // Set before saving, so later entries by other goo parts return early.
        _entered = true;

        // Awards achievement and trophy 
        if (!string.IsNullOrEmpty(_uniqueId))
        {
            PlayerPrefs.SetInt(_uniqueId, 1);

			if (SFPlatformAchievementsManager.GetInstance() != null) 
			{
				SFPlatformAchievementsManager.GetInstance ().IncrementAchievement ("SecretRooms");
				SFPlatformAchievementsManager.GetInstance ().IncrementSteamStat ("StatSecretRooms");
			}
        }
    }

    #endregion Unity Methods
}
