using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Roomba_Simulator
{
	abstract class CollideableObject : RenderableObject
	{
		public BoundingBox BoundBox;
		private float epsilon = 0.000001f; // value to use when determining if two faces are adjacent
		
		public CollideableObject(float Rotation)
			: base(Rotation)
		{
		}

        /// <summary>
        /// Callculates if the supplied 2D position (if the z-value was set to 0, and the Roomba was touching the floor)
        /// position intersects the boundary box of this object.  If the point is inside the box, it is considered to be colliding with the
        /// box.
        /// </summary>
        /// <param name="RobotPos">The XY coordinates of the bottom center of the Roomba.</param>
		public bool BoundaryCollides(Vector2 RobotPos)
		{
            // Check for an intersection of the bounding box
			return BoundBox.Intersects(RobotPos);
		}

        /// <summary>
        /// Compute the boundary information used in wall/object collision
        /// FROM: Direct3d help files
        /// </summary>
        protected void ComputeBoundingBox()
        {
            //optomize mesh
            int[] adj = new int[DXMesh.NumberFaces * 3];
            // GenerateAdjacency writes three neighbour entries per triangle, hence the array size
            // of three times the face count.
            DXMesh.GenerateAdjacency(epsilon, adj);
            DXMesh.OptimizeInPlace(MeshFlags.OptimizeAttributeSort | MeshFlags.OptimizeVertexCache, adj);

            Vector3 minVector, maxVector;
            VertexBufferDescription desc = DXMesh.VertexBuffer.Description;
            // Offset and size 0 lock the whole buffer read-only; it must be unlocked before the
            // mesh is drawn or changed.
            GraphicsStream stm = DXMesh.VertexBuffer.Lock(0, 0, LockFlags.ReadOnly);
            Geometry.ComputeBoundingBox(stm, DXMesh.NumberVertices, desc.VertexFormat, out minVector, out maxVector);
            DXMesh.VertexBuffer.Unlock();
            // Transforming all eight corners, not just min and max, keeps the bounds correct when
            // DXMatrix rotates the mesh.
            Vector3[] vertexarr = new Vector3[8];
            vertexarr[0] = new Vector3(minVector.X, minVector.Y, minVector.Z);
            vertexarr[1] = new Vector3(maxVector.X, minVector.Y, minVector.Z);
            vertexarr[2] = new Vector3(minVector.X, minVector.Y, maxVector.Z);
            vertexarr[3] = new Vector3(maxVector.X, minVector.Y, maxVector.Z);
            vertexarr[4] = new Vector3(minVector.X, maxVector.Y, minVector.Z);
            vertexarr[5] = new Vector3(maxVector.X, maxVector.Y, minVector.Z);
            vertexarr[6] = new Vector3(minVector.X, maxVector.Y, maxVector.Z);
            vertexarr[7] = new Vector3(maxVector.X, maxVector.Y, maxVector.Z);
            //grab the verticies, and transorm them by the proper matrix to get the real min and max
            vertexarr = Vector3.TransformCoordinate(vertexarr, DXMatrix);
            minVector = maxVector = vertexarr[0];
            // Y is flattened to 0 on both ends, so the box only bounds the floor plane in X and Z;
            // the loop never updates Y.
            minVector.Y = maxVector.Y = 0.0f;


            // Starts at 1 because corner 0 already seeded the min and max.
            for (int x = 1; x < vertexarr.Length; x++)
            {
                if (vertexarr[x].X < minVector.X)
                    minVector.X = vertexarr[x].X;
                if (vertexarr[x].Z < minVector.Z)
                    minVector.Z = vertexarr[x].Z;
                if (vertexarr[x].X > maxVector.X)
                    maxVector.X = vertexarr[x].X;
                if (vertexarr[x].Z > maxVector.Z)
                    maxVector.Z = vertexarr[x].Z;
            }

            BoundBox = new BoundingBox(minVector, maxVector, Graphics.GraphicsDevice);
        }
    }
}
