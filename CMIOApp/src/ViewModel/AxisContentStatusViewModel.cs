/*
 * Shows a motor's status-report settings to the view and writes changes straight into the
 * inherited motorParameters.StatusParameters, so this view model keeps no copy of its own. Six
 * flags are single bits of one StatusReport integer. The LED flag is an inverted 0/1 field. Four
 * thresholds pass through Utilities.CheckLimits before being stored. The constructor writes its
 * defaults through the same setters, so the bit masks and limit checks apply to them too.
 */
using CMIOApp.Services;

namespace CMIOApp.ViewModel
{
    public class AxisContentStatusViewModel : MyViewModelBase
    {
        public AxisContentStatusViewModel(IDataService dataService) : base(dataService)
        {
            Load();
        }

        private void Load()
        {
            // Each flag is set or cleared explicitly, so bits 0 to 5 always end up as 0x0B (bits
            // 0, 1 and 3 set), whatever StatusReport held before. Because some flags are cleared
            // with a byte mask, every bit above bit 7 is zeroed as well.
            IsInPositionStatusEnabled = true;
            IsInputStatusEnabled = true;
            IsOutputStatusEnabled = false;
            IsNoLocalEchoEnabled = true;
            IsCommentEnabled = false;
            IsWarningEnabled = false;
            IsStatusLEDEnabled = true;

            // These go through the property setters, so each default is checked against its
            // setter's bounds: 80 against 0 to 100, 500 against 1 to 32767, and 200 against 100 to
            // 10000.
            TemperatureWarning = 80;
            LoadWarning = 80;
            ErrorOverflow = 500;
            OverloadTime = 200;
        }

        public bool IsInPositionStatusEnabled
        {
            get
            {
                // Bit 0 of StatusReport; any other bits do not affect the result.
                return (motorParameters.StatusParameters.StatusReport & 0x01) > 0 ? true : false;
            }
            set
            {
                // Setting ORs the bit in, and clearing ANDs with its complement within one byte.
                // For example, 0x0B cleared here gives 0x0A, and 0x10B would also lose bit 8.
                motorParameters.StatusParameters.StatusReport = value ?
                    motorParameters.StatusParameters.StatusReport | 0x01 :
                    motorParameters.StatusParameters.StatusReport & 0xFE;
            }
        }

        public bool IsInputStatusEnabled
        {
            get
            {
                // Bit 1, with mask 0x02 to set it and 0xFD to clear it.
                return (motorParameters.StatusParameters.StatusReport & 0x02) > 0 ? true : false;
            }
            
            set
            {
                motorParameters.StatusParameters.StatusReport = value ?
                   motorParameters.StatusParameters.StatusReport | 0x02 :
                   motorParameters.StatusParameters.StatusReport & 0xFD;

            }
        }

        public bool IsOutputStatusEnabled
        {
            get
            {
                // Bit 2, with mask 0x04 to set it and 0xFB to clear it.
                return (motorParameters.StatusParameters.StatusReport & 0x04) > 0 ? true : false;
            }
            set
            {
                motorParameters.StatusParameters.StatusReport = value ?
                   motorParameters.StatusParameters.StatusReport | 0x04 :
                   motorParameters.StatusParameters.StatusReport & 0xFB;
            }
        }

        public bool IsNoLocalEchoEnabled
        {
            get
            {
                // Bit 3, with mask 0x08 to set it and 0xF7 to clear it.
                return (motorParameters.StatusParameters.StatusReport & 0x08) > 0 ? true : false;
            }
            set
            {
                motorParameters.StatusParameters.StatusReport = value ?
                   motorParameters.StatusParameters.StatusReport | 0x08 :
                   motorParameters.StatusParameters.StatusReport & 0xF7;
            }
        }

        public bool IsCommentEnabled
        {
            get
            {
                // Bit 4, with mask 0x10 to set it and 0xEF to clear it.
                return (motorParameters.StatusParameters.StatusReport & 0x10) > 0 ? true : false;
            }
            set
            {
                motorParameters.StatusParameters.StatusReport = value ?
                   motorParameters.StatusParameters.StatusReport | 0x10 :
                   motorParameters.StatusParameters.StatusReport & 0xEF;
            }
        }

        public bool IsWarningEnabled
        {
            get
            {
                // Bit 5, with mask 0x20 to set it and 0xDF to clear it.
                return (motorParameters.StatusParameters.StatusReport & 0x20) > 0 ? true : false;
            }
            set
            {
                motorParameters.StatusParameters.StatusReport = value ?
                   motorParameters.StatusParameters.StatusReport | 0x20 :
                   motorParameters.StatusParameters.StatusReport & 0xDF;
            }
        }


        public bool IsStatusLEDEnabled
        {
            get
            {
                // Inverted: a stored 0 means enabled, and any positive value means disabled. The
                // setter writes only 0 or 1.
                return motorParameters.StatusParameters.StatusLEDEnabled > 0 ? false : true;
            }
            set
            {
                motorParameters.StatusParameters.StatusLEDEnabled = value ? 0 : 1;
            }
        }

        public int TemperatureWarning
        {
            get
            {
                return motorParameters.StatusParameters.TemperatureWarningThreshold;
            }
            set
            {
                // value is passed by ref with bounds 0 and 100, so whatever CheckLimits leaves in
                // it is what gets stored and announced.
                Utilities.CheckLimits(ref value, 0, 100);
                motorParameters.StatusParameters.TemperatureWarningThreshold = value;
                RaisePropertyChanged();
            }
        }

        public int LoadWarning
        {
            get
            {
                return motorParameters.StatusParameters.LoadWarningThreshold;
            }
            set
            {
                Utilities.CheckLimits(ref value, 0, 100);
                motorParameters.StatusParameters.LoadWarningThreshold = value;
                RaisePropertyChanged();
            }
        }

        public int ErrorOverflow 
        {
            get
            {
                return motorParameters.StatusParameters.PositionErrorOverflowThreshold;
            }
            set
            {
                // The lower bound is 1, not 0, so this threshold differs from the two
                // percentage-style ones above.
                Utilities.CheckLimits(ref value, 1, 32767);
                motorParameters.StatusParameters.PositionErrorOverflowThreshold = value;
                RaisePropertyChanged();
            }
        }

        public int OverloadTime
        {
            get
            {
                return motorParameters.StatusParameters.OverloadDetectionTime;
            }
            set
            {
                // Bounds 100 to 10000; the default of 200 set in Load lies inside them.
                Utilities.CheckLimits(ref value, 100, 10000);
                motorParameters.StatusParameters.OverloadDetectionTime = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Every property reads motorParameters on each access, so this view model has no handlers
        /// or cached values to move on an axis change.
        /// </summary>
        protected override void EndSelectedAxisChanged()
        {
            
        }

        protected override void BeginSelectedAxisChanged()
        {
          
        }
    }
}
