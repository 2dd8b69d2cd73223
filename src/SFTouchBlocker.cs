using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on the editor's screen-space UI panels. While the pointer is over an active blocker, or the
/// gesture began over one, the editor's world tools leave the pointer alone.
/// </summary>
public class SFTouchBlocker : MonoBehaviour
{
    private static readonly List<SFTouchBlocker> _blockers = new List<SFTouchBlocker>();
    private static int _frame = -1;
    private static bool _blocked;
    private static bool _gestureBlocked;

    private void OnEnable()
    {
        _blockers.Add(this);
    }

    private void OnDisable()
    {
        _blockers.Remove(this);
    }

    public static bool IsTouchBlocked()
    {
        if (_frame == Time.frameCount) return _blocked;
        _frame = Time.frameCount;

        if (SFGooEditor.TouchCount == 0)
        {
            _gestureBlocked = false;
            return _blocked = false;
        }
        bool over = IsOverBlocker(SFGooEditor.TouchPos);
        if (SFGooEditor.TouchPhase == TouchPhase.Began) _gestureBlocked = over;
        return _blocked = over || _gestureBlocked;
    }

    /// <summary>
    /// On a screen-space overlay canvas the world corners of a panel are screen pixels.
    /// </summary>
    private static bool IsOverBlocker(Vector2 pos)
    {
        var corners = new Vector3[4];
        foreach (SFTouchBlocker blocker in _blockers)
        {
            RectTransform rect = blocker.transform as RectTransform;
            if (rect == null) continue;
            rect.GetWorldCorners(corners);
            if (pos.x >= corners[0].x && pos.x <= corners[2].x && pos.y >= corners[0].y && pos.y <= corners[2].y) return true;
        }
        return false;
    }
}
