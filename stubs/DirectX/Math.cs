// A stand-in for Managed DirectX (Microsoft.DirectX / Microsoft.DirectX.Direct3D), which is not available
// here and is a renderer: real math and geometry, nothing drawn.
// This file: the vectors and matrices of namespace Microsoft.DirectX, with D3DX's conventions (row vectors,
// v' = v·M, left-handed), plus GraphicsStream and DirectXException, which live in the same namespace.
using System;

namespace Microsoft.DirectX
{
    /// <summary>
    /// A 2D vector.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float X, float Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public static Vector2 operator +(Vector2 A, Vector2 B)
        {
            return new Vector2(A.X + B.X, A.Y + B.Y);
        }

        public static Vector2 operator -(Vector2 A, Vector2 B)
        {
            return new Vector2(A.X - B.X, A.Y - B.Y);
        }

        public static Vector2 operator -(Vector2 A)
        {
            return new Vector2(-A.X, -A.Y);
        }

        public static Vector2 operator *(Vector2 A, float S)
        {
            return new Vector2(A.X * S, A.Y * S);
        }

        public static Vector2 operator *(float S, Vector2 A)
        {
            return new Vector2(A.X * S, A.Y * S);
        }

        public static float Dot(Vector2 A, Vector2 B)
        {
            return A.X * B.X + A.Y * B.Y;
        }

        /// <summary>
        /// Scales this vector to length 1.
        /// </summary>
        public void Normalize()
        {
            float Length = (float)Math.Sqrt(X * X + Y * Y);
            X /= Length;
            Y /= Length;
        }

        /// <summary>
        /// Scales this vector by S.
        /// </summary>
        public void Multiply(float S)
        {
            X *= S;
            Y *= S;
        }
    }

    /// <summary>
    /// A 3D vector (a position or a direction).
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float X, float Y, float Z)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
        }

        /// <summary>
        /// Transforms this point by M: (X, Y, Z, 1)·M, divided by the resulting w.
        /// </summary>
        public void TransformCoordinate(Matrix M)
        {
            float W = X * M.M14 + Y * M.M24 + Z * M.M34 + M.M44;
            Vector3 V = new Vector3(
                (X * M.M11 + Y * M.M21 + Z * M.M31 + M.M41) / W,
                (X * M.M12 + Y * M.M22 + Z * M.M32 + M.M42) / W,
                (X * M.M13 + Y * M.M23 + Z * M.M33 + M.M43) / W);
            this = V;
        }

        /// <summary>
        /// Returns a new array of the points transformed as by the instance TransformCoordinate.
        /// </summary>
        public static Vector3[] TransformCoordinate(Vector3[] Points, Matrix M)
        {
            Vector3[] Result = (Vector3[])Points.Clone();
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i].TransformCoordinate(M);
            }
            return Result;
        }

        // Helpers for the matrix builders and the ray test.
        internal static Vector3 Subtract(Vector3 A, Vector3 B)
        {
            return new Vector3(A.X - B.X, A.Y - B.Y, A.Z - B.Z);
        }

        internal static float Dot(Vector3 A, Vector3 B)
        {
            return A.X * B.X + A.Y * B.Y + A.Z * B.Z;
        }

        internal static Vector3 Cross(Vector3 A, Vector3 B)
        {
            return new Vector3(A.Y * B.Z - A.Z * B.Y, A.Z * B.X - A.X * B.Z, A.X * B.Y - A.Y * B.X);
        }

        internal Vector3 Normalized()
        {
            float Length = (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            return new Vector3(X / Length, Y / Length, Z / Length);
        }
    }

    /// <summary>
    /// A 4D vector (a direction has W = 0, a point W = 1).
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float X, float Y, float Z, float W)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.W = W;
        }

        /// <summary>
        /// Transforms this vector by M: (X, Y, Z, W)·M, with no division.
        /// </summary>
        public void Transform(Matrix M)
        {
            Vector4 V = new Vector4(
                X * M.M11 + Y * M.M21 + Z * M.M31 + W * M.M41,
                X * M.M12 + Y * M.M22 + Z * M.M32 + W * M.M42,
                X * M.M13 + Y * M.M23 + Z * M.M33 + W * M.M43,
                X * M.M14 + Y * M.M24 + Z * M.M34 + W * M.M44);
            this = V;
        }
    }

    /// <summary>
    /// A 4x4 matrix for row vectors (v' = v·M): the translation is in the fourth row (M41, M42, M43).
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get
            {
                return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };
            }
        }

        public static Matrix RotationX(float Angle)
        {
            float C = (float)Math.Cos(Angle), S = (float)Math.Sin(Angle);
            Matrix M = Identity;
            M.M22 = C;
            M.M23 = S;
            M.M32 = -S;
            M.M33 = C;
            return M;
        }

        public static Matrix RotationY(float Angle)
        {
            float C = (float)Math.Cos(Angle), S = (float)Math.Sin(Angle);
            Matrix M = Identity;
            M.M11 = C;
            M.M13 = -S;
            M.M31 = S;
            M.M33 = C;
            return M;
        }

        /// <summary>
        /// A rotation by Angle about Axis (which need not be of length 1), clockwise looking along the axis
        /// towards the origin, as RotationX and RotationY.
        /// </summary>
        public static Matrix RotationAxis(Vector3 Axis, float Angle)
        {
            Vector3 A = Axis.Normalized();
            float C = (float)Math.Cos(Angle), S = (float)Math.Sin(Angle), T = 1 - C;
            Matrix M = Identity;
            M.M11 = T * A.X * A.X + C;
            M.M12 = T * A.X * A.Y + S * A.Z;
            M.M13 = T * A.X * A.Z - S * A.Y;
            M.M21 = T * A.X * A.Y - S * A.Z;
            M.M22 = T * A.Y * A.Y + C;
            M.M23 = T * A.Y * A.Z + S * A.X;
            M.M31 = T * A.X * A.Z + S * A.Y;
            M.M32 = T * A.Y * A.Z - S * A.X;
            M.M33 = T * A.Z * A.Z + C;
            return M;
        }

        public static Matrix Translation(float X, float Y, float Z)
        {
            Matrix M = Identity;
            M.M41 = X;
            M.M42 = Y;
            M.M43 = Z;
            return M;
        }

        public static Matrix Translation(Vector3 Offset)
        {
            return Translation(Offset.X, Offset.Y, Offset.Z);
        }

        public static Matrix Scaling(float X, float Y, float Z)
        {
            Matrix M = Identity;
            M.M11 = X;
            M.M22 = Y;
            M.M33 = Z;
            return M;
        }

        /// <summary>
        /// A·B: transforming by the result is transforming by A, then by B.
        /// </summary>
        public static Matrix Multiply(Matrix A, Matrix B)
        {
            float[,] L = A.ToRows(), R = B.ToRows(), P = new float[4, 4];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    P[i, j] = L[i, 0] * R[0, j] + L[i, 1] * R[1, j] + L[i, 2] * R[2, j] + L[i, 3] * R[3, j];
                }
            }
            return FromRows(P);
        }

        /// <summary>
        /// Replaces this matrix by its inverse (Gauss–Jordan elimination with partial pivoting).
        /// </summary>
        public void Invert()
        {
            float[,] A = ToRows(), Inverse = Identity.ToRows();
            for (int Column = 0; Column < 4; Column++)
            {
                int Pivot = Column;
                for (int Row = Column + 1; Row < 4; Row++)
                {
                    if (Math.Abs(A[Row, Column]) > Math.Abs(A[Pivot, Column])) Pivot = Row;
                }
                for (int j = 0; j < 4; j++)
                {
                    float Swap = A[Column, j]; A[Column, j] = A[Pivot, j]; A[Pivot, j] = Swap;
                    Swap = Inverse[Column, j]; Inverse[Column, j] = Inverse[Pivot, j]; Inverse[Pivot, j] = Swap;
                }
                float Scale = 1 / A[Column, Column];
                for (int j = 0; j < 4; j++)
                {
                    A[Column, j] *= Scale;
                    Inverse[Column, j] *= Scale;
                }
                for (int Row = 0; Row < 4; Row++)
                {
                    float Factor = A[Row, Column];
                    if (Row == Column || Factor == 0) continue;
                    for (int j = 0; j < 4; j++)
                    {
                        A[Row, j] -= Factor * A[Column, j];
                        Inverse[Row, j] -= Factor * Inverse[Column, j];
                    }
                }
            }
            this = FromRows(Inverse);
        }

        /// <summary>
        /// The left-handed view matrix of an eye at Eye looking at Target, Up being up.
        /// </summary>
        public static Matrix LookAtLH(Vector3 Eye, Vector3 Target, Vector3 Up)
        {
            Vector3 ZAxis = Vector3.Subtract(Target, Eye).Normalized();
            Vector3 XAxis = Vector3.Cross(Up, ZAxis).Normalized();
            Vector3 YAxis = Vector3.Cross(ZAxis, XAxis);
            return new Matrix
            {
                M11 = XAxis.X, M12 = YAxis.X, M13 = ZAxis.X,
                M21 = XAxis.Y, M22 = YAxis.Y, M23 = ZAxis.Y,
                M31 = XAxis.Z, M32 = YAxis.Z, M33 = ZAxis.Z,
                M41 = -Vector3.Dot(XAxis, Eye), M42 = -Vector3.Dot(YAxis, Eye), M43 = -Vector3.Dot(ZAxis, Eye),
                M44 = 1
            };
        }

        /// <summary>
        /// The left-handed perspective projection with vertical field of view FieldOfViewY (radians),
        /// AspectRatio = width / height, mapping depths ZNear..ZFar to 0..1.
        /// </summary>
        public static Matrix PerspectiveFovLH(float FieldOfViewY, float AspectRatio, float ZNear, float ZFar)
        {
            float YScale = 1 / (float)Math.Tan(FieldOfViewY / 2);
            return new Matrix
            {
                M11 = YScale / AspectRatio,
                M22 = YScale,
                M33 = ZFar / (ZFar - ZNear),
                M34 = 1,
                M43 = -ZNear * ZFar / (ZFar - ZNear)
            };
        }

        /// <summary>
        /// The left-handed orthographic projection of a Width x Height view, mapping depths ZNear..ZFar to 0..1.
        /// </summary>
        public static Matrix OrthoLH(float Width, float Height, float ZNear, float ZFar)
        {
            return new Matrix
            {
                M11 = 2 / Width,
                M22 = 2 / Height,
                M33 = 1 / (ZFar - ZNear),
                M43 = ZNear / (ZNear - ZFar),
                M44 = 1
            };
        }

        private float[,] ToRows()
        {
            return new float[,]
            {
                { M11, M12, M13, M14 },
                { M21, M22, M23, M24 },
                { M31, M32, M33, M34 },
                { M41, M42, M43, M44 }
            };
        }

        private static Matrix FromRows(float[,] R)
        {
            return new Matrix
            {
                M11 = R[0, 0], M12 = R[0, 1], M13 = R[0, 2], M14 = R[0, 3],
                M21 = R[1, 0], M22 = R[1, 1], M23 = R[1, 2], M24 = R[1, 3],
                M31 = R[2, 0], M32 = R[2, 1], M33 = R[2, 2], M34 = R[2, 3],
                M41 = R[3, 0], M42 = R[3, 1], M43 = R[3, 2], M44 = R[3, 3]
            };
        }
    }

    /// <summary>
    /// What VertexBuffer.Lock gives: here, the vertex positions of the mesh (no bytes are laid out).
    /// </summary>
    public class GraphicsStream
    {
        /// <summary>
        /// Unlike Managed DirectX, whose GraphicsStream is a System.IO.Stream over the locked
        /// buffer's bytes, this one is no Stream at all and has no Read, Write or Seek. The
        /// positions are handed over only through this field.
        /// </summary>
        internal readonly Vector3[] Positions;

        internal GraphicsStream(Vector3[] Positions)
        {
            this.Positions = Positions;
        }
    }

    /// <summary>
    /// The base of the exceptions DirectX throws.
    /// </summary>
    public class DirectXException : Exception
    {
    }
}
