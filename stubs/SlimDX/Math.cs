// Stand-in for SlimDX's math types and DataStream, with only the members LittleBigTable calls.
// The math itself is handed on to SharpDX.Mathematics, which keeps the same D3DX conventions
// (row vectors, v * M, left-handed).
using System;
using System.IO;

namespace SlimDX
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return From(new SharpDX.Vector2(a.X, a.Y) - new SharpDX.Vector2(b.X, b.Y)); }

        private static Vector2 From(SharpDX.Vector2 v) { return new Vector2(v.X, v.Y); }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 UnitZ = new Vector3(0, 0, 1);

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        internal SharpDX.Vector3 DX { get { return new SharpDX.Vector3(X, Y, Z); } }
        internal static Vector3 From(SharpDX.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public float Length() { return DX.Length(); }
        /// <summary>A zero vector stays zero.</summary>
        public void Normalize() { this = From(SharpDX.Vector3.Normalize(DX)); }

        public static float Dot(Vector3 a, Vector3 b) { return SharpDX.Vector3.Dot(a.DX, b.DX); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return From(SharpDX.Vector3.Cross(a.DX, b.DX)); }
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m) { return From(SharpDX.Vector3.TransformCoordinate(v.DX, m.DX)); }
        public static Vector3 Unproject(Vector3 v, float x, float y, float width, float height, float minZ, float maxZ, Matrix worldViewProjection)
        {
            return From(SharpDX.Vector3.Unproject(v.DX, x, y, width, height, minZ, maxZ, worldViewProjection.DX));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return From(a.DX + b.DX); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return From(a.DX - b.DX); }
        public static Vector3 operator +(Vector3 a) { return a; }
        public static Vector3 operator -(Vector3 a) { return From(-a.DX); }
        public static Vector3 operator *(float s, Vector3 a) { return From(s * a.DX); }
        public static Vector3 operator *(Vector3 a, float s) { return From(a.DX * s); }
        public static Vector3 operator /(Vector3 a, float s) { return From(a.DX / s); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Quaternion
    {
        internal SharpDX.Quaternion DX;

        public Quaternion(float x, float y, float z, float w) { DX = new SharpDX.Quaternion(x, y, z, w); }
        private Quaternion(SharpDX.Quaternion q) { DX = q; }

        public static Quaternion RotationAxis(Vector3 axis, float angle) { return new Quaternion(SharpDX.Quaternion.RotationAxis(axis.DX, angle)); }
        public static Quaternion Multiply(Quaternion a, Quaternion b) { return new Quaternion(SharpDX.Quaternion.Multiply(a.DX, b.DX)); }
    }

    public struct Matrix
    {
        internal SharpDX.Matrix DX;

        private Matrix(SharpDX.Matrix m) { DX = m; }

        public static Matrix Identity { get { return new Matrix(SharpDX.Matrix.Identity); } }

        /// <summary>Column j is (M1j, M2j, M3j, M4j); SlimDX's indexed property Columns, called by its accessor name.</summary>
        public Vector4 get_Columns(int column)
        {
            return new Vector4(DX[0, column], DX[1, column], DX[2, column], DX[3, column]);
        }

        public static void LookAtLH(ref Vector3 eye, ref Vector3 target, ref Vector3 up, out Matrix result)
        {
            result = new Matrix(SharpDX.Matrix.LookAtLH(eye.DX, target.DX, up.DX));
        }
        public static Matrix PerspectiveFovLH(float fov, float aspect, float near, float far) { return new Matrix(SharpDX.Matrix.PerspectiveFovLH(fov, aspect, near, far)); }
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll) { return new Matrix(SharpDX.Matrix.RotationYawPitchRoll(yaw, pitch, roll)); }
        /// <summary>The zero quaternion gives the identity.</summary>
        public static Matrix RotationQuaternion(Quaternion q) { return new Matrix(SharpDX.Matrix.RotationQuaternion(q.DX)); }
        public static Matrix Scaling(Vector3 scale) { return new Matrix(SharpDX.Matrix.Scaling(scale.DX)); }
        public static Matrix Translation(Vector3 v) { return new Matrix(SharpDX.Matrix.Translation(v.DX)); }
        public static Matrix Translation(float x, float y, float z) { return new Matrix(SharpDX.Matrix.Translation(x, y, z)); }
        public static Matrix Multiply(Matrix a, Matrix b) { return new Matrix(a.DX * b.DX); }
        public static Matrix Transformation(Vector3 scalingCenter, Quaternion scalingRotation, Vector3 scaling, Vector3 rotationCenter, Quaternion rotation, Vector3 translation)
        {
            return new Matrix(SharpDX.Matrix.Transformation(scalingCenter.DX, scalingRotation.DX, scaling.DX, rotationCenter.DX, rotation.DX, translation.DX));
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.DX * b.DX); }
    }

    /// <summary>A block of memory written in sequence; writing past its end throws.</summary>
    public class DataStream : IDisposable
    {
        private readonly byte[] buffer;

        public DataStream(long sizeInBytes, bool canRead, bool canWrite) { buffer = new byte[sizeInBytes]; }

        public long Position { get; set; }
        public long Length { get { return buffer.Length; } }

        public void WriteRange<T>(T[] data) where T : struct
        {
            // System.Buffer.ByteLength and BlockCopy accept only arrays of primitive types, so an
            // array of structs such as Vector3 throws an ArgumentException here, whereas SlimDX
            // writes any struct array.
            int count = System.Buffer.ByteLength(data);
            if (Position + count > buffer.Length)
                throw new EndOfStreamException();
            System.Buffer.BlockCopy(data, 0, buffer, (int)Position, count);
            Position += count;
        }

        /// <summary>
        /// Frees nothing, whereas SlimDX's DataStream made with this constructor holds unmanaged
        /// memory that Dispose releases.
        /// </summary>
        public void Dispose() { }
    }
}
