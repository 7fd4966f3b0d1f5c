// Stand-in for Managed DirectX's math library (namespace Microsoft.DirectX): the vector, matrix
// and plane operations that the game calls, computed for real. Direct3D conventions: left-handed
// coordinates, row vectors, v * M.
using System;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }

        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 v)
        {
            float length = v.Length();
            return length == 0 ? v : v * (1.0f / length);
        }

        public void Add(Vector3 v) { this = this + v; }

        public void Scale(float s) { this = this * s; }

        public static Vector3 Scale(Vector3 v, float s) { return v * s; }

        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary>Transforms the point (v, 1) and projects the result back to w = 1.</summary>
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Vector3(
                (v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41) / w,
                (v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42) / w,
                (v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43) / w);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 v) { return new Vector3(-v.X, -v.Y, -v.Z); }
        public static Vector3 operator *(Vector3 v, float s) { return new Vector3(v.X * s, v.Y * s, v.Z * s); }

        public override string ToString() { return string.Format("X: {0} Y: {1} Z: {2}", X, Y, Z); }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { Matrix m = new Matrix(); m.M11 = m.M22 = m.M33 = m.M44 = 1; return m; }
        }

        float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M11; case 1: return M12; case 2: return M13; case 3: return M14;
                    case 4: return M21; case 5: return M22; case 6: return M23; case 7: return M24;
                    case 8: return M31; case 9: return M32; case 10: return M33; case 11: return M34;
                    case 12: return M41; case 13: return M42; case 14: return M43; default: return M44;
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M11 = value; break; case 1: M12 = value; break; case 2: M13 = value; break; case 3: M14 = value; break;
                    case 4: M21 = value; break; case 5: M22 = value; break; case 6: M23 = value; break; case 7: M24 = value; break;
                    case 8: M31 = value; break; case 9: M32 = value; break; case 10: M33 = value; break; case 11: M34 = value; break;
                    case 12: M41 = value; break; case 13: M42 = value; break; case 14: M43 = value; break; default: M44 = value; break;
                }
            }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix m = new Matrix();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return m;
        }

        public static Matrix Translation(Vector3 v)
        {
            Matrix m = Identity;
            m.M41 = v.X; m.M42 = v.Y; m.M43 = v.Z;
            return m;
        }

        public static Matrix Scaling(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M11 = x; m.M22 = y; m.M33 = z;
            return m;
        }

        public static Matrix RotationX(float angle)
        {
            Matrix m = Identity;
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c;
            return m;
        }

        /// <summary>Turns +Z toward +X for a positive angle.</summary>
        public static Matrix RotationY(float angle)
        {
            Matrix m = Identity;
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c;
            return m;
        }

        public static Matrix RotationZ(float angle)
        {
            Matrix m = Identity;
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c;
            return m;
        }

        public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(at - eye);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            Matrix m = Identity;
            m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
            m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
            m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
            m.M41 = -Vector3.Dot(x, eye); m.M42 = -Vector3.Dot(y, eye); m.M43 = -Vector3.Dot(z, eye);
            return m;
        }

        /// <summary>Maps view space to clip space with depth from 0 at the near plane to 1 at the far plane.</summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = 1.0f / (float)Math.Tan(fieldOfViewY / 2);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = zfarPlane / (zfarPlane - znearPlane);
            m.M34 = 1;
            m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
            return m;
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting.</summary>
        public static Matrix Invert(Matrix source)
        {
            double[,] a = new double[4, 8];
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                    a[r, c] = source[r, c];
                a[r, r + 4] = 1;
            }
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < 4; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                if (a[pivot, col] == 0)
                    throw new ArithmeticException("The matrix cannot be inverted.");
                for (int c = 0; c < 8; c++)
                {
                    double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
                }
                double p = a[col, col];
                for (int c = 0; c < 8; c++)
                    a[col, c] /= p;
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    double f = a[r, col];
                    for (int c = 0; c < 8; c++)
                        a[r, c] -= f * a[col, c];
                }
            }
            Matrix m = new Matrix();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = (float)a[r, c + 4];
            return m;
        }
    }

    /// <summary>The plane A*x + B*y + C*z + D = 0.</summary>
    public struct Plane
    {
        public float A, B, C, D;

        public Plane(float a, float b, float c, float d) { A = a; B = b; C = c; D = d; }

        /// <summary>
        /// The plane through three points, with the unit normal Cross(p2 - p1, p3 - p1).
        /// </summary>
        public static Plane FromPoints(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            Vector3 n = Vector3.Normalize(Vector3.Cross(p2 - p1, p3 - p1));
            return new Plane(n.X, n.Y, n.Z, -Vector3.Dot(n, p1));
        }
    }

    public struct Color4
    {
        public float Alpha, Red, Green, Blue;

        public Color4(float alpha, float red, float green, float blue) { Alpha = alpha; Red = red; Green = green; Blue = blue; }

        public int ToArgb()
        {
            return (int)(Alpha * 255) << 24 | (int)(Red * 255) << 16 | (int)(Green * 255) << 8 | (int)(Blue * 255);
        }
    }

    /// <summary>A locked vertex buffer: here, the vertex positions themselves.</summary>
    public class GraphicsStream
    {
        /// <summary>
        /// Managed DirectX's GraphicsStream is a System.IO.Stream over locked buffer memory that is
        /// read and written as raw bytes; this stub is not a stream and only holds an array of
        /// vertex positions.
        /// </summary>
        internal readonly Vector3[] Positions;

        internal GraphicsStream(Vector3[] positions) { Positions = positions; }
    }
}
