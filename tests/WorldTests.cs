using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.DirectX;
using Roomba_Simulator;
using Xunit;
using Environment = Roomba_Simulator.Environment;
using Settings = Roomba_Simulator.Properties.Settings;

namespace Tests
{
    /// <summary>
    /// The simulated world through the window: environments, collisions, cliff sensors, reset, camera, options and speed.
    /// </summary>
    [Collection("Simulator")]
    public class WorldTests
    {
        /// <summary>
        /// This is the environment the simulator starts with. Tests that open other rooms reopen it
        /// in finally so the next test finds the start state.
        /// </summary>
        private static readonly string DefaultEns = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Environments", "Default.ens");
        /// <summary>
        /// The robot sits at the centre of a 10 by 10 room, facing right.
        /// </summary>
        private const string Middle = "<robot x='5' y='5' rotation='0'/>";
        private readonly SimulatorFixture Simulator;
        private readonly MainWindow Window;

        public WorldTests(SimulatorFixture Simulator)
        {
            this.Simulator = Simulator;
            Window = Simulator.Window;
        }

        [Fact]
        public void OpenEnvironmentLoadsItsObstaclesAndRobotAndTheNextReplacesIt()
        {
            Open(Ens("width='12' height='8' name='Test Room'", "<walls left='yes' top='no' right='yes' bottom='no'/><rectangle x='2' y='2' width='1' " +
                "height='2' rotation='90' color='FF0000FF'/><circle x='9' y='3' radius='0.5' color='FF00FF00'/><model x='6' y='6' rotation='0' " +
                "scale='2' file='chair.x'/><robot x='3' y='5' rotation='45'/>", new Bitmap(12, 8)));
            Assert.Equal("iRobot Create Simulator - Test Room", Ui(() => Window.Text));
            Assert.Equal(new decimal[] { 3, 5, 45, 12, 8 }, Pose());
            // Room coordinates are shifted by half the room's size: (3, 5) in a 12 by 8 room is
            // (-3, -1), and 45° is π/4 radians.
            Near(new[] { -3, -1, Math.PI / 4 }, Robot());
            // Bounding boxes (x, y, width, height in the room's plane): two walls, the rectangle turned 90°, the circle, the model scaled by 2.
            Near(new double[] { -7, -4, 1, 8, 6, -4, 1, 8, -4.5, 0.5, 2, 1, 2.5, 0.5, 1, 1, -1, -3, 2, 2 }, Ui(() => Environment.Obstacles
                .Select(O => O.BoundBox.BoxRectangle).SelectMany(Box => new double[] { Box.X, Box.Y, Box.Width, Box.Height }).ToArray()));

            Open(DefaultEns);
            Assert.Equal(Simulator.StartTitle, Ui(() => Window.Text));
            // The last two values are the X and Y maximums, which follow the room's width and
            // height.
            Assert.Equal(new decimal[] { 5, 5, 0, 10, 10 }, Pose());
            // Four walls to hit, six objects to draw with the floor and the robot: nothing is left of the room before.
            Assert.Equal(new[] { 4, 6 }, Ui(() => new[] { Environment.Obstacles.Count, Roomba_Simulator.Graphics.SceneObjects.Count }));
        }

        [Fact]
        public void DrivenIntoAWallARectangleOrACircleTheRobotStopsAndBumps()
        {
            // Walls at x, y = ±5 (the room's plane), a rectangle over x 1..2, y 0..4, a circle of radius 1 at (-3, -2).
            Open(Ens("width='10' height='10' name='Obstacles'", "<walls left='yes' top='yes' right='yes' bottom='yes'/><rectangle x='6' y='1' " +
                "width='1' height='4' rotation='0' color='FF0000FF'/><circle x='2' y='7' radius='1' color='FF00FF00'/>" + Middle, new Bitmap(10, 10)));
            try
            {
                using (OIClient Client = Simulator.Connect())
                {
                    // Head-on into the right wall, pushing on: both bumpers, staying its radius (0.5 ft) off. Backing away clears them.
                    Bump(Client, 9, 5, 0, 3);
                    // The wall is at x = 5, and the robot stops its 0.5 ft radius short: 4.5.
                    Assert.InRange(Robot()[0], 4.49, 4.51);
                    // Drive 137 at velocity bytes 255, 56 is 0xFF38 = -200 mm/s, which backs away.
                    // Radius bytes 128, 0 (0x8000) drive straight.
                    Client.Send(137, 255, 56, 128, 0);
                    WaitFor(() => Client.Sensor(7) == 0 && Lit() == "00");
                    // At 45° into the rectangle's left side: the right bumper, sliding along the side, not into it.
                    Bump(Client, 5.3m, 4.5m, 45, 1);
                    // The rectangle's left side is at x = 1, so the centre stays at 1 - 0.5.
                    Assert.InRange(Robot()[0], 0.49, 0.51);
                    // Passing the circle's centre 0.75 ft to its left at 50 mm/s: the left bumper, sliding round the circle (for some 12 s), not into it.
                    Bump(Client, 0.6m, 7.75m, 0, 2, 50);
                    // The distance from the circle's centre (-3, -2) is its radius plus the
                    // robot's: 1 + 0.5.
                    Assert.InRange(Math.Sqrt(Math.Pow(Robot()[0] + 3, 2) + Math.Pow(Robot()[1] + 2, 2)), 1.48, 1.54);
                    Client.Send(128);
                }
            }
            finally
            {
                Simulator.SetRunning(false);
                Open(DefaultEns);
            }
        }

        [Fact]
        public void AnObstacleTouchedRightAheadPressesBothBumpers()
        {
            // In line with the lower side of the rectangle over x 1..2, y 0..4, touching it: the first ray that hits is the nearest.
            Open(Ens("width='10' height='10' name='Ahead'", "<rectangle x='6' y='1' width='1' height='4' rotation='0' color='FF0000FF'/>" +
                "<robot x='5.5' y='5' rotation='0'/>", new Bitmap(10, 10)));
            try
            {
                using (OIClient Client = Simulator.Connect())
                {
                    WaitFor(() => Client.Sensor(7) != 0);
                    // Packet 7 has bit 0 for the right bumper and bit 1 for the left, so 3 means
                    // both.
                    Assert.Equal(3, Client.Sensor(7));
                }
            }
            finally
            {
                Simulator.SetRunning(false);
                Open(DefaultEns);
            }
        }

        [Fact]
        public void CliffSensorsReadTheAverageFloorColourUnderEach()
        {
            // 200 pixels a foot: the upper half pixel-wide stripes of grey 100 and black (on average 50), the lower half grey 200.
            Bitmap Floor = new Bitmap(2000, 2000);
            using (System.Drawing.Graphics Painter = System.Drawing.Graphics.FromImage(Floor))
            using (Brush Grey = new SolidBrush(Color.FromArgb(100, 100, 100)))
            {
                Painter.Clear(Color.FromArgb(200, 200, 200));
                // Even columns are grey 100 and odd columns are black. At 200 px a foot a sensor
                // covers many columns, so it averages 50.
                for (int X = 0; X < 2000; X++)
                    Painter.FillRectangle(X % 2 == 0 ? Grey : Brushes.Black, X, 0, 1, 1000);
            }
            // The 2000 px floor over a 10 ft room gives the 200 px a foot.
            Open(Ens("width='10' height='10' name='Floor'", Middle, Floor));
            try
            {
                using (OIClient Client = Simulator.Connect())
                {
                    // Facing right the left sensors are over the upper half: packets 9-12 (left to right), then 28-31; facing left, the other way.
                    Func<int[]> Cliffs = () => new[] { 9, 10, 11, 12 }.Select(Packet => Client.Sensor(Packet))
                        .Concat(new[] { 28, 29, 30, 31 }.Select(Packet => Client.Sensor(Packet, 2))).ToArray();
                    Assert.Equal(new[] { 0, 0, 1, 1, 802, 802, 3211, 3211 }, Cliffs());
                    SetPose(5, 5, 180);
                    Client.Send(128);
                    Assert.Equal(new[] { 1, 1, 0, 0, 3211, 3211, 802, 802 }, Cliffs());
                }
            }
            finally
            {
                Simulator.SetRunning(false);
                Open(DefaultEns);
            }
        }

        [Fact]
        public void ResetDropsTheClientAndItsCommandsAndPutsTheRobotAtTheStartPose()
        {
            ListBox Events = Simulator.Control<ListBox>("EventList");
            Button Reset = Simulator.Control<Button>("ResetButton");
            // Only events logged after this count are looked at, so earlier tests' entries are
            // ignored.
            int Before = Ui(() => Events.Items.Count);
            Func<string[]> Since = () => Ui(() => Events.Items.Cast<object>().Skip(Before).Select(Item => Item.ToString()).ToArray());
            try
            {
                using (OIClient Client = Simulator.Connect())
                {
                    // A drive behind a wait for a distance that the standing robot never covers.
                    Client.Send(156, 3, 232, 137, 1, 44, 128, 0);
                    WaitFor(() => Since().Any(Item => Item.StartsWith("WAIT_DIST")));
                    SetPose(3, 7, 90);
                    Ui(() => Reset.PerformClick());
                    // The reset drops the connection, so the read on it fails with an Assert.True
                    // failure.
                    Assert.Throws<Xunit.Sdk.TrueException>(() => Client.Read(1));
                }
                // The reset takes the start pose fields: (3, 7) in the 10 ft room is (-2, -2), and
                // 90° is π/2.
                Near(new[] { -2, -2, Math.PI / 2 }, Robot());
                // It listens again and answers the next client at once; the drive was dropped.
                using (OIClient Client = new OIClient())
                {
                    Assert.Equal(0, Client.Sensor(7));
                }
                Assert.DoesNotContain(Since(), Item => Item.StartsWith("DRIVE"));
            }
            finally
            {
                // Both the pose fields and the robot go back to the start pose for later tests.
                SetPose(5, 5, 0);
                Ui(() => Reset.PerformClick());
                Simulator.SetRunning(false);
            }
        }

        [Fact]
        public void ViewModesAndTheMouseMoveTheCamera()
        {
            ToolStripItemCollection Modes = Simulator.Control<ToolStripMenuItem>("ViewMenu").DropDownItems;
            Panel View = Simulator.Control<Panel>("ViewPanel");
            Point At = Ui(() => View.PointToScreen(new Point(200, 300)));
            float Aspect = Ui(() => (float)View.Width / View.Height);
            try
            {
                // Orthographic: from above, the whole 10 ft room; kept as the mode to start with.
                Ui(() => Modes[3].PerformClick());
                // From above, the orthographic view shows 10 ft high and 10 · Aspect wide.
                Expect(Matrix.LookAtLH(new Vector3(0, 1, 0), new Vector3(), new Vector3(0, 0, 1)), Matrix.OrthoLH(10 * Aspect, 10, 0.1f, 200));
                Assert.Equal(3, new Settings().StartupViewMode);
                // Movable, from (0, 0, -3) tilted down 45°: a drag 60 px right turns it by -0.6, a right-drag 50 px right and 20 px up
                // moves it by (-1, -0.4), a turn of the wheel brings it 0.5 nearer.
                Ui(() => Modes[0].PerformClick());
                // Per the expected values, 0.01 rad of turn per pixel dragged and 0.02 ft per
                // pixel of right-drag. Button 4 is the wheel up, which takes z from -3 to -2.5.
                Gui.Xdotool("mousemove " + At.X + " " + At.Y + " mousedown 1 mousemove_relative 30 0 mousemove_relative 30 0 mouseup 1 sleep 0.3 " +
                    "mousedown 3 mousemove_relative -- 50 -20 mouseup 3 sleep 0.3 click 4");
                Expect(Movable(-1, -0.4f, -2.5f, -0.6f), Matrix.PerspectiveFovLH((float)Math.PI / 3, Aspect, 0.1f, 200));
                // Follow and Onboard: behind the robot and on it, as it drives.
                using (OIClient Client = Simulator.Connect())
                {
                    Client.Send(137, 1, 44, 128, 0);
                    // The robot has driven 0.3 ft away from the centre, so the Follow and Onboard
                    // matrices depend on its pose.
                    WaitFor(() => Robot()[0] > 0.3);
                    foreach (int Mode in new[] { 1, 2 })
                    {
                        Ui(() => Modes[Mode].PerformClick());
                        // The pose and the camera matrix are read in one UI call so the robot
                        // cannot move between them.
                        Ui(() =>
                        {
                            Vector2 P = Environment.Robot.Position, D = Environment.Robot.Direction;
                            // Follow sits 2 heading lengths behind at height 1.5. Onboard sits on
                            // the robot at 0.5. Both look 1 length ahead at height 0.5.
                            Near(Cells(Matrix.LookAtLH(Mode == 1 ? new Vector3(P.X - 2 * D.X, 1.5f, P.Y - 2 * D.Y) : new Vector3(P.X, 0.5f, P.Y),
                                new Vector3(P.X + D.X, 0.5f, P.Y + D.Y), new Vector3(0, 1, 0))), Cells(Camera.CameraMatrix));
                        });
                    }
                    Client.Send(128);
                }
                // A smaller view keeps its own aspect ratio.
                Gui.Xdotool("search --name \"^iRobot Create Simulator\" windowsize %1 700 500");
                // A 700 by 500 window gives the view panel a height of 449 here and, per the
                // expected aspect, a width of 476.
                WaitFor(() => Ui(() => View.Height) == 449);
                Expect(Camera.CameraMatrix, Matrix.PerspectiveFovLH((float)Math.PI / 3, 476f / 449, 0.1f, 200));
            }
            finally
            {
                Gui.Xdotool("search --name \"^iRobot Create Simulator\" windowsize %1 900 640");
                Simulator.SetRunning(false);
                // Orthographic, then Movable.
                Ui(() => Modes[3].PerformClick());
                Ui(() => Modes[0].PerformClick());
            }
        }

        [Fact]
        public void OptionsShowRaysAndBoxesColourTheRobotAndAreKept()
        {
            ToolStripItemCollection Options = Simulator.Control<ToolStripMenuItem>("OptionsMenu").DropDownItems;
            // The device keeps the last material set, so a bounding box material there means a box
            // was drawn last.
            Func<bool> BoxDrawnLast = () => Ui(() => Roomba_Simulator.Graphics.GraphicsDevice.Material.Diffuse == BoundingBox.DXMaterial.Diffuse);
            Func<int[]> RobotColours = () => Ui(() => Environment.Robot.DXMaterials.Select(Material => Material.Diffuse.ToArgb()).ToArray());
            int[] Red = { Color.FromArgb(225, 0, 0).ToArgb(), Color.Red.ToArgb() };
            try
            {
                // Against the right wall: with Show Bounding Boxes and Show Intersection Rays off no box is drawn, no rays kept; on, both.
                SetPose(9.6m, 5, 0);
                using (OIClient Client = Simulator.Connect())
                {
                    // Both bumpers pressed means the robot touches the wall, which is what makes
                    // boxes and rays.
                    WaitFor(() => Client.Sensor(7) == 3);
                    Assert.False(Ui(() => Environment.LineLists.Count) > 0 || BoxDrawnLast());
                    Ui(() => Options[0].PerformClick());
                    Ui(() => Options[1].PerformClick());
                    // The options take effect on a later frame, hence the wait.
                    WaitFor(() => Ui(() => Environment.LineLists.Count) > 0 && BoxDrawnLast());
                    Client.Send(128);
                }
                // Robot Color: red (second row, first), OK; the robot's materials take it, now and in the next room.
                Window.BeginInvoke((Action)(() => Options[2].PerformClick()));
                Point Dialog = Ui(() => Application.OpenForms[Forms(2)].PointToScreen(new Point()));
                Gui.Xdotool("sleep 0.3 mousemove " + (Dialog.X + 14) + " " + (Dialog.Y + 54) + " click 1 mousemove_relative 23 227 click 1");
                Forms(1);
                Assert.Equal(Red, RobotColours());
                Open(DefaultEns);
                Assert.Equal(Red, RobotColours());
                // What a restarted simulator reads.
                Settings Saved = new Settings();
                Assert.True(Saved.ShowIntersectionRays && Saved.ShowBoundingBoxes && Saved.RobotColor.ToArgb() == Red[1]);
            }
            finally
            {
                Ui(() =>
                {
                    // Each checked option is clicked once to turn it off. Unchecked ones are left
                    // alone.
                    foreach (ToolStripMenuItem Item in Options.OfType<ToolStripMenuItem>().Where(Item => Item.Checked))
                        Item.PerformClick();
                    Environment.LineLists.Clear();
                    Settings.Default.RobotColor = Environment.Robot.Color = Color.LightGray;
                    Settings.Default.Save();
                });
                SetPose(5, 5, 0);
                Simulator.SetRunning(false);
            }
        }

        [Fact]
        public void SpeedMultiplierOfTwoMovesTheRobotTwiceAsFar()
        {
            NumericUpDown Multiplier = Simulator.Control<NumericUpDown>("SpeedMultiplier");
            try
            {
                using (OIClient Client = Simulator.Connect())
                {
                    // Feet a second at 200 mm/s from the start pose, over 0.8 s; then back there (START).
                    Func<double> Speed = () =>
                    {
                        Client.Send(137, 0, 200, 128, 0);
                        // Timing starts once the robot moves, so start-up lag does not lower the
                        // speed.
                        WaitFor(() => Robot()[0] > 0.02);
                        Stopwatch Clock = Stopwatch.StartNew();
                        double Start = Robot()[0];
                        Thread.Sleep(800);
                        double Feet = Robot()[0] - Start;
                        Client.Send(128);
                        // The sensor read waits for an answer after START, so the next drive
                        // starts from a handled START.
                        Client.Sensor(7);
                        return Feet / Clock.Elapsed.TotalSeconds;
                    };
                    double Single = Speed();
                    Ui(() => Multiplier.Value = 2);
                    // The range allows for timing jitter in the 0.8 s samples.
                    Assert.InRange(Speed() / Single, 1.7, 2.3);
                }
            }
            finally
            {
                Ui(() => Multiplier.Value = 1);
                Simulator.SetRunning(false);
            }
        }

        private T Ui<T>(Func<T> F)
        {
            return Simulator.Ui(F);
        }

        private void Ui(Action A)
        {
            Simulator.Ui(A);
        }

        private static void WaitFor(Func<bool> Condition)
        {
            SimulatorFixture.WaitFor(Condition);
        }

        // File > Open Environment, typing the path into the dialog.
        private void Open(string Path)
        {
            ToolStripMenuItem Item = Simulator.Control<ToolStripMenuItem>("OpenEnvironmentMenuItem");
            // BeginInvoke, because the file dialog is modal.
            Window.BeginInvoke((Action)(() => Item.PerformClick()));
            Forms(2);
            // The pause lets the dialog take the keyboard before typing.
            Gui.Xdotool("sleep 0.3 type \"" + Path + "\"");
            Gui.Xdotool("key Return");
            Forms(1);
        }

        // Waits for the window and a dialog (2) or the window alone (1) to be open; gives the last one's index.
        private int Forms(int Count)
        {
            WaitFor(() => Ui(() => Application.OpenForms.Count) == Count);
            return Count - 1;
        }

        // An .ens: environment.xml (these attributes and elements), the floor image and an empty chair.x.
        private static string Ens(string Attributes, string Elements, Bitmap Floor)
        {
            string Folder = Gui.TempFolder();
            File.WriteAllText(Path.Combine(Folder, "environment.xml"), "<environment " + Attributes + " image='floor.png'>" + Elements + "</environment>");
            Floor.Save(Path.Combine(Folder, "floor.png"), System.Drawing.Imaging.ImageFormat.Png);
            File.WriteAllText(Path.Combine(Folder, "chair.x"), "");
            // This zips the folder's files without subfolders and with no filter, next to the
            // folder.
            new FastZip().CreateZip(Folder + ".ens", Folder, false, "");
            return Folder + ".ens";
        }

        // The start pose fields, then the maximums of X and Y.
        private decimal[] Pose()
        {
            return Ui(() => new[] { Window.XLocation.Value, Window.YLocation.Value, Window.Rotation.Value, Window.XLocation.Maximum, Window.YLocation.Maximum });
        }

        private void SetPose(decimal X, decimal Y, decimal Rotation)
        {
            Ui(() =>
            {
                Window.XLocation.Value = X;
                Window.YLocation.Value = Y;
                Window.Rotation.Value = Rotation;
            });
        }

        // The robot's position in the room's plane and its heading in radians.
        private double[] Robot()
        {
            return Ui(() => new double[] { Environment.Robot.Position.X, Environment.Robot.Position.Y, Environment.Robot.Rotation });
        }

        // From this start pose (START) drives on at Speed mm/s into something: packet 7 and the lights show these bumpers, for 0.3 s.
        private void Bump(OIClient Client, decimal X, decimal Y, decimal Rotation, int Bumpers, int Speed = 200)
        {
            SetPose(X, Y, Rotation);
            // Speed goes in as the low velocity byte with a high byte of 0, so it must be 0..255
            // mm/s.
            Client.Send(128, 137, 0, Speed, 128, 0);
            WaitFor(() => Client.Sensor(7) != 0);
            // Bit 1 is the left light and bit 0 the right: 2 gives "10" and 3 gives "11".
            WaitFor(() => Lit() == (Bumpers >> 1) + "" + (Bumpers & 1));
            // 15 readings 20 ms apart is the 0.3 s the bumpers must hold.
            for (int Reading = 0; Reading < 15; Reading++, Thread.Sleep(20))
                Assert.Equal(Bumpers, Client.Sensor(7));
        }

        // The bumper lights, left then right: 1 for on.
        private string Lit()
        {
            // A full red channel counts as lit.
            return string.Concat(new[] { "Left", "Right" }.Select(Side => Simulator.ShownColor(Simulator.Control<LED>(Side + "BumperLED")).R == 255 ? 1 : 0));
        }

        // Camera.cs's Movable camera at (X, Y, Z) looking along z, tilted down 45° and turned by TurnY.
        private static Matrix Movable(float X, float Y, float Z, float TurnY)
        {
            // The turn about Y is applied first, then the 45° tilt, then the view from (X, Y, Z)
            // along +z.
            return Matrix.Multiply(Matrix.Multiply(Matrix.RotationY(TurnY), Matrix.RotationX(-(float)Math.PI / 4)),
                Matrix.LookAtLH(new Vector3(X, Y, Z), new Vector3(X, Y, Z + 4), new Vector3(0, 1, 0)));
        }

        // The camera's matrices, once the view has had a moment for the mouse.
        private void Expect(Matrix View, Matrix Projection)
        {
            // This polls for up to 100 × 20 ms = 2 s for the mouse's effect, then asserts anyway.
            for (int Tries = 0; Tries < 100 && Ui(() => Cells(Camera.CameraMatrix)).Zip(Cells(View), (A, B) => Math.Abs(A - B)).Max() > 0.001; Tries++)
                Thread.Sleep(20);
            Near(Cells(View), Ui(() => Cells(Camera.CameraMatrix)));
            Near(Cells(Projection), Ui(() => Cells(Camera.ProjectionMatrix)));
        }

        private static double[] Cells(Matrix M)
        {
            return new double[] { M.M11, M.M12, M.M13, M.M14, M.M21, M.M22, M.M23, M.M24, M.M31, M.M32, M.M33, M.M34, M.M41, M.M42, M.M43, M.M44 };
        }

        private static void Near(double[] Expected, double[] Actual)
        {
            Assert.Equal(Expected.Length, Actual.Length);
            // Each cell must match within 0.001.
            for (int I = 0; I < Expected.Length; I++)
                Assert.Equal(Expected[I], Actual[I], 0.001);
        }
    }
}
