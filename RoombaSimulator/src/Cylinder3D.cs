/*
 * Builds an upright round obstacle: the constructor places it, and each device reset rebuilds its
 * mesh, bounding box and single material.
 */
namespace Roomba_Simulator
{
    using System;
    using MDX = Microsoft.DirectX;
    using MDX3D = Microsoft.DirectX.Direct3D;

    class Cylinder3D : CollideableObject
    {
        private float Radius;
        private float XCoord;
        private float YCoord;

        public Cylinder3D(float X, float Y, float Radius)
            : base(0)
        {
            this.Radius = Radius;
            this.XCoord = X;
            this.YCoord = Y;
            // Direct3D builds cylinder meshes along the Z axis, so a quarter turn about X stands
            // it upright along Y.
            this.SetRotationMatrix(MDX.Matrix.RotationX((float)(Math.PI / 2)));
            this.SetTranslation(X, 0.251f, Y);
        }

        internal override void Sim_DxReset(MDX3D.Device GraphicsDevice)
        {
            DXMesh = MDX3D.Mesh.Cylinder(GraphicsDevice, Radius, Radius, Environment.OBSTACLE_HEIGHT, 20, 1);
            ComputeBoundingBox();
            DXMaterials = new MDX3D.Material[1];
            DXMaterials[0] = new MDX3D.Material();
            DXMaterials[0].Ambient = DXMaterials[0].Diffuse = MaterialColor;
            // One null texture slot matches the single material, so rendering draws subset 0
            // untextured.
            DXTextures = new MDX3D.Texture[1];
        }
    }
}
