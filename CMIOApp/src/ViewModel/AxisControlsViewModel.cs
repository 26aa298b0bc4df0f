/*
 * Drives the selected axis's motor from the UI: motion commands, a jog/inch slider, COM port
 * connect and disconnect, and reading or saving parameters behind a progress dialog. It follows
 * axis changes by unhooking its handlers from the old axis in BeginSelectedAxisChanged, hooking
 * the new one in EndSelectedAxisChanged, and then refreshing every binding. Motor and axis events
 * are translated into this view model's property names. Most getters fall back to a default when
 * no axis is selected. The connection service supplies the list of ports and notifies when it
 * changes.
 */
using CMIOApp.Services;
using CMIOApp.View;
using CMIOApp.View.Dialogs;
using CMIOManager.Connections;
using GalaSoft.MvvmLight.Command;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace CMIOApp.ViewModel
{
    public class AxisControlsViewModel : MyViewModelBase
    {

        #region Private Fields
        /// <summary>
        /// isJog selects the slider mode, which is symmetric around zero in jog mode. isJogging
        /// becomes true once a jog value has been sent and is cleared on slider mouse-up.
        /// </summary>
        private bool isJog, isJogging;
        private int maxSliderValue, inchDistance, minSliderValue, sliderValue;
        /// <summary>
        /// port is the user's chosen port name, shown while no port is open. connectButtonContent
        /// doubles as the connect/disconnect state read by ConnectPort.
        /// </summary>
        private string connectButtonContent, port;
        private readonly IConnectionService connectionService;
        #endregion

        #region Constructor
        public AxisControlsViewModel(IDataService dataService, IConnectionService connectionService) : base(dataService)
        {
            if (connectionService == null)
            {
                throw new ArgumentNullException("connectionService", "Connection service is null");
            }

            this.connectionService = connectionService;

            // This keeps Ports in step with the service's AvailableCOMPorts notifications.
            connectionService.PropertyChanged += ConnectionService_PropertyChanged;
            ClearErrorCommand = new RelayCommand(() => axis?.Motor.ClearError());
            StopCommand = new RelayCommand(() => axis?.Motor.Stop());
            HomeCommand = new RelayCommand(() => axis?.Motor.Home());
            ZeroCommand = new RelayCommand(() => axis?.Motor.Zero());
            Execute0Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(0));
            Execute1Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(1));
            Execute2Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(2));
            Execute3Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(3));
            Execute4Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(4));
            Execute5Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(5));
            Execute6Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(6));
            Execute7Command = new RelayCommand(() => axis?.Motor.ExecuteMotionRecord(7));
            // Inch receives the distance and MaxSliderValue. The negative command negates only the
            // distance.
            InchPositiveCommand = new RelayCommand(() => axis?.Motor.Inch(InchDistance, MaxSliderValue));
            InchNegativeCommand = new RelayCommand(() => axis?.Motor.Inch(-InchDistance, MaxSliderValue));
            JogSliderMouseUpCommand = new RelayCommand(JogSliderMouseUp);
            // The command can execute only when port contains "COM". The Port setter re-queries
            // it.
            ConnectPortCommand = new RelayCommand(ConnectPort, () => CanExecuteConnectPortCommand());
            SaveToMotorCommand = new RelayCommand(() => SaveToMotor());
            ReadFromMotorCommand = new RelayCommand(() => ReadFromMotor());
            // Sends a fixed command string through the motor's CML writer. The string is passed
            // through unchanged.
            CyclePowerCommand = new RelayCommand(() => axis?.Motor.CML.WriteCML("W.1=7117,|4.1\r"));
            ConnectButtonContent = "Connect";
            // The order matters. Setting MaxSliderValue runs SetSliderLimits while isJog is still
            // false, so MinSliderValue becomes 0. Then IsJog = true changes it to -100 and resets
            // SliderValue to 0, which sends no jog because isJogging is false.
            MaxSliderValue = 100;
            InchDistance = 100;
            SliderValue = 0;
            IsJog = true;
         
        }
		#endregion

		#region Commands

		public RelayCommand ClearErrorCommand { get; private set; }

        public RelayCommand StopCommand { get; private set; }

        public RelayCommand HomeCommand { get; private set; }

        public RelayCommand ZeroCommand { get; private set; }

        public RelayCommand Execute0Command { get; private set; }

        public RelayCommand Execute1Command { get; private set; }

        public RelayCommand Execute2Command { get; private set; }

        public RelayCommand Execute3Command { get; private set; }

        public RelayCommand Execute4Command { get; private set; }

        public RelayCommand Execute5Command { get; private set; }

        public RelayCommand Execute6Command { get; private set; }

        public RelayCommand Execute7Command { get; private set; }

        public RelayCommand InchPositiveCommand { get; private set; }

        public RelayCommand InchNegativeCommand { get; private set; }

        public RelayCommand JogSliderMouseUpCommand { get; private set; }

        public RelayCommand ConnectPortCommand { get; private set; }

        public RelayCommand SaveToMotorCommand { get; private set; }

        public RelayCommand ReadFromMotorCommand { get; private set; }

        public RelayCommand CyclePowerCommand { get; private set; }

        #endregion

        #region Getters/Setters
        public bool IsMotorConnected
        {
            get
            {
                // Unlike IsConnected, this also requires the motor to report the correct series.
                return axis == null ? false : axis.Motor.Connected && axis.Motor.IsCorrectSeries;
            }
        }

        public bool IsConnected
        {
            get
            {
                return axis == null ? false : axis.Motor.Connected;
            }
        }

        public bool IsPortOpen
        {
            get
            {
                
                // This getter changes state: it rewrites ConnectButtonContent to match the port,
                // and ConnectPort uses that text to choose between connecting and disconnecting.
                // Any read of IsPortOpen or Port, including the binding refresh raised from
                // Motor_PropertyChanged, resynchronises it.
                if(axis != null)
                {
                    if (axis.Motor.IsPortOpen)
                    {
                        ConnectButtonContent = "Disconnect";
                    }
                    else
                    {
                        ConnectButtonContent = "Connect";
                    }

                    return axis.Motor.IsPortOpen;
                }
                else
                {
                    ConnectButtonContent = "Connect";
                    return false;
                }
            }
        }

        public bool IsResponding
        {
            get
            {
                // With no axis this reports true, so the UI shows no "not responding" state when
                // nothing is selected.
                return axis == null ? true : axis.Motor.IsResponding;
            }
        }

        public string ConnectButtonContent
        {
            get
            {
                return connectButtonContent;
            }
            set
            {
                Set<string>(ref connectButtonContent, value);
            }
        }

        public ObservableCollection<string> Ports
        {
            get
            {
                return connectionService.AvailableCOMPorts;
            }
        }

        public string Port
        {
            get
            {
                // Shows the open port's COM number while a port is open, and otherwise the user's
                // pick. Reading it also refreshes the button text through IsPortOpen.
                if (IsPortOpen)
                    return axis.Motor.ConnectionInfo.COMPortNo;
                else return port;

                
            }
            set
            {
                Set<string>(ref port, value);
                ConnectPortCommand.RaiseCanExecuteChanged();
            }
        }

        public bool EnableMotor
        {
            get
            {
                return axis == null? false : axis.Motor.IsEnabled;
            }
            set
            {
                // The binding for EnableMotor is refreshed when the motor reports "IsEnabled",
                // which Motor_PropertyChanged maps to "EnableMotor".
                axis?.Motor.EnableMotor(value);
                RaisePropertyChanged("IsEnabled");
            }
        }

        public bool IsError
        {
            get
            {
                if(axis != null)
                {
                    return axis.Motor.IsError;
                }

                return false;
            }
        }

        public bool IsJog
        {
            get
            {
                return isJog;
            }
            set
            {
                Set<bool>(ref isJog, value);
                // Changing the mode recomputes the slider range at once.
                SetSliderLimits();
            }
        }

        public int MaxSliderValue
        {
            get
            {
                return maxSliderValue;
            }
            set
            {
                Set(ref maxSliderValue, value);
                SetSliderLimits();
            }
        }

        public int InchDistance
        {
            get
            {
                return inchDistance;
            }
            set
            {
                Set(ref inchDistance, value);
            }
        }

        public int MinSliderValue
        {
            get
            {
                return minSliderValue;
            }
            set
            {
                Set(ref minSliderValue, value);
            }
        }
        
        public int SliderValue
        {
            get
            {
                return sliderValue;
            }
            set
            {
                // A jog is sent for any nonzero value, or for 0 while a jog is in progress.
                // Dragging 0 to 40 and back to 0 sends Jog(40) and then Jog(0). A 0 set at rest
                // (constructor, SetSliderLimits, mouse-up) sends nothing.
                if (isJogging || value != 0)
                {
                    axis?.Motor.Jog(value);
                    isJogging = true;
                }

                Set(ref sliderValue, value);
            }
        }

        public string AxisName
        {
            get
            {
                if (axis != null)
                {
                    return axis.Name;
                }

                return "No axis selected";
            }
        }
        #endregion

        #region Callbacks
        private void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps motor property names to this view model's names. "Connected" feeds both
            // connection properties, and the two pass-through names are identical here.
            switch (e.PropertyName)
            {
                case "IsEnabled":
                    RaisePropertyChanged("EnableMotor");
                    break;

                case "IsError":
                    RaisePropertyChanged("IsError");
                    break;

                case "Connected":
                    RaisePropertyChanged("IsConnected");
                    RaisePropertyChanged("IsMotorConnected");
                    break;

                case "IsResponding":
                case "IsPortOpen":
                    RaisePropertyChanged(e.PropertyName);
                    break;
                default:
                    break;
            }
        }

        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a rename matters here; it refreshes the header text.
            if (e.PropertyName == "Name")
            {
                RaisePropertyChanged("AxisName");
            }
        }

        private void ConnectionService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AvailableCOMPorts")
            {
                RaisePropertyChanged("Ports");
            }
        }
        #endregion

        #region Overrides

        protected override void BeginSelectedAxisChanged()
        {
            // axis is dereferenced without a null check, so it must be set when this runs.
            // Unhooking here keeps the old axis from raising this view model's properties after
            // the switch.
            axis.PropertyChanged -= Axis_PropertyChanged;
            axis.Motor.PropertyChanged -= Motor_PropertyChanged;
        }

        protected override void EndSelectedAxisChanged()
        {
            // Handlers move here from the previous axis, which BeginSelectedAxisChanged left.
            axis.PropertyChanged += Axis_PropertyChanged;
            axis.Motor.PropertyChanged += Motor_PropertyChanged;
            // Every property reads from the new axis, so the connect command is re-queried and all
            // bindings are raised together.
            ConnectPortCommand.RaiseCanExecuteChanged();
            RaiseAllChanged();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// In jog mode a MaxSliderValue of 100 gives a range of -100 to 100 and recentres the
        /// slider. Otherwise the range is 0 to 100, and the slider value is left as it is.
        /// </summary>
        private void SetSliderLimits()
        {
            if (isJog)
            {
                MinSliderValue = -MaxSliderValue;
                SliderValue = 0;
            }
            else
            {
                MinSliderValue = 0;
            }
        }

        private void JogSliderMouseUp()
        {
            // isJogging is cleared first so that resetting the slider sends no Jog(0). The stop is
            // then issued explicitly instead.
            isJogging = false;
            SliderValue = 0;
            axis?.Motor.Stop();
        }

        private void ConnectPort()
        {
            // The choice rests on the button text kept by the IsPortOpen getter. Connecting always
            // uses COM type at 38400 baud on the port shown by Port.
            if (ConnectButtonContent == "Connect")
            {
                try
                {
                    axis.Motor.Connect(new ConnectionInformation()
                    {
                        COMPortNo = Port,
                        BaudRate = 38400,
                        Type = ConnectionType.COM
                    });

                }
                catch (Exception e)
                {
                    // Connection errors are shown to the user instead of propagating out of the
                    // command.
                    MessageBox.Show(e.Message);
                }
            }
            else if(ConnectButtonContent == "Disconnect")
            {
                try
                {
                    axis.Motor.Disconnect();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }

            // IsConnected is raised after either branch, whether or not the call succeeded.
            RaisePropertyChanged("IsConnected");
        }

        private bool CanExecuteConnectPortCommand()
        {
            // This checks the port field, not the Port property, so it uses the user's pick even
            // while a port is open. Example: "COM3" gives true, while null, "" or a name without
            // "COM" gives false.
            if (string.IsNullOrEmpty(port) == true)
            {
                return false;
            }

            if (port.Contains("COM") == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void ReadFromMotor()
        {
            // Opens a ProgressDialog in the "RootDialog" host. The read starts in the handler once
            // the dialog is open.
            DialogHost.Show(new ProgressDialog(), "RootDialog", ReadFromMotor_OpeningEventHandler);
        }

        private async void ReadFromMotor_OpeningEventHandler(object sender, DialogOpenedEventArgs eventArgs)
        {
            try
            {
                // On success the dialog closes. Any exception instead replaces its content with a
                // message dialog and leaves it open for the user to dismiss.
                await axis.ReadFromMotor();
                eventArgs.Session.Close();
            }
            catch
            {
                eventArgs.Session.UpdateContent(new MessageDialog("Read Timeout", "Unable to read from the motor. Please check the port and connection"));
            }
           
        }

        private void SaveToMotor()
        {
            DialogHost.Show(new ProgressDialog(), "RootDialog", SaveToMotor_OpeningEventHandler);
        }

        private async void SaveToMotor_OpeningEventHandler(object sender, DialogOpenedEventArgs eventArgs)
        {
            try
            {
                // Mirrors the read path and shows the same message dialog on any exception.
                await axis.SaveToMotor();
                eventArgs.Session.Close();
            }
            catch
            {
                eventArgs.Session.UpdateContent(new MessageDialog("Read Timeout", "Unable to read from the motor. Please check the port and connection"));
            }

        }
        #endregion
    }
}
