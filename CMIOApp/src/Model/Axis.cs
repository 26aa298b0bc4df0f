/*
 * Serializable, observable model of one machine axis. Each Axis creates and owns its own CM3 motor
 * object and keeps its motor parameters in LocalMotorParameters, which is read back from that
 * motor. Reading, changing the motor type, copying and resetting to defaults each broadcast
 * ReadFromMotorCompleteMessage through the MvvmLight Messenger so listeners can refresh. Bytes
 * received from the motor are appended to TerminalText only while InTerminalView is true.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using CMIOManager.Connections;
using CMIOManager.Motor;

using CMIOApp.Services;
using CMIOApp.View.Dialogs;

namespace CMIOApp.Model
{
    [DataContract(Namespace = "")]
    public class Axis : ObservableObject, IModel
    {
        /// <summary>
        /// Only DataMember fields are serialized. A DataContractSerializer also skips constructors,
        /// so Motor and the unmarked scrollbar and graph fields below are not restored by
        /// deserialization alone, and LoadMotor has to be called to get a Motor again.
        /// </summary>
        [DataMember(IsRequired = true)]
        string name;
        //holds max of scrollbar, depends on nb of samples
        public UInt64 ScrollBar_Maximum;
        //holds min of scrollbar
        public UInt64 ScrollBar_Minimum;
        //holds value of scrollbar
        public UInt64 ScrollBar_Value;
        //holds largechange value of scrollbar
        public UInt64 ScrollBar_LargeChange;
        //holds Min x-axis (sample) of graph
        public double XAxisMin;
        //holds Max x-axis (sample) of graph; default 10, grows as more samples are read
        public double XAxisMax = 10;

        [DataMember(IsRequired = true)]
        string positionUnit;
        [DataMember(IsRequired = true)]
        string speedUnit;
        [DataMember(IsRequired = true)]
        string accelerationUnit;
        [DataMember(IsRequired = true)]
        bool isSynchronised;
        [DataMember(IsRequired = true)]
        string terminalText;
        [DataMember(IsRequired = true)]
        MotorParameters localMotorParameters;

        [DataMember(IsRequired = true)]
        Guid id;

        public Axis(string name = null)
        {
            id = Guid.NewGuid();
            // A null, empty or whitespace name falls back to "New Axis".
            this.name = (!String.IsNullOrWhiteSpace(name)) ? name : "New Axis";

            PositionUnit = "pulses";
            AccelerationUnit = "p/sec²";
            SpeedUnit = "p/sec";
            IsSynchronised = false;

            //load the motor...
            LoadMotor();
            // Read back after LoadMotor, so the model holds whatever parameters the new motor
            // reports.
            LocalMotorParameters = Motor.MotorParameters;
        }

        //copy constructor
        public Axis(Axis axis)
        {
            // The copy gets a fresh Guid so it does not share the source's identity.
            id = Guid.NewGuid();
            Name = axis.Name + " Copy";
            PositionUnit = axis.PositionUnit;
            SpeedUnit = axis.SpeedUnit;
            AccelerationUnit = axis.AccelerationUnit;
            IsSynchronised = axis.IsSynchronised;
            // Uses the ISerializerService registered in SimpleIoc, which has to be registered
            // before any axis is copied.
            MotorParameters newParms = SimpleIoc.Default.GetInstance<ISerializerService>().Clone(axis.LocalMotorParameters);

            LoadMotor();
            Motor.MotorParameters = newParms;
            LocalMotorParameters = Motor.MotorParameters;

            Messenger.Default.Send<ReadFromMotorCompleteMessage>(new ReadFromMotorCompleteMessage());
        }


        public void LoadMotor()
        {
            //each axis must have its own motor object...m/c may actually consist of multiple physical motors so
            //it is not a simple case of one axis <-> one Cool Muscle Motor
            Motor = new CM3();
            Motor.CML.CMLReceived += CML_CMLReceived;
            // Hands the stored parameters to the new motor. When this runs from a constructor, the
            // field has not been set yet.
            Motor.MotorParameters = LocalMotorParameters;

            Motor.PropertyChanged += Motor_PropertyChanged;
        }


        private void Motor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsCorrectSeries is forwarded, which lets bindings to the IsCorrectSeries
            // property below refresh, since that property reads straight from Motor.
            if (e.PropertyName == "IsCorrectSeries")
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        public ICM Motor { get; set; }

        public string PositionUnit
        {
            get { return positionUnit; }
            set { Set(ref positionUnit, value); }
        }

        public string SpeedUnit
        {
            get { return speedUnit; }
            set { Set(ref speedUnit, value); }
        }

        public string AccelerationUnit
        {
            get { return accelerationUnit; }
            set { Set(ref accelerationUnit, value); }
        }

        public bool IsSynchronised
        {
            get { return isSynchronised; }
            set { Set(ref isSynchronised, value); }
        }

        public string TerminalText
        {
            get { return terminalText; }
            set { Set(ref terminalText, value); }
        }

        public MotorParameters LocalMotorParameters
        {
            get { return localMotorParameters; }
            set { Set(ref localMotorParameters, value); }

        }

        /// <summary>
        /// Browsable(false) hides Id from property-grid style editors.
        /// </summary>
        [Browsable(false)]
        public Guid Id
        {
            get { return id; }
            private set { id = value; }
        }

        public bool IsCorrectSeries { get { return Motor.IsCorrectSeries; } }

        //reads from motor into Model (YES THIS IS IMPORTANT)
        public async Task ReadFromMotor()
        {
            // The message is sent only after the query completes. If the query throws, no message
            // is sent.
            await Motor.QueryAllMotorData();

            Messenger.Default.Send<ReadFromMotorCompleteMessage>(new ReadFromMotorCompleteMessage());
        }



        //writes from Model to Motor
        public async Task SaveToMotor()
        {
            // Only pushes values to the motor and sends no message.
            await Motor.SaveAllParameters();
        }

        public async Task ChangeType(int newtype)
        {
            await Motor.ChangeType(newtype);
            Messenger.Default.Send<ReadFromMotorCompleteMessage>(new ReadFromMotorCompleteMessage());
        }


        /// <summary>
        /// Resets LocalMotorParameters to a new MotorParameters instance's values but keeps the
        /// part number and motor type. Nothing is written to the motor until its parameters are
        /// saved.
        /// </summary>
        public void SetDefaults()
        {
            try
            {
                MotorParameters newParms = new MotorParameters();  //defaults

                // Captured before Copy so that they survive the reset.
                var oldPartNumber = LocalMotorParameters.MotorPartNumber;
                var oldType = LocalMotorParameters.MotorType;

                LocalMotorParameters.Copy(newParms);

                //restore these...
                LocalMotorParameters.MotorPartNumber = oldPartNumber;
                LocalMotorParameters.MotorType = oldType;

                //we will push this to the motor when we call write all parameters (like if we restored to a file)

                Messenger.Default.Send<ReadFromMotorCompleteMessage>(new ReadFromMotorCompleteMessage());
            }
            catch (Exception e)
            {
                // The dialog task is discarded, so the method returns without waiting for the user
                // to dismiss it.
                _ = MaterialDesignThemes.Wpf.DialogHost.Show(new MessageDialog("Defaults Failed", e.Message), "RootDialog");

            }
        }




        public bool InTerminalView { get; set; }
        private void CML_CMLReceived(object sender, CMLReceivedEventArgs e)
        {
            if (InTerminalView)
            {
                // Decodes with the system default encoding. Data that arrives while InTerminalView
                // is false is dropped and not buffered.
                TerminalText += Encoding.Default.GetString(e.Data);
            }
        }

       


    }
}
