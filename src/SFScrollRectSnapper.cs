using UnityEngine;

/// <summary>
/// Marks the map's scroll view; SFMapScreen looks it up but does the snapping itself.
/// </summary>
public class SFScrollRectSnapper : MonoBehaviour
{
}
