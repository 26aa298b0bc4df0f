/*
 * Holds the nine integer settings of one move, saved as DataContract members. Every setter goes
 * through Set, which ignores unchanged values and raises CMLParameterChanged only while the flag
 * is on. Values packs the nine into an array and unpacks them in that order.
 */
using System;
using System.Runtime.Serialization;

namespace CMIOManager.Motor
{
    /// <summary>
    /// One stored move. While EnableCMLParameterChanged is true, a changed value raises
    /// CMLParameterChanged, which the motor holding this record sends on at once.
    /// </summary>
    [DataContract(Namespace = "")]
    public class MotionRecord
    {
        /// <summary>
        /// DataContractSerializer does not run these initializers when reading, so a member missing
        /// from a saved record stays 0 instead of taking these defaults.
        /// </summary>
        private int type = -1;
        private int position;
        private int speed = 10;
        private int acceleration = 100;
        private int deceleration = 100;
        private int maxTorque = 100;
        private int pushTorque = 50;
        private int zoneOutputLow;
        private int zoneOutputHigh;

        public event EventHandler CMLParameterChanged;

        /// <summary>
        /// Not a DataMember, so a loaded or cloned record starts with this false and raises nothing
        /// until its holder sets it.
        /// </summary>
        public bool EnableCMLParameterChanged { get; set; }

        /// <summary>
        /// -1 none, 0 PTP (absolute), 1 INC (relative), 2 PTP + PUSH, 3 INC + PUSH.
        /// </summary>
        [DataMember] public int Type { get => type; set => Set(ref type, value); }
        [DataMember] public int Position { get => position; set => Set(ref position, value); }
        [DataMember] public int Speed { get => speed; set => Set(ref speed, value); }
        [DataMember] public int Acceleration { get => acceleration; set => Set(ref acceleration, value); }
        [DataMember] public int Deceleration { get => deceleration; set => Set(ref deceleration, value); }
        [DataMember] public int MaxTorque { get => maxTorque; set => Set(ref maxTorque, value); }
        [DataMember] public int PushTorque { get => pushTorque; set => Set(ref pushTorque, value); }
        [DataMember] public int ZoneOutputLow { get => zoneOutputLow; set => Set(ref zoneOutputLow, value); }
        [DataMember] public int ZoneOutputHigh { get => zoneOutputHigh; set => Set(ref zoneOutputHigh, value); }

        /// <summary>
        /// The values in the order the motor's record command takes them.
        /// </summary>
        internal int[] Values
        {
            get { return new[] { Type, Position, Speed, Acceleration, Deceleration, MaxTorque, PushTorque, ZoneOutputLow, ZoneOutputHigh }; }
            set
            {
                // Needs at least nine elements; a shorter array throws partway through, with the
                // earlier properties already assigned. Each changed value raises the event on its
                // own, up to nine times.
                Type = value[0]; Position = value[1]; Speed = value[2];
                Acceleration = value[3]; Deceleration = value[4]; MaxTorque = value[5];
                PushTorque = value[6]; ZoneOutputLow = value[7]; ZoneOutputHigh = value[8];
            }
        }

        private void Set(ref int field, int value)
        {
            // Writing the current value back raises nothing.
            if (field == value) return;
            field = value;
            if (EnableCMLParameterChanged) CMLParameterChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
