// A stand-in for Managed DirectX (Microsoft.DirectX / Microsoft.DirectX.Direct3D), which is not available
// here and is a renderer: real math and geometry, nothing drawn.
// This file: meshes as real triangles (boxes, cylinders, a placeholder box for .x files, which are not read),
// with their bounding boxes and ray tests, and textures that draw nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
    [Flags]
    /// <summary>
    /// Options for making and optimising meshes.
    /// </summary>
    public enum MeshFlags
    {
        DoNotClip = 0x002,
        OptimizeAttributeSort = 0x02000000,
        OptimizeVertexCache = 0x04000000
    }

    [Flags]
    /// <summary>
    /// How a buffer is locked.
    /// </summary>
    public enum LockFlags
    {
        ReadOnly = 0x10
    }

    /// <summary>
    /// Texture filters of D3DX.
    /// </summary>
    public enum Filter
    {
        Linear = 3
    }

    /// <summary>
    /// Where a ray met a mesh: Dist is the ray parameter t of the hit, at Origin + t·Direction.
    /// </summary>
    public struct IntersectInformation
    {
        public float Dist;
    }

    /// <summary>
    /// A material of a mesh file and the name of its texture file (null for none).
    /// </summary>
    public struct ExtendedMaterial
    {
        public Material Material3D;
        public string TextureFilename;
    }

    /// <summary>
    /// The layout of a vertex buffer: positions only, here.
    /// </summary>
    public struct VertexBufferDescription
    {
        public VertexFormats VertexFormat;
    }

    /// <summary>
    /// The vertices of a mesh: here only their positions.
    /// </summary>
    public class VertexBuffer
    {
        private readonly Vector3[] Positions;

        internal VertexBuffer(Vector3[] Positions)
        {
            this.Positions = Positions;
        }

        public VertexBufferDescription Description
        {
            get { return new VertexBufferDescription { VertexFormat = VertexFormats.Position }; }
        }

        public GraphicsStream Lock(int OffsetToLock, int SizeToLock, LockFlags Flags)
        {
            return new GraphicsStream(Positions);
        }

        public void Unlock()
        {
        }
    }

    /// <summary>
    /// Geometry helpers of D3DX.
    /// </summary>
    public static class Geometry
    {
        /// <summary>
        /// The smallest and largest coordinates of the first NumberVertices positions in Stream.
        /// </summary>
        public static void ComputeBoundingBox(GraphicsStream Stream, int NumberVertices, VertexFormats VertexFormat, out Vector3 Min, out Vector3 Max)
        {
            Min = Max = Stream.Positions[0];
            for (int i = 1; i < NumberVertices; i++)
            {
                Vector3 P = Stream.Positions[i];
                Min = new Vector3(Math.Min(Min.X, P.X), Math.Min(Min.Y, P.Y), Math.Min(Min.Z, P.Z));
                Max = new Vector3(Math.Max(Max.X, P.X), Math.Max(Max.Y, P.Y), Math.Max(Max.Z, P.Z));
            }
        }
    }

    /// <summary>
    /// A triangle mesh. Each face (triangle) belongs to a subset; the meshes made here have one, subset 0.
    /// Triangles are clockwise seen from outside, Direct3D's front faces.
    /// </summary>
    public class Mesh : IDisposable
    {
        private readonly Vector3[] Positions;
        private readonly int[] Indices;      // three vertex indices per face
        private readonly int[] Attributes;   // the subset of each face

        private Mesh(List<Vector3> Positions, List<int> Indices)
        {
            this.Positions = Positions.ToArray();
            this.Indices = Indices.ToArray();
            Attributes = new int[this.Indices.Length / 3];
            VertexBuffer = new VertexBuffer(this.Positions);
        }

        public int NumberFaces
        {
            get { return Attributes.Length; }
        }

        public int NumberVertices
        {
            get { return Positions.Length; }
        }

        public VertexBuffer VertexBuffer { get; }

        /// <summary>
        /// A Width x Height x Depth box centred on the origin: 24 vertices (4 per side), 12 triangles.
        /// </summary>
        public static Mesh Box(Device Device, float Width, float Height, float Depth)
        {
            float[] Half = { Width / 2, Height / 2, Depth / 2 };
            List<Vector3> Positions = new List<Vector3>();
            List<int> Indices = new List<int>();
            for (int Axis = 0; Axis < 3; Axis++)
            {
                // U and V are the other two axes, U × V = Axis; the corners go (-U,-V), (+U,-V), (+U,+V), (-U,+V).
                int U = (Axis + 1) % 3, V = (Axis + 2) % 3;
                for (int Sign = -1; Sign <= 1; Sign += 2)
                {
                    int First = Positions.Count;
                    for (int Corner = 0; Corner < 4; Corner++)
                    {
                        float[] P = new float[3];
                        P[Axis] = Sign * Half[Axis];
                        P[U] = (Corner == 1 || Corner == 2 ? 1 : -1) * Half[U];
                        P[V] = (Corner >= 2 ? 1 : -1) * Half[V];
                        Positions.Add(new Vector3(P[0], P[1], P[2]));
                    }
                    if (Sign > 0) Indices.AddRange(new[] { First, First + 1, First + 2, First, First + 2, First + 3 });
                    else Indices.AddRange(new[] { First, First + 2, First + 1, First, First + 3, First + 2 });
                }
            }
            return new Mesh(Positions, Indices);
        }

        /// <summary>
        /// A cylinder (or cone) along Z centred on the origin, of radius Radius1 at z = -Length/2 and Radius2
        /// at z = +Length/2: Slices around, Stacks along, with both ends closed.
        /// </summary>
        public static Mesh Cylinder(Device Device, float Radius1, float Radius2, float Length, int Slices, int Stacks)
        {
            List<Vector3> Positions = new List<Vector3>();
            List<int> Indices = new List<int>();
            // Rings of Slices vertices, from the -Z end to the +Z end.
            for (int Stack = 0; Stack <= Stacks; Stack++)
            {
                float Radius = Radius1 + (Radius2 - Radius1) * Stack / Stacks;
                float Z = -Length / 2 + Length * Stack / Stacks;
                for (int Slice = 0; Slice < Slices; Slice++)
                {
                    double Angle = 2 * Math.PI * Slice / Slices;
                    Positions.Add(new Vector3(Radius * (float)Math.Cos(Angle), Radius * (float)Math.Sin(Angle), Z));
                }
            }
            int Bottom = Positions.Count, Top = Bottom + 1, LastRing = Stacks * Slices;
            Positions.Add(new Vector3(0, 0, -Length / 2));
            Positions.Add(new Vector3(0, 0, Length / 2));
            for (int Slice = 0; Slice < Slices; Slice++)
            {
                int Next = (Slice + 1) % Slices;
                for (int Stack = 0; Stack < Stacks; Stack++)
                {
                    int A = Stack * Slices + Slice, B = Stack * Slices + Next;
                    Indices.AddRange(new[] { A, B, B + Slices, A, B + Slices, A + Slices });
                }
                Indices.AddRange(new[] { Bottom, Next, Slice });
                Indices.AddRange(new[] { Top, LastRing + Slice, LastRing + Next });
            }
            return new Mesh(Positions, Indices);
        }

        /// <summary>
        /// Loads a .x file: it must exist, but it is not read; the mesh is a placeholder 1 x 1 x 1 box centred on
        /// the origin, with two plain white materials and no textures.
        /// </summary>
        public static Mesh FromFile(string FileName, MeshFlags Options, Device Device, out ExtendedMaterial[] Materials)
        {
            if (!File.Exists(FileName)) throw new FileNotFoundException("Mesh file not found.", FileName);
            Material Plain = new Material { Diffuse = Color.White, Ambient = Color.White };
            Materials = new[]
            {
                new ExtendedMaterial { Material3D = Plain },
                new ExtendedMaterial { Material3D = Plain }
            };
            return Box(Device, 1, 1, 1);
        }

        /// <summary>
        /// Would fill Adjacency with the neighbouring faces: nothing is done, as nothing reads it.
        /// </summary>
        public void GenerateAdjacency(float Epsilon, int[] Adjacency)
        {
        }

        /// <summary>
        /// Would reorder faces and vertices for drawing: nothing is changed.
        /// </summary>
        public void OptimizeInPlace(MeshFlags Flags, int[] Adjacency)
        {
        }

        public void DrawSubset(int AttributeId)
        {
        }

        /// <summary>
        /// Tests the ray Origin + t·Direction (t ≥ 0) against all triangles; on a hit, Info.Dist is the nearest t.
        /// </summary>
        public bool Intersect(Vector3 Origin, Vector3 Direction, out IntersectInformation Info)
        {
            return IntersectFaces(-1, Origin, Direction, out Info);
        }

        /// <summary>
        /// As Intersect, over the triangles of one subset. With no hit, Info.Dist is float.MaxValue.
        /// </summary>
        public bool IntersectSubset(int AttributeId, Vector3 Origin, Vector3 Direction, out IntersectInformation Info)
        {
            return IntersectFaces(AttributeId, Origin, Direction, out Info);
        }

        // The Möller–Trumbore test of each face of the subset (every face for Subset -1), keeping the nearest hit.
        private bool IntersectFaces(int Subset, Vector3 Origin, Vector3 Direction, out IntersectInformation Info)
        {
            Info = new IntersectInformation { Dist = float.MaxValue };
            bool Hit = false;
            for (int Face = 0; Face < Attributes.Length; Face++)
            {
                if (Subset >= 0 && Attributes[Face] != Subset) continue;
                Vector3 V0 = Positions[Indices[3 * Face]];
                Vector3 Edge1 = Vector3.Subtract(Positions[Indices[3 * Face + 1]], V0);
                Vector3 Edge2 = Vector3.Subtract(Positions[Indices[3 * Face + 2]], V0);
                Vector3 P = Vector3.Cross(Direction, Edge2);
                float Determinant = Vector3.Dot(Edge1, P);
                if (Math.Abs(Determinant) < 1e-12f) continue; // the ray runs along the triangle's plane
                Vector3 ToOrigin = Vector3.Subtract(Origin, V0);
                float U = Vector3.Dot(ToOrigin, P) / Determinant;
                if (U < 0 || U > 1) continue;
                Vector3 Q = Vector3.Cross(ToOrigin, Edge1);
                float V = Vector3.Dot(Direction, Q) / Determinant;
                if (V < 0 || U + V > 1) continue;
                float T = Vector3.Dot(Edge2, Q) / Determinant;
                if (T >= 0 && T < Info.Dist)
                {
                    Info.Dist = T;
                    Hit = true;
                }
            }
            return Hit;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A texture: nothing is drawn, so it holds nothing.
    /// </summary>
    public class Texture : IDisposable
    {
        internal Texture()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Makes textures from image files.
    /// </summary>
    public static class TextureLoader
    {
        /// <summary>
        /// Loads a texture from an image file, which must exist (it is not read).
        /// </summary>
        public static Texture FromFile(Device Device, string SrcFile)
        {
            if (!File.Exists(SrcFile)) throw new FileNotFoundException("Texture file not found.", SrcFile);
            return new Texture();
        }

        /// <summary>
        /// As FromFile(Device, SrcFile); the size, format and filter settings change nothing here.
        /// </summary>
        public static Texture FromFile(Device Device, string SrcFile, int Width, int Height, int MipLevels, Usage Usage,
            Format Format, Pool Pool, Filter Filter, Filter MipFilter, int ColorKey)
        {
            return FromFile(Device, SrcFile);
        }
    }
}
