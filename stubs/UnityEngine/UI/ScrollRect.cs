// Stand-in for UnityEngine.UI.ScrollRect and CanvasScaler: the normalized scroll positions move the content within this rect; the scaler holds its resolution.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

        /// <summary>Where the view's lower edge sits over the content's scrollable range (0 at the content's start, 1 at its end).</summary>
        private float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            // The view is always this object's own rect, while Unity's ScrollRect uses its
            // viewport RectTransform when one is set and falls back to its own rect only without
            // one.
            Rect view = ((RectTransform)transform).rect, inner = ContentInView();
            float range = inner.size[axis] - view.size[axis], offset = view.min[axis] - inner.min[axis];
            if (range <= 0f) return offset > 0f ? 1f : 0f;
            return offset / range;
        }

        private void SetNormalized(int axis, float value)
        {
            if (content == null) return;
            Rect view = ((RectTransform)transform).rect, inner = ContentInView();
            var delta = Vector3.zero;
            delta[axis] = view.min[axis] - value * (inner.size[axis] - view.size[axis]) - inner.min[axis];
            content.position += transform.TransformPoint(delta) - transform.TransformPoint(Vector3.zero);
        }

        private Rect ContentInView()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector3 a = transform.InverseTransformPoint(corners[0]), b = transform.InverseTransformPoint(corners[2]);
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
