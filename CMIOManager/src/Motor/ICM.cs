/*
 * Sets out what the program can do with one motor: open and close its link, read its state,
 * identity and inputs, list the functions its inputs and outputs may take, and send commands; the
 * three Task methods run asynchronously.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using CMIOManager.Connections;

namespace CMIOManager.Motor
{
    /// <summary>
    /// A motor as the program drives it. Raises PropertyChanged with the names of its properties.
    /// </summary>
    public interface ICM : INotifyPropertyChanged
    {
        CMLChannel CML { get; }
        /// <summary>
        /// Setting this swaps the instance, while MotorParameters.Copy writes values into the one
        /// already held, so anything bound to it or its parts keeps seeing them.
        /// </summary>
        MotorParameters MotorParameters { get; set; }
        ConnectionInformation ConnectionInfo { get; }

        bool Connected { get; }
        bool IsPortOpen { get; }
        bool IsResponding { get; }
        bool IsEnabled { get; }
        bool IsError { get; }
        bool IsCorrectSeries { get; }
        MotorSeries AttachedSeries { get; }
        string MotorFirmware { get; }
        string MotorSerialNumber { get; }
        InputStatus InputStatus { get; }
        bool EnablePolling { get; set; }

        ObservableCollection<string> PTypeMethodList { get; }
        ObservableCollection<string> Input1FunctionList { get; }
        ObservableCollection<string> Input2FunctionList { get; }
        ObservableCollection<string> Input5FunctionList { get; }
        ObservableCollection<string> OutputFunctionList { get; }
        /// <summary>
        /// Inputs 3, 4 and 6 have only these names; 1, 2 and 5 also have choice lists above,
        /// matching IN1Function, IN2Function and IN5Function in InputFunctions.
        /// </summary>
        string IN1StaticFunction { get; }
        string IN2StaticFunction { get; }
        string IN3StaticFunction { get; }
        string IN4StaticFunction { get; }
        string IN5StaticFunction { get; }
        string IN6StaticFunction { get; }

        void Connect(ConnectionInformation ci);
        void Disconnect();

        void EnableMotor(bool enable);
        void ClearError();
        void Stop();
        void Home();
        void Zero();
        void ExecuteMotionRecord(int record);
        void Jog(int speed);
        void Inch(int distance, int speed);

        Task QueryAllMotorData();
        Task SaveAllParameters();
        Task ChangeType(int newType);
    }
}
