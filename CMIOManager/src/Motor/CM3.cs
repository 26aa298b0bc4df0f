/*
 * Drives one motor over a CMLChannel. Connect opens the port and starts a background loop that
 * asks for the identification every PollInterval until it is answered, then polls status while
 * EnablePolling is true. Disconnect, or the port leaving the system's list, cancels the loop and
 * closes the channel. Parameters Kn are read and written by walking a dotted property path from
 * parameterTable into MotorParameters by reflection, and motion records go as comma lists. Answers
 * update properties that raise PropertyChanged on whichever thread sets them, and commands are
 * written without waiting for an answer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CMIOManager.Connections;

namespace CMIOManager.Motor
{
    /// <summary>
    /// A CM3 motor on a serial port or TCP. Once the port is open, a background loop identifies
    /// the motor and then polls its status while EnablePolling is true.
    /// </summary>
    public class CM3 : ICM
    {
        /// <summary>
        /// Milliseconds between loop passes; a pass whose query times out first waits QueryTimeout,
        /// so such passes are about 1.2 s apart.
        /// </summary>
        public const int PollInterval = 200;

        /// <summary>
        /// The motor's parameter table: the value at index n - 1 is parameter Kn.
        /// </summary>
        private static readonly string[] parameterTable =
        {
            "MotorType", "SpeedOverride", "InPositionRange", "CoordinateDirection", "ServoONOFFSetting",
            "PushModeOperationMode", "PushMotionHoldingTime", "OpenLoopHoldingAngle", "OpenLoopHoldingDelay", "TorqueLimit",
            "Resolution.Resolution", "Resolution.SpeedUnit",
            "SoftwareLimits.LimitSetting", "SoftwareLimits.PositiveLimit", "SoftwareLimits.NegativeLimit", "SoftwareLimits.Unit",
            "GainSettings.GainStiffness", "GainSettings.Type", "GainSettings.SCurveGain",
            "InputFunctions.Filter", "InputFunctions.Logic", "InputFunctions.PulseInputMethod",
            "InputFunctions.IN1Function", "InputFunctions.IN2Function", "InputFunctions.IN5Function",
            "OutputFunctions.Function", "OutputFunctions.Logic", "OutputFunctions.OUT1Function", "OutputFunctions.OUT2Function",
            "OutputFunctions.OUT3Function", "OutputFunctions.MoveThreshold", "OutputFunctions.ZonePlus", "OutputFunctions.ZoneMinus",
            "OriginRoutine.Type", "OriginRoutine.TorquePercentage", "OriginRoutine.SingleTurnAbsoluteEnabled", "OriginRoutine.IN6Enabled",
            "OriginRoutine.DetectionRequired", "OriginRoutine.OriginDirection", "OriginRoutine.Speed", "OriginRoutine.Acceleration",
            "OriginRoutine.Offset", "OriginRoutine.OffsetUnit",
            "StatusParameters.StatusReport", "StatusParameters.StatusLEDEnabled", "StatusParameters.TemperatureWarningThreshold",
            "StatusParameters.LoadWarningThreshold", "StatusParameters.PositionErrorOverflowThreshold", "StatusParameters.OverloadDetectionTime"
        };

        // Input and output functions; indices are what InputFunctions and OutputFunctions store.
        private static readonly string[] pulseInputMethods = { "CW/CCW", "Pulse/Direction", "A/B Phase" };
        private static readonly string[] input1Functions = { "Origin Sensor", "Stop", "Pause" };
        private static readonly string[] input2Functions = { "Alarm Reset", "Stop", "Pause" };
        /// <summary>
        /// Input2FunctionList and Input5FunctionList use these IO arrays instead when MotorType is
        /// 1.
        /// </summary>
        private static readonly string[] input2FunctionsIO = { "Record Select" };
        private static readonly string[] input5Functions = { "Servo ON", "Stop", "Emergency Stop" };
        private static readonly string[] input5FunctionsIO = { "Start", "Start + Stop" };
        private static readonly string[] outputFunctions = { "In Position", "Alarm", "Servo Ready", "Individual Zone", "Zone", "Move" };

        // Fixed input functions by motor type: pulse, I/O, direct.
        private static readonly string[][] staticFunctions =
        {
            new[] { "Origin Sensor", "Alarm Reset", "Servo ON", "Origin Search", "Stop", "Trigger Search" },
            new[] { "Origin Sensor", "Record Select Bit 0", "Record Select Bit 1", "Record Select Bit 2", "Start", "Trigger Search" },
            new[] { "Origin Sensor", "Alarm Reset", "Servo ON", "Origin Search", "Stop", "Trigger Search" }
        };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Never null after construction, since the setter ignores null.
        /// </summary>
        private MotorParameters motorParameters;
        /// <summary>
        /// Cancels the loop of the current connection; null while disconnected.
        /// </summary>
        private CancellationTokenSource polling;
        private bool connected, isPortOpen, isResponding, isEnabled, isError;
        private MotorSeries attachedSeries;
        private string motorFirmware = "", motorSerialNumber = "";
        /// <summary>
        /// The last input bit field seen, so InputStatus is rebuilt only when the bits change.
        /// </summary>
        private int inputBits;
        private InputStatus inputStatus = new InputStatus(0);

        public CM3()
        {
            CML = new CMLChannel();
            CML.AnswerReceived += CML_AnswerReceived;
            CML.PortEvent += CML_PortEvent;
            MotorParameters = new MotorParameters();
            EnablePolling = true;
        }

        public CMLChannel CML { get; private set; }

        /// <summary>
        /// Setting null keeps the parameters the motor has.
        /// </summary>
        public MotorParameters MotorParameters
        {
            get { return motorParameters; }
            set
            {
                if (value == null) return;

                if (motorParameters != null)
                {
                    // Records of the replaced parameters stop writing to the motor.
                    foreach (var record in motorParameters.MotionRecords) record.CMLParameterChanged -= Record_CMLParameterChanged;
                }
                motorParameters = value;
                // Each record change is then sent at once while connected.
                foreach (var record in motorParameters.MotionRecords) record.CMLParameterChanged += Record_CMLParameterChanged;
            }
        }

        public ConnectionInformation ConnectionInfo { get; private set; }

        public bool Connected
        {
            get { return connected; }
            // IsCorrectSeries depends on both Connected and AttachedSeries, so both setters raise
            // it.
            private set { if (Set(ref connected, value)) RaisePropertyChanged(nameof(IsCorrectSeries)); }
        }

        public bool IsPortOpen { get => isPortOpen; private set => Set(ref isPortOpen, value); }
        public bool IsResponding { get => isResponding; private set => Set(ref isResponding, value); }
        public bool IsEnabled { get => isEnabled; private set => Set(ref isEnabled, value); }
        public bool IsError { get => isError; private set => Set(ref isError, value); }
        public string MotorFirmware { get => motorFirmware; private set => Set(ref motorFirmware, value); }
        public string MotorSerialNumber { get => motorSerialNumber; private set => Set(ref motorSerialNumber, value); }
        public InputStatus InputStatus { get => inputStatus; private set => Set(ref inputStatus, value); }

        public MotorSeries AttachedSeries
        {
            get { return attachedSeries; }
            private set { if (Set(ref attachedSeries, value)) RaisePropertyChanged(nameof(IsCorrectSeries)); }
        }

        /// <summary>
        /// True while no motor is connected, so only an attached motor of another series warns.
        /// </summary>
        public bool IsCorrectSeries
        {
            get { return !Connected || AttachedSeries == MotorSeries.CM3; }
        }

        public bool EnablePolling { get; set; }

        public ObservableCollection<string> PTypeMethodList { get { return List(pulseInputMethods); } }
        public ObservableCollection<string> Input1FunctionList { get { return List(input1Functions); } }
        public ObservableCollection<string> Input2FunctionList { get { return List(IsIOType ? input2FunctionsIO : input2Functions); } }
        public ObservableCollection<string> Input5FunctionList { get { return List(IsIOType ? input5FunctionsIO : input5Functions); } }
        public ObservableCollection<string> OutputFunctionList { get { return List(outputFunctions); } }
        public string IN1StaticFunction { get { return StaticFunction(0); } }
        public string IN2StaticFunction { get { return StaticFunction(1); } }
        public string IN3StaticFunction { get { return StaticFunction(2); } }
        public string IN4StaticFunction { get { return StaticFunction(3); } }
        public string IN5StaticFunction { get { return StaticFunction(4); } }
        public string IN6StaticFunction { get { return StaticFunction(5); } }

        private bool IsIOType
        {
            // Type 1 is the I/O type, matching row 1 of staticFunctions.
            get { return motorParameters.MotorType == 1; }
        }

        #region Connection

        /// <summary>
        /// Opens the port that ci names; the motor counts as connected once it has answered its
        /// identification.
        /// </summary>
        public void Connect(ConnectionInformation ci)
        {
            // Stops any earlier loop and closes the old port before a new one opens.
            Disconnect();

            ICMLPort port;
            if (ci.Type == ConnectionType.IP) port = new IPConnection();
            else port = new SerialPortConnection();

            // Throws if the link cannot connect; then none of the state below changes and no loop
            // starts.
            CML.Open(port, ci);
            ConnectionInfo = ci;
            IsPortOpen = true;

            polling = new CancellationTokenSource();
            var token = polling.Token;
            // The token is captured, so Disconnect cancelling this source ends this loop even
            // after polling is replaced.
            Task.Run(() => Run(token));
        }

        public void Disconnect()
        {
            // Cancelling first stops the loop from setting state after the reset below.
            polling?.Cancel();
            polling = null;
            CML.Close();

            IsPortOpen = false;
            Connected = false;
            IsResponding = false;
            IsEnabled = false;
        }

        private void CML_PortEvent(object sender, PortEventArgs e)
        {
            // Disconnect here also cancels the loop and closes the channel that raised the event.
            if (e.Event == PortEvents.PORT_NOT_IN_LIST) Disconnect();
        }

        private async Task Run(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Until the identification is answered, each pass asks for it instead of the
                    // status.
                    if (!Connected)
                    {
                        string id = await CML.Query("ID", "?ID.1\r").ConfigureAwait(false);
                        // The token is checked again because the answer may arrive after a
                        // Disconnect, and it must not undo that reset.
                        if (!token.IsCancellationRequested) Identify(id);
                    }
                    else if (EnablePolling)
                    {
                        string status = await CML.Query("ST", "?ST.1\r").ConfigureAwait(false);
                        if (!token.IsCancellationRequested) SetStatus(status);
                    }
                }
                catch (Exception)
                {
                    // No answer, or one that cannot be read: the loop goes on.
                    if (!token.IsCancellationRequested) IsResponding = false;
                }

                try
                {
                    // A cancelled delay ends at once, and the while test then stops the loop.
                    await Task.Delay(PollInterval, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// series,part,firmware,serial number
        /// </summary>
        private void Identify(string id)
        {
            // For "CM3,12,X,Y" the series is CM3, MotorPartNumber becomes 12, the firmware "X" and
            // the serial "Y"; missing fields give empty strings, and an unknown series name gives
            // Unknown.
            string[] fields = id.Split(',');
            AttachedSeries = Enum.TryParse(fields[0], out MotorSeries series) ? series : MotorSeries.Unknown;
            // A part number that is not an integer leaves the old one in place.
            if (fields.Length > 1 && int.TryParse(fields[1], out int part)) motorParameters.MotorPartNumber = part;
            MotorFirmware = fields.Length > 2 ? fields[2] : "";
            MotorSerialNumber = fields.Length > 3 ? fields[3] : "";
            IsResponding = true;
            // Set last, so listeners to Connected already see the series, firmware and serial
            // number.
            Connected = true;
        }

        /// <summary>
        /// servo,alarm,inputs,position
        /// </summary>
        private void SetStatus(string status)
        {
            // For "1,0,5" the motor is enabled and not in error, and input bits 5 become a new
            // InputStatus if they changed. Fewer than three fields or a non-number throws, and
            // Run's catch then marks the motor as not responding.
            int[] fields = Numbers(status);
            IsResponding = true;
            IsEnabled = fields[0] != 0;
            IsError = fields[1] != 0;

            // Comparing the bits avoids a new InputStatus object, and its change event, on every
            // poll.
            if (fields[2] != inputBits)
            {
                inputBits = fields[2];
                InputStatus = new InputStatus(inputBits);
            }
        }

        /// <summary>
        /// Called from the channel's receive handler; it only sets IsError, and the next status
        /// poll sets it again from the alarm field.
        /// </summary>
        private void CML_AnswerReceived(string name, string value)
        {
            // A motion refused while the servo is off.
            if (name == "ALM" && value != "0") IsError = true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command sends one fixed line and returns without waiting for an answer; with no
        /// port open the line is dropped.
        /// </summary>
        public void EnableMotor(bool enable)
        {
            CML.WriteCML(enable ? "(.1\r" : ").1\r");
        }

        public void ClearError()
        {
            CML.WriteCML("*.1\r");
        }

        public void Stop()
        {
            CML.WriteCML("].1\r");
        }

        public void Home()
        {
            CML.WriteCML("|.1\r");
        }

        public void Zero()
        {
            CML.WriteCML("|2.1\r");
        }

        public void ExecuteMotionRecord(int record)
        {
            // For record 3 the line is ^3.1 followed by CR.
            CML.WriteCML("^" + record + ".1\r");
        }

        public void Jog(int speed)
        {
            CML.WriteCML("J.1=" + speed + "\r");
        }

        public void Inch(int distance, int speed)
        {
            // Inch(100, 20) sends I.1=100,20 and CR.
            CML.WriteCML("I.1=" + distance + "," + speed + "\r");
        }

        #endregion

        #region Parameters

        public async Task QueryAllMotorData()
        {
            // Queries run one after another, each waiting up to QueryTimeout. A timeout or a
            // non-integer value stops the read with that exception and leaves the parameters
            // already read in place.
            for (int k = 1; k <= parameterTable.Length; k++)
            {
                string value = await CML.Query("K" + k, "?K" + k + ".1\r").ConfigureAwait(false);
                SetParameter(k, int.Parse(value));
            }
            // Records run from 0 to NumberOfRecords inclusive, so MotionRecords needs
            // NumberOfRecords + 1 entries.
            for (int r = 0; r <= motorParameters.NumberOfRecords; r++)
            {
                string value = await CML.Query("R" + r, "?R" + r + ".1\r").ConfigureAwait(false);
                motorParameters.MotionRecords[r].Values = Numbers(value);
            }
        }

        /// <summary>
        /// Writes every parameter and record, then asks for the identification, so a save that
        /// no motor took throws TimeoutException.
        /// </summary>
        public async Task SaveAllParameters()
        {
            // Checked first so that no lines are written without an identified motor.
            if (!Connected) throw new TimeoutException("No motor is connected");

            for (int k = 1; k <= parameterTable.Length; k++)
            {
                // Writes go out back to back with no answer awaited; K1 sends K1.1= and the
                // MotorType value.
                CML.WriteCML("K" + k + ".1=" + GetParameter(k) + "\r");
            }
            for (int r = 0; r <= motorParameters.NumberOfRecords; r++)
            {
                WriteRecord(r);
            }
            await CML.Query("ID", "?ID.1\r").ConfigureAwait(false);
        }

        public async Task ChangeType(int newType)
        {
            motorParameters.MotorType = newType;
            // Array.IndexOf finds MotorType at index 0, so the line sent is K1.1= followed by the
            // new type.
            CML.WriteCML("K" + (Array.IndexOf(parameterTable, "MotorType") + 1) + ".1=" + newType + "\r");
            // The full reread replaces the local values with what the motor now reports.
            await QueryAllMotorData().ConfigureAwait(false);
        }

        private void Record_CMLParameterChanged(object sender, EventArgs e)
        {
            // The record's position in MotionRecords is its record number R.
            if (Connected) WriteRecord(motorParameters.MotionRecords.IndexOf((MotionRecord)sender));
        }

        private void WriteRecord(int record)
        {
            // Values go as a comma list, the form Numbers parses on read; values 1, 2, 3 of record
            // 0 give R0.1=1,2,3.
            CML.WriteCML("R" + record + ".1=" + string.Join(",", motorParameters.MotionRecords[record].Values) + "\r");
        }

        private int GetParameter(int k)
        {
            object owner = ParameterOwner(k, out PropertyInfo property);
            // The cast throws unless the property holds an int.
            return (int)property.GetValue(owner);
        }

        private void SetParameter(int k, int value)
        {
            object owner = ParameterOwner(k, out PropertyInfo property);
            property.SetValue(owner, value);
        }

        /// <summary>
        /// The object that holds parameter Kn, and its property.
        /// </summary>
        private object ParameterOwner(int k, out PropertyInfo property)
        {
            // For K11 the entry is Resolution.Resolution: the loop steps into
            // MotorParameters.Resolution, and the property is Resolution on that object. K1,
            // MotorType, has one part, so the owner is MotorParameters itself.
            string[] path = parameterTable[k - 1].Split('.');
            object owner = motorParameters;
            for (int i = 0; i < path.Length - 1; i++)
            {
                // A path part that names no property gives null from GetProperty, and the call on
                // it then throws.
                owner = owner.GetType().GetProperty(path[i]).GetValue(owner);
            }
            property = owner.GetType().GetProperty(path[path.Length - 1]);
            return owner;
        }

        #endregion

        private static int[] Numbers(string values)
        {
            // Spaces around each number are trimmed, so "1, 0" gives 1 and 0; an empty or
            // non-numeric field throws FormatException.
            return values.Split(',').Select(v => int.Parse(v.Trim())).ToArray();
        }

        private static ObservableCollection<string> List(string[] items)
        {
            // Each read builds a new collection from the array, so the static arrays themselves
            // are never handed out.
            return new ObservableCollection<string>(items);
        }

        private string StaticFunction(int input)
        {
            int type = motorParameters.MotorType;
            // Outside types 0 to 2 the text is empty; type 1 with input 1 gives Record Select Bit
            // 0.
            return type >= 0 && type < staticFunctions.Length ? staticFunctions[type][input] : "";
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals compares the boxed values, so equal strings or flags raise nothing.
            if (Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
