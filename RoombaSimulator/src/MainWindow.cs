/*
 * Starts the simulator and tears it down, and turns the window's input into calls on the
 * simulator, the camera and the settings. OnLoad starts the GUI handler, the simulator, graphics,
 * music and the Create, then loads the default environment, starts networking and hooks the
 * simulator to the application's idle loop. OnFormClosing unhooks the idle loop first, then closes
 * the parts. The Create's buttons and bumpers are only flags here: the button handlers and the
 * collision code set them, and the bumper timer shows and clears the bumper ones. Mouse input
 * moves the camera, then RedrawView points it at the robot again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Roomba_Simulator
{
    /// <summary>
    /// The simulator's window: it starts the simulator's parts, shows the Create's LEDs, buttons and bumpers,
    /// the start pose, the events, and the 3D view with its camera.
    /// </summary>
    public partial class MainWindow : Form
    {
        /// <summary>
        /// The environment editor, created when its menu item is used.
        /// </summary>
        internal static EnvironmentEditor envWin;

        /// <summary>
        /// The off color is a darker red rather than no color, so an untouched bumper LED still
        /// shows.
        /// </summary>
        private static readonly Color BumperOnColor = Color.Red;
        private static readonly Color BumperOffColor = Color.DarkRed;

        /// <summary>
        /// Only the Start/Stop button flips this; Reset leaves it as it is.
        /// </summary>
        private bool SimulationRunning = false;
        /// <summary>
        /// Updated on mouse down and on every move, so each move's delta is measured from the
        /// previous event, not from where the drag began.
        /// </summary>
        private Point LastMousePosition;

        /// <summary>
        /// Set by the collision code while a bumper touches something; the bumper timer shows and clears them.
        /// </summary>
        internal bool LeftBumperTriggered { get; set; }
        internal bool RightBumperTriggered { get; set; }

        /// <summary>
        /// True while the Create's Play / Advance button is held down.
        /// </summary>
        internal bool PlayButtonPushed { get; private set; }
        internal bool AdvanceButtonPushed { get; private set; }

        /// <summary>
        /// The View items' Tags hold the CameraMode values set in InitializeComponent; the one
        /// equal to the saved StartupViewMode is checked.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            foreach (ToolStripMenuItem Item in ViewMenu.DropDownItems)
            {
                Item.Checked = (int)Item.Tag == Properties.Settings.Default.StartupViewMode;
            }
            ShowBoundingBoxesMenuItem.Checked = Properties.Settings.Default.ShowBoundingBoxes;
            ShowIntersectionRaysMenuItem.Checked = Properties.Settings.Default.ShowIntersectionRays;
        }

        /// <summary>
        /// Graphics needs the view panel's handle, which exists by the time the form loads. The
        /// environment is loaded after Graphics because LoadEnvironment calls Graphics.ForceReset.
        /// The idle handler is added last, so the simulator first runs once everything before it is
        /// set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            GUIHandler.InitializeCrossThreadGUIHandler(this);
            Simulator.InitializeSimulator();
            Graphics.InitializeGraphics(ViewPanel.Handle, ViewPanel.Width, ViewPanel.Height);
            Music.InitializeMusic();
            Create.InitializeCreate();
            LoadEnvironment(Path.Combine(Application.StartupPath, "Resources", "Environments", "Default.ens"));
            Networking.InitializeNetworking();
            Application.Idle += Simulator.OnApplicationIdle;
            ViewPanel.Resize += new EventHandler(ViewPanel_Resize);
            BumperTimer.Start();
        }

        /// <summary>
        /// The idle handler is removed before Simulator.Close, so no simulation step runs while the
        /// parts are being closed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            GUIHandler.Closing = true;
            Application.Idle -= Simulator.OnApplicationIdle;
            Simulator.Close();
            Create.Close();
            Music.Close();
            Graphics.Close();
            Environment.Close();
            Networking.CloseConnection();
        }

        /// <summary>
        /// Adds an item to the event list and keeps the newest in view.
        /// </summary>
        public void AddItemToEventList(object Item)
        {
            EventList.Items.Add(Item);
            // Scrolling to the last index keeps the newest event visible as the list grows.
            EventList.TopIndex = EventList.Items.Count - 1;
        }

        private void LoadEnvironment(string Path)
        {
            EnvironmentLoader.LoadEnvironmentXML(Path);
            // The scene's objects build their meshes when the device resets.
            Graphics.ForceReset();
        }

        /// <summary>
        /// The camera follows the robot's current position and direction before Graphics.Heartbeat
        /// is called.
        /// </summary>
        private void RedrawView()
        {
            Graphics.UpdateCamera(Environment.Robot.Position, Environment.Robot.Direction);
            Graphics.Heartbeat();
        }

        private void StartStopButton_Click(object sender, EventArgs e)
        {
            SimulationRunning = !SimulationRunning;
            if (SimulationRunning)
                Simulator.StartSimulation();
            else
                Simulator.StopSimulation();
            // The button's picture and text always show the action the next click will take.
            StartStopButton.Image = SimulationRunning ? Properties.Resources.Stop : Properties.Resources.Play;
            StartStopButton.Text = SimulationRunning ? "Stop" : "Start";
        }

        private void ResetButton_Click(object sender, EventArgs e)
        {
            Simulator.ResetSimulator();
        }

        private void SpeedMultiplier_ValueChanged(object sender, EventArgs e)
        {
            Simulator.SpeedMultiplier = (double)SpeedMultiplier.Value;
        }

        private void PlayButton_MouseDown(object sender, MouseEventArgs e)
        {
            PlayButtonPushed = true;
        }

        private void PlayButton_MouseUp(object sender, MouseEventArgs e)
        {
            PlayButtonPushed = false;
        }

        private void AdvanceButton_MouseDown(object sender, MouseEventArgs e)
        {
            AdvanceButtonPushed = true;
        }

        private void AdvanceButton_MouseUp(object sender, MouseEventArgs e)
        {
            AdvanceButtonPushed = false;
        }

        /// <summary>
        /// Runs every 200 ms. A touch sets a flag, this tick shows it in red and clears it, so a
        /// single touch at 50 ms stays red from the 200 ms tick until the 400 ms tick, when it goes
        /// dark red unless another touch came in between.
        /// </summary>
        private void BumperTimer_Tick(object sender, EventArgs e)
        {
            LeftBumperLED.SetLEDColor(LeftBumperTriggered ? BumperOnColor : BumperOffColor);
            RightBumperLED.SetLEDColor(RightBumperTriggered ? BumperOnColor : BumperOffColor);
            LeftBumperTriggered = RightBumperTriggered = false;
        }

        #region Menus
        private void OpenEnvironmentMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.Filter = "Environment files (*.ens)|*.ens";
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                LoadEnvironment(Dialog.FileName);
                // The camera mode is applied again so it fits the newly loaded scene.
                Camera.RefreshCameraMode();
            }
        }

        private void EnvironmentEditorMenuItem_Click(object sender, EventArgs e)
        {
            // Each click makes a new editor, and envWin then refers to that latest one.
            envWin = new EnvironmentEditor();
            envWin.Show();
        }

        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ViewModeMenuItem_Click(object sender, EventArgs e)
        {
            // The mode is read back from the Tag the View menu item was built with.
            Camera.CameraMode Mode = (Camera.CameraMode)((ToolStripMenuItem)sender).Tag;
            Camera.SetCameraMode(Mode);
            foreach (ToolStripMenuItem Item in ViewMenu.DropDownItems)
            {
                Item.Checked = Item == sender;
            }
            // Saved as an int, so the constructor can check the same item at the next start.
            Properties.Settings.Default.StartupViewMode = (int)Mode;
            Properties.Settings.Default.Save();
            RedrawView();
        }

        /// <summary>
        /// With CheckOnClick, Checked has already changed by the time Click fires, so the setting
        /// gets the new state.
        /// </summary>
        private void ShowBoundingBoxesMenuItem_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.ShowBoundingBoxes = ShowBoundingBoxesMenuItem.Checked;
            Properties.Settings.Default.Save();
        }

        private void ShowIntersectionRaysMenuItem_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.ShowIntersectionRays = ShowIntersectionRaysMenuItem.Checked;
            Properties.Settings.Default.Save();
        }

        private void RobotColorMenuItem_Click(object sender, EventArgs e)
        {
            ColorDialog Dialog = new ColorDialog();
            Dialog.Color = Properties.Settings.Default.RobotColor;
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                Properties.Settings.Default.RobotColor = Dialog.Color;
                Properties.Settings.Default.Save();
                // The new color goes to the robot right away, as well as into the settings for the
                // next start.
                Environment.Robot.Color = Dialog.Color;
            }
        }
        #endregion

        #region 3D view
        private void ViewPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // The wheel goes to the focused control: clicking into the view gives it the wheel.
            ViewPanel.Focus();
            LastMousePosition = e.Location;
        }

        /// <summary>
        /// Dragging with the left button rotates the camera, with the right button pans it.
        /// </summary>
        private void ViewPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging 50 px to the right gives DeltaX 50: a left drag passes -0.5 as the second
            // rotate argument, and a right drag passes -1.0 to TranslateCamera.
            float DeltaX = e.X - LastMousePosition.X;
            float DeltaY = e.Y - LastMousePosition.Y;
            LastMousePosition = e.Location;
            if (e.Button == MouseButtons.Left)
                Camera.RotateCamera(-DeltaY * 0.01f, -DeltaX * 0.01f);
            else if (e.Button == MouseButtons.Right)
                Camera.TranslateCamera(-DeltaX * 0.02f, DeltaY * 0.02f);
            else
                return;
            RedrawView();
        }

        private void ViewPanel_MouseWheel(object sender, MouseEventArgs e)
        {
            // A standard wheel notch reports 120, so each notch zooms by 0.5, and a 240 delta
            // zooms by 1.0.
            Camera.ZoomCamera(e.Delta / 120f * 0.5f);
            RedrawView();
        }

        private void ViewPanel_Resize(object sender, EventArgs e)
        {
            // A panel with zero height, such as when the window is minimized, would divide by zero
            // in the aspect ratio.
            if (ViewPanel.Height > 0)
            {
                Camera.SetAspectRatio((float)ViewPanel.Width / ViewPanel.Height);
                Graphics.Resize(ViewPanel.Width, ViewPanel.Height);
            }
        }
        #endregion
    }
}
