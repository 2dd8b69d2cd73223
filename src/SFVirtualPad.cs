/*
 * A vertical on-screen pad: controller actions and touches inside its rect set Delta and axis,
 * whose x stays at 0.34 and whose y runs from -1 to 1. CheckTouchInput takes a list of finger ids
 * shared between pads, so a finger claimed by one pad is skipped by pads checked after it, and it
 * moves and scales the stick to follow Delta. Both input paths do nothing while input is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFVirtualPad : MonoBehaviour
{
	public Transform stick;
	public float Radius = 0.1f; 
	public Vector2 Delta = Vector2.zero;
	public Vector2 axis = Vector2.zero;

	/// <summary>
	/// -1 means no finger is tracked; otherwise the pad follows only this finger.
	/// </summary>
	private int _fingerId = -1;
	private Vector2 _startPos;
	private Vector2 _endPos;

	private LineRenderer _lineRenderer;

	private Camera _camera;
	private RectTransform _rectTransform;

    private bool _ignoreInput = false;

    // Use this for initialization
    void Start()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _rectTransform = GetComponent<RectTransform>();

        // Starting value uses the same fixed x that touch input writes, with y at the centre.
        Delta = new Vector2(0.34f, 0.0f);
        axis = Delta;
    }

    public void CheckActionInput()
    {
        if (_ignoreInput)
            return;

        SFInputManager input = SFInputManager.Instance;

        if (input != null)
		{
            // MoveDown is read first and negated, so it wins whenever it reports a non-zero value.
            float v = -input.ExecuteAction(SFControlGameAction.MoveDown, false, SFNavigationOrientation.Horizontal);
            if (v == 0.0f)
                v = input.ExecuteAction(SFControlGameAction.MoveUp, false, SFNavigationOrientation.Horizontal);

            // Each call moves axis.y by a twentieth of the action value, so a held value of 1
            // takes 20 calls to go from 0 to 1.
            axis += new Vector2(0.0f, v / 20.0f);
            axis.y = Mathf.Clamp(axis.y, -1.0f, 1.0f);

			Delta.y = axis.y;
			// Snaps y to -1, 0 or 1: 0.6 gives (int)2.1 - 1 = 1, 0.4 gives (int)1.9 - 1 = 0, and
			// -0.6 gives (int)0.9 - 1 = -1.
			Delta.y = (int)(Delta.y + 1.5f) - 1.0f;
        }
    }

    public void CheckTouchInput(List<int> usedFingers)
    {
        if (_ignoreInput)
            return;

        if (!gameObject.activeInHierarchy)
            return;

        if (_rectTransform == null)
            _rectTransform = GetComponent<RectTransform>();
		
		if (_rectTransform == null)
			return;  

			bool touchFound = false;
			foreach (Touch touch in Input.touches)
			{
                if (usedFingers.Contains(touch.fingerId))
                    continue;

                Rect rect = _rectTransform.rect;
				// Setting width and height keeps the rect's minimum corner, so the hit area grows
				// only rightward and upward, to twice the width and 1.5 times the height.
				rect.height *= 1.5f;
				rect.width *= 2.0f;
			
				if (!rect.Contains(_rectTransform.InverseTransformPoint(touch.position)))
					continue;

				float radius = _rectTransform.rect.height * this.Radius;

				// A new finger is taken only while none is tracked; other touches in the area are
				// ignored.
				if (_fingerId == -1 || touch.fingerId == _fingerId)
				{
					touchFound = true;

					if (_fingerId == -1)
						_startPos = touch.position;

					_fingerId = touch.fingerId;
					
					Delta = touch.position - new Vector2(_rectTransform.position.x, _rectTransform.position.y);
					// Offset from the pad's pivot in units of Radius times the rect height; y is
					// then clamped to -1..1 and x forced to 0.34.
					Delta /= radius;
                    Delta.x = 0.34f;
					Delta.y = Mathf.Clamp(Delta.y, -1.0f, 1.0f);
					axis = Delta;

					Vector2 direction = touch.position - _startPos;
					float distance = direction.magnitude;
					direction.Normalize();
					
					_endPos = _startPos + direction * Mathf.Min(distance, radius);
				}
			}

        if (stick != null && _rectTransform != null)
        {
            // The stick eases toward Delta scaled by the rect height; its scale goes from 0.63 at
            // y = -1 through about 0.555 at 0 to 0.48 at 1.
            stick.localPosition = Vector2.Lerp(stick.localPosition, Delta * _rectTransform.rect.height / 2.6f, Time.deltaTime * 20.0f);

            float scale = Mathf.Lerp(0.63f, 0.48f, 0.5f + Delta.y / 2.0f);
            stick.localScale = new Vector3(scale, scale, scale);
        }

		// With no tracked touch this frame, y snaps to -1, 0 or 1 as in CheckActionInput and the
		// finger is released.
		if (Input.touchCount == 0 || touchFound == false)
		{
            Delta.y = (int)(Delta.y + 1.5f) - 1.0f;
            _fingerId = -1;
			_endPos = _startPos;
		}

		if (_fingerId != -1)
		{
            // Claims the finger so pads checked later in the same frame skip it.
            usedFingers.Add(_fingerId);
		}
    }

	void UpdateLineRenderer()
	{
		Vector3 start = _camera.ScreenToWorldPoint(new Vector3(_startPos.x, _startPos.y, -(_camera.transform.position.z)));
		Vector3 end = _camera.ScreenToWorldPoint(new Vector3(_endPos.x, _endPos.y, -(_camera.transform.position.z)));
		start.z=-0.5f;
		end.z=-0.5f;
		
		_lineRenderer.SetWidth(0.1f, 0.1f);
		_lineRenderer.useWorldSpace = true;
		
		_lineRenderer.SetVertexCount(2);
		_lineRenderer.SetPosition(0, start);
		_lineRenderer.SetPosition(1, end);
	}

    public void SetIgnoreInputState(bool ignoreInput)
    {
        _ignoreInput = ignoreInput;
    }
}
