using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace CMIOManager.Connections
{
    /// <summary>
    /// The system's serial ports, checked once a second. A change replaces the whole list and
    /// raises "AvailableCOMPorts", so no list that a view shows is changed from the timer thread.
    /// </summary>
    public class Connections : INotifyPropertyChanged
    {
        public static Connections Instance { get; } = new Connections();

        public event PropertyChangedEventHandler PropertyChanged;

        private readonly Timer portTimer;

        private Connections()
        {
            AvailableCOMPorts = new ObservableCollection<string>(SerialPort.GetPortNames().OrderBy(p => p));
            portTimer = new Timer(_ => CheckPorts(), null, 1000, 1000);
        }

        public ObservableCollection<string> AvailableCOMPorts { get; private set; }

        private void CheckPorts()
        {
            var ports = SerialPort.GetPortNames().OrderBy(p => p).ToArray();
            if (ports.SequenceEqual(AvailableCOMPorts)) return;

            AvailableCOMPorts = new ObservableCollection<string>(ports);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AvailableCOMPorts"));
        }
    }
}
