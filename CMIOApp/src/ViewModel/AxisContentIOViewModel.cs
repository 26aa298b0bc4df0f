/*
 * Binds one axis's input and output settings to the view, reading and writing the shared motor
 * parameters directly with no copy kept here. Inversion flags each toggle one bit of a Logic mask,
 * numeric fields are clamped in their setters, and option lists come from the selected axis's
 * motor. The only state held here is three availability flags for the move threshold, zone limits
 * and individual zone. They are recomputed each time EncoderEnabled or one of the OUT function
 * setters runs, from the output functions and the encoder setting.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using CMIOApp.Model;
using CMIOApp.Services;

namespace CMIOApp.ViewModel
{
    /// <summary>
    /// Input/output page. Input and output inversion are bitmasks with one bit per terminal.
    /// </summary>
    public class AxisContentIOViewModel : MyViewModelBase
    {
        /// <summary>
        /// Backing fields for the three availability flags; they stay false from construction until
        /// EncoderEnabled or an OUT function setter first runs a check.
        /// </summary>
        private bool isMoveEnabled;
        private bool isZoneEnabled;
        private bool isIndividualZoneEnabled;

        public AxisContentIOViewModel(IDataService dataService) : base(dataService)
        {
        }

        #region INPUT
        public int InputFilter
        {
            get
            {
                return motorParameters.InputFunctions.Filter;
            }
            set
            {
                // Input filter is kept between 1 and 50.
                Utilities.CheckLimits(ref value, 1, 50);
                motorParameters.InputFunctions.Filter = value;
                // Notification follows the clamp so the view re-reads the stored value rather than
                // the typed one. Example: entering 80 stores 50, and the view then shows 50.
                RaisePropertyChanged();
            }
        }

        public bool IN1Inverted
        {
            get
            {
                // Bit 0 is IN1, bit 1 is IN2, and so on up to bit 5 for IN6.
                return (motorParameters.InputFunctions.Logic & 0b0000001) > 0;
            }
            set
            {
                // Clearing masks with 0b0111110, which also clears bit 6 and any higher bits; the
                // other IN setters do the same.
                motorParameters.InputFunctions.Logic = value ? motorParameters.InputFunctions.Logic | 0b0000001 : motorParameters.InputFunctions.Logic & 0b0111110;
            }
        }
        /// <summary>
        /// Same pattern as IN1 on bit 1. Example: Logic 0b0000101 with IN2 set true becomes
        /// 0b0000111, leaving bits 0 and 2 as they were.
        /// </summary>
        public bool IN2Inverted
        {
            get
            {
                return (motorParameters.InputFunctions.Logic & 0b0000010) > 0;
            }
            set
            {
                motorParameters.InputFunctions.Logic = value ? motorParameters.InputFunctions.Logic | 0b0000010 : motorParameters.InputFunctions.Logic & 0b0111101;
            }
        }
        public bool IN3Inverted
        {
            get
            {
                return (motorParameters.InputFunctions.Logic & 0b0000100) > 0;
            }
            set
            {
                motorParameters.InputFunctions.Logic = value ? motorParameters.InputFunctions.Logic | 0b0000100 : motorParameters.InputFunctions.Logic & 0b0111011;
            }
        }
        public bool IN4Inverted
        {
            get
            {
                return (motorParameters.InputFunctions.Logic & 0b0001000) > 0;
            }
            set
            {
                motorParameters.InputFunctions.Logic = value ? motorParameters.InputFunctions.Logic | 0b0001000 : motorParameters.InputFunctions.Logic & 0b0110111;
            }
        }
        public bool IN5Inverted
        {
            get
            {
                return (motorParameters.InputFunctions.Logic & 0b0010000) > 0;
            }
            set
            {
                motorParameters.InputFunctions.Logic = value ? motorParameters.InputFunctions.Logic | 0b0010000 : motorParameters.InputFunctions.Logic & 0b0101111;
            }
        }
        /// <summary>
        /// Clearing uses 0b0011111. Example: Logic 0b1100000 cleared for IN6 gives 0, because bit 6
        /// is dropped along with bit 5.
        /// </summary>
        public bool IN6Inverted
        {
            get
            {
                return (motorParameters.InputFunctions.Logic & 0b0100000) > 0;
            }
            set
            {
                motorParameters.InputFunctions.Logic = value ? motorParameters.InputFunctions.Logic | 0b0100000 : motorParameters.InputFunctions.Logic & 0b0011111;
            }
        }

        /// <summary>
        /// These list getters dereference axis without a null check, so they need a selected axis.
        /// </summary>
        public ObservableCollection<string> PTypeMethodList
        {
            get
            {
                return axis.Motor.PTypeMethodList;
            }
        }
        /// <summary>
        /// Stored as written, with no clamp against the length of PTypeMethodList.
        /// </summary>
        public int PulseInputMethod
        {
            get
            {
                return motorParameters.InputFunctions.PulseInputMethod;
            }
            set
            {
                motorParameters.InputFunctions.PulseInputMethod = value;
            }
        }

        //Collection
        public ObservableCollection<string> IN1Functions
        {
            get
            {
                return axis.Motor.Input1FunctionList;
            }
        }
        /// <summary>
        /// Written through unchanged; the view picks it from IN1Functions, and no range check is
        /// made here.
        /// </summary>
        public int IN1Function
        {
            get
            {
                return motorParameters.InputFunctions.IN1Function;
            }
            set
            {
                motorParameters.InputFunctions.IN1Function = value;
            }
        }


        //Collection
        public ObservableCollection<string> IN2Functions
        {
            get
            {
                return axis.Motor.Input2FunctionList;
            }
        }
        public int IN2Function
        {
            get
            {
                return motorParameters.InputFunctions.IN2Function;
            }
            set
            {
                motorParameters.InputFunctions.IN2Function = value;
            }
        }

        //Collection
        public ObservableCollection<string> IN5Functions
        {
            get
            {
                return axis.Motor.Input5FunctionList;
            }
        }


        public int IN5Function
        {
            get
            {
                return motorParameters.InputFunctions.IN5Function;
            }
            set
            {
                motorParameters.InputFunctions.IN5Function = value;
            }
        }

        /// <summary>
        /// Read-only descriptions taken from the motor for each of IN1 to IN6.
        /// </summary>
        public string IN1StaticFunction
        {
            get
            {
                // Null-conditional on axis only, so no axis gives null but a null Motor still
                // throws.
                return axis?.Motor.IN1StaticFunction;
            }
        }

        public string IN2StaticFunction
        {
            get
            {
                return axis?.Motor.IN2StaticFunction;
            }
        }
        public string IN3StaticFunction
        {
            get
            {
                return axis?.Motor.IN3StaticFunction;
            }
        }
        public string IN4StaticFunction
        {
            get
            {
                return axis?.Motor.IN4StaticFunction;
            }
        }

        public string IN5StaticFunction
        {
            get
            {
                return axis?.Motor.IN5StaticFunction;
            }
        }

        public string IN6StaticFunction
        {
            get
            {
                return axis?.Motor.IN6StaticFunction;
            }
        }

        /// <summary>
        /// Stored on the motor parameters themselves, not under InputFunctions.
        /// </summary>
        public int InputTorqueLimit
        {
            get
            {
                return motorParameters.TorqueLimit;
            }
            set
            {
                // Torque limit is kept between 1 and 100.
                Utilities.CheckLimits(ref value, 1, 100);
                motorParameters.TorqueLimit = value;
                RaisePropertyChanged();
            }
        }
        #endregion INPUT

        #region OUTPUT
        
        public bool EncoderEnabled
        {
            get
            {
                // Function 0 means the encoder output is on; any other value reads as off.
                return motorParameters.OutputFunctions.Function == 0;
            }
            // Only 0 or 1 is ever written here. Example: a stored Function of 2 reads as off, and
            // writing false replaces it with 1.
            set
            {
                // Encoder output overrides the OUT functions, so every availability flag for move
                // and zone is recomputed.
                motorParameters.OutputFunctions.Function = value ? 0 : 1;
                // Function is written before the checks so that each check reads the new encoder
                // state.
                CheckMoveEnabled();
                CheckZoneEnabled();
                CheckIndividualZoneEnabled();
                RaisePropertyChanged();
            }
        }

        public bool OUT1Inverted
        {
            get
            {
                // Bit 0 is OUT1, bit 1 is OUT2, bit 2 is OUT3; clearing masks keep only the other
                // two bits.
                return (motorParameters.OutputFunctions.Logic & 0b001) != 0;
            }
            set
            {
                // Clearing with 0b110 also drops any bit above bit 2. Example: Logic 0b1011 with
                // OUT1 cleared becomes 0b0010.
                motorParameters.OutputFunctions.Logic = value ? motorParameters.OutputFunctions.Logic | 0b001 : motorParameters.OutputFunctions.Logic & 0b110;
            }
        }
        public bool OUT2Inverted
        {
            get
            {
                return (motorParameters.OutputFunctions.Logic & 0b010) > 0;
            }
            set
            {
                motorParameters.OutputFunctions.Logic = value ? motorParameters.OutputFunctions.Logic | 0b010 : motorParameters.OutputFunctions.Logic & 0b101;
            }
        }
        public bool OUT3Inverted
        {
            get
            {
                return (motorParameters.OutputFunctions.Logic & 0b100) > 0;
            }
            set
            {
                motorParameters.OutputFunctions.Logic = value ? motorParameters.OutputFunctions.Logic | 0b100 : motorParameters.OutputFunctions.Logic & 0b011;
            }
        }
        
        //Collection
        public ObservableCollection<string> OUT1Functions
        {
            get
            {
                // All three OUT terminals offer the same motor list, so OUT1Functions,
                // OUT2Functions and OUT3Functions return the same collection.
                return axis.Motor.OutputFunctionList;
            }
        }


        public int OUT1Function
        {
            get
            {
                return motorParameters.OutputFunctions.OUT1Function;
            }
            set
            {
                // Any OUT change can add or remove a move or zone function, so all three
                // availability flags are recomputed.
                motorParameters.OutputFunctions.OUT1Function = value;
                // The order of these three calls does not matter, since each check reads only the
                // OUT functions and the encoder state, never another flag.
                CheckZoneEnabled();
                CheckMoveEnabled();
                CheckIndividualZoneEnabled();
            }
        }



        //Collection
        public ObservableCollection<string> OUT2Functions
        {
            get
            {
                return axis.Motor.OutputFunctionList;
            }
        }


        public int OUT2Function
        {
            get
            {
                return motorParameters.OutputFunctions.OUT2Function;
            }
            set
            {
                motorParameters.OutputFunctions.OUT2Function = value;
                CheckZoneEnabled();
                CheckMoveEnabled();
                CheckIndividualZoneEnabled();
            }
        }


        //Collection
        public ObservableCollection<string> OUT3Functions
        {
            get
            {
                return axis.Motor.OutputFunctionList;
            }
        }
        public int OUT3Function
        {
            get
            {
                return motorParameters.OutputFunctions.OUT3Function;
            }
            set
            {
                motorParameters.OutputFunctions.OUT3Function = value;
                CheckZoneEnabled();
                CheckMoveEnabled();
                CheckIndividualZoneEnabled();
            }
        }

        public int Move
        {
            get
            {
                return motorParameters.OutputFunctions.MoveThreshold;
            }
            set
            {
                // Only the lower bound has effect here. Example: -5 is stored as 0.
                Utilities.CheckLimits(ref value, 0, int.MaxValue);
                motorParameters.OutputFunctions.MoveThreshold = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// ZonePlus and ZoneMinus are not checked against each other, so ZonePlus may end up below
        /// ZoneMinus.
        /// </summary>
        public int ZonePlus
        {
            get
            {
                return motorParameters.OutputFunctions.ZonePlus;
            }
            set
            {
                // The full int range is allowed, so this clamp never changes the value.
                Utilities.CheckLimits(ref value, int.MinValue, int.MaxValue);
                motorParameters.OutputFunctions.ZonePlus = value;
                RaisePropertyChanged();
            }
        }
        public int ZoneMinus
        {
            get
            {
                return motorParameters.OutputFunctions.ZoneMinus;
            }
            set
            {
                Utilities.CheckLimits(ref value, int.MinValue, int.MaxValue);
                motorParameters.OutputFunctions.ZoneMinus = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The flag setters go through Set, which raises a change only when the value differs, so a
        /// repeated check with the same result causes no notification.
        /// </summary>
        public bool IsMoveEnabled
        {
            get
            {
                return isMoveEnabled;
            }
            set
            {
                Set(ref isMoveEnabled, value);
            }
        }
        public bool IsZoneEnabled
        {
            get
            {
                return isZoneEnabled;
            }
            set
            {
                Set(ref isZoneEnabled, value);
            }
        }

        public bool IsIndividualZoneEnabled
        {
            get
            {
                return isIndividualZoneEnabled;
            }
            set
            {
                Set(ref isIndividualZoneEnabled, value);
            }
        }

        /// <summary>
        /// Example: OUT2Function set to 5 with the encoder off gives true; turning the encoder on
        /// gives false whatever the OUT functions are.
        /// </summary>
        private void CheckMoveEnabled()
        {
            // Move threshold is editable only when an output is set to function 5 and the encoder
            // output is off.
            IsMoveEnabled = (OUT1Function == 5 || OUT2Function == 5 || OUT3Function == 5) && !EncoderEnabled;
        }

        /// <summary>
        /// Each check looks only for its own function number. Example: OUT1 at 4 and OUT3 at 3 with
        /// the encoder off enables both the zone limits and the individual zone.
        /// </summary>
        private void CheckZoneEnabled()
        {
            // Zone limits are editable only when an output is set to function 4 and the encoder
            // output is off.
            IsZoneEnabled = (OUT1Function == 4 || OUT2Function == 4 || OUT3Function == 4) && !EncoderEnabled;
        }
        private void CheckIndividualZoneEnabled()
        {
            // Individual zone is available only when an output is set to function 3 and the
            // encoder output is off.
            IsIndividualZoneEnabled = (OUT1Function == 3 || OUT2Function == 3 || OUT3Function == 3) && !EncoderEnabled;
        }
        #endregion

        /// <summary>
        /// Nothing runs when the axis changes, so the availability flags keep the values from the
        /// last setter call until a setter runs again.
        /// </summary>
        protected override void EndSelectedAxisChanged()
        {
        }

        protected override void BeginSelectedAxisChanged()
        {
        }
    }
}
