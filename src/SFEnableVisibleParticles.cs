/*
 * Plays the particles while on camera and stops them when off it.
 */
using UnityEngine;

public class SFEnableVisibleParticles : MonoBehaviour {
    public ParticleSystem parts;

    void OnBecameVisible() {
        parts.Play();
    }
    void OnBecameInvisible() {
        parts.Stop();
    }
}
