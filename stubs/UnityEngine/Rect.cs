// Stand-in for UnityEngine.Rect: 2D axis-aligned rectangle defined by position and size.
using System;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float _left;
        private float _bottom;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height) { _left = x; _bottom = y; _width = width; _height = height; }

        /// <summary>
        /// x and y can only be read here, while Unity's Rect also lets both be set.
        /// </summary>
        public float x => _left;
        public float y => _bottom;
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }

        public Vector2 size => new Vector2(_width, _height);

        public Vector2 center => new Vector2(_left + _width / 2f, _bottom + _height / 2f);

        public Vector2 min => new Vector2(xMin, yMin);

        public Vector2 max => new Vector2(xMax, yMax);

        public float xMin
        {
            get => _left;
            set { float right = xMax; _left = value; _width = right - _left; }
        }

        public float yMin
        {
            get => _bottom;
            set { float top = yMax; _bottom = value; _height = top - _bottom; }
        }

        public float xMax
        {
            get => _left + _width;
            set => _width = value - _left;
        }

        public float yMax
        {
            get => _bottom + _height;
            set => _height = value - _bottom;
        }

        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public bool Contains(Vector3 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public static bool operator ==(Rect lhs, Rect rhs) =>
            lhs._left == rhs._left && lhs._bottom == rhs._bottom && lhs._width == rhs._width && lhs._height == rhs._height;
        public static bool operator !=(Rect lhs, Rect rhs) => !(lhs == rhs);

        public bool Equals(Rect other) =>
            _left.Equals(other._left) && _bottom.Equals(other._bottom) && _width.Equals(other._width) && _height.Equals(other._height);
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(_left, _bottom, _width, _height);
    }
}
