// Stand-in for UnityEngine.Bounds: axis-aligned bounding box stored as center and extents.
using System;

namespace UnityEngine
{
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _middle;
        private Vector3 _halfSize;

        public Bounds(Vector3 center, Vector3 size) { _middle = center; _halfSize = size * 0.5f; }

        /// <summary>
        /// center, size and extents are read-only here, unlike Unity's Bounds, where each can be
        /// set; only SetMinMax and Encapsulate change an existing box.
        /// </summary>
        public Vector3 center => _middle;
        public Vector3 size => _halfSize * 2f;
        public Vector3 extents => _halfSize;
        public Vector3 min => _middle - _halfSize;
        public Vector3 max => _middle + _halfSize;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _halfSize = (max - min) * 0.5f;
            _middle = min + _halfSize;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            SetMinMax(
                new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public bool Equals(Bounds other) => _middle.Equals(other._middle) && _halfSize.Equals(other._halfSize);
        public override bool Equals(object other) => other is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(_middle, _halfSize);
    }
}
