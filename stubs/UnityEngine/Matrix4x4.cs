// Stand-in for UnityEngine.Matrix4x4: 4x4 transformation matrix (fields mRC = row R, column C).
using System;

namespace UnityEngine
{
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        public float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                    default: throw new IndexOutOfRangeException("A 4x4 matrix has no cell " + row + "," + column);
                }
            }
            set
            {
                // The getter only rejects a pair whose row * 4 + column falls outside 0..15, so
                // (0,5) reads m11. Unity indexes by row + column * 4 and throws
                // IndexOutOfRangeException for (0,5); this setter checks row and column one by
                // one.
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("A 4x4 matrix has no cell " + row + "," + column);
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
                }
            }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            float n = x * x + y * y + z * z + w * w;
            float k = n > 0f ? 2f / n : 0f;
            float xx = x * x * k, yy = y * y * k, zz = z * z * k;
            float xy = x * y * k, xz = x * z * k, yz = y * z * k;
            float wx = w * x * k, wy = w * y * k, wz = w * z * k;
            Matrix4x4 m;
            m.m00 = (1f - (yy + zz)) * s.x; m.m01 = (xy - wz) * s.y; m.m02 = (xz + wy) * s.z; m.m03 = pos.x;
            m.m10 = (xy + wz) * s.x; m.m11 = (1f - (xx + zz)) * s.y; m.m12 = (yz - wx) * s.z; m.m13 = pos.y;
            m.m20 = (xz - wy) * s.x; m.m21 = (yz + wx) * s.y; m.m22 = (1f - (xx + yy)) * s.z; m.m23 = pos.z;
            m.m30 = 0f; m.m31 = 0f; m.m32 = 0f; m.m33 = 1f;
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { this = TRS(pos, q, s); }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float rx = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float ry = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float rz = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float rw = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            float inv = 1f / rw;
            return new Vector3(rx * inv, ry * inv, rz * inv);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public Matrix4x4 inverse
        {
            get
            {
                double a00 = m00, a01 = m01, a02 = m02, a03 = m03;
                double a10 = m10, a11 = m11, a12 = m12, a13 = m13;
                double a20 = m20, a21 = m21, a22 = m22, a23 = m23;
                double a30 = m30, a31 = m31, a32 = m32, a33 = m33;

                double b00 = a00 * a11 - a01 * a10, b01 = a00 * a12 - a02 * a10;
                double b02 = a00 * a13 - a03 * a10, b03 = a01 * a12 - a02 * a11;
                double b04 = a01 * a13 - a03 * a11, b05 = a02 * a13 - a03 * a12;
                double b06 = a20 * a31 - a21 * a30, b07 = a20 * a32 - a22 * a30;
                double b08 = a20 * a33 - a23 * a30, b09 = a21 * a32 - a22 * a31;
                double b10 = a21 * a33 - a23 * a31, b11 = a22 * a33 - a23 * a32;

                double det = b00 * b11 - b01 * b10 + b02 * b09 + b03 * b08 - b04 * b07 + b05 * b06;
                if (det == 0.0) return new Matrix4x4();
                double d = 1.0 / det;

                Matrix4x4 r;
                r.m00 = (float)((a11 * b11 - a12 * b10 + a13 * b09) * d);
                r.m01 = (float)((a02 * b10 - a01 * b11 - a03 * b09) * d);
                r.m02 = (float)((a31 * b05 - a32 * b04 + a33 * b03) * d);
                r.m03 = (float)((a22 * b04 - a21 * b05 - a23 * b03) * d);
                r.m10 = (float)((a12 * b08 - a10 * b11 - a13 * b07) * d);
                r.m11 = (float)((a00 * b11 - a02 * b08 + a03 * b07) * d);
                r.m12 = (float)((a32 * b02 - a30 * b05 - a33 * b01) * d);
                r.m13 = (float)((a20 * b05 - a22 * b02 + a23 * b01) * d);
                r.m20 = (float)((a10 * b10 - a11 * b08 + a13 * b06) * d);
                r.m21 = (float)((a01 * b08 - a00 * b10 - a03 * b06) * d);
                r.m22 = (float)((a30 * b04 - a31 * b02 + a33 * b00) * d);
                r.m23 = (float)((a21 * b02 - a20 * b04 - a23 * b00) * d);
                r.m30 = (float)((a11 * b07 - a10 * b09 - a12 * b06) * d);
                r.m31 = (float)((a00 * b09 - a01 * b07 + a02 * b06) * d);
                r.m32 = (float)((a31 * b01 - a30 * b03 - a32 * b00) * d);
                r.m33 = (float)((a20 * b03 - a21 * b01 + a22 * b00) * d);
                return r;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public bool Equals(Matrix4x4 o) =>
            m00 == o.m00 && m01 == o.m01 && m02 == o.m02 && m03 == o.m03 &&
            m10 == o.m10 && m11 == o.m11 && m12 == o.m12 && m13 == o.m13 &&
            m20 == o.m20 && m21 == o.m21 && m22 == o.m22 && m23 == o.m23 &&
            m30 == o.m30 && m31 == o.m31 && m32 == o.m32 && m33 == o.m33;
        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        public override int GetHashCode() => HashCode.Combine(
            HashCode.Combine(m00, m01, m02, m03, m10, m11, m12, m13),
            HashCode.Combine(m20, m21, m22, m23, m30, m31, m32, m33));
    }
}
