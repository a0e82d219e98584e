/*
 * Keeps one shared view matrix and projection matrix for the 3D scene and rebuilds them when the
 * viewing mode, orbit angles, zoom, pan or window shape change. Every change to position or angle
 * ends in SetMatrix, which combines two orbit angles with a look-at transform. The projection is
 * either a perspective frustum or a top-down orthographic box sized from the floor. Follow and
 * Onboard views are driven each frame by UpdateCamera from the robot's 2D pose, while the rotate,
 * zoom and pan calls change the view only in Movable mode.
 */
using System;
using MDX = Microsoft.DirectX;

namespace Roomba_Simulator
{
    static class Camera
    {
        public enum CameraMode { Movable, Follow, Onboard, Orthographic };
        /// <summary>
        /// Starts as Movable, so a first SetCameraMode(Movable) returns early and keeps what
        /// InitializeCamera set.
        /// </summary>
        private static CameraMode ViewingMode = CameraMode.Movable;

        public static MDX.Matrix CameraMatrix, ProjectionMatrix;
        private static MDX.Vector3 CameraPosition = new Microsoft.DirectX.Vector3(0.0f, 0.0f, -3.0f);
        private static MDX.Vector3 CameraTarget = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 1.0f);
        private static MDX.Vector3 CameraUp = new Microsoft.DirectX.Vector3(0.0f, 1.0f, 0.0f);
        /// <summary>
        /// Orbit angles in radians; RotX is kept within -π/2..0 in Movable mode, and both are
        /// zeroed in the other modes.
        /// </summary>
        private static float RotX, RotY;

        internal const float FieldOfView = (float)Math.PI / 3.0f, NearPlane = 0.1f, FarPlane = 200.0f;
        internal static float AspectRatio;

        public static void InitializeCamera(float AspectRatio)
        {
            // Starts tilted down 45 degrees; AspectRatio is stored before
            // SetupPerspectiveProjection because the projection reads it.
            RotX = -(float)Math.PI / 4;
            SetMatrix();
            Camera.AspectRatio = AspectRatio;
            SetupPerspectiveProjection();
        }

        /// <summary>
        /// The robot's 2D X maps to world X and its 2D Y to world Z; Movable and Orthographic modes
        /// ignore the robot. In Follow mode a robot at (1, 1) heading (0, 1) puts the camera at (1,
        /// 1.5, -1) aiming at (1, 0.5, 2): two heading lengths behind and raised, looking one
        /// length ahead.
        /// </summary>
        public static void UpdateCamera(MDX.Vector2 RobotPosition, MDX.Vector2 RobotDirection)
        {
            switch (ViewingMode)
            {
                case CameraMode.Follow:
                    //Zoom in more
                    CameraPosition.X = RobotPosition.X - 2 * RobotDirection.X;
                    CameraPosition.Y = 1.5f;
                    CameraPosition.Z = RobotPosition.Y - 2 * RobotDirection.Y;
                    CameraTarget.X = RobotPosition.X + RobotDirection.X;
                    CameraTarget.Y = 0.5f;
                    CameraTarget.Z = RobotPosition.Y + RobotDirection.Y;
                    // Orbit angles are cleared so SetMatrix yields a pure look-at view tied to the
                    // robot.
                    RotX = 0;
                    RotY = 0;
                    SetMatrix();
                    break;
                case CameraMode.Onboard:
                    CameraPosition.X = RobotPosition.X;
                    CameraPosition.Y = 0.5f;
                    CameraPosition.Z = RobotPosition.Y;
                    CameraTarget.X = RobotPosition.X + RobotDirection.X;
                    CameraTarget.Y = CameraPosition.Y;
                    CameraTarget.Z = RobotPosition.Y + RobotDirection.Y;
                    RotX = 0;
                    RotY = 0;
                    SetMatrix();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Switching resets position, target and up vector to the mode's defaults and picks the
        /// projection; Follow and Onboard leave the view matrix to the next UpdateCamera.
        /// </summary>
        public static void SetCameraMode(CameraMode mode)
        {
            if (mode != ViewingMode)
            {
                if (mode == CameraMode.Orthographic)
                {
                    SetupOrthographicProjection();
                    // Looking straight down from above the origin, +Y would be parallel to the
                    // view direction, so +Z becomes the up vector and world Z points up the
                    // screen.
                    CameraUp = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 1.0f);
                    CameraPosition = new Microsoft.DirectX.Vector3(0.0f, 1.0f, 0.0f);
                    CameraTarget = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 0.0f);
                    RotX = 0f;
                    RotY = 0f;
                    SetMatrix();
                }
                else
                {
                    SetupPerspectiveProjection();
                    CameraUp = new Microsoft.DirectX.Vector3(0.0f, 1.0f, 0.0f);
                    CameraPosition = new Microsoft.DirectX.Vector3(0.0f, 0.0f, -3.0f);
                    CameraTarget = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 1.0f);
                    if (mode == CameraMode.Movable)
                    {
                        RotX = -(float)Math.PI / 4;
                        SetMatrix();
                    }
                }
                ViewingMode = mode;
            }
        }

        /// <summary>
        /// Reapplies the current mode's defaults even though the mode is unchanged, for example to
        /// resize the orthographic box, which SetCameraMode would skip by returning early.
        /// </summary>
        public static void RefreshCameraMode()
        {
            if (ViewingMode == CameraMode.Orthographic)
            {
                SetupOrthographicProjection();
                CameraUp = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 1.0f);
                CameraPosition = new Microsoft.DirectX.Vector3(0.0f, 1.0f, 0.0f);
                CameraTarget = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 0.0f);
                RotX = 0f;
                RotY = 0f;
                SetMatrix();
            }
            else
            {
                SetupPerspectiveProjection();
                CameraUp = new Microsoft.DirectX.Vector3(0.0f, 1.0f, 0.0f);
                CameraPosition = new Microsoft.DirectX.Vector3(0.0f, 0.0f, -3.0f);
                CameraTarget = new Microsoft.DirectX.Vector3(0.0f, 0.0f, 1.0f);
                if (ViewingMode == CameraMode.Movable)
                {
                    RotX = -(float)Math.PI / 4;
                    SetMatrix();
                }
            }
        }

        /// <summary>
        /// RotX is clamped between straight down (-π/2) and level (0), and RotY drops back to 0
        /// once its magnitude passes 2π. Example: RotX -1.4 plus -0.3 gives -1.7, clamped to about
        /// -1.571.
        /// </summary>
        public static void RotateCamera(float AngleX, float AngleY)
        {
            if (ViewingMode == CameraMode.Movable)
            {
                RotX += AngleX;
                RotY += AngleY;
                if (Math.Abs(RotY) > 2 * Math.PI)
                {
                    RotY = 0f;
                }
                if (RotX > 0) RotX = 0f;
                else if (RotX < -0.5 * Math.PI) RotX = -(float)(0.5 * Math.PI);
            }
            SetMatrix();
        }

        public static void ZoomCamera(float Zoom)
        {
            if (ViewingMode == CameraMode.Movable)
            {
                CameraPosition.Z += Zoom;
                CameraTarget.Z += Zoom;
                SetMatrix();
            }
        }

        public static void TranslateCamera(float X, float Y)
        {
            if (ViewingMode == CameraMode.Movable)
            {
                CameraPosition.X += X;
                CameraPosition.Y += Y;
                CameraTarget.Y += Y;
                CameraTarget.X += X;
                SetMatrix();
            }
        }

        private static void SetupPerspectiveProjection()
        {
            ProjectionMatrix = MDX.Matrix.PerspectiveFovLH(FieldOfView, AspectRatio, NearPlane, FarPlane);
        }

        /// <summary>
        /// With an 8 by 6 floor and aspect 1.5, Length is 8 and the box is 12 wide by 8 high;
        /// without a floor the height is 10.
        /// </summary>
        private static void SetupOrthographicProjection()
        {
            if (Environment.Floor == null)
            {
                ProjectionMatrix = MDX.Matrix.OrthoLH(10.0f * AspectRatio, 10.0f, NearPlane, FarPlane);
            }
            else
            {
                float Length = Math.Max(Environment.Floor.Width, Environment.Floor.Height);
                ProjectionMatrix = MDX.Matrix.OrthoLH(Length * AspectRatio, Length, NearPlane, FarPlane);
            }
        }

        /// <summary>
        /// With Direct3D's row vectors, scene points are turned by RotY, then by RotX, and only
        /// then pass through the look-at view, so changing the angles orbits the scene around the
        /// world origin.
        /// </summary>
        private static void SetMatrix()
        {
            //Have to have multiple rotations occuring so that the
            //direction of the camera is consistant...
            CameraMatrix = MDX.Matrix.Multiply(
                    MDX.Matrix.Multiply(
                        MDX.Matrix.RotationY(RotY),
                        MDX.Matrix.RotationX(RotX)),
                    MDX.Matrix.LookAtLH(CameraPosition, CameraTarget, CameraUp));
        }

        public static void SetAspectRatio(float AspectRatio)
        {
            Camera.AspectRatio = AspectRatio;
            if (ViewingMode == CameraMode.Orthographic)
            {
                SetupOrthographicProjection();
            }
            else
            {
                SetupPerspectiveProjection();
            }
        }
    }
}
