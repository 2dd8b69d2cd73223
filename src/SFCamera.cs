/*
 * Follow camera that leads the target by its recent velocity and pulls back as the target speeds
 * up. It switches to fixed framing inside SFCameraPoint regions, blending between them over a
 * timed transition. The result is clamped so the target stays near the view centre, and the static
 * shake value adds jitter.
 */
using UnityEngine;

public class SFCamera : MonoBehaviour
{
    public Transform target;
    private Vector3 _startPos = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 _endPos = new Vector3(0.0f, 0.0f, 0.0f);
    private float _startZoom;
    private float _endZoom;
    /// <summary>
    /// Starting at -10 makes the first frames' transition already finished (t clamps to 1), so the
    /// camera does not blend in from the origin.
    /// </summary>
    private float _transitionStartTime = -10.0f;
    private float _transitionTime = 1.1f;
    private Vector2 _lastTargetPos;
    private float _vel;
    private Vector2 offset = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// Static, so any script can start a shake; it decays by 2 per second here.
    /// </summary>
    public static float shake = 0;
    public Transform listener;
    [HideInInspector]
    public SFCameraPoint[] campoints;
    public Transform env_parts;
    SFCameraPoint last_point;

    void Start()
    {
        ResetPosition();
        // Camera points are collected only once, so points created later are never used, and
        // destroyed ones are skipped in GetPoint.
        campoints = FindObjectsOfType<SFCameraPoint>();
    }

    public void ResetPosition()
    {
        // Snaps straight onto the target at z -10, the default zoom.
        transform.position = new Vector3(target.position.x, target.position.y, -10.0f);
        _startZoom = _endZoom = -10.0f;
        _lastTargetPos = target.transform.position;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        // A paused frame is skipped, because the velocity below divides by deltaTime.
        if (Time.deltaTime == 0)
            return;

        //общая скорость
        Vector2 vel_vec = (Vector2)target.transform.position - _lastTargetPos;

        //смещение по оси су
        offset = Vector2.Lerp(offset, vel_vec / (Time.deltaTime * 40.0f), Time.deltaTime * 3.0f);

        //даёт знать где были в этом же кадре
        _lastTargetPos = target.transform.position;

        //скорость передвижения в пространстве
        float speed = 0.4f * vel_vec.magnitude / Time.deltaTime;//40 for rigidbody


        //смещение по оси й
        _vel = Mathf.Lerp(_vel, speed, Mathf.Clamp(1.5f * Time.deltaTime, 0.0f, 1.0f));


        // Worked example: with the target moving 0.2 units per 0.02 s frame, offset settles at
        // 0.2/0.8 = 0.25, so the free view leads by 3.75 units. The speed is 0.4 × 10 = 4, and
        // _vel eases toward it.
        SFCameraPoint point = GetPoint();

        // When the active point changes, the blend restarts from the current position and z. It
        // takes 1.1 s when entering a point and 0.01 s, nearly instant, when leaving all points.
        if (point != last_point)//если смена контрольных точек
        {
            _startZoom = transform.position.z; //ставим новую точку отчёта приближения
            _startPos = transform.position; //новая точка отсчёта положения
            _transitionTime = point != null ? 1.1f : 0.01f; //время смены, обычной и постепенной
            _transitionStartTime = Time.time;
        }

        // Vertical bias: a still target is viewed from 1.5 above, falling lowers the view down to
        // -2.5, and rising never lifts it past 1.5.
        float move_cam_dy = Mathf.Clamp(vel_vec.y * 4.0f + 1.5f, -2.5f, 1.5f);

        //расстояние по вектору игла-камера
        if (point == null || point.zoom_point)
            _endPos = target.transform.position + new Vector3(offset.x * 15.0f, offset.y * 15.0f + move_cam_dy, 0.0f);
        else
            _endPos = point.transform.position; //новая позиция камеры

        if (point == null)
        {
            // Free zoom is -10 minus the smoothed speed plus the global zoom: speed 4 with gzoom 0
            // gives z -14, further back.
            _endZoom = -10.0f - _vel+ SFCameraPoint.gzoom;
        }
        else
        {
            // Inside a point, zoom_level shifts a base of -11: for example -5 gives -16.
            _endZoom = -11.0f + point.zoom_level; //глобальный зум
            _endPos += new Vector3(point.offset.x, point.offset.y, 0.0f);//позиция сдвига камеры в контрольных точках и переход в глобальный зум если зум пустой
        }


        //просто расчитывает переход от камеры к таргету - сглаживание
        float t = Mathf.Clamp((Time.time - _transitionStartTime) / _transitionTime, 0.0f, 1.0f);
        // t grows from 0 to 1 over the transition time, then holds.
        Vector3 smoothPos = Vector3.Lerp(_startPos, _endPos, t);
        float smoothZoom = Mathf.Lerp(_startZoom, _endZoom, t);

        //выражение для смещения камеры
        Vector3 newpos = Vector3.Lerp(transform.position, new Vector3(smoothPos.x, smoothPos.y, smoothZoom), 3.0f * Time.deltaTime);

        //границы смещения
        float sc_width = (Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0.0f, -Camera.main.transform.position.z)) - Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, -Camera.main.transform.position.z))).magnitude * 0.4f;
        // Together with sc_width, this keeps the camera within 40% of the visible width and height
        // from the target, however much the smoothing lags.
        float sc_height = (Camera.main.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, -Camera.main.transform.position.z)) - Camera.main.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, -Camera.main.transform.position.z))).magnitude * 0.4f;
        Vector3 campos = newpos - target.transform.position;

        //расчёт границ камеры - на каких расстояниях будет следовать за объектом
        campos = new Vector3(Mathf.Clamp(campos.x, -sc_width, sc_width),
            Mathf.Clamp(campos.y, -sc_height, sc_height),campos.z);
        newpos = target.transform.position + campos;

        //приближение камеры
        transform.position = newpos;

        // Remembering the point is what lets the next frame detect a switch.
        last_point = point;

        if (shake > 0.0f)
        {
            shake -= Time.deltaTime * 2.0f;
            // Random.Range(shake, -shake) jitters within ±shake: a shake of 1 lasts half a second.
            transform.position = transform.position + new Vector3(Random.Range(shake, -shake), Random.Range(shake, -shake), 0.0f);
        }

        // Every frame the listener is kept at z -5 and env_parts at z 0, whatever the zoom.
        listener.position = new Vector3(listener.position.x, listener.position.y, -5.0f);
        env_parts.position = new Vector3(env_parts.position.x, env_parts.position.y, 0.0f);
    }

    SFCameraPoint GetPoint()
    {
        SFCameraPoint point = null;

        // If regions overlap, the last match in array order wins.
        for (int i = 0; i < campoints.Length; i++)
        {
            if (campoints[i] == null)
                continue;
            
            // distance holds half-extents, so a point covers a 2·distance.x by 2·distance.y box
            // around itself.
            if (Mathf.Abs(target.position.x - campoints[i].transform.position.x) < campoints[i].distance.x)
            {
                if (Mathf.Abs(target.position.y - campoints[i].transform.position.y) < campoints[i].distance.y)
                {
                    point = campoints[i];
                }
            }

        }

        return point;
    }
}
