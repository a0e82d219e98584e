/*
 * Speaks the Create's Open Interface to the simulator over TCP and checks its answers, its window
 * and its event list. Each test takes an OIClient from the shared fixture (through Connect, except
 * the hang-up and PyCreate tests), writes command bytes with Send and reads packets, mostly
 * through Sensor, which sends 142 and the packet number and decodes one or two bytes. Most tests
 * that drive the robot stop it before closing, as the robot is shared with every class in the
 * Simulator collection.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;
using Simulated = Roomba_Simulator.Environment;

namespace Tests
{
    /// <summary>
    /// The Create's Open Interface, sent over TCP to the running simulator as PyCreate sends it.
    /// </summary>
    [Collection("Simulator")]
    public class OpenInterfaceTests
    {
        /// <summary>
        /// One fixture instance is injected into every class in the Simulator collection, so state
        /// one test leaves is seen by the next.
        /// </summary>
        private readonly SimulatorFixture Simulator;

        public OpenInterfaceTests(SimulatorFixture Simulator)
        {
            this.Simulator = Simulator;
        }

        private static int[] Word(int Value)
        {
            // High byte first, as the drive commands take their 16-bit fields: 500 gives {1, 244},
            // -500 gives {254, 12}, 32768 gives {128, 0}.
            return new[] { Value >> 8 & 0xFF, Value & 0xFF };
        }

        /// <summary>
        /// Wheel speeds read back through packets 41 (right) and 42 (left) as one tenth of the mm/s
        /// value, e.g. 200 mm/s reads 20.
        /// </summary>
        [Theory]
        [InlineData(200, 32768, 20, 20)]   // straight
        [InlineData(200, 32767, 20, 20)]   // straight
        [InlineData(100, 500, 12, 7)]      // an arc to the left: the right wheel runs faster
        [InlineData(100, -500, 7, 12)]     // an arc to the right
        [InlineData(100, 1, -10, 10)]      // spin clockwise
        [InlineData(100, -1, 10, -10)]     // spin counter-clockwise
        [InlineData(0, 500, 0, 0)]         // stop
        public void DriveSetsTheWheelSpeeds(int Velocity, int Radius, int Right, int Left)
        {
            using (OIClient Create = Simulator.Connect())
            {
                // Drives straight at 100 mm/s first, before this case's own drive command.
                Create.Send(137, 0, 100, 0x80, 0);
                Create.Send(137, Word(Velocity)[0], Word(Velocity)[1], Word(Radius)[0], Word(Radius)[1]);
                Assert.Equal(Right, Create.Sensor(41, 2));
                Assert.Equal(Left, Create.Sensor(42, 2));
                // Stops the robot so the next test does not start with it moving.
                Create.Send(137, 0, 0, 0, 0);
            }
        }

        [Fact]
        public void DriveDirectSetsTheRightThenTheLeftWheel()
        {
            using (OIClient Create = Simulator.Connect())
            {
                // Right wheel 100 mm/s (0, 100), then left -50 (0xFF, 0xCE); they read back as 10
                // and -5.
                Create.Send(145, 0, 100, 0xFF, 0xCE);
                Assert.Equal(10, Create.Sensor(41, 2));
                Assert.Equal(-5, Create.Sensor(42, 2));
                Assert.Equal(2, Create.Sensor(39, 2));
                Create.Send(145, 0, 0, 0, 0);
            }
        }

        [Fact]
        public void DistanceAndAngleCountUntilTheyAreRead()
        {
            using (OIClient Create = Simulator.Connect())
            {
                // Reading packet 19 first resets its count, so only the drive below is counted.
                Create.Sensor(19, 2);
                Create.Send(137, 0, 200, 0x80, 0);
                Thread.Sleep(1000);
                Create.Send(137, 0, 0, 0x80, 0);
                // One second at 200 mm/s is about 200 mm; the range allows for the timing of Sleep
                // and the commands. The read after it gives 0 because each read resets the count.
                Assert.InRange(Create.Sensor(19, 2), 170, 240);
                Assert.Equal(0, Create.Sensor(19, 2));
                // An arc of radius 200 mm to the left at 200 mm/s turns about 57 degrees a second.
                Create.Sensor(20, 2);
                // Radius (0, 200) is 200 mm, an arc to the left.
                Create.Send(137, 0, 200, 0, 200);
                Thread.Sleep(1000);
                Create.Send(137, 0, 0, 0x80, 0);
                Assert.InRange(Create.Sensor(20, 2), 45, 70);
                Assert.Equal(0, Create.Sensor(20, 2));
            }
        }

        [Fact]
        public void QueryListAnswersThePacketsInOrder()
        {
            using (OIClient Create = Simulator.Connect())
            {
                Create.Send(131);
                Create.Send(145, 0, 100, 0xFF, 0xCE);
                // Query list (149) of three packets: 35 (one byte), then 42 and 41 (two bytes
                // each), answered back to back in that order.
                Create.Send(149, 3, 35, 42, 41);
                // 2 for packet 35 after 131; 0xFF 0xFB is -5 for the left wheel; 0, 10 is 10 for
                // the right.
                Assert.Equal(new byte[] { 2, 0xFF, 0xFB, 0, 10 }, Create.Read(5));
                Create.Send(145, 0, 0, 0, 0);
            }
        }

        [Fact]
        public void UnimplementedPacketsAnswerZeroes()
        {
            using (OIClient Create = Simulator.Connect())
            {
                // Packet 22 is two bytes long; both come back as 0.
                Create.Send(142, 22);
                Assert.Equal(new byte[2], Create.Read(2));
                // A group of packets (1: packets 7 to 16) answers as many zeroes; the commands after it are still answered.
                Create.Send(142, 1);
                Assert.Equal(new byte[10], Create.Read(10));
                Assert.Equal(0, Create.Sensor(8));
                // Reading packet 8 logs "SENSORS WALL" as the last event, and the not-implemented
                // message is in the list too.
                SimulatorFixture.WaitFor(() => Simulator.LastEvent() == "SENSORS WALL");
                ListBoxContains("WALL sensor is not implemented.");
            }
        }

        private void ListBoxContains(string Event)
        {
            // The event list is a private field of MainWindow, fetched through reflection; its
            // items are read on the window's thread.
            System.Windows.Forms.ListBox Events = Simulator.Control<System.Windows.Forms.ListBox>("EventList");
            Assert.True(Simulator.Ui(() => Events.Items.Contains(Event)), Event);
        }

        [Fact]
        public void LedsLightTheWindowsLeds()
        {
            using (OIClient Create = Simulator.Connect())
            {
                // LED bits 10, power colour 255, intensity 128: the event shows Play and Advance
                // on, and the power LED shows red at half brightness, (128, 0, 0).
                Create.Send(139, 10, 255, 128);
                SimulatorFixture.WaitFor(() => Simulator.LastEvent().StartsWith("LEDS"));
                Assert.Equal("LEDS Play: On Advance: On Power color: 255 Power intensity: 128", Simulator.LastEvent());
                Assert.Equal(Color.FromArgb(128, 0, 0).ToArgb(), Simulator.ShownColor(Simulator.Window.PowerLED).ToArgb());
                Assert.Equal(Color.FromArgb(0, 250, 0).ToArgb(), Simulator.ShownColor(Simulator.Window.PlayLED).ToArgb());
                // Colour 0 at full intensity shows pure green; an LED that is off shows dark
                // green.
                Create.Send(139, 0, 0, 255);
                SimulatorFixture.WaitFor(() => Simulator.LastEvent().Contains("Play: Off Advance: Off"));
                Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), Simulator.ShownColor(Simulator.Window.PowerLED).ToArgb());
                Assert.Equal(Color.DarkGreen.ToArgb(), Simulator.ShownColor(Simulator.Window.AdvanceLED).ToArgb());
            }
        }

        [Fact]
        public void SongsAreStoredAndPlayed()
        {
            TextWriter Output = Console.Out;
            StringWriter Midi = new StringWriter();
            // The MIDI device prints each message to standard output; the synchronized wrapper
            // serialises writes that come from other threads while the test captures them.
            Console.SetOut(TextWriter.Synchronized(Midi));
            try
            {
                using (OIClient Create = Simulator.Connect())
                {
                    // Song 3 of two notes, 72 and 74, 16 units each; the event list shows them as
                    // C6 and D6 of 250 ms.
                    Create.Send(140, 3, 2, 72, 16, 74, 16);
                    Create.Send(141, 3);
                    // Packet 37 reads 1 while the song plays and packet 36 gives its number; the
                    // test then waits for 37 to drop to 0.
                    Assert.Equal(1, Create.Sensor(37));
                    Assert.Equal(3, Create.Sensor(36));
                    SimulatorFixture.WaitFor(() => Create.Sensor(37) == 0);
                    ListBoxContains("SONG 3 C6 250ms D6 250ms");
                }
            }
            finally
            {
                // Restored even when an assertion fails, so later output is not left in the
                // StringWriter.
                Console.SetOut(Output);
            }
            // Checked once the song has ended: note 72 started at velocity 127 and note 74 was
            // released.
            Assert.Contains("MIDI NoteOn 0 72 127", Midi.ToString());
            Assert.Contains("MIDI NoteOff 0 74 0", Midi.ToString());
        }

        [Fact]
        public void WaitsHoldBackTheCommandsAfterThem()
        {
            using (OIClient Create = Simulator.Connect())
            {
                Stopwatch Clock = Stopwatch.StartNew();
                // Wait time 10 holds back the sensor query after it, which answers only after
                // about a second.
                Create.Send(155, 10);
                Create.Sensor(35);
                Assert.InRange(Clock.ElapsedMilliseconds, 900, 3000);

                Create.Sensor(19, 2);
                Create.Send(137, 0, 200, 0x80, 0);
                // Wait distance 100 mm: the stop after it runs only once the robot has covered
                // that, so the distance read lies just above 100.
                Create.Send(156, 0, 100);
                Create.Send(137, 0, 0, 0x80, 0);
                Assert.InRange(Create.Sensor(19, 2), 100, 130);

                Create.Sensor(20, 2);
                // Radius 0xFFFF is -1, a spin in place; the wait for 45 degrees then lets the stop
                // through.
                Create.Send(137, 0, 100, 0xFF, 0xFF);
                Create.Send(157, 0, 45);
                Create.Send(137, 0, 0, 0x80, 0);
                Assert.InRange(Create.Sensor(20, 2), 45, 55);
            }
        }

        [Fact]
        public void StartSafeFullAndCommandsNotImplemented()
        {
            using (OIClient Create = Simulator.Connect())
            {
                Create.Send(137, 0, 200, 0x80, 0);
                Thread.Sleep(300);
                // START stops the robot and puts it back at its start pose, checked below through
                // X and the right wheel speed.
                Create.Send(128);
                Create.Send(131);
                // Packet 35 reads 2 after 131 and 3 after 132.
                Assert.Equal(2, Create.Sensor(35));
                Assert.Equal(0, Simulator.Ui(() => Simulated.Robot.Position.X), 3);
                Assert.Equal(0, Simulator.Ui(() => Simulated.Robot.RightWheelSpeed));
                Create.Send(132);
                Assert.Equal(3, Create.Sensor(35));
                // Two opcodes in one write; each is logged as not implemented, 133 as POWER and
                // 134 as SPOT.
                Create.Send(133, 134);
                SimulatorFixture.WaitFor(() => Simulator.LastEvent() == " - Command Not Implemented - SPOT");
                ListBoxContains(" - Command Not Implemented - POWER");
            }
        }

        [Fact]
        public void ButtonsHeldDownInTheWindowAreRead()
        {
            using (OIClient Create = Simulator.Connect())
            {
                // The window takes a moment to see the mouse.
                Gui.Xdotool("search --sync --onlyvisible --name \"^Play$\" mousemove --window %1 5 5 mousedown 1");
                // Packet 18 reads 1 while Play is held down and 4 while Advance is; after the
                // release it reads 0.
                SimulatorFixture.WaitFor(() => Create.Sensor(18) == 1, 5000);
                Gui.Xdotool("mouseup 1 search --sync --onlyvisible --name \"^Advance$\" mousemove --window %1 5 5 mousedown 1");
                SimulatorFixture.WaitFor(() => Create.Sensor(18) == 4, 5000);
                Gui.Xdotool("mouseup 1");
                SimulatorFixture.WaitFor(() => Create.Sensor(18) == 0, 5000);
            }
        }

        [Fact]
        public void AClientHangingUpStopsTheRobotAndANewOneCanConnect()
        {
            using (OIClient Create = Simulator.Connect())
            {
                Create.Send(145, 0, 100, 0, 100);
                Assert.Equal(10, Create.Sensor(41, 2));
            }
            // Hanging up alone brings the right wheel to 0, without any stop command.
            SimulatorFixture.WaitFor(() => Simulator.Ui(() => Simulated.Robot.RightWheelSpeed) == 0);
            // A new client without START: the simulator accepts it once the previous one has gone,
            // and the wheel still reads 0.
            using (OIClient Create = new OIClient())
            {
                Assert.Equal(0, Create.Sensor(41, 2));
            }
        }

        [Fact]
        public void PyCreateDrivesTheSimulator()
        {
            // Connect is not used here, so the simulation is started directly; the script opens
            // its own connection.
            Simulator.SetRunning(true);
            string Script = "import create\n" +
                "robot = create.Create()\n" +
                "robot.start()\n" +
                "robot.full()\n" +
                "robot.sensor(19)\n" +
                "robot.drive(200, 32768)\n" +
                "robot.waitTime(5)\n" +
                "robot.drive(0, 32768)\n" +
                "print(robot.sensor(35), robot.sensor(19))\n" +
                "robot.close()\n";
            string ScriptFile = Path.Combine(Gui.TempFolder(), "drive.py");
            File.WriteAllText(ScriptFile, Script);
            ProcessStartInfo Info = new ProcessStartInfo("python3", ScriptFile) { UseShellExecute = false, RedirectStandardOutput = true };
            // Lets Python import the create.py that the installer ships, four levels above the
            // test binaries.
            Info.EnvironmentVariables["PYTHONPATH"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "EclipsePluginInstaller", "src");
            using (Process Python = Process.Start(Info))
            {
                // ReadToEnd comes before WaitForExit so a full output pipe cannot block the script
                // while the test waits; Split() breaks on whitespace, leaving the two printed
                // numbers first.
                string[] Answers = Python.StandardOutput.ReadToEnd().Split();
                Assert.True(Python.WaitForExit(20000));
                Assert.Equal("3", Answers[0]);
                // Answers[0] is packet 35 after full(), 3; Answers[1] is the distance counted
                // since the first sensor(19).
                Assert.InRange(int.Parse(Answers[1]), 80, 130);
            }
        }
    }
}
