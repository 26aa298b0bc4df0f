/*
 * Lets the user view and change the motor model and motor type of the selected axis, and run
 * default, read and save actions on it. While a motor is connected, the model shown comes from the
 * motor and can't be edited. A type change on a connected motor asks for confirmation in a dialog,
 * runs the change in the background behind a progress view, and rolls the type back if the user
 * declines or the change fails. When no motor is connected, edits go straight into the base
 * class's motorParameters. Event handlers on the axis, its motor and motorParameters turn their
 * change notifications into this view model's property names.
 */
using CMIOApp.Services;
using CMIOManager;
using CMIOManager.Motor;
using GalaSoft.MvvmLight.Command;
using MaterialDesignThemes.Wpf;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace CMIOApp.ViewModel
{
    public class ConfigurationViewModel : MyViewModelBase
    {
        /// <summary>
        /// Type held before the latest change on a connected motor; ExecuteRunDialog gets it to
        /// roll back to.
        /// </summary>
        private int old_cmType;
        /// <summary>
        /// Backing index into CMTypes; it is synced from motorParameters.MotorType without
        /// notification here, in EndSelectedAxisChanged and in MotorParameters_PropertyChanged.
        /// </summary>
        private int cmType;

        public ConfigurationViewModel(IDataService dataService) : base(dataService)
        {
            CMModels = new ObservableCollection<string>
            {
                "CM3-17S50A",
                "CM3-17L50A",
                "CM3-23S50A",
                "CM3-23L50A"
            };

            // Passes through the setter, so -1 reaches motorParameters.MotorPartNumber only when
            // no motor is connected; while connected it is ignored.
            CMModel = -1;

            CMTypes = new ObservableCollection<string>
            {
                "Pulse Type", "I/O Type", "Direct Type"
            };

            // The null-conditional calls make each command do nothing while no axis is selected.
            SetDefaultsCommand = new RelayCommand(() => axis?.SetDefaults());
            ReadFromMotorCommand = new RelayCommand(() => axis?.ReadFromMotor());
            SaveToMotorCommand = new RelayCommand(() => axis?.SaveToMotor());

            // Set on the field so that building the view model raises no change and opens no
            // dialog.
            cmType = motorParameters.MotorType;
        }

        public RelayCommand SetDefaultsCommand { get; private set; }
        public RelayCommand ReadFromMotorCommand { get; private set; }
        public RelayCommand SaveToMotorCommand { get; private set; }

        public ObservableCollection<string> CMModels { get; private set; }
        /// <summary>
        /// Index of the motor part number; while connected, each read also copies the motor's value
        /// into motorParameters so the two agree.
        /// </summary>
        public int CMModel
        {
            get
            {
                if(IsConnected)
                {
                    motorParameters.MotorPartNumber = axis.Motor.MotorParameters.MotorPartNumber;
                    return axis.Motor.MotorParameters.MotorPartNumber;
                }
                else
                {
                    return motorParameters.MotorPartNumber;
                }
            }
            // Ignored while connected, because the part number then comes from the motor.
            set
            {
                if(!IsConnected)
                {
                    motorParameters.MotorPartNumber = value;
                }
            }
        }
        public ObservableCollection<string> CMTypes { get; private set; }
        public int CMType
        {
            get
            {
                return cmType;
            }
            // Connected: the new type is shown at once and the dialog decides whether it stays,
            // with the motor changed through axis.ChangeType. Not connected: the type only goes
            // into motorParameters.
            set
            {
                if (axis.Motor.Connected)
                {
                    old_cmType = cmType;
                    Set(ref cmType, value);
                    ExecuteRunDialog(old_cmType, cmType);
                }
                else
                {
                    Set(ref cmType, value);
                    motorParameters.MotorType = value;
                }
                
            }
        }

        public bool IsConnected
        {
            get
            {
                if (axis == null) return false;

                return axis.Motor.Connected;
            }
        }
        public string FirmwareVersion
        {
            get
            {
                if (axis == null) return "";

                return axis.Motor.MotorFirmware;
            }
        }
        public string SerialNumber
        {
            get
            {
                if (axis == null) return "";

                return axis.Motor.MotorSerialNumber;
            }
        }

        public string ChangeTypeMessage
        {
            get => changeTypeMessage;
            set => Set(ref changeTypeMessage, value);
        }
        private string changeTypeMessage;

        #region PrivateMethods
        /// <summary>
        /// Only the axis name is forwarded, under the view's name "AxisName".
        /// </summary>
        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "Name":
                    RaisePropertyChanged("AxisName");
                    break;
            }
        }
        /// <summary>
        /// Maps the motor's property names to this view model's names, so bindings on SerialNumber,
        /// FirmwareVersion and IsConnected refresh.
        /// </summary>
        private void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MotorSerialNumber":
                    RaisePropertyChanged("SerialNumber");
                    break;
                case "MotorFirmware":
                    RaisePropertyChanged("FirmwareVersion");
                    break;
                case "Connected":
                    RaisePropertyChanged("IsConnected");
                    break;
            }
        }

        /// <summary>
        /// Detaches exactly the handlers EndSelectedAxisChanged attaches, so a Begin/End pair
        /// around a change of axis leaves one subscription of each.
        /// </summary>
        protected override void BeginSelectedAxisChanged()
        {
            axis.PropertyChanged -= Axis_PropertyChanged;
            axis.Motor.PropertyChanged -= Motor_PropertyChanged;
            motorParameters.PropertyChanged -= MotorParameters_PropertyChanged;
        }
        protected override void EndSelectedAxisChanged()
        {
            axis.PropertyChanged += Axis_PropertyChanged;
            axis.Motor.PropertyChanged += Motor_PropertyChanged;
            motorParameters.PropertyChanged += MotorParameters_PropertyChanged;
            // Resyncs the type from the new parameters without raising a change, so no type-change
            // dialog opens.
            cmType = motorParameters.MotorType;
        }
        private void AvailableCOMPorts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Ports");
        }

        private void MotorParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "MotorType":
                    // A type change in the parameters, for example a rollback, reaches the view
                    // without running the CMType setter and its dialog.
                    cmType = motorParameters.MotorType;
                    RaisePropertyChanged("CMType");
                    break;

                case "MotorPartNumber":
                    RaisePropertyChanged("CMModel");
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Example: changing from index 0 to index 2 asks "Change from Pulse Type to Direct Type?".
        /// The await returns only once the dialog session closes, with the value passed to Close.
        /// </summary>
        private async void ExecuteRunDialog(int oldType, int newType)
        {
            ChangeTypeMessage = $"Change from {CMTypes[oldType]} to {CMTypes[newType]}?";
            //show dialog
            var result = await DialogHost.Show(new View.Dialogs.ChangeMotorTypeDialog(), "RootDialog", ClosingEventHandler);
            // A result of 0 means declined or failed: restore the previous type without running
            // the CMType setter again, which would reopen the dialog.
            if(result is int)
            {
                int iresult = (int)result;
                if(iresult == 0)
                {
                    motorParameters.MotorType = oldType;
                    cmType = oldType;
                    RaisePropertyChanged("CMType");
                }
            }
        }
        /// <summary>
        /// A parameter of 1, or one that is not an int, starts the change; any other int lets the
        /// dialog close at once with that value.
        /// </summary>
        private void ClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            if (eventArgs.Parameter is int)
            {
                int result = (int)eventArgs.Parameter;
                if (result != 1)
                {
                    return;
                }
            }
            // Keeping the dialog open lets it show progress while ChangeType runs.
            eventArgs.Cancel();
            eventArgs.Session.UpdateContent(new View.Dialogs.ProgressDialog());
            // Close on the UI thread once ChangeType finishes: with 2 when it succeeded, which is
            // neither 0 nor 1, so the new type stays; with 0 when it failed, so the old type is
            // restored.
            Task.Run(()=> axis.ChangeType(cmType)).ContinueWith((t, _)=> eventArgs.Session.Close(t.IsFaulted ? 0 : 2), null, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
