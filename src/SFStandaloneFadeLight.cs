/*
 * Each frame, lowers the light's intensity by ten units per second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SFStandaloneFadeLight : MonoBehaviour
{
    public Light light;

    void Update ()
    {
        light.intensity -= Time.deltaTime * 10.0f;
    }
}
