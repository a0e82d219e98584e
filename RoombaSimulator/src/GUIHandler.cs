/*
 * Connects the simulation to the main window. InitializeCrossThreadGUIHandler stores the window
 * and a delegate to its event-list method, and it must run before any other member, since every
 * one of them uses that stored window. AddToEventList and SetNetworkStatus hand their work to the
 * window's thread: AddToEventList waits for it, while SetNetworkStatus queues it. The other
 * members read or write the window's controls and flags directly on the calling thread.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Windows.Forms;

namespace Roomba_Simulator
{
    static class GUIHandler
    {
        #region GUI Communication

        private static MainWindow GUIWindow;

        public static bool Closing { get; set; }

        private delegate void AddItemDelegate(Object item);
        private static AddItemDelegate AddItem;

        public static void InitializeCrossThreadGUIHandler(MainWindow GUIWindow)
        {
            GUIHandler.GUIWindow = GUIWindow;
            GUIHandler.AddItem = new AddItemDelegate(GUIWindow.AddItemToEventList);
        }

        public static void AddToEventList(object item)
        {
            // Invoke blocks until the window thread has added the item. Any exception it raises is
            // swallowed, so the caller carries on.
            if (GUIWindow.Disposing == false)
            {
                try
                {
                    GUIWindow.Invoke(GUIHandler.AddItem, item);
                }
                catch
                {
                    // trap exception indicating exit of application
                }
            }
        }

        public static Vector2 GetDefaultRobotPosition()
        {
            // The controls hold decimals, and the casts narrow them to float for the simulation's
            // vectors.
            return new Vector2((float)GUIWindow.XLocation.Value, (float)GUIWindow.YLocation.Value);
        }

        public static float GetDefaultRobotRotation()
        {
            return (float)GUIWindow.Rotation.Value;
        }

        public static void SetDefaultRobotStartingOrientation(float X, float Y, float Rotation)
        {
            GUIWindow.XLocation.Value = (decimal)X;
            GUIWindow.YLocation.Value = (decimal)Y;
            GUIWindow.Rotation.Value = (decimal)Rotation;
        }

        public static void SetDefaultRobotStartingPositionMaximums(float XMax, float YMax)
        {
            GUIWindow.XLocation.Maximum = (decimal)XMax;
            GUIWindow.YLocation.Maximum = (decimal)YMax;
        }

        public static void SetWindowTitle(string Title)
        {
            GUIWindow.Text = "iRobot Create Simulator";

            // An empty title leaves only the base caption; otherwise the title is appended after a
            // dash.
            if (Title.Length > 0)
            {
                GUIWindow.Text += " - " + Title;
            }
        }

        public static void SetLEDs(Color Power, Color Play, Color Advance)
        {
            GUIWindow.PowerLED.SetLEDColor(Power);
            GUIWindow.PlayLED.SetLEDColor(Play);
            GUIWindow.AdvanceLED.SetLEDColor(Advance);

        }
        public static void TriggerLeftBumper()
        {
            GUIWindow.LeftBumperTriggered = true;
        }

        public static void TriggerRightBumper()
        {
            GUIWindow.RightBumperTriggered = true;
        }

        /// <summary>
        /// Returns all buttons 
        /// 0 - Play
        /// 1 - Advance
        /// </summary>
        public static bool[] GetButtons()
        {
            // A new array is built on each call, so callers get a snapshot of the two flags at
            // that moment.
            bool[] buttons = new bool[2];
            buttons[0] = GUIWindow.PlayButtonPushed;
            buttons[1] = GUIWindow.AdvanceButtonPushed;

            return buttons;
        }

        public static void SetSimulationStatus(string Status)
        {
            GUIWindow.SimulationStatusLabel.Text = "Simulation: " + Status;
        }

        public static void SetNetworkStatus(string Status)
        {
            // The network threads report here too: the label is only changed on the window's thread.
            if (GUIWindow.InvokeRequired)
            {
                try
                {
                    // Queues this same method again with the same status. When it runs on the
                    // window thread, InvokeRequired is false and the else branch sets the label.
                    // BeginInvoke returns at once without waiting.
                    GUIWindow.BeginInvoke(new Action<string>(SetNetworkStatus), Status);
                }
                catch
                {
                    // trap exception indicating exit of application
                }
            }
            else
                GUIWindow.NetworkStatusLabel.Text = "Network: " + Status;
        }
        #endregion
    }
}
