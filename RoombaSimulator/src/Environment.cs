/*
 * Keeps the simulated world in static state: the robot, the list of collideable obstacles and the
 * floor, all created by InitializeEnvironment before any other method can run. Each
 * PerformCollisionDetection call finds obstacles whose boundary collides with the robot position,
 * sweeps rays across the angles their bounding box covers, pushes the robot out when the nearest
 * hit lies inside its radius, and sets the bumper flags and an averaged collision direction on the
 * robot. Cliff sensors read the floor colour at points on the robot's rim. SetRobotPosition and
 * AddWall turn floor coordinates, with the origin at a corner and Y flipped, into world
 * coordinates centred on the floor.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Roomba_Simulator
{
    static class Environment
    {
        /// <summary>
        /// A full turn, used to wrap angles and to fix sweeps that cross the -PI/+PI seam.
        /// </summary>
        public const double PI_2 = 2.0 * Math.PI;

        public const float EPSILON = 0.001f;

        public const float OBSTACLE_HEIGHT = 0.5f;

        /// <summary>
        /// Angular step in radians between cast rays, so a sweep of PI/2 casts about 157 rays.
        /// </summary>
        private const double LineInc = 0.01;

        /// <summary>
        /// Robot, Obstacles and EnvironmentFloor are set by InitializeEnvironment and nulled by
        /// Close, so they throw when used in between.
        /// </summary>
        internal static Robot Robot;
        internal static List<CollideableObject> Obstacles;
        internal static Floor EnvironmentFloor;
        public static Floor Floor
        {
            get
            {
                return EnvironmentFloor;
            }
        }

        /// <summary>
        /// Obstacles start empty here, so walls must be added afterwards, and AddWall also needs
        /// the floor built on the next lines. The scene list is cleared before the new robot is
        /// added.
        /// </summary>
        public static void InitializeEnvironment(string FloorImagePath, float Width, float Height)
        {
            Obstacles = new List<CollideableObject>(25);
            CollisionAngles = new List<Vector2>();
            Robot = new Robot();
            Graphics.SceneObjects.Clear();
            EnvironmentFloor = new Floor(FloorImagePath, Width, Height);
            Graphics.SceneObjects.Add(Robot);
        }
        /// <summary>
        /// Graphics.SceneObjects and LineLists are not cleared here, so scene objects stay until
        /// the next InitializeEnvironment.
        /// </summary>
        public static void Close()
        {
            Robot = null;
            Obstacles.Clear();
            Obstacles = null;
            CollisionAngles.Clear();
            CollisionAngles = null;
            EnvironmentFloor = null;
        }
        /// <summary>
        /// Associates bump sensors with operable ranges, casts rays from bump sensor angles.
        /// CollisionAngles is a list of the collision angles for each obstacle.
        /// </summary>
        internal static void PerformCollisionDetection()
        {
            // Cleared so that angles from the previous frame are not averaged into this one.
            CollisionAngles.Clear();
            // The bumper flags build up over all obstacles, so a bumper reads pressed if any
            // obstacle touches its range.
            bool R = false;
            bool L = false;

            double start, stop;
            double tmp;

            foreach (CollideableObject obj in Obstacles)
            {
                // Only obstacles whose boundary test passes at the robot position get the costly
                // ray sweep.
                if (obj.BoundaryCollides(Robot.Position))
                {
                    //Find minimum and maximum angles of collision
                    start = stop = Math.Atan2(obj.BoundBox.BoxRectangle.Top - Robot.Position.Y, obj.BoundBox.BoxRectangle.Left - Robot.Position.X);
                    // start and stop end up as the smallest and largest Atan2 angle from the robot
                    // to the four corners of the bounding rectangle, each in -PI..PI.
                    tmp = Math.Atan2(obj.BoundBox.BoxRectangle.Top - Robot.Position.Y, obj.BoundBox.BoxRectangle.Right - Robot.Position.X);
                    if (tmp < start) start = tmp;
                    if (tmp > stop) stop = tmp;
                    tmp = Math.Atan2(obj.BoundBox.BoxRectangle.Bottom - Robot.Position.Y, obj.BoundBox.BoxRectangle.Left - Robot.Position.X);
                    if (tmp < start) start = tmp;
                    if (tmp > stop) stop = tmp;
                    tmp = Math.Atan2(obj.BoundBox.BoxRectangle.Bottom - Robot.Position.Y, obj.BoundBox.BoxRectangle.Right - Robot.Position.X);
                    if (tmp < start) start = tmp;
                    if (tmp > stop) stop = tmp;

                    // When the box straddles the seam behind the robot, the corners give, say,
                    // start -3.0 and stop 3.0, a span of 6.0. Swapping gives start 3.0 and stop
                    // -3.0 + 2PI, about 3.28, so the sweep covers the short 0.28 rad arc across
                    // the seam.
                    if (stop - start > Math.PI) //Pi - PI, correct max and minimum angles
                    {
                        tmp = start + PI_2;
                        start = stop;
                        stop = tmp;
                    }


                    //Transform robot location into model space for intersection testing
                    Matrix M = obj.DXMatrix;
                    // The ray starts at the robot position at height 0.25, with the robot's 2D Y
                    // mapped onto the 3D Z axis.
                    Vector3 vRay = new Vector3(Robot.Position.X, 0.25f, Robot.Position.Y);
                    Vector4 RayTransform;
                    // MinT holds the nearest hit distance, and FindMinT makes the first hit of the
                    // sweep seed it.
                    double MinT = 0.0f;
                    bool AddedCollision = false;
                    bool FindMinT = true;
                    CustomVertex.PositionColored[] ray = null;

                    if (Roomba_Simulator.Properties.Settings.Default.ShowIntersectionRays)
                    {
                        // Two vertices per ray plus two spare, so a 0.5 rad span gives (int)(50 *
                        // 2) + 2 = 102 slots. The spare pair covers the extra step the loop takes
                        // when floating-point sums of t fall just short of stop.
                        ray = new CustomVertex.PositionColored[(int)(((stop - start) / LineInc) * 2.0) + 2];

                    }
                    // Mesh.Intersect tests in the mesh's own model space, so the inverted world
                    // matrix carries the ray origin into that space.
                    M.Invert();
                    vRay.TransformCoordinate(M);
                    int index = 0;
                    int MinIndex = 0;
                    for (double t = start; t < stop; t += LineInc)
                    {
                        // W is 0 so that Transform applies the matrix's rotation and scale to the
                        // direction but not its translation.
                        RayTransform = new Vector4((float)Math.Cos(t), 0.0f, (float)Math.Sin(t), 0.0f);
                        //Stuff to draw green lines if debug is on
                        if (Roomba_Simulator.Properties.Settings.Default.ShowIntersectionRays)
                        {
                            ray[index].Position = new Vector3(Robot.Position.X, 0.25f, Robot.Position.Y);
                            // The debug line runs 2 units from the robot along the unrotated
                            // world-space direction.
                            ray[index + 1].Position = new Vector3(Robot.Position.X + RayTransform.X * 2.0f, 0.25f, Robot.Position.Y + RayTransform.Z * 2.0f);
                            ray[index].Color = Color.FromArgb(0, 255, 0).ToArgb();
                            ray[index + 1].Color = Color.FromArgb(0, 255, 0).ToArgb();
                        }
                        //Transfrom the direction of the ray into model space
                        RayTransform.Transform(M);
                        IntersectInformation IInfo;
                        if (obj.DXMesh.Intersect(vRay, new Vector3(RayTransform.X, RayTransform.Y, RayTransform.Z), out IInfo))
                        {
                            // The first hit of any distance seeds MinT, so a later hit within
                            // contact range counts as closest only if it is not farther than every
                            // hit before it.
                            if (FindMinT)
                            {
                                MinT = IInfo.Dist;
                                FindMinT = false;
                            }
                            // Contact range is the robot radius plus one centimetre in graphics
                            // units.
                            if (IInfo.Dist < Robot.RADIUS + Graphics.GU_PER_CM)
                            {
                                //we have intersected.. point us away from the obstacle.. using the closest intersection angle found.
                                AddedCollision = true;
                                if (Roomba_Simulator.Properties.Settings.Default.ShowIntersectionRays)
                                {
                                    ray[index].Color = Color.FromArgb(255, 0, 0).ToArgb();
                                    ray[index + 1].Color = Color.FromArgb(255, 0, 0).ToArgb();
                                }
                                // Because of <=, a tie goes to the later ray in the sweep.
                                if (IInfo.Dist <= MinT) //the first hit set MinT, and may be the closest
                                {
                                    MinT = IInfo.Dist;
                                    tmp = t;
                                    MinIndex = index;
                                }
                            }
                        }
                        // Each ray takes two vertices, so index tracks the start of the next ray's
                        // pair.
                        index += 2;
                    }
                    if (Roomba_Simulator.Properties.Settings.Default.ShowIntersectionRays)
                    {
                        // The ray chosen as closest is drawn white over its red or green colour.
                        ray[MinIndex].Color = Color.FromArgb(255, 255, 255).ToArgb();
                        ray[MinIndex + 1].Color = Color.FromArgb(255, 255, 255).ToArgb();
                    }
                    if (AddedCollision)
                    {
                        if (Roomba_Simulator.Properties.Settings.Default.ShowIntersectionRays)
                        {
                            // Only the 10 most recent ray sets are kept for drawing; the queue's
                            // constructor capacity of 3 is only an initial size.
                            LineLists.Enqueue(ray);
                            if (LineLists.Count > 10)
                                LineLists.Dequeue();
                        }
                        // Unit vector from the robot toward the closest contact found on this
                        // obstacle.
                        Vector2 CollisionAngle = new Vector2((float)Math.Cos(tmp), (float)Math.Sin(tmp));
                        CollisionAngles.Add(CollisionAngle);
                        // If the robot has sunk into the obstacle, it moves back by RADIUS - MinT
                        // against the contact direction. With MinT at 0.8 of RADIUS it moves 0.2
                        // of RADIUS, which leaves the nearest hit at its rim.
                        if (MinT < Robot.RADIUS)
                        {
                            float Len = Robot.RADIUS - (float)MinT;
                            Vector2 vTmp = -CollisionAngle;
                            vTmp.Multiply(Len);
                            Robot.Position += vTmp;

                        }
                        //have we collided with an obstacle?
                        //We know the angle

                        tmp -= Robot.Rotation; //Get the angle in respect of the robot


                        //we need to know whats in this angle, in respect to the robot

                        //convert tmp to values between -PI and +PI

                        tmp = PutAngleInStandardForm(tmp);
                        // The ranges are inclusive and tested independently, so one angle can set
                        // both flags through the shared range or through overlapping side ranges.
                        if (tmp >= Robot.BOTH_BUMPER_RANGE[0] && tmp <= Robot.BOTH_BUMPER_RANGE[1]) { L = true; R = true; }
                        if (tmp >= Robot.LEFT_BUMPER_RANGE[0] && tmp <= Robot.LEFT_BUMPER_RANGE[1]) L = true;
                        if (tmp >= Robot.RIGHT_BUMPER_RANGE[0] && tmp <= Robot.RIGHT_BUMPER_RANGE[1]) R = true;
                    }
                }
            }

            // The flags are written after every obstacle has been checked, and the GUI is only
            // triggered for bumpers that are pressed.
            Robot.LeftBumper = L;
            Robot.RightBumper = R;
            if (L)
                GUIHandler.TriggerLeftBumper();
            if (R)
                GUIHandler.TriggerRightBumper();

            // The sum of the unit contact vectors is normalized into an average direction, so
            // contacts at (1,0) and (0,1) give about (0.707, 0.707).
            if (CollisionAngles.Count > 0)
            {
                Robot.HasCollided = true;
                Vector2 CollideAngle = new Vector2(0.0f, 0.0f);
                foreach (Vector2 v in CollisionAngles)
                {
                    CollideAngle += v;
                }
                CollideAngle.Normalize();


                Robot.CollisionDirection = CollideAngle;
                CollisionAngles.Clear();
            }
            else
            {
                Robot.HasCollided = false;
            }
        }
        private static Color GetFloorColor(Vector2 Location, float SquareEdgeSize)
        {
            return EnvironmentFloor.GetFloorAreaColor(Location, SquareEdgeSize);
        }
        /// <summary>
        /// Gets the color of the floor at the specified cliff sensor
        /// </summary>
        internal static Color GetColorUnderCliffSensor(Robot.CliffSensor Sensor)
        {
            // The sampled point lies on the robot's rim at RADIUS, turned by the robot rotation
            // plus the sensor's angle offset. The colour comes from a 3-unit square there.
            double Angle = Robot.Rotation + Robot.CliffSensorAngles[Sensor];
            return GetFloorColor(Robot.Position + new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle)) * Robot.RADIUS, 3.0f);
        }
        /// <summary>
        /// C# % keeps the sign of the dividend, giving a value in (-2PI, 2PI) that one correction
        /// folds into -PI..PI. For example, 5.0 becomes about -1.283 and -4.0 becomes about 2.283.
        /// </summary>
        private static double PutAngleInStandardForm(double Angle)
        {
            Angle %= PI_2;
            if (Angle < -Math.PI)
                Angle += PI_2;
            else if (Angle > Math.PI)
                Angle -= PI_2;
            return Angle;
        }

        /// <summary>
        /// Floor coordinates start at a corner with Y flipped. On a 10 by 8 floor, Pos (0, 0)
        /// becomes world (-5, 4) and Pos (10, 8) becomes (5, -4).
        /// </summary>
        internal static void SetRobotPosition(Vector2 Pos)
        {
            Robot.Position.X = Pos.X - (Floor.Width / 2.0f);
            Robot.Position.Y = (Floor.Height / 2.0f) - Pos.Y;
        }
        internal static void SetRobotRotation(double Angle)
        {
            Robot.Rotation = Angle;
        }

        /// <summary>
        /// Stops the robot and resets it to its default location.
        /// </summary>
        internal static void ResetRobotToDefaultLocation()
        {
            // The robot is stopped before it moves so that it does not keep driving from the reset
            // pose.
            Robot.StopRobot();
            float rx;
            Vector2 p = GUIHandler.GetDefaultRobotPosition();
            // The GUI gives the rotation in degrees, so 90 becomes PI/2 radians.
            rx = GUIHandler.GetDefaultRobotRotation() / 180.0f * (float)Math.PI;
            SetRobotPosition(p);
            SetRobotRotation(rx);
            Robot.DegreesRotated = 0;
            Robot.DistanceTraveled = 0;

        }
        //For Walls added to the enviornment.  Keep track of obstacles in order.  To remove them all from the collideable list and from the renderable list, construct a new simulation window, from the original constructors..
        public enum Walls { Left, Top, Right, Bottom };
        /// <summary>
        /// Each wall is a 1-unit-thick strip just outside one floor edge. Top and bottom reach 1
        /// unit past each side to close the corners. Every call adds a new obstacle and scene
        /// object, so a repeated call stacks a duplicate.
        /// </summary>
        public static void AddWall(Walls Wall)
        {
            float X = 0.0f;
            float Y = 0.0f;
            float Width = 0.0f;
            float Height = 0.0f;

            switch (Wall)
            {
                case Walls.Left:
                    X = -1f;
                    Width = 1f;
                    Y = 0f;
                    Height = Environment.Floor.Height;
                    break;
                case Walls.Top:
                    X = -1f;
                    Width = Environment.Floor.Width + 2f;
                    Y = -1f;
                    Height = 1f;
                    break;
                case Walls.Right:
                    X = Environment.Floor.Width;
                    Width = 1f;
                    Y = 0f;
                    Height = Environment.Floor.Height;
                    break;
                case Walls.Bottom:
                    X = -1f;
                    Width = Environment.Floor.Width + 2f;
                    Y = Environment.Floor.Height;
                    Height = 1f;
                    break;
            }
            // Converts the corner-based rectangle to centred coordinates the same way
            // SetRobotPosition does.
            Rectangle3D R = new Rectangle3D(X - (Floor.Width / 2.0f), (Floor.Height / 2.0f) - Y, Width, Height, 0.0f);
            Obstacles.Add(R);
            Graphics.SceneObjects.Add(R);
        }
        /// <summary>
        /// InitializeEnvironment replaces this list and Close sets it to null.
        /// </summary>
        private static List<Vector2> CollisionAngles = new List<Vector2>();
        //Used for debugging when the Roomba bumps into an obstacle.. It shows the rays that are cast to see where its hit, the closest intersection point is coloured white, possible impact points are coloured red.
        internal static Queue<CustomVertex.PositionColored[]> LineLists = new Queue<CustomVertex.PositionColored[]>(3);
    }
}
