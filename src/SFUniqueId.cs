using System.Globalization;
using UnityEngine;

/// <summary>
/// Gives a scene object an id that is the same after the scene is reloaded, so statics (such as
/// the checkpoint's fog and post settings) can find it again. Unless set in the scene, it is made
/// from the object's name and position when the component wakes.
/// </summary>
public class SFUniqueId : MonoBehaviour
{
    public string UniqueId;

    void Awake()
    {
        if (string.IsNullOrEmpty(UniqueId))
        {
            Vector3 position = transform.position;
            UniqueId = string.Format(CultureInfo.InvariantCulture, "{0}@{1:0.###},{2:0.###},{3:0.###}", gameObject.name, position.x, position.y, position.z);
        }
    }
}
