using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sanford.Multimedia.Midi;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Timers;
using System.IO.Ports;
using ICSharpCode.SharpZipLib.Zip;
using System.ComponentModel;
using System.Threading;
using System.Drawing;

namespace Roomba_Simulator
{
    /// <summary>
    /// This class is a handler for the servo-robot serial interface. 
    /// </summary>
    static class Create
    {
        /// <summary>
        /// Each value is the opcode byte on the wire, and received bytes are cast straight to this
        /// type. Members count up from the last explicit value, so 146 has no name and STREAM is
        /// 148.
        /// </summary>
        private enum OpCode : int
        {
            /* These opcodes define the Create serial interface.  The format for specifying bytes
             * is decimal (hex) where decimal is what the Create actually receives, and (hex) is for clarity.
            */
            /* Mode comands */
            START = 128,            //	(128) none the start opcode starts the OI.  You must send the start opcode before you send any other opcode
            BAUD,                   //  (129) 9600 Set the baud rate.  (Optional - default is 57600, rate takes effect after next run or power reset.
            CONTROL,                //	(130) none	This opcode gives you complete control over the robot, it puts the robot into SAFE mode so that you are in control but the robot still protects against the cliff sensors and when driving off its charger.  You must send this opcode before sending and Drive commands.
            SAFE,                   //	(131) none	This opcode chages the mode into SAFE mode. 
            FULL,                   //	(132) none	This turns ALL behavior safety on and puts Create into FULL mode (giving you complete control over the robot).  This low-level control will turn off Create’s cliff sensing and other safety features, so monitoring all of its safety features is up to you.
            POWER,                  //	(133) none	This puts the Create to sleep as if the "clean" button had been pressed.
            SPOT,                   //	(134) none	This puts the Create into Spot Cover mode.
            COVER,                  //	(135) none	This puts the Create into Cover mode.
            DEMO,                   //	(136) 1	After the DEMO command has been sent, send 0 for Clean (or turn off), 1 - 9 to Demo a behavior.  Create plays a song and runs dances.  This mimics running the demo from the beginning of time (the toggle method).
            /* Motion Commands */
            DRIVE,                  //  (137) 4 bytes
            LOW_SIDE_DRIVERS,       //	(138) 1 byte
            /* I/O Commands */
            LEDS,                   //	(139) 3 bytes
            SONG,                   //	(140) 2 byte count followed by count notes (between 1 and 16).  Each note consists of two bytes, the first is the note number (between 31 and 127) (note 69 is a standard A/440Hz) second byte is the duration of the note (in 1/64ths of a second).  Songs are limited to 4 seconds (it is unclear what happens if all 4 seconds are used, but songs are probably limited to 4 seconds.  A pair of notes of 2 and 3 seconds totals 5 - I was able to program this song, and is not sure if the 5 second song should fail).
            PLAY,                   //	(141) 1	This opcode plays an internal roomba song (use SONG to create internal songs).
            SENSORS,                //	(142) 1	This opcode sends the Create a packet ID for the packet you wish to read from the create.  This opcode is limited to only 1 sensor packet.
            COVER_AND_DOCK,         //	(143) This opcode is a shortcut to the Seek Dock behavior.  It is safe to call when the Create is in SAFE or FULL mode.
            PWM_LOW_SIDE_DRIVERS,   //	(144) 3 bytes
            DRIVE_DIRECT,           //	(145) 4 bytes
            DIGITAL_OUTPUTS = 147,  //  (147) 1 byte
            STREAM,                 //  (148) variable length bytes
            QUERY_LIST,             //	(149) variable length bytes
            /* These commands don't have Create documentation. */
            PAUSE_RESUME_STREAM,    // (150)
            SEND_IR,                // (151)
            DEFINE_SCRIPT,          // (152)
            RUN_SCRIPT,             // (153)
            SHOW_SCRIPT,            // (154)
            WAIT_TIME,              // (155)
            WAIT_DIST,              // (156)
            WAIT_ANGLE,             // (157)
            WAIT_EVENT,             // (158)
        };
        /// <summary>
        /// One framed packet: the opcode and the parameter bytes that followed it, without the
        /// opcode byte itself.
        /// </summary>
        private class Command
        {
            public OpCode Opcode;
            public byte[] Parameters;
            public Command(OpCode opcode, byte[] parameters)
            {
                Opcode = opcode;
                Parameters = parameters;
            }
            public override string ToString()
            {
                return Opcode.ToString();
            }
        }
        /// <summary>
        /// Filled by Network_NewData and drained by the worker thread. Every change happens under a
        /// lock on this queue.
        /// </summary>
        static private Queue<Command> InstructionQueue;
        static private Dictionary<OpCode, byte> OpcodeParams;
        static private Dictionary<Sensors, byte> SensorDataBytes;
        static private BackgroundWorker Worker;
        /// <summary>
        /// These packets carry a count byte, so their length is the minimum from OpcodeParams plus
        /// what that count adds.
        /// </summary>
        static private OpCode[] VariableLength = new OpCode[] { 
            OpCode.SONG, OpCode.STREAM, OpCode.DEFINE_SCRIPT, OpCode.QUERY_LIST };
        /// <summary>
        /// Must run once before data arrives, since framing and interpretation both read the
        /// dictionaries.
        /// </summary>
        public static void InitializeCreate()
        {
            InitializeDictionaries();
            Networking.NewData += Network_NewData;
            InstructionQueue = new Queue<Command>(25);
            /* Start the worker thread that handles command interpretation.  This is to prevent the */
            /* GUI from having to wait for a command, which is what began to happen if the simulation */
            /* was running poorly. */
            Worker = new BackgroundWorker();
            Worker.DoWork += Worker_DoWork;
            Worker.WorkerSupportsCancellation = true;
            Worker.RunWorkerAsync();
        }
        /// <summary>
        /// CancelAsync only sets a flag. Clearing the queue and any wait afterwards lets the
        /// worker's inner loop end so the flag is seen.
        /// </summary>
        static public void Close()
        {
            /* This kills the worker thread - called on exit. */
            if(Worker.IsBusy)
                Worker.CancelAsync();
            ClearPendingCommands();
        }
        /// <summary>
        /// Dropping the wait as well lets commands received afterwards run at once instead of
        /// behind a stale wait.
        /// </summary>
        static public void ClearPendingCommands()
        {
            lock (InstructionQueue)
                InstructionQueue.Clear();
            CurrentWaitCondition = null;
        }
        /// <summary>
        /// Runs commands one at a time in arrival order. While a wait condition keeps waiting, the
        /// queue is held and polled every millisecond.
        /// </summary>
        static private void Worker_DoWork(Object sender, DoWorkEventArgs e)
        {
            while (!Worker.CancellationPending)
            {
                // Count is read without the lock here, which is why it is checked again under the
                // lock before dequeuing.
                while (InstructionQueue.Count > 0)
                {
                    /* Pause execution if the robot is waiting for something. */ 
                    WaitCondition Wait = CurrentWaitCondition; //ClearPendingCommands may drop it meanwhile
                    if (Wait != null)
                    {
                        if (Wait.KeepWaiting()) //Just incase the wait has finished.
                        {
                            Thread.Sleep(1);
                            continue;
                        }
                        else
                            CurrentWaitCondition = null;
                    }
                    Command Next;
                    lock (InstructionQueue)
                    {
                        if (InstructionQueue.Count == 0) //cleared meanwhile
                            continue;
                        Next = InstructionQueue.Dequeue();
                    }
                    InterpretCommand(Next);
                }
                Thread.Sleep(1);
            }
        }

        static private WaitCondition CurrentWaitCondition = null;
        /// <summary>
        /// Frames packets from Networking.ReceivedBytes. A packet is the opcode byte plus Length
        /// parameter bytes. If fewer have arrived, nothing is consumed and the next call tries
        /// again. DRIVE, for example, needs 5 bytes: 137 and four parameters.
        /// </summary>
        static private void Network_NewData()
        {
            /* Here we will calculate if a full serial packet has been received. */
            OpCode Opcode = (OpCode)Networking.ReceivedBytes.Peek();
            byte Params;
            OpcodeParams.TryGetValue(Opcode, out Params); //an opcode that is not listed is taken alone
            int Length = Params;
            /* Some opcodes are of variable length, so we must figure it out. */
            if (VariableLength.Contains(Opcode))
            {
                switch (Opcode)
                {
                    case OpCode.SONG:
                        {
                            // Until the count byte has arrived, Length stays at its minimum, and
                            // the final check then fails too, so the partial packet waits.
                            if (Networking.ReceivedBytes.Count < Length + 1) //Song must have atleast 1 set of notes.
                                break;
                            // Byte 0 is the opcode and byte 1 the song number, so byte 2 is the
                            // note count, with two bytes per note. A 3-note song has 2 + 6 = 8
                            // parameters, 9 bytes in all.
                            byte numNotes = Networking.ReceivedBytes.ElementAt(2);
                            Length += (numNotes * 2);
                            break;
                        }
                    case OpCode.STREAM:
                        if (Networking.ReceivedBytes.Count < Length + 1)
                            break;
                        // Byte 1 counts the bytes after itself, so a count of 3 gives 1 + 3 = 4
                        // parameters, 5 bytes in all. The two cases below work the same way.
                        Length += Networking.ReceivedBytes.ElementAt(1);
                        break;
                    case OpCode.DEFINE_SCRIPT:
                        /* I can't find the DEFINE_SCRIPT defintion in any Create documentation */
                        if (Networking.ReceivedBytes.Count < Length + 1)
                            break;
                        Length += Networking.ReceivedBytes.ElementAt(1);
                        break;
                    case OpCode.QUERY_LIST:
                        if (Networking.ReceivedBytes.Count < Length + 1)
                            break;
                        Length += Networking.ReceivedBytes.ElementAt(1);
                        break;
                }
            }
            if (Networking.ReceivedBytes.Count >= Length + 1)
            {
                // Removes the opcode byte that was only peeked above.
                Networking.ReceivedBytes.Dequeue();
                Byte[] Parameters = new Byte[Length];
                for (int i = 0; i < Length; i++)
                    Parameters[i] = Networking.ReceivedBytes.Dequeue();
                lock (InstructionQueue)
                    InstructionQueue.Enqueue(new Command(Opcode, Parameters));
                // Each further complete packet already buffered adds one level of recursion.
                if (Networking.ReceivedBytes.Count > 0)
                    Network_NewData(); //Recurse and process additional data.
            }

        }
        #region Instructions
        /// <summary>
        /// Runs on the worker thread. Parameter arrays have the length framed in Network_NewData,
        /// which the fixed indexes below rely on. Unhandled opcodes are only logged with their
        /// parameters.
        /// </summary>
        static private void InterpretCommand(Command command)
        {
            OpCode Opcode = command.Opcode;
            Byte[] Parameters = command.Parameters;
            string EventListOutput = Opcode.ToString();
            switch (Opcode)
            {
                case OpCode.DRIVE_DIRECT:
                    ExecuteDriveDirect(Parameters);
                    break;
                case OpCode.DRIVE:
                    ExecuteDrive(Parameters);
                    break;
                case OpCode.LEDS:
                    ExecuteLeds(Parameters);
                    break;
                case OpCode.SONG:
                    ExecuteSong(Parameters);
                    break;
                case OpCode.PLAY:
                    Music.PlaySong(Parameters[0]);
                    GUIHandler.AddToEventList(EventListOutput + " " + Parameters[0].ToString());
                    break;
                case OpCode.SENSORS:
                    ExecuteSensors(Parameters);
                    break;
                case OpCode.QUERY_LIST:
                    ExecuteQueryList(Parameters);
                    break;
                case OpCode.WAIT_ANGLE:
                    ExecuteWaitAngle(Parameters);
                    break;
                case OpCode.WAIT_DIST:
                    ExecuteWaitDistance(Parameters);
                    break;
                case OpCode.WAIT_TIME:
                    ExecuteWaitTime(Parameters);
                    break;
                case OpCode.START:
                    GUIHandler.AddToEventList(Opcode.ToString());
                    Environment.ResetRobotToDefaultLocation();
                    break;
                case OpCode.SAFE:
                    GUIHandler.AddToEventList("SAFE");
                    Environment.Robot.OI_Mode = Robot.OIMode.Safe;
                    break;
                case OpCode.FULL:
                    GUIHandler.AddToEventList("FULL");
                    Environment.Robot.OI_Mode = Robot.OIMode.Full;
                    break;
                default:
                    EventListOutput = " - Command Not Implemented - " + EventListOutput;
                    for (int i = 0; i < Parameters.Length; i++)
                        EventListOutput += " " + Parameters[i].ToString();
                    GUIHandler.AddToEventList(EventListOutput);
                    break;
            }
        }
        /// <summary>
        /// Parameters[0] is the number of packet IDs that follow. The reply is their data joined in
        /// request order, so IDs 7 and 19 give 1 + 2 = 3 bytes.
        /// </summary>
        static private void ExecuteQueryList(byte[] Parameters)
        {
            int NumSensors = Parameters[0];
            int TotalBytes = 0;
            for (int i = 0; i < NumSensors; i++)
                TotalBytes += SensorDataBytes[(Sensors)Parameters[i + 1]];

            byte[] SensorData = new byte[TotalBytes];
            int Index = 0;
            for (int i = 0; i < NumSensors; i++)
            {
                // Index advances by the table size, so each packet keeps its slot. Copy drops
                // bytes past the buffer.
                Copy(ref SensorData, GetSensorData((Sensors)Parameters[i + 1]), Index);
                Index += SensorDataBytes[(Sensors)Parameters[i + 1]];
            }
            Networking.Write(SensorData);
        }
        static private void ExecuteSensors(byte[] Parameters)
        {
            string EventLogOutput = OpCode.SENSORS.ToString();
            Sensors Sensor = (Sensors)Parameters[0];
            byte[] SensorData = GetSensorData(Sensor);
            if (SensorData != null)
                Networking.Write(SensorData);
            else
                GUIHandler.AddToEventList("Error reading sensor: " + Sensor.ToString());
            EventLogOutput += " " + Sensor.ToString();
            GUIHandler.AddToEventList(EventLogOutput);
        }
        /// <summary>
        /// Parameters are the song number, the note count, then a (note, duration) pair per note.
        /// Two notes copy 4 bytes from index 2.
        /// </summary>
        static private void ExecuteSong(byte[] Parameters)
        {
            string EventLogOutput = OpCode.SONG.ToString();
            int SongNumber = Parameters[0];
            int NumNotes = Parameters[1];
            byte[] Notes = new byte[NumNotes * 2];
            Array.Copy(Parameters, 2, Notes, 0, NumNotes * 2);
            Music.SetSong(SongNumber, Notes);
            EventLogOutput += " " + Parameters[0].ToString() + Music.GetSongString(SongNumber);
            GUIHandler.AddToEventList(EventLogOutput);
        }
        /// <summary>
        /// Bit 0x02 drives the Play LED and bit 0x08 the Advance LED. The power LED blends from
        /// green at color 0 to red at 255, scaled by intensity. Color 0 with intensity 200 gives
        /// (0, 200, 0), color 255 with intensity 100 gives (100, 0, 0), and intensity 0 gives
        /// black.
        /// </summary>
        static private void ExecuteLeds(byte[] Parameters)
        {
            string EventLogOutput = OpCode.LEDS.ToString();
            byte LedBits = Parameters[0];
            byte PowerColor = Parameters[1];
            byte PowerIntensity = Parameters[2];
            Color PowerLedColor;
            Color PlayLedColor;
            Color AdvanceLedColor;

            if ((LedBits & 0x02) != 0)
            {
                PlayLedColor = Color.FromArgb(0, 250, 0);
                EventLogOutput += " Play: On";
            }
            else
            {
                PlayLedColor = Color.DarkGreen;
                EventLogOutput += " Play: Off";
            }
            if ((LedBits & 0x08) != 0)
            {
                AdvanceLedColor = Color.FromArgb(0, 250, 0);
                EventLogOutput += " Advance: On";
            }
            else
            {
                AdvanceLedColor = Color.DarkGreen;
                EventLogOutput += " Advance: Off";
            }
            int Red = (int)(((double)PowerColor / 255) * PowerIntensity);
            int Green = (int)(((double)(255 - PowerColor) / 255) * PowerIntensity);
            PowerLedColor = Color.FromArgb(Red, Green, 0);
            GUIHandler.SetLEDs(PowerLedColor, PlayLedColor, AdvanceLedColor);
            GUIHandler.AddToEventList(EventLogOutput + " Power color: " + PowerColor.ToString() + " Power intensity: " + PowerIntensity.ToString());
        }
        /// <summary>
        /// Parameters are right then left wheel velocity, each signed 16-bit, high byte first,
        /// divided by 10. 0x01 0xF4 is 500, giving 50.
        /// </summary>
        static private void ExecuteDriveDirect(byte[] Parameters)
        {
            string EventLogOutput = OpCode.DRIVE_DIRECT.ToString();
            Byte[] TwoBytes;
            double RightWheelSpeed, LeftWheelSpeed;
            TwoBytes = new byte[2] { Parameters[1], Parameters[0] }; //High byte is sent first, so reverse the byte array.
            // The swap relies on BitConverter reading in host order on a little-endian machine.
            RightWheelSpeed = (double)BitConverter.ToInt16(TwoBytes, 0) / 10;
            TwoBytes = new byte[2] { Parameters[3], Parameters[2] }; //High byte is sent first, so reverse the byte array.
            LeftWheelSpeed = (double)BitConverter.ToInt16(TwoBytes, 0) / 10;
            Environment.Robot.SetSpeed(LeftWheelSpeed, RightWheelSpeed);
            GUIHandler.AddToEventList(EventLogOutput + " Left: " + LeftWheelSpeed.ToString() + "cm/s Right: " + RightWheelSpeed.ToString() + "cm/s");
        }
        /// <summary>
        /// Parameters are velocity then radius, each signed 16-bit, high byte first, divided by 10.
        /// Velocity 0 stops the robot whatever the radius.
        /// </summary>
        static private void ExecuteDrive(byte[] Parameters)
        {
            string EventLogOutput = OpCode.DRIVE.ToString();
            byte[] TwoBytes;
            double RobotVelocity, RobotRadius, RightWheelSpeed, LeftWheelSpeed;
            TwoBytes = new byte[2] { Parameters[1], Parameters[0] }; //High byte is sent first, so reverse the byte array.
            RobotVelocity = (double)BitConverter.ToInt16(TwoBytes, 0) / 10;
            TwoBytes = new byte[2] { Parameters[3], Parameters[2] }; //High byte is sent first, so reverse the byte array.
            RobotRadius = (double)BitConverter.ToInt16(TwoBytes, 0) / 10;
            GUIHandler.AddToEventList(EventLogOutput + " Velocity: " + RobotVelocity.ToString() + "cm/s Radius: " + RobotRadius.ToString() + "cm");
            if (RobotVelocity == 0)
            {
                Environment.Robot.StopRobot();
                return;
            }
            else if (RobotRadius == Int16.MaxValue / 10.0 || RobotRadius == Int16.MinValue / 10.0)
            {
                // Radii 32767 and -32768 mean straight ahead. They become 3276.7 and -3276.8 after
                // the division, which is what the test compares.
                LeftWheelSpeed = RightWheelSpeed = RobotVelocity; //favor speed over accuracy.
            }
            else if (RobotRadius == (-0.1))
            {
                // Radii -1 and 1, -0.1 and 0.1 after division, spin in place with equal and
                // opposite wheel speeds.
                LeftWheelSpeed = -RobotVelocity; //Spin CCW
                RightWheelSpeed = RobotVelocity;
            }
            else if (RobotRadius == (0.1))
            {
                LeftWheelSpeed = RobotVelocity; //Spin CW
                RightWheelSpeed = -RobotVelocity;
            }
            else if (RobotRadius > 0) //rotate to the left
            {
                // The outer wheel runs at v(R + d/2)/R, with d being DIST_BETWEEN_WHEELS, and the
                // inner at 2v minus that, so their mean stays v. A positive radius makes the right
                // wheel the outer one.
                RightWheelSpeed = (RobotVelocity / RobotRadius) * (RobotRadius + (Robot.DIST_BETWEEN_WHEELS / 2));
                LeftWheelSpeed = (2 * RobotVelocity) - RightWheelSpeed;
            }
            else
            {
                // A negative radius mirrors the turn, with the left wheel outside.
                RobotRadius = Math.Abs(RobotRadius);
                LeftWheelSpeed = (RobotVelocity / RobotRadius) * (RobotRadius + (Robot.DIST_BETWEEN_WHEELS / 2));
                RightWheelSpeed = (2 * RobotVelocity) - LeftWheelSpeed;
            }
            Environment.Robot.SetSpeed(LeftWheelSpeed, RightWheelSpeed);
        }
        /// <summary>
        /// The wait is stored, not run here. The worker holds every later command until it stops
        /// waiting.
        /// </summary>
        static private void ExecuteWaitTime(byte[] Parameters)
        {
            string EventLogOutput = OpCode.WAIT_TIME.ToString();
            // Tenths of a second, so 0 to 25.5 s.
            double Seconds = (double)Parameters[0] / 10;
            // 1.0 s, for example, becomes about 0.99 s, 66 steps of 0.015.
            Seconds -= (Seconds % 0.015); //Truncate to nearest simulation clock cycle.
            GUIHandler.AddToEventList(EventLogOutput + " " + Seconds.ToString() + " seconds");
            /* Handling this wait condition on another thread using thread sleeping can create */
            /* some odd errors and unpredictable behavior.  */
            CurrentWaitCondition = new WaitCondition(Seconds, WaitType.Time, Environment.Robot);
        }
        static private void ExecuteWaitDistance(byte[] Parameters)
        {
            string EventLogOutput = OpCode.WAIT_DIST.ToString();
            byte[] TwoBytes;
            double Distance;

            TwoBytes = new byte[2] { Parameters[1], Parameters[0] }; //High byte is sent first, so reverse the byte array.
            // Signed millimetres, high byte first, without the division by 10 used for driving.
            Distance = BitConverter.ToInt16(TwoBytes, 0);
            GUIHandler.AddToEventList(EventLogOutput + " " + Distance.ToString() + " millimeters");
            CurrentWaitCondition = new WaitCondition(Distance, WaitType.Distance, Environment.Robot);
        }
        static private void ExecuteWaitAngle(byte[] Parameters)
        {
            string EventLogOutput = OpCode.WAIT_ANGLE.ToString();
            byte[] TwoBytes;
            double Angle;

            TwoBytes = new byte[2] { Parameters[1], Parameters[0] }; //High byte is sent first, so reverse the byte array.
            // Signed degrees, high byte first.
            Angle = BitConverter.ToInt16(TwoBytes, 0);
            GUIHandler.AddToEventList(EventLogOutput + " " + Angle.ToString() + " degrees");
            CurrentWaitCondition = new WaitCondition(Angle, WaitType.Rotation, Environment.Robot);
        }
        #endregion
        #region Sensors
        /// <summary>
        /// Sensor packet IDs, 7 to 42 in sequence, so LEFT_VELOCITY is 42. Group IDs 0 to 6 have no
        /// names and are reached through casts.
        /// </summary>
        private enum Sensors : int
        {
            BUMPS_AND_WHEEL_DROPS = 7,
            WALL,
            CLIFF_LEFT,
            CLIFF_FRONT_LEFT,
            CLIFF_FRONT_RIGHT,
            CLIFF_RIGHT,
            VIRTUAL_WALL,
            OVERCURRENTS,
            UNUSED,
            UNUSED2,
            IR_BYTE,
            BUTTONS,
            DISTANCE,
            ANGLE,
            CHARGING_STATE,
            VOLTAGE,
            CURRENT,
            BATTERY_TEMPERATURE,
            BATTERY_CHARGE,
            BATTERY_CAPACITY,
            WALL_SIGNAL,
            CLIFF_LEFT_SIGNAL,
            CLIFF_FRONT_LEFT_SIGNAL,
            CLIFF_FRONT_RIGHT_SIGNAL,
            CLIFF_RIGHT_SIGNAL,
            CARGO_DIGITAL_INPUTS,
            CARGO_ANALOG_INPUT,
            CHARGING_SOURCES_AVAILABLE,
            OI_MODE,
            SONG_NUMBER,
            SONG_PLAYING,
            NUMBER_OF_STREAM_PACKETS,
            VELOCITY,
            RADIUS,
            RIGHT_VELOCITY,
            LEFT_VELOCITY
        };
        static private byte[] GetSensorData(Sensors sensor)
        {
            switch (sensor)
            {
                case Sensors.BUMPS_AND_WHEEL_DROPS:
                    return GetBumpsAndWheelDropsData();
                case Sensors.ANGLE:
                    return GetAngleData();
                case Sensors.BUTTONS:
                    return GetButtonsData();
                case Sensors.CLIFF_FRONT_LEFT:
                    return GetCliffData(Robot.CliffSensor.Left_Front);
                case Sensors.CLIFF_FRONT_LEFT_SIGNAL:
                    return GetCliffSignalData(Robot.CliffSensor.Left_Front);
                case Sensors.CLIFF_FRONT_RIGHT:
                    return GetCliffData(Robot.CliffSensor.Right_Front);
                case Sensors.CLIFF_FRONT_RIGHT_SIGNAL:
                    return GetCliffSignalData(Robot.CliffSensor.Right_Front);
                case Sensors.CLIFF_LEFT:
                    return GetCliffData(Robot.CliffSensor.Left);
                case Sensors.CLIFF_LEFT_SIGNAL:
                    return GetCliffSignalData(Robot.CliffSensor.Left);
                case Sensors.CLIFF_RIGHT:
                    return GetCliffData(Robot.CliffSensor.Right);
                case Sensors.CLIFF_RIGHT_SIGNAL:
                    return GetCliffSignalData(Robot.CliffSensor.Right);
                case Sensors.DISTANCE:
                    return GetDistanceData();
                case Sensors.LEFT_VELOCITY:
                    return GetLeftVelocityData();
                case Sensors.RIGHT_VELOCITY:
                    return GetRightVelocityData();
                case Sensors.SONG_NUMBER:
                    return GetSongNumberData();
                case Sensors.SONG_PLAYING:
                    return GetSongPlayingData();
                case Sensors.VELOCITY:
                    return GetVelocityData();
                case Sensors.OI_MODE:
                    return GetOIModeData();
                default:
                    GUIHandler.AddToEventList(sensor.ToString() + " sensor is not implemented.");
                    // Unimplemented packets, group IDs included, answer with zeros of the right
                    // length, so the reply size still matches the request.
                    return new byte[SensorDataBytes[sensor]];
            }
        }
        /// <summary>
        /// Sends the numeric value of Robot.OIMode as is.
        /// </summary>
        static private byte[] GetOIModeData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.OI_MODE]];
            SensorData[0] = (byte)Environment.Robot.OI_Mode;
            return SensorData;
        }
        /// <summary>
        /// Bit 0 (1) comes from the first GUI button and bit 2 (4) from the second.
        /// </summary>
        static private byte[] GetButtonsData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.BUTTONS]];
            bool[] Buttons = GUIHandler.GetButtons();
            SensorData[0] = 0;
            if (Buttons[0])
                SensorData[0] += 1;
            if (Buttons[1])
                SensorData[0] += 4;
            return SensorData;
        }
        /// <summary>
        /// Mean of the two wheel speeds, truncated to Int16, high byte first.
        /// </summary>
        static private byte[] GetVelocityData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.VELOCITY]];
            Int16 Velocity = (Int16)((Environment.Robot.LeftWheelSpeed + Environment.Robot.RightWheelSpeed) / 2);
            // Masking keeps both bytes in 0 to 255 for negative values, which Convert.ToByte would
            // reject otherwise. -2 is sent as 0xFF 0xFE.
            SensorData[1] = Convert.ToByte(Velocity & 0xFF);
            SensorData[0] = Convert.ToByte((Velocity >> 8) & 0xFF);
            return SensorData;
        }
        static private byte[] GetSongPlayingData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.SONG_PLAYING]];
            if (Music.SongPlaying)
                SensorData[0] = 1;
            else
                SensorData[0] = 0;
            return SensorData;
        }
        static private byte[] GetSongNumberData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.SONG_NUMBER]];
            SensorData[0] = Music.CurrentSelectedSong;
            return SensorData;
        }
        static private byte[] GetRightVelocityData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.RIGHT_VELOCITY]];
            Int16 Velocity = (Int16)Environment.Robot.RightWheelSpeed;
            SensorData[1] = Convert.ToByte(Velocity & 0xFF);
            SensorData[0] = Convert.ToByte((Velocity >> 8) & 0xFF);
            return SensorData;
        }
        static private byte[] GetLeftVelocityData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.LEFT_VELOCITY]];
            Int16 Velocity = (Int16)Environment.Robot.LeftWheelSpeed;
            SensorData[1] = Convert.ToByte(Velocity & 0xFF);
            SensorData[0] = Convert.ToByte((Velocity >> 8) & 0xFF);
            return SensorData;
        }
        /// <summary>
        /// Reading resets the counter, so each read, by SENSORS or QUERY_LIST alike, reports
        /// distance since the previous read. GetAngleData does the same for rotation.
        /// </summary>
        static private byte[] GetDistanceData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.DISTANCE]];
            Int16 Distance = (Int16)Environment.Robot.DistanceTraveled;
            Environment.Robot.DistanceTraveled = 0;
            SensorData[1] = Convert.ToByte(Distance & 0xFF);
            SensorData[0] = Convert.ToByte((Distance >> 8) & 0xFF);
            return SensorData;
        }
        static private byte[] GetCliffSignalData(Robot.CliffSensor Sensor)
        {
            int SensorSignal = Robot.ConvertColorToSensorSignal(Environment.GetColorUnderCliffSensor(Sensor));
            // All four cliff signal packets are 2 bytes, so the CLIFF_RIGHT_SIGNAL size serves
            // each of them.
            byte[] SensorData = new byte[SensorDataBytes[Sensors.CLIFF_RIGHT_SIGNAL]];
            SensorData[1] = Convert.ToByte(SensorSignal & 0xFF);
            SensorData[0] = Convert.ToByte((SensorSignal >> 8) & 0xFF);
            return SensorData;
        }
        static private byte[] GetCliffData(Robot.CliffSensor Sensor)
        {
            bool SensorOn = Robot.ConvertColorToSensorBoolean(Environment.GetColorUnderCliffSensor(Sensor));
            // All four cliff packets are 1 byte, so one size serves each.
            byte[] SensorData = new byte[SensorDataBytes[Sensors.CLIFF_FRONT_RIGHT]];
            SensorData[0] = SensorOn ? (byte)0x01 : (byte)0x00;
            return SensorData;
        }
        static private byte[] GetAngleData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.ANGLE]];
            Int16 Angle = (Int16)Environment.Robot.DegreesRotated;
            Environment.Robot.DegreesRotated = 0;
            SensorData[1] = Convert.ToByte(Angle & 0xFF);
            SensorData[0] = Convert.ToByte((Angle >> 8) & 0xFF);
            return SensorData;
        }
        /// <summary>
        /// Bit 0 is the right bumper and bit 1 the left. With no robot the byte stays 0.
        /// </summary>
        static private byte[] GetBumpsAndWheelDropsData()
        {
            byte[] SensorData = new byte[SensorDataBytes[Sensors.BUMPS_AND_WHEEL_DROPS]];
            SensorData[0] = 0;
            if ((Environment.Robot != null) && Environment.Robot.RightBumper)
                SensorData[0] += 0x01;
            if ((Environment.Robot != null) && Environment.Robot.LeftBumper)
                SensorData[0] += 0x02;
            return SensorData;
        }
        #endregion
        /// <summary>
        /// Bytes that would fall past the end of Dest are dropped without error.
        /// </summary>
        static private void Copy(ref byte[] Dest, byte[] Source, int StartIndex)
        {
            for (int i = 0; i < Source.Length; i++)
            {
                if (StartIndex + i < Dest.Length)
                    Dest[StartIndex + i] = Source[i];
            }
        }
        /// <summary>
        /// OpcodeParams holds the parameter bytes after each opcode, the minimum for
        /// variable-length ones. An opcode missing here is framed as having no parameters. Adding a
        /// key twice throws.
        /// </summary>
        static private void InitializeDictionaries()
        {
            OpcodeParams = new Dictionary<OpCode, byte>(30);
            OpcodeParams.Add(OpCode.START, 0);
            OpcodeParams.Add(OpCode.BAUD, 1);
            OpcodeParams.Add(OpCode.CONTROL, 0);
            OpcodeParams.Add(OpCode.SAFE, 0);
            OpcodeParams.Add(OpCode.FULL, 0);
            OpcodeParams.Add(OpCode.POWER, 0);
            OpcodeParams.Add(OpCode.SPOT, 0);
            OpcodeParams.Add(OpCode.COVER, 0);
            OpcodeParams.Add(OpCode.DEMO, 1);
            OpcodeParams.Add(OpCode.DRIVE, 4);
            OpcodeParams.Add(OpCode.LOW_SIDE_DRIVERS, 1);
            OpcodeParams.Add(OpCode.LEDS, 3);
            OpcodeParams.Add(OpCode.SONG, 2); //This has variable length, but 2 is the minimum.
            OpcodeParams.Add(OpCode.PLAY, 1);
            OpcodeParams.Add(OpCode.SENSORS, 1);
            OpcodeParams.Add(OpCode.COVER_AND_DOCK, 0);
            OpcodeParams.Add(OpCode.PWM_LOW_SIDE_DRIVERS, 3);
            OpcodeParams.Add(OpCode.DRIVE_DIRECT, 4);
            OpcodeParams.Add(OpCode.DIGITAL_OUTPUTS, 1);
            OpcodeParams.Add(OpCode.STREAM, 1);  //This opcode has variable length.
            OpcodeParams.Add(OpCode.QUERY_LIST, 1);  //Variable Length.
            OpcodeParams.Add(OpCode.PAUSE_RESUME_STREAM, 1);
            OpcodeParams.Add(OpCode.SEND_IR, 1);
            OpcodeParams.Add(OpCode.DEFINE_SCRIPT, 1);
            OpcodeParams.Add(OpCode.RUN_SCRIPT, 0);
            OpcodeParams.Add(OpCode.SHOW_SCRIPT, 0);
            OpcodeParams.Add(OpCode.WAIT_TIME, 1);
            OpcodeParams.Add(OpCode.WAIT_DIST, 2);
            OpcodeParams.Add(OpCode.WAIT_ANGLE, 2);
            OpcodeParams.Add(OpCode.WAIT_EVENT, 1);

            SensorDataBytes = new Dictionary<Sensors, byte>(36);
            /* The groups 0 to 6: packets 7-26, 7-16, 17-20, 21-26, 27-34, 35-42 and 7-42. */
            byte[] GroupBytes = { 26, 10, 6, 10, 14, 12, 52 };
            // Each group size is the sum of its member packets, so group 3 (21 to 26) is
            // 1+2+2+1+2+2 = 10. Changing a packet size means changing every group that holds it.
            for (int i = 0; i < GroupBytes.Length; i++)
                SensorDataBytes.Add((Sensors)i, GroupBytes[i]);
            SensorDataBytes.Add(Sensors.BUMPS_AND_WHEEL_DROPS, 1);
            SensorDataBytes.Add(Sensors.WALL, 1);
            SensorDataBytes.Add(Sensors.CLIFF_LEFT, 1);
            SensorDataBytes.Add(Sensors.CLIFF_FRONT_LEFT, 1);
            SensorDataBytes.Add(Sensors.CLIFF_FRONT_RIGHT, 1);
            SensorDataBytes.Add(Sensors.CLIFF_RIGHT, 1);
            SensorDataBytes.Add(Sensors.VIRTUAL_WALL, 1);
            SensorDataBytes.Add(Sensors.OVERCURRENTS, 1);
            SensorDataBytes.Add(Sensors.UNUSED, 1);
            SensorDataBytes.Add(Sensors.UNUSED2, 1);
            SensorDataBytes.Add(Sensors.IR_BYTE, 1);
            SensorDataBytes.Add(Sensors.BUTTONS, 1);
            SensorDataBytes.Add(Sensors.DISTANCE, 2);
            SensorDataBytes.Add(Sensors.ANGLE, 2);
            SensorDataBytes.Add(Sensors.CHARGING_STATE, 1);
            SensorDataBytes.Add(Sensors.VOLTAGE, 2);
            SensorDataBytes.Add(Sensors.CURRENT, 2);
            SensorDataBytes.Add(Sensors.BATTERY_TEMPERATURE, 1);
            SensorDataBytes.Add(Sensors.BATTERY_CHARGE, 2);
            SensorDataBytes.Add(Sensors.BATTERY_CAPACITY, 2);
            SensorDataBytes.Add(Sensors.WALL_SIGNAL, 2);
            SensorDataBytes.Add(Sensors.CLIFF_LEFT_SIGNAL, 2);
            SensorDataBytes.Add(Sensors.CLIFF_FRONT_LEFT_SIGNAL, 2);
            SensorDataBytes.Add(Sensors.CLIFF_FRONT_RIGHT_SIGNAL, 2);
            SensorDataBytes.Add(Sensors.CLIFF_RIGHT_SIGNAL, 2);
            SensorDataBytes.Add(Sensors.CARGO_DIGITAL_INPUTS, 1);
            SensorDataBytes.Add(Sensors.CARGO_ANALOG_INPUT, 2);
            SensorDataBytes.Add(Sensors.CHARGING_SOURCES_AVAILABLE, 1);
            SensorDataBytes.Add(Sensors.OI_MODE, 1);
            SensorDataBytes.Add(Sensors.SONG_NUMBER, 1);
            SensorDataBytes.Add(Sensors.SONG_PLAYING, 1);
            SensorDataBytes.Add(Sensors.NUMBER_OF_STREAM_PACKETS, 1);
            SensorDataBytes.Add(Sensors.VELOCITY, 2);
            SensorDataBytes.Add(Sensors.RADIUS, 2);
            SensorDataBytes.Add(Sensors.RIGHT_VELOCITY, 2);
            SensorDataBytes.Add(Sensors.LEFT_VELOCITY, 2);
        }
    }
}
