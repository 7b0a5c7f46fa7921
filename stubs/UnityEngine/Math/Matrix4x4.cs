// Stand-in for UnityEngine's Matrix4x4 (engine not available).
using N = System.Numerics;

namespace UnityEngine
{
    // Column-vector convention like Unity; kept internally as the transposed (row-vector) System.Numerics matrix.
    public struct Matrix4x4
    {
        N.Matrix4x4 m;

        Matrix4x4(N.Matrix4x4 m)
        {
            this.m = m;
        }

        public static Matrix4x4 identity { get { return new Matrix4x4(N.Matrix4x4.Identity); } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4(N.Matrix4x4.CreateScale(s.x, s.y, s.z)
                * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w))
                * N.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z));
        }

        public Matrix4x4 inverse
        {
            get
            {
                N.Matrix4x4 r;
                return N.Matrix4x4.Invert(m, out r) ? new Matrix4x4(r) : new Matrix4x4(new N.Matrix4x4());
            }
        }

        public float this[int row, int column]
        {
            get { return m[column, row]; }
            set { m[column, row] = value; }
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            N.Vector4 v = N.Vector4.Transform(new N.Vector4(p.x, p.y, p.z, 1f), m);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            N.Vector3 v = N.Vector3.Transform(new N.Vector3(p.x, p.y, p.z), m);
            return new Vector3(v.X, v.Y, v.Z);
        }

        public Vector3 MultiplyVector(Vector3 d)
        {
            N.Vector3 v = N.Vector3.TransformNormal(new N.Vector3(d.x, d.y, d.z), m);
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) { return new Matrix4x4(b.m * a.m); }
    }
}
