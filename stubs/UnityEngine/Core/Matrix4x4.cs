// Stand-in for UnityEngine.Matrix4x4 (Unity engine), written from this project's callers.
using System;
namespace UnityEngine
{
    /// <summary>4x4 matrix, fields mRC (row, column), used on column vectors as in Unity.</summary>
    [Serializable]
    public partial struct Matrix4x4
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
            m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
            m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
            m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
        }

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        /// <summary>Element by column-major index, as Unity.</summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1 };
        public static Matrix4x4 Translate(Vector3 v) { var m = identity; m.m03 = v.x; m.m13 = v.y; m.m23 = v.z; return m; }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            var m = identity;
            m.m00 = 1 - 2 * (y * y + z * z); m.m01 = 2 * (x * y - w * z); m.m02 = 2 * (x * z + w * y);
            m.m10 = 2 * (x * y + w * z); m.m11 = 1 - 2 * (x * x + z * z); m.m12 = 2 * (y * z - w * x);
            m.m20 = 2 * (x * z - w * y); m.m21 = 2 * (y * z + w * x); m.m22 = 1 - 2 * (x * x + y * y);
            return m;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => Translate(pos) * Rotate(q) * Scale(s);

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) => this = TRS(pos, q, s);

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += a[i, k] * b[k, j];
                    r[i, j] = sum;
                }
            return r;
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v) => new Vector4(
            m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
            m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
            m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
            m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);

        /// <summary>Transforms a point with the projective divide.</summary>
        public Vector3 MultiplyPoint(Vector3 p)
        {
            var v = this * new Vector4(p.x, p.y, p.z, 1);
            // A zero w leaves the point undivided here, unlike Unity, which always divides by w
            // and so gives infinite or NaN components when w is zero.
            float w = v.w == 0 ? 1 : 1 / v.w;
            return new Vector3(v.x * w, v.y * w, v.z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        /// <summary>General inverse by Gauss-Jordan elimination; a singular matrix gives zero, as in Unity.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                var a = this;
                var r = identity;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int i = c + 1; i < 4; i++)
                        if (Math.Abs(a[i, c]) > Math.Abs(a[p, c]))
                            p = i;
                    if (Math.Abs(a[p, c]) < 1e-12f)
                        return new Matrix4x4();
                    for (int j = 0; j < 4; j++)
                    {
                        (a[c, j], a[p, j]) = (a[p, j], a[c, j]);
                        (r[c, j], r[p, j]) = (r[p, j], r[c, j]);
                    }
                    float d = a[c, c];
                    for (int j = 0; j < 4; j++)
                    {
                        a[c, j] /= d;
                        r[c, j] /= d;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == c)
                            continue;
                        float f = a[i, c];
                        for (int j = 0; j < 4; j++)
                        {
                            a[i, j] -= f * a[c, j];
                            r[i, j] -= f * r[c, j];
                        }
                    }
                }
                return r;
            }
        }
    }
}
