/*
 * Shows the selected axis's motion records as editable rows and writes each edit back to the
 * matching MotionRecord in motorParameters. Rows are rebuilt from the parameters whenever the list
 * is read, with their change handlers held off while the values are copied in so the copy doesn't
 * write back. With the "I/O Type" motor type, the motor's input pins pick a record number, and the
 * row with that number is marked InputActive; it is marked again each time the motor reports new
 * input status. Changes to the resolution's position and speed limits are pushed to every row.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using CMIOManager;
using GalaSoft.MvvmLight.Command;
using CMIOApp.Model;
using CMIOApp.Services;
using CMIOManager.Motor;

namespace CMIOApp.ViewModel
{
    public class DataRecordsViewModel : MyViewModelBase
    {
        private ObservableCollection<MotionDataRecord> motionDataRecordList;
        private int inputRecordNumber;

        public DataRecordsViewModel(IDataService dataService) : base(dataService)
        {
            // The parameter is the record number to run; with no axis selected nothing happens.
            ExecuteCommand = new RelayCommand<int>((int r) => 
            { 
                axis?.Motor.ExecuteMotionRecord(r); 
            });

            LoadMotionDataRecordList();
        }

        public RelayCommand<int> ExecuteCommand { get; set; }

        public IDataService DataService
        {
            get { return dataService; }
        }

        /// <summary>
        /// Each read rebuilds the rows from motorParameters, so the view sees current records; a
        /// list set here is replaced on the next read.
        /// </summary>
        public ObservableCollection<MotionDataRecord> MotionDataRecordList 
        { 
            get
            {
                LoadMotionDataRecordList();
                return motionDataRecordList;
            }
            set
            {
                motionDataRecordList = value; 
            }
        }
        public int InputRecordNumber 
        { 
            get
            {
                return inputRecordNumber;
            }
            set
            {
                Set(ref inputRecordNumber, value);
            }
        }

        /// <summary>
        /// Record number chosen by the inputs, for type 1, which is the index of "I/O Type" in
        /// ConfigurationViewModel's CMTypes. IN2, IN3 and IN4 weigh 1, 2 and 4: IN2 = 1, IN3 = 0,
        /// IN4 = 1 gives 1 + 0 + 4 = 5. Other types give -1, so no row is marked.
        /// </summary>
        private int RecordToExecuteOnInput
        {
            get
            {
                if (motorParameters.MotorType == 1)
                {
                    return axis.Motor.InputStatus.IN2 + axis.Motor.InputStatus.IN3 * 2 + axis.Motor.InputStatus.IN4 * 4;
                }
                else
                {
                    return -1;
                }
            }
        }

        #region PrivateMethods
        private void ReadRecords()
        {
            int executingRecord = RecordToExecuteOnInput;

            // Records run from 0 to NumberOfRecords inclusive, so the rows are filled only when
            // there is one per record.
            if (motionDataRecordList.Count == motorParameters.NumberOfRecords + 1)
            { 
                for (int i = 0; i <= motorParameters.NumberOfRecords; i++)
                {
                    // Detached while filling, because each property set would otherwise copy the
                    // half-filled row back over the record it is being read from.
                    motionDataRecordList[i].PropertyChanged -= Mdr_PropertyChanged;

                    MotionRecord mr = motorParameters.MotionRecords[i];

                    // Record type t maps to mode t + 1; types 0 to 3 give modes 1 to 4, and
                    // anything else falls to mode 0. Example: type 2 gives Modes[3]; type 7 gives
                    // Modes[0].
                    int index = mr.Type + 1;

                    if (index > 4 || index < 1)
                        index = 0;

                    motionDataRecordList[i].InputActive = false;
                    motionDataRecordList[i].PositionLimit = motorParameters.Resolution.PositionLimit;
                    motionDataRecordList[i].SpeedLimit = motorParameters.Resolution.SpeedLimit;

                    motionDataRecordList[i].Mode = motionDataRecordList[i].Modes[index];
                    motionDataRecordList[i].Position = mr.Position;
                    motionDataRecordList[i].Speed = mr.Speed;
                    motionDataRecordList[i].Acceleration =mr.Acceleration;
                    motionDataRecordList[i].Deceleration = mr.Deceleration;
                    motionDataRecordList[i].MaxTorque = mr.MaxTorque;
                    motionDataRecordList[i].PushTorque = mr.PushTorque;
                    motionDataRecordList[i].ZoneHigh = mr.ZoneOutputHigh;
                    motionDataRecordList[i].ZoneLow = mr.ZoneOutputLow;

                    motionDataRecordList[i].PropertyChanged += Mdr_PropertyChanged;

                    // Done after the handler is back; the InputActive filter in
                    // Mdr_PropertyChanged keeps this from writing to the record.
                    if(executingRecord != motionDataRecordList[i].RecordNumber)
                    {
                        motionDataRecordList[i].InputActive = false;
                    }
                    else
                    {
                        motionDataRecordList[i].InputActive = true;
                    }
                }
            }
        }

        private void LoadMotionDataRecordList()
        {
            // Subscribes once however often the list is loaded.
            motorParameters.Resolution.PropertyChanged -= Resolution_PropertyChanged;
            motorParameters.Resolution.PropertyChanged += Resolution_PropertyChanged;

            // A new list each load, with one row per record number from 0 to NumberOfRecords, so
            // ReadRecords' count check holds.
            motionDataRecordList = new ObservableCollection<MotionDataRecord>();

            for (int i = 0; i <= motorParameters.NumberOfRecords; i++)
            {
                var mdr = new MotionDataRecord(i);
                mdr.PropertyChanged += Mdr_PropertyChanged;
                motionDataRecordList.Add(mdr);
            }
            
            ReadRecords();
        }

        private void Resolution_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "PositionLimit":
                    foreach (MotionDataRecord mdr in motionDataRecordList)
                    {
                        mdr.PositionLimit = motorParameters.Resolution.PositionLimit;
                    }
                    break;

                case "SpeedLimit":
                    foreach (MotionDataRecord mdr in motionDataRecordList)
                    {
                        mdr.SpeedLimit = motorParameters.Resolution.SpeedLimit;
                    }
                    break;
            }
        }

        /// <summary>
        /// Any edited field copies the whole row back to its record, the reverse of ReadRecords.
        /// </summary>
        private void Mdr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MotionDataRecord mdr = sender as MotionDataRecord;
            // The row marking is no edit of the record.
            if (e.PropertyName == nameof(MotionDataRecord.InputActive)) return;

            MotionRecord mr = motorParameters.MotionRecords[mdr.RecordNumber];

            // The flag is true only for these writes and false again afterwards.
            mr.EnableCMLParameterChanged = true;

            // Inverse of the mapping in ReadRecords: Modes[3] gives type 2, and Modes[0] gives -1.
            mr.Type = mdr.Modes.IndexOf(mdr.Mode) - 1;
            mr.Position = mdr.Position;
            mr.Speed = mdr.Speed;
            mr.Acceleration = mdr.Acceleration;
            mr.Deceleration = mdr.Deceleration;
            mr.MaxTorque = mdr.MaxTorque;
            mr.PushTorque = mdr.PushTorque;
            mr.ZoneOutputLow = mdr.ZoneLow;
            mr.ZoneOutputHigh = mdr.ZoneHigh;

            mr.EnableCMLParameterChanged = false;
        }

        /// <summary>
        /// Handler pair for the motor's input status, detached and attached so one subscription
        /// follows the selected axis.
        /// </summary>
        protected override void BeginSelectedAxisChanged()
        {
            axis.Motor.PropertyChanged -= Motor_PropertyChanged;
        }
        protected override void EndSelectedAxisChanged()
        {
            axis.Motor.PropertyChanged += Motor_PropertyChanged;
        }

        private void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InputStatus")
            {
                SetExecutingRecord();
            }
        }
        /// <summary>
        /// Marks the single row whose number matches the inputs and clears all others; with -1
        /// every row is cleared.
        /// </summary>
        private void SetExecutingRecord()
        {
            int executingRecord = RecordToExecuteOnInput;

            foreach (MotionDataRecord mdr in motionDataRecordList)
            {
                if (mdr.RecordNumber == executingRecord)
                {
                    mdr.InputActive = true;
                }
                else
                {
                    mdr.InputActive = false;
                }
            }
        }
        #endregion
    }
}
