using System;

namespace Roomba_Simulator
{
    /// <summary>
    /// This is used by the Robot class.  Its purpose is to hold the end condition for the current movement command.
    /// The robot can wait until it is a certain time, distance, or rotation to stop.
    /// </summary>
    class WaitCondition
    {
        private double StopValue;
        private DateTime StopTime;
        private WaitType Type;
        private Robot TheRobot;

        private int Direction = 1;

        /// <summary>
        /// Constructs a WaitCondition for Time, Distance or Rotation with amount being the amount to wait
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="type"></param>
        public WaitCondition(double amount, WaitType type, Robot robot)
        {
            Type = type;
            TheRobot = robot;
            switch (Type)
            {
                // Direction flips the stop test for negative amounts, e.g. DistanceTraveled 10 and
                // amount -3 give StopValue 7, and waiting continues while the distance is still
                // above 7.
                case WaitType.Distance: StopValue = robot.DistanceTraveled + amount; if (amount < 0) Direction = -1;
                    break;
                case WaitType.Rotation: StopValue = robot.DegreesRotated + amount; if (amount < 0) Direction = -1;
                    break;
                // A zero or negative time gives a stop time already passed, so KeepWaiting returns
                // false on its first call.
                case WaitType.Time: StopTime = DateTime.Now.AddSeconds(amount);
                    break;
            }
        }


        public bool KeepWaiting()
        {
            switch (Type)
            {
                case WaitType.Distance: if ((StopValue - TheRobot.DistanceTraveled) * Direction > 0) return true; else return false;
                case WaitType.Rotation: if ((StopValue - TheRobot.DegreesRotated) * Direction > 0) return true; else return false;
                case WaitType.Time: if (DateTime.Now < StopTime) return true; else return false;
                // An unrecognised type never waits.
                default: return false;
            }
        }

    }
}
