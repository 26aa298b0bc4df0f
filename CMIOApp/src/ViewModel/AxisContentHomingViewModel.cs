/*
 * Exposes the homing (origin routine) settings of motorParameters to the view, with checked
 * setters for speed, acceleration and offset. Origin type and the power-up flag are packed into
 * one Type field as type times two plus flag. Each half's getter decodes Type, and each setter
 * rebuilds Type from the new half and the other half read back. Load fills the option lists and
 * then writes default values into motorParameters through the setters at construction.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using CMIOApp.Model;
using CMIOApp.Services;


namespace CMIOApp.ViewModel
{
    public class AxisContentHomingViewModel : MyViewModelBase
    {
        /// <summary>
        /// The halves of the packed Type last set; each setter takes the other half from the
        /// stored Type.
        /// </summary>
        private bool isOnPowerUpEnabled;
        private int originType;
        public AxisContentHomingViewModel(IDataService dataService) : base(dataService)
        {
            Load();
        }

        private void Load()
        {
            // ORIGIN TYPE
            OriginTypeOptions = new Collection<string>() { "Stopper Detection", "Origin Sensor (IN1)", "Stopper then Z-Phase", "Sensor then Z-Phase", "Z-Phase" };
            // Origin type 0, followed later by the power-up flag set to false, leaves Type at 0 ×
            // 2 + 0 = 0.
            OriginType = 0;

            // DETECTION TORQUE
            DetectionTorque = 33;

            // ORIGIN DIRECTION
            OriginDirectionOptions = new Collection<string>() { "CW", "CCW" };
            OriginDirection = 0;

            // SPEED
            Speed = 10;

            // ACCELERATION
            Acceleration = 10;

            // OFFSET DISTANCE
            OffsetDistance = 0;

            // UNIT
            UnitOptions = new Collection<int> { 100, 10, 1 };
            OffsetUnit = 0;

            // ON POWER UP
            IsOnPowerUpEnabled = false;

            // ABS FUNCTION
            IsABSFunctionEnabled = false;

            // DETECTION COMPLETION
            IsDetectionCompletionEnabled = false;
        }

        public bool IsOnPowerUpEnabled
        {
            get
            {
                // The low bit of Type is the power-up flag, and odd means on. Example: Type 7
                // gives true, Type 6 gives false.
                return motorParameters.OriginRoutine.Type % 2 > 0;
            }
            set
            {
              
                // Set raises PropertyChanged for this property only when the private field
                // changes, but Type is rebuilt every time.
                Set(ref isOnPowerUpEnabled, value);

                // Type = originType * 2 + flag. Example: origin type 3 with power-up on gives 7.
                // Setting the flag keeps the stored origin type.
                motorParameters.OriginRoutine.Type = (OriginType * 2) + (isOnPowerUpEnabled ? 1 : 0);
            }
        }


        public Collection<string> OriginTypeOptions { get; private set; }
        public int OriginType
        {
            get
            {
                // Integer division drops the flag bit, so Type 7 and Type 6 both give origin type
                // 3.
                return motorParameters.OriginRoutine.Type / 2;
            }
            set
            {
                originType = value;
                // Rebuilt with the stored power-up flag; the stopper state is refreshed because it
                // depends on the origin type.
                motorParameters.OriginRoutine.Type = (originType * 2) + (IsOnPowerUpEnabled ? 1 : 0);
                RaisePropertyChanged("IsTypeStopper");
            }
        }
        public bool IsTypeStopper
        {
            get
            {
                // True for origin types 0 and 2, the two stopper entries in OriginTypeOptions.
                return motorParameters.OriginRoutine.Type / 2 == 0 || motorParameters.OriginRoutine.Type / 2 == 2;
            }
        }


        /// <summary>
        /// DetectionTorque, OriginDirection and OffsetUnit store values unchecked and raise no
        /// PropertyChanged.
        /// </summary>
        public int DetectionTorque
        {
            get
            {
                return motorParameters.OriginRoutine.TorquePercentage;
            }
            set
            {
                motorParameters.OriginRoutine.TorquePercentage = value;
            }
        }


        public bool IsABSFunctionEnabled
        {
            get
            {
                return motorParameters.OriginRoutine.SingleTurnAbsoluteEnabled > 0;
            }
            set
            {
                // Stored as 1 or 0, and the getter counts any value above 0 as on. The IN6 and
                // detection flags below work the same way.
                motorParameters.OriginRoutine.SingleTurnAbsoluteEnabled = value ? 1 : 0;
            }
        }
        public bool IsIN6TriggerSearchEnabled
        {
            get
            {
                return motorParameters.OriginRoutine.IN6Enabled > 0;
            }
            set
            {
                motorParameters.OriginRoutine.IN6Enabled = value ? 1 : 0;
            }
        }
        public bool IsDetectionCompletionEnabled
        {
            get
            {
                return motorParameters.OriginRoutine.DetectionRequired > 0;
            }
            set
            {
                motorParameters.OriginRoutine.DetectionRequired = value ? 1 : 0;
            }
        }

        public Collection<string> OriginDirectionOptions { get; private set; }
        public int OriginDirection
        {
            get
            {
                return motorParameters.OriginRoutine.OriginDirection;
            }
            set
            {
                motorParameters.OriginRoutine.OriginDirection = value;
            }
        }
                
        public int Speed
        {
            get
            {
                return motorParameters.OriginRoutine.Speed;
            }
            set
            {
                // ushort.MaxValue / 2 is 32767 with integer division, so speed is checked between
                // 1 and 32767.
                Utilities.CheckLimits(ref value, 1, ushort.MaxValue / 2);
                motorParameters.OriginRoutine.Speed = value;
                RaisePropertyChanged();
            }
        }

        public int Acceleration
        {
            get
            {
                return motorParameters.OriginRoutine.Acceleration;
            }
            set
            {
                // Same range of 1 to 32767 as Speed.
                Utilities.CheckLimits(ref value, 1, ushort.MaxValue / 2);
                motorParameters.OriginRoutine.Acceleration = value;
                RaisePropertyChanged();
            }
        }

        public int OffsetDistance
        {
            get
            {
                return motorParameters.OriginRoutine.Offset;
            }
            set
            {
                // The offset range is symmetric, -32767 to 32767, so unlike speed and acceleration
                // the offset can be negative.
                Utilities.CheckLimits(ref value, -(ushort.MaxValue / 2), ushort.MaxValue / 2);
                motorParameters.OriginRoutine.Offset = value;
                RaisePropertyChanged();
            }
        }

        public Collection<int> UnitOptions { get; private set; }
        public int OffsetUnit
        {
            get
            {
                return motorParameters.OriginRoutine.OffsetUnit;
            }
            set
            {
                motorParameters.OriginRoutine.OffsetUnit = value;
            }
        }


        /// <summary>
        /// No refresh is done on an axis change. The two private fields are overwritten before each
        /// use, and the getters never read them.
        /// </summary>
        protected override void EndSelectedAxisChanged()
        {
        }

        protected override void BeginSelectedAxisChanged()
        {
        }
    }
}
