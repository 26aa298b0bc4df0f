using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CMIOManager.Motor
{
    /// <summary>
    /// Every setting a motor holds. Stored in the project file inside each axis, so only
    /// [DataMember] values persist; a new instance holds the defaults.
    /// </summary>
    [DataContract(Namespace = "")]
    public class MotorParameters : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int motorPartNumber;
        private int motorType;

        public MotorParameters()
        {
            SpeedOverride = 100;
            InPositionRange = 10;
            PushMotionHoldingTime = 1000;
            OpenLoopHoldingAngle = 0;
            OpenLoopHoldingDelay = 100;
            TorqueLimit = 100;
            NumberOfRecords = 7;

            Resolution = new ResolutionParameters();
            SoftwareLimits = new SoftwareLimits();
            GainSettings = new GainSettings();
            InputFunctions = new InputFunctions();
            OutputFunctions = new OutputFunctions();
            OriginRoutine = new OriginRoutine();
            StatusParameters = new StatusParameters();

            MotionRecords = new List<MotionRecord>();
            for (int i = 0; i <= NumberOfRecords; i++)
            {
                MotionRecords.Add(new MotionRecord());
            }
        }

        /// <summary>
        /// Index into the program's list of CM3 models.
        /// </summary>
        [DataMember]
        public int MotorPartNumber
        {
            get { return motorPartNumber; }
            set { if (motorPartNumber == value) return; motorPartNumber = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MotorPartNumber))); }
        }

        /// <summary>
        /// 0 pulse type, 1 I/O type, 2 direct type.
        /// </summary>
        [DataMember]
        public int MotorType
        {
            get { return motorType; }
            set { if (motorType == value) return; motorType = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MotorType))); }
        }

        [DataMember] public int SpeedOverride { get; set; }
        [DataMember] public int InPositionRange { get; set; }
        [DataMember] public int CoordinateDirection { get; set; }
        [DataMember] public int ServoONOFFSetting { get; set; }
        [DataMember] public int PushModeOperationMode { get; set; }
        [DataMember] public int PushMotionHoldingTime { get; set; }
        [DataMember] public int OpenLoopHoldingAngle { get; set; }
        [DataMember] public int OpenLoopHoldingDelay { get; set; }
        [DataMember] public int TorqueLimit { get; set; }

        /// <summary>
        /// The highest record number; records run from 0 to this.
        /// </summary>
        [DataMember] public int NumberOfRecords { get; set; }

        [DataMember] public List<MotionRecord> MotionRecords { get; set; }

        [DataMember] public ResolutionParameters Resolution { get; set; }
        [DataMember] public SoftwareLimits SoftwareLimits { get; set; }
        [DataMember] public GainSettings GainSettings { get; set; }
        [DataMember] public InputFunctions InputFunctions { get; set; }
        [DataMember] public OutputFunctions OutputFunctions { get; set; }
        [DataMember] public OriginRoutine OriginRoutine { get; set; }
        [DataMember] public StatusParameters StatusParameters { get; set; }

        /// <summary>
        /// Takes every value of source into this instance and its parts, so whoever holds this
        /// instance or one of its parts sees the new values.
        /// </summary>
        public void Copy(MotorParameters source)
        {
            CopyValues(source, this);
        }

        private static void CopyValues(object source, object target)
        {
            foreach (var property in target.GetType().GetProperties())
            {
                if (!property.IsDefined(typeof(DataMemberAttribute), false)) continue;

                object value = property.GetValue(source);
                if (property.PropertyType.IsValueType)
                {
                    property.SetValue(target, value);
                }
                else if (value is IList sourceList)
                {
                    var targetList = (IList)property.GetValue(target);
                    for (int i = 0; i < sourceList.Count && i < targetList.Count; i++)
                    {
                        CopyValues(sourceList[i], targetList[i]);
                    }
                }
                else
                {
                    CopyValues(value, property.GetValue(target));
                }
            }
        }
    }

    /// <summary>
    /// Pulses a turn and the speed unit (pulses a second that one unit of speed stands for). The
    /// limits follow from them: fifty thousand turns either way, and 3000 turns a minute.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ResolutionParameters : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int resolution = 1000;
        private int speedUnit = 100;

        [DataMember]
        public int Resolution
        {
            get { return resolution; }
            set { if (resolution == value) return; resolution = value; RaiseChanged(nameof(Resolution)); RaiseChanged(nameof(PositionLimit)); RaiseChanged(nameof(SpeedLimit)); }
        }

        [DataMember]
        public int SpeedUnit
        {
            get { return speedUnit; }
            set { if (speedUnit == value) return; speedUnit = value; RaiseChanged(nameof(SpeedUnit)); RaiseChanged(nameof(SpeedLimit)); }
        }

        public int PositionLimit
        {
            get { return resolution * 50000; }
        }

        public int SpeedLimit
        {
            get { return speedUnit > 0 ? resolution * 50 / speedUnit : 0; }
        }

        private void RaiseChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [DataContract(Namespace = "")]
    public class SoftwareLimits
    {
        /// <summary>
        /// 0 off; otherwise the limit mode plus one.
        /// </summary>
        [DataMember] public int LimitSetting { get; set; }
        [DataMember] public int PositiveLimit { get; set; }
        [DataMember] public int NegativeLimit { get; set; }
        [DataMember] public int Unit { get; set; }
    }

    [DataContract(Namespace = "")]
    public class GainSettings
    {
        [DataMember] public int GainStiffness { get; set; } = 30;
        [DataMember] public int Type { get; set; }
        /// <summary>
        /// 0 while the S-curve is off.
        /// </summary>
        [DataMember] public int SCurveGain { get; set; }
    }

    [DataContract(Namespace = "")]
    public class InputFunctions
    {
        [DataMember] public int Filter { get; set; } = 1;
        /// <summary>
        /// One bit an input, IN1 in bit 0: a set bit inverts that input.
        /// </summary>
        [DataMember] public int Logic { get; set; }
        [DataMember] public int PulseInputMethod { get; set; }
        [DataMember] public int IN1Function { get; set; }
        [DataMember] public int IN2Function { get; set; }
        [DataMember] public int IN5Function { get; set; }
    }

    [DataContract(Namespace = "")]
    public class OutputFunctions
    {
        /// <summary>
        /// 0 encoder output; otherwise the OUT functions apply.
        /// </summary>
        [DataMember] public int Function { get; set; } = 1;
        [DataMember] public int Logic { get; set; }
        [DataMember] public int OUT1Function { get; set; }
        [DataMember] public int OUT2Function { get; set; } = 1;
        [DataMember] public int OUT3Function { get; set; } = 2;
        [DataMember] public int MoveThreshold { get; set; }
        [DataMember] public int ZonePlus { get; set; }
        [DataMember] public int ZoneMinus { get; set; }
    }

    [DataContract(Namespace = "")]
    public class OriginRoutine
    {
        /// <summary>
        /// The origin type times two, plus one when the search runs on power up.
        /// </summary>
        [DataMember] public int Type { get; set; }
        [DataMember] public int TorquePercentage { get; set; } = 33;
        [DataMember] public int SingleTurnAbsoluteEnabled { get; set; }
        [DataMember] public int IN6Enabled { get; set; }
        [DataMember] public int DetectionRequired { get; set; }
        [DataMember] public int OriginDirection { get; set; }
        [DataMember] public int Speed { get; set; } = 10;
        [DataMember] public int Acceleration { get; set; } = 10;
        [DataMember] public int Offset { get; set; }
        [DataMember] public int OffsetUnit { get; set; }
    }

    [DataContract(Namespace = "")]
    public class StatusParameters
    {
        /// <summary>
        /// One bit a report: in position, inputs, outputs, no local echo, comment, warning.
        /// </summary>
        [DataMember] public int StatusReport { get; set; } = 0x0B;
        /// <summary>
        /// 0 while the LED is on.
        /// </summary>
        [DataMember] public int StatusLEDEnabled { get; set; }
        [DataMember] public int TemperatureWarningThreshold { get; set; } = 80;
        [DataMember] public int LoadWarningThreshold { get; set; } = 80;
        [DataMember] public int PositionErrorOverflowThreshold { get; set; } = 500;
        [DataMember] public int OverloadDetectionTime { get; set; } = 200;
    }
}
