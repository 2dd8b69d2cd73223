/*
 * Runs the collectible script only while a camera can see this object.
 */
using UnityEngine;

public class SFEnableVisibleCollectible: MonoBehaviour
{
    public SFCollectible script;

    void OnBecameVisible()
    {
        script.enabled = true;
        print("asdfasf");
    }
    void OnBecameInvisible()
    {
        script.enabled = false;
    }
}
