/*
 * Exposes the general axis settings to the view as properties that read and write motorParameters
 * directly, with the option lists filled once in Load. Numeric setters pass input through
 * Utilities.CheckLimits before storing and then raise PropertyChanged. Two on/off switches share
 * their stored field with a value: software limits pack the enable state and mode into
 * LimitSetting, and open loop uses an angle of 0 for off. Private fields keep the mode and the
 * angle while the feature is disabled. The software limit bounds depend on SoftwareLimitUnit and
 * are recomputed by SetSoftwareLimits when the unit is set, after an axis change and after a motor
 * read message.
 */
using CMIOApp.Model;
using CMIOApp.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;

namespace CMIOApp.ViewModel
{
    public class AxisContentGeneralViewModel : MyViewModelBase
    {
        /// <summary>
        /// Mode and angle remembered while their feature is disabled. Both start at 1, so enabling
        /// before any value is set writes mode index 1 (stored as 2) or an angle of 1.
        /// </summary>
        private int softwareLimit = 1;
        private int openLoopHoldingAngle = 1;

        /// <summary>
        /// Current bounds for the software limits; they widen with the limit unit in
        /// SetSoftwareLimits, which each axis change and motor read runs with the stored unit.
        /// </summary>
        int absLimitPlus = 9999999;
        /// <summary>
        /// These defaults match unit 0 in SetSoftwareLimits, the narrowest range.
        /// </summary>
        int absLimitMinus = -9999999;

        public AxisContentGeneralViewModel(IDataService dataService) : base(dataService)
        {
            // Load only fills the option lists; the values themselves come from motorParameters.
            Load();
            // A read, a duplicate or defaults can bring another limit unit, and with it the bounds.
            Messenger.Default.Register(this, (ReadFromMotorCompleteMessage m) => SetSoftwareLimits());
        }

        private void Load()
        {
            //DRIVE RESOLUTION
            ResolutionOptions = new Collection<int>() { 300, 600, 1000, 1200, 2000, 3000, 5000, 6000, 10000, 12000 };
            UnitOptions = new Collection<int>() { 100, 10, 1 };

            //COORDINATE DIRECTION
            CoordinateDirectionOptions = new Collection<string>() { "CW", "CCW" };

            //SERVO ON
            ServoOnPowerOptions = new Collection<string>() { "OFF", "ON" };

            //SOFTWARE LIMITS
            SoftwareLimitOptions = new Collection<string>() { "Warn before moving", "Warn after moving" };

            //PUSH MOTOR
            PushMotionOptions = new Collection<string>() { "Continuous (Unidirection)", "Set Time (Unidirection)", "Continuous (Bidirection)", "Set Time (Bidirection)"};

        }

        public Collection<int> ResolutionOptions { get; private set; }
        /// <summary>
        /// Resolution, SpeedUnit, CoordinateDirection, ServoOnPower and PushMotion pass values
        /// straight through, with no check and no change notification.
        /// </summary>
        public int Resolution
        {
            get
            {
                return motorParameters.Resolution.Resolution;
            }
            set
            {   
                motorParameters.Resolution.Resolution = value;
            }
        }

        public Collection<int> UnitOptions { get; private set; }
        public int SpeedUnit
        {
            get
            {
                return motorParameters.Resolution.SpeedUnit;
            }
            set
            {
                motorParameters.Resolution.SpeedUnit = value;
            }
        }

        public int SpeedOverride
        {
            get
            {
                return motorParameters.SpeedOverride;
            }
            set
            {
                // Checked between 1 and 500 before storing; PropertyChanged is raised afterwards
                // so bound controls reread the stored value.
                Utilities.CheckLimits(ref value, 1, 500);
                motorParameters.SpeedOverride = value;
                RaisePropertyChanged();
            }
        }
        public int InpositionRange
        {
            get
            {
                return motorParameters.InPositionRange;
            }
            set
            {
                Utilities.CheckLimits(ref value, 1, 500);
                motorParameters.InPositionRange = value;
                RaisePropertyChanged();
            }
        }

        public Collection<string> CoordinateDirectionOptions { get; private set; }
        public int CoordinateDirection
        {
            get
            {
                return motorParameters.CoordinateDirection;
            }
            set
            {
                motorParameters.CoordinateDirection = value;
            }
        }

        public Collection<string> ServoOnPowerOptions { get; private set; }
        public int ServoOnPower
        {
            get
            {
                return motorParameters.ServoONOFFSetting;
            }
            set
            {
                motorParameters.ServoONOFFSetting = value;
            }
        }

        public bool IsSoftwareLimitsEnabled
        {
            get
            {
                // Any LimitSetting above 0 counts as enabled; 0 is the disabled state.
                return motorParameters.SoftwareLimits.LimitSetting > 0;
            }
            set
            {
                // Stores the option index plus one, so index 0 becomes 1 and can never be mistaken
                // for 0, which means disabled. Example: "Warn after moving" (1) enabled stores 2.
                // The mode shown is remembered first, so disabling keeps the stored mode.
                softwareLimit = SoftwareLimit;
                motorParameters.SoftwareLimits.LimitSetting = value ? softwareLimit + 1 : 0;
                RaisePropertyChanged();
            }
        }

        public Collection<string> SoftwareLimitOptions { get; private set; }
        public int SoftwareLimit
        {
            get
            {
                // The stored mode while enabled, the remembered one while disabled.
                return IsSoftwareLimitsEnabled ? motorParameters.SoftwareLimits.LimitSetting - 1 : softwareLimit;
            }
            set
            {
                softwareLimit = value;
                // Writing a mode stores its index plus one, so for any index of 0 or more this
                // also switches limits on. softwareLimit keeps the index for when limits are later
                // disabled.
                motorParameters.SoftwareLimits.LimitSetting = value + 1;
            }
        }

        public int SoftwareLimitPlus
        {
            get
            {
                return motorParameters.SoftwareLimits.PositiveLimit;
            }
            set
            {
                // Checked between 0 and the current upper bound, which runs from 9999999 for unit
                // 0 up to 999999999 for unit 2.
                Utilities.CheckLimits(ref value, 0, absLimitPlus);
                motorParameters.SoftwareLimits.PositiveLimit = value;
                RaisePropertyChanged();
            }
        }
        public int SoftwareLimitMinus
        {
            get
            {
                return motorParameters.SoftwareLimits.NegativeLimit;
            }
            set
            {
                // Checked between absLimitMinus and 0, the mirror of the positive side.
                Utilities.CheckLimits(ref value, absLimitMinus, 0);
                motorParameters.SoftwareLimits.NegativeLimit = value;
                RaisePropertyChanged();
            }
        }

        public int SoftwareLimitUnit
        {
            get
            {
                return motorParameters.SoftwareLimits.Unit;
            }
            set
            {
                motorParameters.SoftwareLimits.Unit = value;

                // Recomputes the bounds and rechecks both stored limits against them right after
                // the unit changes.
                SetSoftwareLimits();
            }
        }


        public Collection<string> PushMotionOptions { get; private set; }
        public int PushMotion
        {
            get
            {
                return motorParameters.PushModeOperationMode;
            }
            set
            {
                motorParameters.PushModeOperationMode = value;
            }
        }

        public int PushMotionHoldingTime
        {
            get
            {
                return motorParameters.PushMotionHoldingTime;
            }
            set
            {
                Utilities.CheckLimits(ref value, 1, 30000);
                motorParameters.PushMotionHoldingTime = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOpenLoopEnabled
        {
            get
            {
                // An angle of 0 means open loop is off; any positive angle means on.
                return motorParameters.OpenLoopHoldingAngle > 0;
            }
            set
            {
                // Enabling writes the remembered angle, which is never below 1, so the enabled
                // state holds. The angle shown is remembered first, so disabling keeps the stored
                // angle.
                openLoopHoldingAngle = OpenLoopHoldingAngle;
                motorParameters.OpenLoopHoldingAngle = value ? openLoopHoldingAngle : 0;
                RaisePropertyChanged();
            }
        }


        public int OpenLoopHoldingAngle
        {
            get
            {
                // The stored angle while enabled, the remembered one while disabled.
                return IsOpenLoopEnabled ? motorParameters.OpenLoopHoldingAngle : openLoopHoldingAngle;
            }
            set
            {
                // Checked between 1 and 72 before storing, then written to both the parameters and
                // the remembered field. Set raises PropertyChanged only when the remembered value
                // changes.
                Utilities.CheckLimits(ref value, 1, 72);
                motorParameters.OpenLoopHoldingAngle = value;
                Set(ref openLoopHoldingAngle, value);
            }
        }

        public int OpenLoopSwitchTime
        {
            get
            {
                return motorParameters.OpenLoopHoldingDelay;
            }
            set
            {
                // The switch time is checked between 10 and 1000 before storing.
                Utilities.CheckLimits(ref value, 10, 1000);
                motorParameters.OpenLoopHoldingDelay = value;
                RaisePropertyChanged();
            }
        }

        private void SetSoftwareLimits()
        {
            // Units 0, 1 and 2 give bounds of seven, eight and nine nines on each side. Any other
            // unit leaves the previous bounds in place.
            switch (SoftwareLimitUnit)
            {
                case 0:
                    absLimitPlus = 9999999;
                    absLimitMinus = -9999999;
                    break;
                case 1:
                    absLimitPlus = 99999999;
                    absLimitMinus = -99999999;
                    break;
                case 2:
                    absLimitPlus = 999999999;
                    absLimitMinus = -999999999;
                    break;
            }

            // Assigning each limit to itself runs its setter, so the stored value is checked
            // against the new bounds and PropertyChanged is raised. Example: after a switch from
            // unit 2 to unit 0, a stored positive limit of 50000000 is checked against 9999999.
            SoftwareLimitPlus = SoftwareLimitPlus;
            SoftwareLimitMinus = SoftwareLimitMinus;
        }

        protected override void EndSelectedAxisChanged()
        {
            // A newly selected axis may store another unit, so the bounds and both limits are
            // refreshed.
            SetSoftwareLimits();
        }

        protected override void BeginSelectedAxisChanged()
        {
        }
    }
}
