using System.Linq;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Roomba_Simulator
{
	/// <summary>
	/// Base of everything drawn, which owns a mesh and its per-subset materials and textures,
	/// rebuilt after every device reset.
	/// </summary>
	abstract class RenderableObject
	{
		public static Material DefaultMaterial;
		public Microsoft.DirectX.Direct3D.Mesh DXMesh = null;
		private Matrix DXRotationMatrix;
		private Matrix DXTranslationMatrix;
		private Matrix DXScaleMatrix;
		private Matrix DXFullMatrix;

        /// <summary>
        /// Reference to the same material buffer that lives in the MeshObject that created this RenderableObject.
        /// </summary>
		public Material[] DXMaterials = null;

        /// <summary>
        /// Reference to the same texture buffer that lives in the MeshObject that created this RenderableObject.
        /// </summary>
		public Texture[] DXTextures = null;

        public Matrix DXMatrix { get { return DXFullMatrix; } }
		internal System.Drawing.Color MaterialColor = System.Drawing.Color.LightGray;

		/// <summary>
		/// Must create DXMesh, DXMaterials and DXTextures; called through Graphics.DxReset each
		/// time the device is reset.
		/// </summary>
		abstract internal void Sim_DxReset(Device GraphicsDevice);

		public RenderableObject(float Rotation)
		{
			DXRotationMatrix = Matrix.RotationY(Rotation);
			DXScaleMatrix = Matrix.Identity;
			DXTranslationMatrix = Matrix.Identity;
			DXFullMatrix = Matrix.Identity;
			DXTextures = null;
			
			//register a device reset handler
			Graphics.DxLost += Sim_DxLost;
			Graphics.DxReset += Sim_DxReset;
			// DefaultMaterial is static and is overwritten by every construction; MaterialColor
			// here is still its initial LightGray, since a subclass body has not run yet.
			DefaultMaterial.Diffuse = DefaultMaterial.Ambient = MaterialColor;
		}

        /// <summary>
        /// Intersects the supplied ray with the subsets of this mesh.  If the mesh is a composite of more than one subset, 
        /// the one closest to the user will determine the returned color and texture.
        /// </summary>
        /// <param name="StartPos">Position in 3D space where the ray originates.</param>
        /// <param name="Direction">Depth going forward from the start position, where the end of the ray is located.</param>
        /// <returns>Information relating to where the ray hit the mesh, including color and texture data for the hit.</returns>
        public Graphics.IntersectionInfo IntersectRay(Vector3 StartPos, Vector3 Direction)
        {
            // If there is more than one subset of the mesh, we have to figure out which one that the ray hit first

            IntersectInformation BestDist, TestDist;
            // Subset 0 seeds the search; if no subset is hit, subset 0's result and index 0 are
            // still returned.
            int Best = 0;
            bool BestHit = DXMesh.IntersectSubset(0, StartPos, Direction, out BestDist);
            // Assumes one mesh subset per material, and DXTextures at least as long as
            // DXMaterials.
            for (int x = 1; x < DXMaterials.Length; x++)
            {
                // A hit wins if nothing was hit before or it is nearer.
                if (DXMesh.IntersectSubset(x, StartPos, Direction, out TestDist) && (!BestHit || TestDist.Dist < BestDist.Dist))
                {
                    BestDist = TestDist;
                    Best = x;
                    BestHit = true;
                }
            }

            return new Graphics.IntersectionInfo(BestDist, DXTextures[Best], DXMaterials[Best]);
        }

        /// <summary>
        /// Combines all of the transformation matricies of this object into one DirectX matrix that can be used in rendering/intersecting calls.
        /// </summary>
        private void UpdateFullMatrix()
        {
            //Set new DXFullMatrix
			DXFullMatrix = Matrix.Multiply(Matrix.Multiply(DXRotationMatrix, DXScaleMatrix), DXTranslationMatrix);
		}
		public void SetMaterialColor(System.Drawing.Color c)
		{
			MaterialColor = c;
            // Materials made later by Sim_DxReset read MaterialColor, so the colour survives a
            // device reset.
            if (DXMaterials != null)
                for (int x = 0; x < DXMaterials.Length; x++)
                    DXMaterials[x].Diffuse = DXMaterials[x].Ambient = MaterialColor;
		}

		public void SetTranslation(float x, float y, float z)
		{
            DXTranslationMatrix = Matrix.Translation(x, y, z);
            UpdateFullMatrix();
        }

        public void SetTranslation(Vector3 Pos)
        {
            DXTranslationMatrix = Matrix.Translation(Pos);
            UpdateFullMatrix();
        }

        public void SetRotation(Vector3 Axis, float Angle)
        {
			DXRotationMatrix = Matrix.RotationAxis(Axis, Angle);
            UpdateFullMatrix();
        }

        public void SetScale(float x, float y, float z)
        {
            DXScaleMatrix = Matrix.Scaling(x, y, z);
            UpdateFullMatrix();
        }

        public void SetTranslationMatrix(Matrix m)
        {
            DXTranslationMatrix = m;
            UpdateFullMatrix();
        }

        public void SetRotationMatrix(Matrix m)
        {
            DXRotationMatrix = m;
            UpdateFullMatrix();
        }

        public void SetScaleMatrix(Matrix m)
        {
            DXScaleMatrix = m;
            UpdateFullMatrix();
        }

        /// <summary>
        /// Disposes of the mesh and textures when the Graphics class is about to reset the DirectX device.
        /// </summary>
        internal void Sim_DxLost(Device GraphicsDevice)
		{
			//lost device.
			if (DXMesh != null)
			{
				DXMesh.Dispose();
				DXMesh = null;
			}
			if (DXTextures != null)
			{
				// The array is kept and its entries nulled, so a second call disposes nothing
				// twice; DXMaterials is left as it is.
				for (int x = 0; x < DXTextures.Length; x++)
				{
					if (DXTextures[x] != null)
					{
						DXTextures[x].Dispose();
						DXTextures[x] = null;
					}
				}
			}
		}
	}
}
