/*
 * Shows gain tuning for the motor. Stiffness and type are stored in motorParameters.GainSettings,
 * while inertia mismatch lives only in a local field. The S-curve gain uses a stored value of 0 to
 * mean disabled. The sCurve field remembers the last S-curve value while it is disabled, so
 * enabling it restores that value. Load sets the Min/Max properties before the values, because the
 * setters check against them.
 */
using CMIOApp.Services;
using GalaSoft.MvvmLight.Command;
using System;

namespace CMIOApp.ViewModel
{
    public class AxisContentTuningViewModel : MyViewModelBase
    {
        /// <summary>
        /// inertiaMismatch is never written to GainSettings. sCurve holds the S-curve value to
        /// restore when the curve is enabled.
        /// </summary>
        private int inertiaMismatch, sCurve;

        public RelayCommand ResetToDefaultsCommand { get; private set; }

        public AxisContentTuningViewModel(IDataService dataService) : base(dataService)
        {
            ResetToDefaultsCommand = new RelayCommand(ResetToDefaults, () => true );
            Load();
        }

        private void Load()
        {
            // The limits must come first: with Min and Max still 0, setting a stiffness of 30
            // would be checked against the range 0 to 0.
            ServoStiffnessMin = 10;
            ServoStiffnessMax = 200;
            ServoStiffness = 30;

            InertiaMismatchMax = 100;
            InertiaMismatchMin = 1;
            InertiaMismatch = 10;

            SCurveMax = 1024;
            SCurveMin = 1;
            SCurve = 512;
            // The S-curve starts disabled, with 512 remembered for when it is enabled.
            IsSCurveEnabled = false;


        }

        public int ServoStiffness
        {
            get
            {
                return motorParameters.GainSettings.GainStiffness;
            }
            set
            {
                Utilities.CheckLimits(ref value, ServoStiffnessMin, ServoStiffnessMax);
                motorParameters.GainSettings.GainStiffness = value;
                RaisePropertyChanged();
            }
        }

        public bool IsTypeHinf
        {
            get
            {
                // Any positive Type reads as true; the setter stores only 1 or 0.
                return motorParameters.GainSettings.Type > 0? true : false;
            }
            set
            {
                motorParameters.GainSettings.Type = value ? 1 : 0;
            }
        }
        public int ServoStiffnessMax { get; set; }

        public int ServoStiffnessMin { get; set; }

        public int InertiaMismatch 
        {
            get
            {
                return inertiaMismatch;
            }
            set
            {
                Utilities.CheckLimits(ref value, InertiaMismatchMin, InertiaMismatchMax);
                // MvvmLight's Set raises PropertyChanged only when the value actually changes.
                Set<int>(ref inertiaMismatch, value);
            }
        }
        public int InertiaMismatchMax { get; set; }

        public int InertiaMismatchMin { get; set; }

        public bool IsSCurveEnabled
        {
            get
            {
                return motorParameters.GainSettings.SCurveGain > 0;
            }
            set
            {
                // Enabling writes back the last SCurve value. Disabling stores 0, which also makes
                // this property read false. The value shown is remembered first, so disabling
                // keeps the stored gain.
                sCurve = SCurve;
                motorParameters.GainSettings.SCurveGain = value? sCurve: 0;
                RaisePropertyChanged();
            }
        }

        public int SCurve
        {
            get
            {
                // The stored gain while enabled, the remembered value while disabled.
                return IsSCurveEnabled ? motorParameters.GainSettings.SCurveGain : sCurve;
            }
            set
            {
                // The bounds here are the literals 1 and 1024, not SCurveMin and SCurveMax.
                // Example: setting 512 while disabled stores sCurve = 512 and leaves the gain at
                // 0. Enabling later reads SCurve (512) and writes it to the gain.
                Utilities.CheckLimits(ref value, 1, 1024);
                Set<int>(ref sCurve, value);

                // Writes the gain only while the S-curve is enabled; while disabled the value is
                // remembered for enabling.
                if (IsSCurveEnabled) motorParameters.GainSettings.SCurveGain = value; 
            }
        }
        public int SCurveMax { get; set; }

        public int SCurveMin { get; set; }

        /// <summary>
        /// Only stiffness and inertia mismatch are reset. The S-curve and Type keep their current
        /// values.
        /// </summary>
        private void ResetToDefaults()
        {
            ServoStiffness = 30;
            InertiaMismatch = 10;
        }

        protected override void EndSelectedAxisChanged()
        {
            
        }

        protected override void BeginSelectedAxisChanged()
        {
            
        }
    }
}
