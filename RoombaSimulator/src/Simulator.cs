namespace Roomba_Simulator
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Timers;
    using MDX = Microsoft.DirectX;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;

    static class Simulator
    {
        private static bool SimulationRunning = false;
        internal static double SpeedMultiplier = 1.0;

        [StructLayout(LayoutKind.Sequential)]
        public struct peek_message
        {
            public IntPtr hWnd;
            public Message msg;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public Point p;
        }

        [DllImport("User32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Auto)]
        [System.Security.SuppressUnmanagedCodeSecurity]
        public static extern bool PeekMessage(out peek_message msg, IntPtr hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);

        private static System.Diagnostics.Stopwatch FastTimer;

        /// <summary>
        /// Must run before StartSimulation, StopSimulation or Close, which use FastTimer; after
        /// Close it is null again.
        /// </summary>
        public static void InitializeSimulator()
        {
            FastTimer = new System.Diagnostics.Stopwatch();
        }

        public static void Close()
        {
            StopSimulation();
            FastTimer = null;
        }

        public static void StartSimulation()
        {
            GUIHandler.SetSimulationStatus("Running");
            SimulationRunning = true;
            FastTimer.Reset();
            FastTimer.Start();
        }

        public static void StopSimulation()
        {
            GUIHandler.SetSimulationStatus("Stopped");
            SimulationRunning = false;
            FastTimer.Stop();
            FastTimer.Reset();
        }

        private static void UpdateScene(double ElapsedSeconds)
        {
            // Movement uses the collision state left by the previous frame's detection; the camera
            // follows the updated position.
            Environment.Robot.UpdatePosition(ElapsedSeconds);
            Environment.PerformCollisionDetection();
            Graphics.UpdateCamera(Environment.Robot.Position, Environment.Robot.Direction);
        }

        /// <summary>
        /// Called when the Application invokes the Idle event (which occurs after the gui
        /// finishes processing messages each drawing cycle).  This function checks to see
        /// if the simulator is supposed to be running (it's running if 'SimulationRunning' is set to
        /// true), starts the internal stopwatch, updates all of the objects in the simulator
        /// with the elapsed time, and finally stops the timer and requests another update cycle.
        /// </summary>
        internal static void OnApplicationIdle(object sender, EventArgs e)
        {
            // Steps until a window message is waiting or the simulation stops, then returns so
            // WinForms can handle it; Idle fires again afterwards.
            while (AppIsIdle() && SimulationRunning)
            {
                FastTimer.Stop();
                // Real time since the last step times SpeedMultiplier: 16 ms at 2.0 gives 0.032 s.
                // The first step measures from StartSimulation.
                double ElapsedSeconds = FastTimer.Elapsed.TotalSeconds * SpeedMultiplier;
                FastTimer.Reset(); FastTimer.Start();
                UpdateScene(ElapsedSeconds);
                Graphics.Heartbeat();
            }
        }

        private static bool AppIsIdle()
        {
            peek_message msg;
            // Flags 0 leaves the message in the queue; PeekMessage returns true when one is
            // waiting.
            return !PeekMessage(out msg, IntPtr.Zero, 0, 0, 0);
        }

        public static void ResetSimulator()
        {
            // The connection is closed before the robot is moved back, and listening resumes only
            // after that.
            Create.ClearPendingCommands();
            Networking.CloseConnection();
            Environment.ResetRobotToDefaultLocation();
            Networking.ListenForConnections();
        }
    }
}
