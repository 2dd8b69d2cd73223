using UnityEngine;

/// <summary>
/// Base of the game's managers: Instance is the scene's T, or a new one made on first use that
/// lives across scene loads. Subclasses keep their own Awake, so nothing here relies on one.
/// </summary>
public class SFSingleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            if (_instance == null)
            {
                var owner = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(owner);
                _instance = owner.AddComponent<T>();
            }
            return _instance;
        }
    }
}
