/*
 * Shows a pickup box for one skin: on start it applies skin SkinIndex to the Goo and hides itself
 * unless that skin is still locked, and SpawnItem unlocks that skin through the shared skin
 * manager.
 */
using UnityEngine;

public class SFSkinBox : MonoBehaviour, SFSpawingBox
{
    public SFGoo Goo;
    public int SkinIndex = 0;

    void Start()
    {
        SFSkinManager skinManager = SFSkinManager.Instance;
        if (skinManager == null)
        {
            SFDebug.LogError("SkinManager is NULL");
            return;
        }

        SFGooSkin skin = skinManager.GetSkin(SkinIndex, true);
        if (skin != null)
        {
            Goo.SetGooSkin(skin);
            // An unlocked skin needs no box, so only locked skins leave it visible.
            if (!skin.IsLocked())
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    public void SpawnItem()
    {
        SFSkinManager skinManager = SFSkinManager.Instance;
        if (skinManager == null)
        {
            SFDebug.LogError("SkinManager is NULL");
            return;
        }

        skinManager.UnLockSkin(SkinIndex);
    }
}
