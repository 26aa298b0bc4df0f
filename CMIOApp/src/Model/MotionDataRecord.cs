using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight;

using  CMIOApp.Domain;

namespace CMIOApp.Model
{
    //class for a single motion data record, 16 is the max
    //CM3... should have absolute values for all these "entry conditions"
    public class MotionDataRecord : ObservableObject
    {
        /// <summary>
        /// positionLimit and speedLimit are still 0 here, so these starting values are checked
        /// against a range of 0 to 0.
        /// </summary>
        public MotionDataRecord(int recordNumber)
        {
            RecordNumber = recordNumber;

            InputActive = false;
            Mode = "-";
            Position = 0;
            Speed = 0;
            Acceleration = 0;
            Deceleration = 0;
            MaxTorque = 0;
            PushTorque = 0;
            ZoneLow = 0;
            ZoneHigh = 0;

            // The list order matches the numeric mode codes 0 to 4 noted at Mode.
            Modes = new ObservableCollection<string>() { "-", "PTP", "INC", "PTP + PUSH", "INC+PUSH" };
        }

        bool inputActive;
        public bool InputActive
        {
            get { return inputActive; }
            set { Set(ref inputActive, value); }
        }

        int positionLimit;
        /// <summary>
        /// Write-only. Changing the limit re-runs the Position and zone setters, so stored values
        /// are checked against the new range.
        /// </summary>
        public int PositionLimit
        {
            set
            {
                positionLimit = value;
                //to ensure changes
                Position = position;
                ZoneLow = zoneLow;
                ZoneHigh = ZoneHigh;
            }
        }

        int speedLimit;
        /// <summary>
        /// Write-only. It re-runs the Speed setter so the stored speed is checked against the new
        /// limit.
        /// </summary>
        public int SpeedLimit
        {
            set
            {
                speedLimit = value;
                Speed = speed;
            }
        }


        int recordNumber;
        public int RecordNumber
        {
            get { return recordNumber; }
            set { Set(ref recordNumber, value); }
        }


        public ObservableCollection<string> Modes { get; private set; }

        string mode;
        //CM3 Specific normally... (not the full list for CM5s)
        //0=nop
        //1=PTP
        //2=INC
        //3=PTP + PUSH (Absolute Position)
        //4=INC + PUSH (Relative Position)
        public string Mode
        {
            get { return mode; }
            set
            {
                Set(ref mode, value);
                // The exact strings matter: "PTP + PUSH" has spaces and "INC+PUSH" does not. Any
                // other mode turns push off.
                PushEnabled = (mode == "PTP + PUSH" || mode == "INC+PUSH") ? true : false;
            }
        }

        int position;
        //position can be equal to 'MAX' as well as inside the allowed range
        public int Position
        {
            get { return position; }

            set
            {
                //to allow setting to 1000000000

                if (value != 1000000000)
                {
                    // Only values other than 1000000000 are checked. That one value is stored even
                    // beyond positionLimit, including when PositionLimit re-applies it.
                    Utilities.CheckLimits(ref value, -positionLimit, positionLimit);
                }
                Set(ref position, value);
            }
        }

        int speed;
        public int Speed
        {
            get { return speed; }
            set
            {
                // Speed may be negative; the range is symmetric about zero.
                Utilities.CheckLimits(ref value, -speedLimit, speedLimit);
                Set(ref speed, value);
            }
        }


        int acceleration;
        // (positive) rate when acceleration or deceleration is initiated since lower speeds
        // are limited from exceeding this value, but not in pps/pps
        // Minimum: 1, Maximum: 32767
        public int Acceleration
        {
            get { return acceleration; }
            set
            {
                Utilities.CheckLimits(ref value, 1, 32767);
                Set(ref acceleration, value);
            }
        }


        int deceleration;
        //= deceleration rate value in pps²  (1...150) 
        public int Deceleration
        {
            get { return deceleration; }
            set
            {
                Utilities.CheckLimits(ref value, 1, 150);
                Set(ref deceleration, value);
            }
        }


        int maxTorque;
        // = maximum torque at which drive is allowed during trajectory
        public int MaxTorque
        {
            get { return maxTorque; }
            set
            {
                Utilities.CheckLimits(ref value, 0, 100);
                Set(ref maxTorque, value);
            }
        }


        int pushTorque;
        // = maximum torque to be used while moving to PUSH position (10...100)
        public int PushTorque
        {
            get { return pushTorque; }
            set
            {
                Utilities.CheckLimits(ref value, 10, 100);
                Set(ref pushTorque, value);
            }
        }
        int zoneLow;
        //lower boundary of control zone, if normal position is outbound then it has no significance
        public int ZoneLow
        {
            get { return zoneLow; }
            set
            {
                // Zone bounds use the same range as Position, with no exception for 1000000000.
                Utilities.CheckLimits(ref value, -positionLimit, positionLimit);
                Set(ref zoneLow, value);
            }
        }

        int zoneHigh;
        //higher boundary of control zone, if normal position is outbound then it has no significance
        public int ZoneHigh
        {
            get { return zoneHigh; }
            set
            {
                Utilities.CheckLimits(ref value, -positionLimit, positionLimit);

                Set(ref zoneHigh, value);
            }
        }

        bool pushEnabled;
        public bool PushEnabled
        {
            get { return pushEnabled; }
            set { Set(ref pushEnabled, value); }
        }
    }
}
