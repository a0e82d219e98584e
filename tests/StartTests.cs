/*
 * Checks what the shared simulator showed at start and its status labels, then paints the
 * simulator's round controls into bitmaps and reads single pixels. Every control is built and
 * drawn inside Simulator.Ui, on the window's thread.
 */
using System.Drawing;
using System.Windows.Forms;
using Roomba_Simulator;
using Xunit;

namespace Tests
{
    [Collection("Simulator")]
    public class StartTests
    {
        private readonly SimulatorFixture Simulator;

        public StartTests(SimulatorFixture Simulator)
        {
            this.Simulator = Simulator;
        }

        [Fact]
        public void StartsWithTheShippedEnvironmentAndTakesAClient()
        {
            // Captured by the fixture just after the window began listening, before any test could
            // open another environment or move the pose.
            Assert.Equal("iRobot Create Simulator - Empty Room", Simulator.StartTitle);
            Assert.Equal(new decimal[] { 5, 5, 0 }, Simulator.StartPose);
            // A bare connection without START is enough for the network label to change; disposing
            // it closes the socket again.
            using (new OIClient())
            {
                SimulatorFixture.WaitFor(() => Simulator.Ui(() => Simulator.Window.NetworkStatusLabel.Text) == "Network: Connection established.");
            }
            // SetRunning clicks Start / Stop only when the button's text disagrees, so these two
            // calls toggle the status label both ways.
            Simulator.SetRunning(true);
            Assert.Equal("Simulation: Running", Simulator.Ui(() => Simulator.Window.SimulationStatusLabel.Text));
            Simulator.SetRunning(false);
            Assert.Equal("Simulation: Stopped", Simulator.Ui(() => Simulator.Window.SimulationStatusLabel.Text));
        }
    }

    /// <summary>
    /// The round panels (Cylinder, LED), drawn on the simulator window's thread: Mono's Windows Forms wants the one thread for all its windows.
    /// </summary>
    [Collection("Simulator")]
    public class RoundPanelTests
    {
        private readonly SimulatorFixture Simulator;

        public RoundPanelTests(SimulatorFixture Simulator)
        {
            this.Simulator = Simulator;
        }

        [Fact]
        public void PaintsAFilledEllipseInItsColour()
        {
            // The middle is filled, a corner outside the ellipse is not painted.
            int[] Pixels = Simulator.Ui(() =>
            {
                using (Form Host = new Form())
                using (Bitmap Picture = new Bitmap(40, 20))
                {
                    Cylinder Shape = new Cylinder();
                    Shape.SetBounds(0, 0, 40, 20);
                    Host.Controls.Add(Shape);
                    Shape.SetCylinderColor(Color.Blue);
                    Shape.DrawToBitmap(Picture, new Rectangle(0, 0, 40, 20));
                    // Pixel (20, 10) is the centre of the ellipse in the 40 by 20 box; (1, 1) is a
                    // corner outside it.
                    return new[] { Picture.GetPixel(20, 10).ToArgb(), Picture.GetPixel(1, 1).ToArgb() };
                }
            });
            // 0 is the ARGB of a fully transparent pixel, what a new Bitmap holds where nothing
            // was painted.
            Assert.Equal(new[] { Color.Blue.ToArgb(), 0 }, Pixels);
        }

        [Fact]
        public void LedRepaintsItsWholeEllipseWhenPartOfItIsInvalidated()
        {
            // Only the upper left quarter to repaint: the middle, inside the LED's ellipse, is painted all the same.
            int Middle = Simulator.Ui(() =>
            {
                using (LED Light = new LED())
                using (Bitmap Picture = new Bitmap(40, 20))
                using (System.Drawing.Graphics Painter = System.Drawing.Graphics.FromImage(Picture))
                {
                    Light.SetBounds(0, 0, 40, 20);
                    Light.SetLEDColor(Color.Lime);
                    // OnPaint is protected, so it is called through reflection with a
                    // PaintEventArgs whose clip rectangle covers only (0, 0) to (20, 10); the
                    // Graphics itself is not clipped, so the middle pixel shows whether the LED
                    // draws beyond the rectangle it was asked to repaint.
                    typeof(LED).GetMethod("OnPaint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(Light, new object[] { new PaintEventArgs(Painter, new Rectangle(0, 0, 20, 10)) });
                    return Picture.GetPixel(20, 10).ToArgb();
                }
            });
            // Lime at (20, 10), outside that rectangle, means the whole ellipse was drawn.
            Assert.Equal(Color.Lime.ToArgb(), Middle);
        }
    }
}
