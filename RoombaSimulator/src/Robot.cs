using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Roomba_Simulator
{
    /// <summary>
    /// <para>
    /// Represents the Robot object in the roomba simulator
    /// </para>
    /// Contains Sensor data that user can access
    /// </summary>
    internal class Robot : MeshObject
    {
        #region variables
        /// <summary>
        /// Enumerator that stores the various Dictionary keys of specific sensors
        /// </summary>
        public enum CliffSensor
        {
            /// <summary>
            /// The cliff sensor in the left front of the robot
            /// </summary>
            Left,
            /// <summary>
            /// The cliff sensor in the right front of the robot
            /// </summary>
            Right,
            /// <summary>
            /// The cliff sensor in the front left of the robot
            /// </summary>
            Left_Front,
            /// <summary>
            /// The cliff sensor in the front right of the robot
            /// </summary>
            Right_Front,
        }
        /// <summary>
        /// Enumerator for Operation Interface Mode
        /// </summary>
        /// <remarks>
        /// <list type="table">
        /// <listheader>
        /// <term>Mode name</term>
        /// <description>Mode description</description>
        /// </listheader>
        /// <item>
        /// <term>Off</term>
        /// <description>
        /// Mode when the robot is turned off or sleeping.
        /// The only way to exit this mode is with a hardware reset (removing and reinserting the battery) 
        /// </description>
        /// </item>
        /// <item>
        /// <term>Passive</term>
        /// <description>
        /// Mode which responds to sensors, but does not cause the robot to physically do anything
        /// </description>
        /// </item>
        /// <item>
        /// <term>Safe</term>
        /// <description>
        /// Mode where the robot will respond to all functions, but will protect itself (and your environment)
        /// against certain conditions. When the robot in Safe Mode senses any of the Safe Mode conditions, it will stop 
        /// driving motors, effectively putting the robot into Passive Mode
        /// </description>
        /// </item>
        /// <item>
        /// <term>Full</term>
        /// <description>
        /// Mode where OI commands will have complete control of the Roomba
        /// </description>
        /// </item>
        /// </list>
        /// </remarks>
        public enum OIMode
        {
            Off,
            Passive,
            Safe,
            Full,
        }

        // Constants
        /// <summary>
        /// The distance between the wheels on the Roomba
        /// </summary>
        public const double DIST_BETWEEN_WHEELS = 25.4;//25.4 centimeters 
        /// <summary>
        /// The angle that the Wall sensor is from center
        /// </summary>
        public const double WALL_SENSOR_ANGLE = -0.872665;
        /// <summary>
        /// RADIUS_SQUARED must stay RADIUS * RADIUS (0.5 * 0.5 = 0.25); change both together.
        /// </summary>
        public const float RADIUS = 0.5f;
        public const float RADIUS_SQUARED = 0.25f;
        public const float HEIGHT = 0.5f;
        /// <summary>
        /// A dictionary containing the angles of the cliff sensors
        /// </summary>
        internal Dictionary<CliffSensor, double> CliffSensorAngles;

        /// <summary>
        /// <para>
        /// The speed of the left wheel in centimeters per second
        /// </para>
        /// </summary>
        internal double LeftWheelSpeed;
        /// <summary>
        /// <para>
        /// The speed of the right wheel in centimeters per second
        /// </para>
        /// </summary>
        internal double RightWheelSpeed;
        private double Distance;
        public double Rotation;
        private double AngleRotated;

        /// <summary>
        /// {low, high} in radians from the facing direction, left positive: 0.43633 is 25 degrees,
        /// 1.5708 is 90.
        /// </summary>
        public static readonly double[] LEFT_BUMPER_RANGE = new double[] { 0.43633, 1.5708 };
        public static readonly double[] BOTH_BUMPER_RANGE = new double[] { -0.43633, 0.43633 };
        public static readonly double[] RIGHT_BUMPER_RANGE = new double[] { -1.5708, -0.43633 };
        #endregion


        /// <summary>
        /// The distance the robot moved in the last simulated Second
        /// </summary>
        public int DistanceTraveled
        {
            // Distance holds millimetres as a double and keeps accumulating until set; reading
            // truncates toward zero.
            get { return (int)Distance; }
            set { Distance = value; }
        }
        /// <summary>
        /// The Number of Degrees the robot rotated
        /// </summary>
        public int DegreesRotated
        {
            // Radians to whole degrees, truncated: 1.0 rad reads as 57.
            get { return (int)(AngleRotated * 180 / Math.PI); }
            set { AngleRotated = value * Math.PI / 180; }
        }
        /// <summary>
        /// The Color of the robot
        /// </summary>
        public Color Color
        {
            get { return RobotColor; }
            set {
                RobotColor = value;
                SetMaterialColors();
            }
        }
        

        private Color[] Lights = new Color[3];
        private Color RobotColor = Color.LightGray;

        public OIMode OI_Mode { get; set; }

        // Internal State
        /// <summary>
        /// The position of the robot in the map
        /// </summary>
        internal Vector2 Position = new Vector2(0f, 0f);
        /// <summary>
        /// the direction the robot is facing, always a unit vector
        /// </summary>
        internal Vector2 Direction = new Vector2(0f, 0f);

        internal bool HasCollided;
        internal Vector2 CollisionDirection;

        #region Sensors
        internal bool LeftBumper, RightBumper;
        internal int LeftCliff, RightCliff, WallSensor;
        #endregion

        /// <summary>
        /// Constructor for robot
        /// </summary>
        public Robot()
            : base(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "Models", "Roomba.x"), 0)
        { for (int i = 0; i < Lights.Length; ++i) Lights[i] = Color.Black;
            // UpdatePosition replaces this rotation through SetRotation on its first call.
            SetRotationMatrix(Matrix.RotationY((float)(Math.PI / 2)));
            InitializeDictionary();
            OI_Mode = OIMode.Passive;
        }

        /// <summary>
        /// <para>
        /// So that the robot is drawn
        /// </para>
        /// <para>
        /// internal
        /// </para>
        /// </summary>
        /// <param name="GraphicsDevice">graphics device to draw on</param>
        internal override void Sim_DxReset(Device GraphicsDevice)
        {
            // The base call builds the materials first; SetMaterialColors does nothing while
            // DXMaterials is null.
            base.Sim_DxReset(GraphicsDevice); // call on each mesh object
            SetMaterialColors();
        }
        private void SetMaterialColors()
        {
            // Material 0 is the robot colour darkened by 30 per channel, clamped at 0: LightGray
            // (211,211,211) gives (181,181,181). Roomba.x must yield at least two materials.
            int R = RobotColor.R, G = RobotColor.G, B = RobotColor.B;
            R -= 30; if (R < 0) R = 0;
            G -= 30; if (G < 0) G = 0;
            B -= 30; if (B < 0) B = 0;
            if (DXMaterials != null)
            {
                DXMaterials[1].Ambient = DXMaterials[1].Diffuse = RobotColor;
                DXMaterials[0].Ambient = DXMaterials[0].Diffuse = Color.FromArgb(R, G, B);
            }
        }


        #region methods

        /// <summary>
        /// <para>
        /// Sets the speed of the robot
        /// </para>
        /// </summary>
        /// <param name="LeftWheel">speed of the left wheel in centimeters per second</param>
        /// <param name="RightWheel">speed of the right wheel</param>
        public void SetSpeed(double LeftWheel, double RightWheel)
        {
            LeftWheelSpeed = LeftWheel;
            RightWheelSpeed = RightWheel;
        }
        /// <summary>
        /// <para>
        /// Sets <see cref="LeftWheelSpeed"/> and <see cref="RightWheelSpeed"/> to zero
        /// </para>
        /// </summary>
        public void StopRobot()
        {
            LeftWheelSpeed = RightWheelSpeed = 0;
        }

        /// <summary>
        /// <para>
        /// Calls the <see cref="MeshObject"/> SetTranslation method to change the position of the Roomba object
        /// </para>
        /// </summary>
        /// <param name="ElapsedSeconds">Time passed between the current and previous frames</param>
        internal void UpdatePosition(double ElapsedSeconds)
        {
            // Differential drive: right 20 and left 10 cm/s turn at 10 / 25.4 = 0.394 rad/s
            // (toward positive Rotation) while moving forward at 15 cm/s.
            double WheelDifference = RightWheelSpeed - LeftWheelSpeed;

            double RotationAmount = WheelDifference / DIST_BETWEEN_WHEELS;

            double TranslationAmount = (RightWheelSpeed + LeftWheelSpeed) / 2;

            double DistanceTravelled = TranslationAmount * ElapsedSeconds;

            double RotationAmt = RotationAmount * ElapsedSeconds;
            AngleRotated += RotationAmt;
            Rotation += RotationAmt;

            // Direction.Y becomes world Z in SetTranslation below, and the mesh is turned by the
            // negated angle.
            SetRotation(new Vector3(0, 1, 0), (float)-Rotation);
            // Roomba.x faces along the x axis

            Direction.X = (float)Math.Cos(Rotation);
            Direction.Y = (float)Math.Sin(Rotation);

            // A unit vector, flipped when the mean speed is negative; a zero sum gives a zero
            // vector, so the robot only spins in place.
            Vector2 PositionChange = Direction;
            PositionChange *= (float)Math.Sign(TranslationAmount);

            // After a collision, the part of the step that heads into CollisionDirection is
            // removed, so the robot slides along the obstacle. This projection assumes
            // CollisionDirection is a unit vector.
            if ((HasCollided) && (Vector2.Dot(PositionChange, CollisionDirection)) > 0)
            {
                PositionChange -= Vector2.Dot(PositionChange, CollisionDirection) * CollisionDirection;
            }

            // The length is scaled after the projection, so a sliding step comes out shorter than
            // the full distance.
            PositionChange.Multiply((float)(Math.Abs(DistanceTravelled)) * Graphics.GU_PER_CM);//cm To ft

            Position += PositionChange;
            SetTranslation(new Vector3(Position.X, 0, Position.Y));

            // Signed centimetres times 10 gives millimetres, so reversing lowers the total.
            Distance += DistanceTravelled * 10.0;//convert back to millimeters
        }
        #endregion


        private void InitializeDictionary()
        {
            // Radians from the front axis, left positive, as in the bumper ranges.
            CliffSensorAngles = new Dictionary<CliffSensor, double>(4);
            /*Angle from Front Axis
             * 75 Deg = 1.309 Rad
             * 30 Deg = .5236 Rads
             */
            CliffSensorAngles.Add(CliffSensor.Left, 1.309);
            CliffSensorAngles.Add(CliffSensor.Right, -1.309);
            CliffSensorAngles.Add(CliffSensor.Left_Front, .5236);
            CliffSensorAngles.Add(CliffSensor.Right_Front, -.5236);
        }

        internal static int ConvertColorToSensorSignal(Color c)
        {
            // The channel sum runs 0 to 765, so white gives (int)(765 * 5.35294) = 4094 and black
            // gives 0.
            return (int)((c.R + c.G + c.B) * 5.35294);
        }

        internal static bool ConvertColorToSensorBoolean(Color c)
        {
            // True when the average channel is at least 128: grey 128 is true, 127 is false.
            return ((float)(c.R + c.G + c.B)) / 3 >= 128;
        }
    }
}
