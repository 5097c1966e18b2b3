// plain stand-in for Windows Mobile's Direct3D Mobile (Microsoft.WindowsMobile.DirectX): vectors, matrices and errors
using System;

namespace Microsoft.WindowsMobile.DirectX
{
    /// <summary>
    /// A point or a direction in 3D.
    /// </summary>
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Cross, Dot and Normalize are internal here, while Direct3D's Vector3 offers them as
        /// public methods.
        /// </summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        internal static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        internal static Vector3 Normalize(Vector3 a)
        {
            float length = (float)Math.Sqrt(Dot(a, a));
            return new Vector3(a.X / length, a.Y / length, a.Z / length);
        }
    }

    /// <summary>
    /// A 4x4 matrix that transforms row vectors, built as Direct3D's left-handed functions build it.
    /// </summary>
    public struct Matrix
    {
        // row by row
        readonly float[] m;

        Matrix(params float[] m)
        {
            this.m = m;
        }

        /// <summary>
        /// Identity is internal here, while Direct3D exposes Matrix.Identity publicly; a default
        /// Matrix holds a null array in this stub, so Multiply or TransformCoordinate on it throws,
        /// unlike a real Matrix, which is all zeros.
        /// </summary>
        internal static readonly Matrix Identity = Translation(0, 0, 0);

        public static Matrix Multiply(Matrix left, Matrix right)
        {
            float[] m = new float[16];
            for (int i = 0; i < 16; i++)
                for (int k = 0; k < 4; k++)
                    m[i] += left.m[i / 4 * 4 + k] * right.m[k * 4 + i % 4];
            return new Matrix(m);
        }

        public static Matrix Translation(float x, float y, float z)
        {
            return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
        }

        public static Matrix RotationY(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
        }

        /// <summary>
        /// Rolls about z, then pitches about x, then yaws about y.
        /// </summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            float c = (float)Math.Cos(pitch), s = (float)Math.Sin(pitch);
            Matrix rotationX = new Matrix(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
            c = (float)Math.Cos(roll);
            s = (float)Math.Sin(roll);
            Matrix rotationZ = new Matrix(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
            return Multiply(Multiply(rotationZ, rotationX), RotationY(yaw));
        }

        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 eye = cameraPosition, at = cameraTarget;
            Vector3 z = Vector3.Normalize(new Vector3(at.X - eye.X, at.Y - eye.Y, at.Z - eye.Z));
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -Vector3.Dot(x, eye), -Vector3.Dot(y, eye), -Vector3.Dot(z, eye), 1);
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float h = 1 / (float)Math.Tan(fieldOfViewY / 2), q = zfarPlane / (zfarPlane - znearPlane);
            return new Matrix(h / aspectRatio, 0, 0, 0, 0, h, 0, 0, 0, 0, q, 1, 0, 0, -q * znearPlane, 0);
        }

        /// <summary>
        /// Transforms the point (x, y, z, 1) and divides by w.
        /// </summary>
        internal Vector3 TransformCoordinate(Vector3 v)
        {
            float[] r = new float[4];
            for (int c = 0; c < 4; c++)
                r[c] = v.X * m[c] + v.Y * m[4 + c] + v.Z * m[8 + c] + m[12 + c];
            return new Vector3(r[0] / r[3], r[1] / r[3], r[2] / r[3]);
        }
    }

    /// <summary>
    /// The error that a Direct3D call throws.
    /// </summary>
    public class DirectXException : Exception
    {
    }
}
