/*
 * Holds an obstacle's rectangular footprint on the floor plane, where rectangle X and Y stand for
 * world X and Z, along with a DirectX box mesh and world matrix for drawing it. Both constructors
 * set the rectangle first and then build the graphics from it. Intersects tests a robot's circular
 * footprint against that same rectangle.
 */
using System;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using Microsoft.DirectX;

namespace Roomba_Simulator
{
    class BoundingBox
    {
        public RectangleF BoxRectangle;

        #region 3D Graphics
        public Matrix DXMatrix;
        public Mesh DXMesh;
        /// <summary>
        /// Every box shares this one material, and each construction sets its diffuse and ambient
        /// colour again to the same value.
        /// </summary>
        public static Microsoft.DirectX.Direct3D.Material DXMaterial;
        #endregion

        #region Constructors
        public BoundingBox(Vector3 min, Vector3 max, Device GraphicsDevice)
        {
            // Create a rectangle from the two points that was passed in. Store
            // them in a rectangle to assist in determining intersections later.
            BoxRectangle = new RectangleF(min.X, min.Z, max.X - min.X, max.Z - min.Z);

            InitGraphics(GraphicsDevice);
        }

        public BoundingBox(RectangleF rect, Device GraphicsDevice)
        {
            BoxRectangle = rect;

            InitGraphics(GraphicsDevice);
        }

        private void InitGraphics(Device GraphicsDevice)
        {
            BoundingBox.DXMaterial.Diffuse = BoundingBox.DXMaterial.Ambient = Color.FromArgb(200, 220, 220, 0);

            DXMesh = Mesh.Box(GraphicsDevice, BoxRectangle.Width + 0.1f, Environment.OBSTACLE_HEIGHT, BoxRectangle.Height + 0.1f);
            // Mesh.Box builds the box around its own origin, so this translation moves it to the
            // rectangle's centre on X and Z.
            DXMatrix = Matrix.Translation(BoxRectangle.X + BoxRectangle.Width / 2, 0.26f, BoxRectangle.Y + BoxRectangle.Height / 2);
        }
        #endregion


        public bool Intersects(Vector2 RobotPos)
        {
            // The robot's radius and a little more, so that a robot put right against the box still touches it.
            const float Reach = Robot.RADIUS + Environment.EPSILON;
            // Abs folds the robot centre into one quadrant around the box centre, so a single
            // corner check covers all four corners. Example: a box at (0,0) sized 4 by 2 and a
            // robot at (5,1) give distances 3 and 0. If 3 is within 2 plus Reach, the Y test then
            // returns true, because 0 is within the half height of 1.
            float circleCenterDistX = (float)Math.Abs(RobotPos.X - BoxRectangle.X - BoxRectangle.Width / 2d);
            float circleCenterDistY = (float)Math.Abs(RobotPos.Y - BoxRectangle.Y - BoxRectangle.Height / 2d);

            if (circleCenterDistX > (BoxRectangle.Width / 2 + Reach)) { return false; }
            if (circleCenterDistY > (BoxRectangle.Height / 2 + Reach)) { return false; }

            if (circleCenterDistX <= (BoxRectangle.Width / 2)) { return true; }
            if (circleCenterDistY <= (BoxRectangle.Height / 2)) { return true; }

            float cornerDistance_sq = (circleCenterDistX - BoxRectangle.Width / 2) * (circleCenterDistX - BoxRectangle.Width / 2) +
                                 (circleCenterDistY - BoxRectangle.Height / 2) * (circleCenterDistY - BoxRectangle.Height / 2);

            return (cornerDistance_sq <= Reach * Reach);
        }
    }
}
