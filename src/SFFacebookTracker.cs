/*
 * Keeps one persistent instance that reports an app activation to the Facebook SDK on first start
 * and whenever the app resumes, initialising the SDK first if it is not yet ready.
 */
using UnityEngine;

public class SFFacebookTracker : MonoBehaviour
{
    private static SFFacebookTracker _instance = null;
    private bool _initializing;

    // Use this for initialization
    void Start()
    {
        // A second tracker created by a later scene load destroys itself, so only the first one
        // survives.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        ActivateApp();
    }

    private void ActivateApp()
    {
        // Stops a second FB.Init while one is pending; for that case the activation happens in the
        // Init callback.
        if (_initializing)
        {
            return;
        }
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            _initializing = true;
            FB.Init(() =>
            {
                _initializing = false;
                FB.ActivateApp();
            });
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            ActivateApp();
        }
    }
}
