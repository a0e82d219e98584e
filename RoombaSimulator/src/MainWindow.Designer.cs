namespace Roomba_Simulator
{
    partial class MainWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the window: menus, the 3D view, the simulation controls, the Create's face and the event list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.FileMenu = new System.Windows.Forms.ToolStripMenuItem("File");
            this.OpenEnvironmentMenuItem = new System.Windows.Forms.ToolStripMenuItem("Open Environment...");
            this.EnvironmentEditorMenuItem = new System.Windows.Forms.ToolStripMenuItem("Environment Editor");
            this.ExitMenuItem = new System.Windows.Forms.ToolStripMenuItem("Exit");
            this.ViewMenu = new System.Windows.Forms.ToolStripMenuItem("View");
            this.OptionsMenu = new System.Windows.Forms.ToolStripMenuItem("Options");
            this.ShowBoundingBoxesMenuItem = new System.Windows.Forms.ToolStripMenuItem("Show Bounding Boxes");
            this.ShowIntersectionRaysMenuItem = new System.Windows.Forms.ToolStripMenuItem("Show Intersection Rays");
            this.RobotColorMenuItem = new System.Windows.Forms.ToolStripMenuItem("Robot Color...");
            this.StatusBar = new System.Windows.Forms.StatusStrip();
            this.SimulationStatusLabel = new System.Windows.Forms.ToolStripStatusLabel("Simulation: Stopped");
            this.NetworkStatusLabel = new System.Windows.Forms.ToolStripStatusLabel("Network: Not started");
            this.ControlPanel = new System.Windows.Forms.Panel();
            this.StartStopButton = new System.Windows.Forms.Button();
            this.ResetButton = new System.Windows.Forms.Button();
            this.SpeedLabel = new System.Windows.Forms.Label();
            this.SpeedMultiplier = new System.Windows.Forms.NumericUpDown();
            this.StartPoseLabel = new System.Windows.Forms.Label();
            this.XLocation = new System.Windows.Forms.NumericUpDown();
            this.YLocation = new System.Windows.Forms.NumericUpDown();
            this.Rotation = new System.Windows.Forms.NumericUpDown();
            this.CreateLabel = new System.Windows.Forms.Label();
            this.PowerLED = new Roomba_Simulator.LED();
            this.PlayLED = new Roomba_Simulator.LED();
            this.AdvanceLED = new Roomba_Simulator.LED();
            this.PlayButton = new System.Windows.Forms.Button();
            this.AdvanceButton = new System.Windows.Forms.Button();
            this.BumpersLabel = new System.Windows.Forms.Label();
            this.LeftBumperLED = new Roomba_Simulator.LED();
            this.RightBumperLED = new Roomba_Simulator.LED();
            this.EventList = new System.Windows.Forms.ListBox();
            this.ViewPanel = new System.Windows.Forms.Panel();
            this.BumperTimer = new System.Windows.Forms.Timer(this.components);
            this.MainMenu.SuspendLayout();
            this.ControlPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // MainMenu
            //
            this.FileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.OpenEnvironmentMenuItem, this.EnvironmentEditorMenuItem, this.ExitMenuItem });
            this.OpenEnvironmentMenuItem.Click += new System.EventHandler(this.OpenEnvironmentMenuItem_Click);
            this.EnvironmentEditorMenuItem.Click += new System.EventHandler(this.EnvironmentEditorMenuItem_Click);
            this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
            foreach (Camera.CameraMode Mode in System.Enum.GetValues(typeof(Camera.CameraMode)))
            {
                System.Windows.Forms.ToolStripMenuItem Item = new System.Windows.Forms.ToolStripMenuItem(Mode.ToString());
                Item.Tag = Mode;
                Item.Click += new System.EventHandler(this.ViewModeMenuItem_Click);
                this.ViewMenu.DropDownItems.Add(Item);
            }
            this.ShowBoundingBoxesMenuItem.CheckOnClick = true;
            this.ShowBoundingBoxesMenuItem.Click += new System.EventHandler(this.ShowBoundingBoxesMenuItem_Click);
            this.ShowIntersectionRaysMenuItem.CheckOnClick = true;
            this.ShowIntersectionRaysMenuItem.Click += new System.EventHandler(this.ShowIntersectionRaysMenuItem_Click);
            this.RobotColorMenuItem.Click += new System.EventHandler(this.RobotColorMenuItem_Click);
            this.OptionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.ShowBoundingBoxesMenuItem, this.ShowIntersectionRaysMenuItem, this.RobotColorMenuItem });
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.FileMenu, this.ViewMenu, this.OptionsMenu });
            //
            // StatusBar
            //
            this.StatusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.SimulationStatusLabel, this.NetworkStatusLabel });
            //
            // Simulation controls
            //
            this.StartStopButton.Image = Properties.Resources.Play;
            this.StartStopButton.Text = "Start";
            this.StartStopButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.StartStopButton.SetBounds(8, 8, 100, 30);
            this.StartStopButton.Click += new System.EventHandler(this.StartStopButton_Click);
            this.ResetButton.Text = "Reset";
            this.ResetButton.SetBounds(116, 8, 100, 30);
            this.ResetButton.Click += new System.EventHandler(this.ResetButton_Click);
            this.SpeedLabel.Text = "Speed multiplier:";
            this.SpeedLabel.SetBounds(8, 48, 110, 20);
            this.SpeedMultiplier.DecimalPlaces = 1;
            this.SpeedMultiplier.Increment = 0.5M;
            this.SpeedMultiplier.Minimum = 0.1M;
            this.SpeedMultiplier.Maximum = 10M;
            this.SpeedMultiplier.Value = 1M;
            this.SpeedMultiplier.SetBounds(136, 46, 80, 20);
            this.SpeedMultiplier.ValueChanged += new System.EventHandler(this.SpeedMultiplier_ValueChanged);
            //
            // Start pose: X and Y in feet from the top-left corner, rotation in degrees
            //
            this.StartPoseLabel.Text = "Start X, Y (ft), rotation (deg):";
            this.StartPoseLabel.SetBounds(8, 76, 208, 20);
            this.XLocation.DecimalPlaces = 2;
            this.XLocation.SetBounds(8, 98, 64, 20);
            this.YLocation.DecimalPlaces = 2;
            this.YLocation.SetBounds(80, 98, 64, 20);
            this.Rotation.DecimalPlaces = 1;
            this.Rotation.Minimum = -360M;
            this.Rotation.Maximum = 360M;
            this.Rotation.SetBounds(152, 98, 64, 20);
            //
            // The Create: Power, Play and Advance LEDs, its two buttons and its bumpers
            //
            this.CreateLabel.Text = "Power, Play, Advance:";
            this.CreateLabel.SetBounds(8, 132, 140, 20);
            this.PowerLED.SetBounds(152, 132, 16, 16);
            this.PlayLED.SetBounds(176, 132, 16, 16);
            this.AdvanceLED.SetBounds(200, 132, 16, 16);
            this.PlayButton.Image = Properties.Resources.Play;
            this.PlayButton.Text = "Play";
            this.PlayButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.PlayButton.SetBounds(8, 156, 100, 30);
            this.PlayButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PlayButton_MouseDown);
            this.PlayButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PlayButton_MouseUp);
            this.AdvanceButton.Image = Properties.Resources.Advance;
            this.AdvanceButton.Text = "Advance";
            this.AdvanceButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.AdvanceButton.SetBounds(116, 156, 100, 30);
            this.AdvanceButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AdvanceButton_MouseDown);
            this.AdvanceButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.AdvanceButton_MouseUp);
            this.BumpersLabel.Text = "Left and right bumpers:";
            this.BumpersLabel.SetBounds(8, 196, 160, 20);
            this.LeftBumperLED.SetBounds(176, 196, 16, 16);
            this.LeftBumperLED.SetLEDColor(BumperOffColor);
            this.RightBumperLED.SetBounds(200, 196, 16, 16);
            this.RightBumperLED.SetLEDColor(BumperOffColor);
            this.BumperTimer.Interval = 200;
            this.BumperTimer.Tick += new System.EventHandler(this.BumperTimer_Tick);
            //
            // EventList
            //
            this.EventList.HorizontalScrollbar = true;
            this.EventList.IntegralHeight = false;
            this.EventList.SetBounds(8, 224, 208, 340);
            this.EventList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            //
            // ControlPanel
            //
            this.ControlPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.StartStopButton, this.ResetButton, this.SpeedLabel, this.SpeedMultiplier, this.StartPoseLabel,
                this.XLocation, this.YLocation, this.Rotation, this.CreateLabel, this.PowerLED, this.PlayLED, this.AdvanceLED,
                this.PlayButton, this.AdvanceButton, this.BumpersLabel, this.LeftBumperLED, this.RightBumperLED, this.EventList });
            this.ControlPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.ControlPanel.Width = 224;
            //
            // ViewPanel: the 3D view
            //
            this.ViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ViewPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ViewPanel_MouseDown);
            this.ViewPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ViewPanel_MouseMove);
            this.ViewPanel.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ViewPanel_MouseWheel);
            //
            // MainWindow
            //
            this.ClientSize = new System.Drawing.Size(900, 640);
            this.Controls.Add(this.ViewPanel);
            this.Controls.Add(this.ControlPanel);
            this.Controls.Add(this.StatusBar);
            this.Controls.Add(this.MainMenu);
            this.MainMenuStrip = this.MainMenu;
            this.Text = "iRobot Create Simulator";
            this.MainMenu.ResumeLayout(false);
            this.ControlPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip MainMenu;
        private System.Windows.Forms.ToolStripMenuItem FileMenu;
        private System.Windows.Forms.ToolStripMenuItem OpenEnvironmentMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EnvironmentEditorMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ExitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ViewMenu;
        private System.Windows.Forms.ToolStripMenuItem OptionsMenu;
        private System.Windows.Forms.ToolStripMenuItem ShowBoundingBoxesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ShowIntersectionRaysMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RobotColorMenuItem;
        private System.Windows.Forms.StatusStrip StatusBar;
        internal System.Windows.Forms.ToolStripStatusLabel SimulationStatusLabel;
        internal System.Windows.Forms.ToolStripStatusLabel NetworkStatusLabel;
        private System.Windows.Forms.Panel ControlPanel;
        private System.Windows.Forms.Button StartStopButton;
        private System.Windows.Forms.Button ResetButton;
        private System.Windows.Forms.Label SpeedLabel;
        private System.Windows.Forms.NumericUpDown SpeedMultiplier;
        private System.Windows.Forms.Label StartPoseLabel;
        internal System.Windows.Forms.NumericUpDown XLocation;
        internal System.Windows.Forms.NumericUpDown YLocation;
        internal System.Windows.Forms.NumericUpDown Rotation;
        private System.Windows.Forms.Label CreateLabel;
        internal LED PowerLED;
        internal LED PlayLED;
        internal LED AdvanceLED;
        private System.Windows.Forms.Button PlayButton;
        private System.Windows.Forms.Button AdvanceButton;
        private System.Windows.Forms.Label BumpersLabel;
        private LED LeftBumperLED;
        private LED RightBumperLED;
        private System.Windows.Forms.ListBox EventList;
        private System.Windows.Forms.Panel ViewPanel;
        private System.Windows.Forms.Timer BumperTimer;
    }
}
