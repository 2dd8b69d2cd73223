/*
 * An empty component that declares no fields or Unity callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SFGlowEffect : MonoBehaviour
{
}
