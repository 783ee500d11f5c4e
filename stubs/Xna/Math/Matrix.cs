// Stand-in for XNA Framework 3.1: Matrix (64 bytes, row vectors, right-handed, as System.Numerics.Matrix4x4).
using System.Runtime.InteropServices;
using static Microsoft.Xna.Framework.NumericsBridge;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the members below are offered. XNA's Matrix also has Down, Transpose, Decompose,
    /// CreateWorld, CreateBillboard, Lerp, and addition and equality operators.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix
    {
        public float M11;
        public float M12;
        public float M13;
        public float M14;
        public float M21;
        public float M22;
        public float M23;
        public float M24;
        public float M31;
        public float M32;
        public float M33;
        public float M34;
        public float M41;
        public float M42;
        public float M43;
        public float M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24, float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            this.M11 = m11;
            this.M12 = m12;
            this.M13 = m13;
            this.M14 = m14;
            this.M21 = m21;
            this.M22 = m22;
            this.M23 = m23;
            this.M24 = m24;
            this.M31 = m31;
            this.M32 = m32;
            this.M33 = m33;
            this.M34 = m34;
            this.M41 = m41;
            this.M42 = m42;
            this.M43 = m43;
            this.M44 = m44;
        }

        public static Matrix Identity
        {
            get { return AsXna(SN.Matrix4x4.Identity); }
        }

        public Vector3 Translation
        {
            get { return new Vector3(this.M41, this.M42, this.M43); }
            set { this.M41 = value.X; this.M42 = value.Y; this.M43 = value.Z; }
        }

        public Vector3 Right
        {
            get { return new Vector3(this.M11, this.M12, this.M13); }
            set { this.M11 = value.X; this.M12 = value.Y; this.M13 = value.Z; }
        }

        public Vector3 Left
        {
            get { return -this.Right; }
            set { this.Right = -value; }
        }

        public Vector3 Up
        {
            get { return new Vector3(this.M21, this.M22, this.M23); }
            set { this.M21 = value.X; this.M22 = value.Y; this.M23 = value.Z; }
        }

        public Vector3 Backward
        {
            get { return new Vector3(this.M31, this.M32, this.M33); }
            set { this.M31 = value.X; this.M32 = value.Y; this.M33 = value.Z; }
        }

        public Vector3 Forward
        {
            get { return -this.Backward; }
            set { this.Backward = -value; }
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            return AsXna(AsNumerics(ref matrix1) * AsNumerics(ref matrix2));
        }

        public static Matrix Multiply(Matrix matrix1, Matrix matrix2)
        {
            return matrix1 * matrix2;
        }

        public static void Multiply(ref Matrix matrix1, ref Matrix matrix2, out Matrix result)
        {
            result = matrix1 * matrix2;
        }

        /// <summary>
        /// Scaling comes only in this ref/out form here. XNA also has a Multiply that returns the
        /// matrix, and an operator for a matrix times a float.
        /// </summary>
        public static void Multiply(ref Matrix matrix1, float scaleFactor, out Matrix result)
        {
            result = AsXna(AsNumerics(ref matrix1) * scaleFactor);
        }

        public static Matrix Invert(Matrix matrix)
        {
            SN.Matrix4x4 result;
            SN.Matrix4x4.Invert(AsNumerics(ref matrix), out result);
            return AsXna(result);
        }

        public static void Invert(ref Matrix matrix, out Matrix result)
        {
            result = Invert(matrix);
        }

        public static void Transform(ref Matrix value, ref Quaternion rotation, out Matrix result)
        {
            result = AsXna(SN.Matrix4x4.Transform(AsNumerics(ref value), AsNumerics(ref rotation)));
        }

        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition)
        {
            return AsXna(SN.Matrix4x4.CreateTranslation(xPosition, yPosition, zPosition));
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static void CreateTranslation(ref Vector3 position, out Matrix result)
        {
            result = CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateScale(float scale)
        {
            return AsXna(SN.Matrix4x4.CreateScale(scale));
        }

        public static Matrix CreateScale(float xScale, float yScale, float zScale)
        {
            return AsXna(SN.Matrix4x4.CreateScale(xScale, yScale, zScale));
        }

        public static Matrix CreateRotationX(float radians)
        {
            return AsXna(SN.Matrix4x4.CreateRotationX(radians));
        }

        public static Matrix CreateRotationY(float radians)
        {
            return AsXna(SN.Matrix4x4.CreateRotationY(radians));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return AsXna(SN.Matrix4x4.CreateRotationZ(radians));
        }

        public static Matrix CreateFromQuaternion(Quaternion quaternion)
        {
            return AsXna(SN.Matrix4x4.CreateFromQuaternion(AsNumerics(ref quaternion)));
        }

        public static void CreateFromQuaternion(ref Quaternion quaternion, out Matrix result)
        {
            result = CreateFromQuaternion(quaternion);
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return AsXna(SN.Matrix4x4.CreateLookAt(AsNumerics(ref cameraPosition), AsNumerics(ref cameraTarget), AsNumerics(ref cameraUpVector)));
        }

        public static void CreateLookAt(ref Vector3 cameraPosition, ref Vector3 cameraTarget, ref Vector3 cameraUpVector, out Matrix result)
        {
            result = CreateLookAt(cameraPosition, cameraTarget, cameraUpVector);
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return AsXna(SN.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static void CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance, out Matrix result)
        {
            result = CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance);
        }

        public static Matrix CreatePerspectiveOffCenter(float left, float right, float bottom, float top, float nearPlaneDistance, float farPlaneDistance)
        {
            return AsXna(SN.Matrix4x4.CreatePerspectiveOffCenter(left, right, bottom, top, nearPlaneDistance, farPlaneDistance));
        }

        /// <summary>
        /// Only the out form is offered here. XNA also has a CreateOrthographic that returns the
        /// matrix.
        /// </summary>
        public static void CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane, out Matrix result)
        {
            result = AsXna(SN.Matrix4x4.CreateOrthographic(width, height, zNearPlane, zFarPlane));
        }

        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
        {
            return AsXna(SN.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, zNearPlane, zFarPlane));
        }
    }
}
