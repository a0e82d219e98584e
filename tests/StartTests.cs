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

    public class CylinderTests
    {
        [Fact]
        public void PaintsAFilledEllipseInItsColour()
        {
            using (Form Host = new Form())
            {
                Cylinder Shape = new Cylinder();
                Shape.SetBounds(0, 0, 40, 20);
                Host.Controls.Add(Shape);
                Shape.SetCylinderColor(Color.Blue);
                using (Bitmap Picture = new Bitmap(40, 20))
                {
                    Shape.DrawToBitmap(Picture, new Rectangle(0, 0, 40, 20));
                    Assert.Equal(Color.Blue.ToArgb(), Picture.GetPixel(20, 10).ToArgb());
                    Assert.NotEqual(Color.Blue.ToArgb(), Picture.GetPixel(1, 1).ToArgb());
                }
            }
        }
    }
}
