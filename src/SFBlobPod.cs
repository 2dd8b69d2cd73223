using UnityEngine;

/// <summary>
/// Marks an enemy as a blob pod. Its UniqueId is the PlayerPrefs flag that counts it once toward
/// the blob-pod achievement, in the save game's "BlobPod&lt;level&gt;_&lt;id&gt;" form; it is null
/// while PersistentId is negative, and then the pod is not counted.
/// </summary>
public class SFBlobPod : MonoBehaviour
{
    public int PersistentId = -1;

    public string UniqueId
    {
        get { return PersistentId >= 0 ? "BlobPod" + SFGooGlobals.LevelIndex + "_" + PersistentId : null; }
    }
}
