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
            Assert.Equal("iRobot Create Simulator - Empty Room", Simulator.StartTitle);
            Assert.Equal(new decimal[] { 5, 5, 0 }, Simulator.StartPose);
            using (new OIClient())
            {
                SimulatorFixture.WaitFor(() => Simulator.Ui(() => Simulator.Window.NetworkStatusLabel.Text) == "Network: Connection established.");
            }
            Simulator.SetRunning(true);
            Assert.Equal("Simulation: Running", Simulator.Ui(() => Simulator.Window.SimulationStatusLabel.Text));
            Simulator.SetRunning(false);
            Assert.Equal("Simulation: Stopped", Simulator.Ui(() => Simulator.Window.SimulationStatusLabel.Text));
        }
    }

    /// <summary>
    /// Drawn on the simulator window's thread: Mono's Windows Forms wants the one thread for all its windows.
    /// </summary>
    [Collection("Simulator")]
    public class CylinderTests
    {
        private readonly SimulatorFixture Simulator;

        public CylinderTests(SimulatorFixture Simulator)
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
                    return new[] { Picture.GetPixel(20, 10).ToArgb(), Picture.GetPixel(1, 1).ToArgb() };
                }
            });
            Assert.Equal(new[] { Color.Blue.ToArgb(), 0 }, Pixels);
        }
    }
}
