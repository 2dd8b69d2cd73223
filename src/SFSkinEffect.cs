/*
 * Each LateUpdate, tints the listed particle systems with the parent goo's body colour and the rim
 * systems with its rim colour.
 */
using UnityEngine;

public class SFSkinEffect : MonoBehaviour {

    public UnityEngine.ParticleSystem[] parts;
    public UnityEngine.ParticleSystem[] parts_rim;
    private SFGoo _goo;

    void LateUpdate()
    {
        // The parent lookup retries every frame until it succeeds; the frame that finds it returns
        // early, so tinting starts on the next one.
        if (!_goo) { _goo = this.transform.GetComponentInParent<SFGoo>(); return; }

        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].startColor = _goo.Blob_Color;
        }

        for (int i = 0; i < parts_rim.Length; i++)
        {
            parts_rim[i].startColor = _goo.Blob_Rim;
        }
    }
}
