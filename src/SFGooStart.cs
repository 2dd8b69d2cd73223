using UnityEngine;

/// <summary>
/// Marks where the goo starts when the edited level is played.
/// </summary>
public class SFGooStart : MonoBehaviour
{
}
