using System;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Roomba_Simulator;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The simulator started as its Program starts it, on a thread of its own, shared by the simulator tests.
    /// </summary>
    public class SimulatorFixture : IDisposable
    {
        public readonly MainWindow Window;
        private readonly Thread WindowThread;

        // What the window showed once it had started.
        public readonly string StartTitle;
        public readonly decimal[] StartPose;

        public SimulatorFixture()
        {
            // As Program.Main does, but without ending the process when the window closes.
            WindowThread = new Thread(() =>
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainWindow());
            });
            // Windows Forms needs a single-threaded apartment for its window thread.
            WindowThread.SetApartmentState(ApartmentState.STA);
            WindowThread.Start();
            // Invoke needs the window handle, so the test waits until the handle exists.
            WaitFor(() => Application.OpenForms.OfType<MainWindow>().Any(Form => Form.IsHandleCreated));
            Window = Application.OpenForms.OfType<MainWindow>().First();
            // Listening is the last thing the start sets going.
            WaitFor(() => Window.NetworkStatusLabel.Text == "Network: Listening for connections...");
            StartTitle = Ui(() => Window.Text);
            StartPose = Ui(() => new[] { Window.XLocation.Value, Window.YLocation.Value, Window.Rotation.Value });
        }

        /// <summary>
        /// Runs F on the window's thread (after the window has finished starting) and returns its result.
        /// </summary>
        public T Ui<T>(Func<T> F)
        {
            // Controls may be touched only on the thread that created them. Invoke runs F there
            // and waits for it.
            return (T)Window.Invoke(F);
        }

        public void Ui(Action A)
        {
            Window.Invoke(A);
        }

        /// <summary>
        /// One of the window's own controls, by its field name.
        /// </summary>
        public T Control<T>(string Name)
        {
            // Designer fields are private instance fields. A wrong name makes GetField return
            // null, and the call then throws.
            return (T)typeof(MainWindow).GetField(Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Window);
        }

        /// <summary>
        /// Clicks Start / Stop until the simulation is running (or stopped).
        /// </summary>
        public void SetRunning(bool Running)
        {
            Button StartStop = Control<Button>("StartStopButton");
            Ui(() =>
            {
                // The button reads Stop while running, so it is clicked only when the state has to
                // change. A second call therefore does not toggle it back.
                if ((StartStop.Text == "Stop") != Running)
                    StartStop.PerformClick();
            });
        }

        /// <summary>
        /// With the simulation running, a new client that has sent START: the robot stands still at its start pose.
        /// </summary>
        public OIClient Connect()
        {
            SetRunning(true);
            OIClient Client = new OIClient();
            // START
            Client.Send(128);
            return Client;
        }

        /// <summary>
        /// The colour a control shows in its middle, e.g. an LED's.
        /// </summary>
        public Color ShownColor(Control Shown)
        {
            return Ui(() =>
            {
                using (Bitmap Picture = new Bitmap(Shown.Width, Shown.Height))
                {
                    Shown.DrawToBitmap(Picture, new Rectangle(0, 0, Shown.Width, Shown.Height));
                    // Samples the middle pixel, away from any border.
                    return Picture.GetPixel(Shown.Width / 2, Shown.Height / 2);
                }
            });
        }

        public string LastEvent()
        {
            ListBox Events = Control<ListBox>("EventList");
            return Ui(() => Events.Items[Events.Items.Count - 1].ToString());
        }

        public static void WaitFor(Func<bool> Condition, int Milliseconds = 20000)
        {
            DateTime End = DateTime.Now.AddMilliseconds(Milliseconds);
            while (!Condition())
            {
                // The condition is checked before the deadline, so one already true never fails.
                Assert.True(DateTime.Now < End, "timed out");
                // Polls every 20 ms.
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // Closing the form ends Application.Run, so the window thread can finish. Join waits
            // for it at most 20 s.
            Ui(() => Window.Close());
            WindowThread.Join(20000);
            // The listener still waits for a client: one that comes and goes lets its thread end before the process does.
            new OIClient().Dispose();
        }
    }

    [CollectionDefinition("Simulator")]
    public class SimulatorCollection : ICollectionFixture<SimulatorFixture>
    {
    }

    /// <summary>
    /// A client speaking the Create's Open Interface to the simulator on 127.0.0.1:65000, as PyCreate does.
    /// </summary>
    public class OIClient : IDisposable
    {
        private TcpClient Client;
        private readonly NetworkStream Stream;

        public OIClient()
        {
            // The simulator listens again shortly after the previous client has gone.
            SimulatorFixture.WaitFor(() =>
            {
                try
                {
                    // Retries until the listener accepts, for up to 20 s.
                    Client = new TcpClient("127.0.0.1", 65000);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
            Stream = Client.GetStream();
            // A missing answer throws after 10 s instead of hanging the test.
            Stream.ReadTimeout = 10000;
        }

        public void Send(params int[] Bytes)
        {
            // Only the low 8 bits are kept: 0xFF stays 255, and 256 would become 0.
            Stream.Write(Bytes.Select(B => (byte)B).ToArray(), 0, Bytes.Length);
        }

        public byte[] Read(int Count)
        {
            byte[] Data = new byte[Count];
            for (int Done = 0; Done < Count; )
            {
                // Read may return fewer bytes than asked for, so the loop keeps reading until
                // Count bytes have arrived.
                int Got = Stream.Read(Data, Done, Count - Done);
                Assert.True(Got > 0, "the simulator closed the connection");
                Done += Got;
            }
            return Data;
        }

        /// <summary>
        /// Reads a sensor packet of Size bytes: one unsigned byte, or two bytes signed, high byte first.
        /// </summary>
        public int Sensor(int Packet, int Size = 1)
        {
            Send(142, Packet);
            byte[] Data = Read(Size);
            // For example, bytes 0xFF 0xFB give (short)0xFFFB = -5. One byte reads as 0 to 255.
            return Size == 1 ? Data[0] : (short)(Data[0] << 8 | Data[1]);
        }

        public void Dispose()
        {
            Client.Close();
        }
    }
}
