/*
 * Represents a box obstacle given by a corner, a size and a rotation. The constructor places its
 * center, and Sim_DxReset rebuilds its mesh and material for a device.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;


namespace Roomba_Simulator
{
    class Rectangle3D : CollideableObject
    {
        private float XCoord, YCoord, Height, Width;

        public Rectangle3D(float X, float Y, 
            float Width, float Height, float Rotation)
            : base(Rotation)
        {
            this.Height = Height;
            this.Width = Width;
            XCoord = X;
            YCoord = Y;

            // Worked example: X=1, Y=5, Width=2 and Height=4 give a center of (2, 0.251, 3).
            SetTranslation(X + Width / 2, 0.251f, Y - Height / 2);
        }

        internal override void Sim_DxReset(Device GraphicsDevice)
        {
            // The box's vertical size comes from Environment.OBSTACLE_HEIGHT, and the stored
            // Height becomes its depth.
            DXMesh = Mesh.Box(GraphicsDevice, Width, Environment.OBSTACLE_HEIGHT, Height);
            ComputeBoundingBox();

            DXMaterials = new Material[1];
            DXMaterials[0] = new Material();
            DXMaterials[0].Diffuse = DXMaterials[0].Ambient = MaterialColor;
            DXTextures = new Texture[1];
        }
    }
}
