/*
 * Places a camera point between the player and the boss, and zooms the view out further as they
 * move apart.
 */
using UnityEngine;

public class SFBossCameraPoint : MonoBehaviour
{
    public SFCameraPoint scr_campoint;
    public Transform player;
    public Transform boss;
    public float focus = 0.5f;
    public float zoom_multiplier = 0.5f;
    public float min_zoom = 5.0f;

    void LateUpdate()
    {
        if (transform != null && player != null && boss != null)
        {
            // With focus 0.5 the point is the midpoint, raised 2 units.
            transform.position = player.position * focus + boss.position * (1.0f - focus) + new Vector3(0.0f, 2.0f, 0.0f);
            // For example min_zoom 5, a distance of 20, zoom_multiplier 0.5 and focus 0.5 give 5 -
            // 10 = -5; any distance under 10 gives a positive value, which the next line clamps to
            // 0.
            scr_campoint.zoom_level = min_zoom - (new Vector2(player.position.x - boss.position.x, player.position.y - boss.position.y)).magnitude * zoom_multiplier * Mathf.Min((focus * 2.0f), 1.0f);
            if (scr_campoint.zoom_level > 0.0f)
                scr_campoint.zoom_level = 0.0f;
        }
    }
}
