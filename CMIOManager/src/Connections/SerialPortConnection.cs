/*
 * Wraps one SerialPort set to 8 data bits, no parity and one stop bit. CMLConnect takes the baud
 * rate and port name from ConnectionInformation and opens the port. Incoming bytes arrive through
 * the SerialPort DataReceived handler, which reads everything waiting and raises CMLReceived. The
 * object listens to the Connections singleton from construction until Dispose. Each time
 * AvailableCOMPorts changes, it checks whether its port name is still listed and raises PortEvent
 * with PORT_NOT_IN_LIST if not. Writes are serialized by a lock.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;

namespace CMIOManager.Connections
{
    internal class SerialPortConnection : ICMLPort
    {
        public event EventHandler<CMLReceivedEventArgs> CMLReceived;        
        public event EventHandler<PortEventArgs> PortEvent;

        #region variables
        /// <summary>
        /// Parity, data bits and stop bits set in the constructor stay on this instance, and
        /// OpenComm adds the baud rate and name.
        /// </summary>
        private SerialPort serPort = new SerialPort();

        private int BaudRate = 38400;
        private int CommNum = -1; //No comport selected

        /// <summary>
        /// Only writes take this lock; reads in the DataReceived handler run without it.
        /// </summary>
        private readonly object ThisLock = new object();
        #endregion

        public string[] Ports { get; set; }

        #region constructor & Destructor
        public SerialPortConnection()
        {
            serPort.Parity = Parity.None;
            serPort.DataBits = 8;
            serPort.StopBits = StopBits.One;

            // The singleton keeps a reference to this object through this handler until Dispose
            // removes it.
            Connections.Instance.PropertyChanged += new PropertyChangedEventHandler(Instance_PropertyChanged);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Connections.Instance.PropertyChanged -= Instance_PropertyChanged;
                this.CloseComm();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Open Com port
        /// </summary>
        /// <param name="sCommNum">Com port Number</param>
        /// <returns>Successful or not</returns>
        private bool OpenComm(string sCommNum)
        {
            // An open port returns true without applying a new baud rate or port name.
            if (serPort.IsOpen)
            {
                return true;
            }

            try
            {
                this.serPort.BaudRate = BaudRate;

                // A name containing "COM", such as "COM3", is used as given. Any other value is
                // ignored, and the name is built from CommNum instead.
                if (!sCommNum.Contains("COM"))
                {
                    this.serPort.PortName = "COM" + CommNum.ToString();
                }
                else
                {
                    this.serPort.PortName = sCommNum;
                }

                // Each open adds one handler, and CloseComm or a failed open removes it.
                this.serPort.DataReceived += new SerialDataReceivedEventHandler(ComPort_DataReceived);

                this.serPort.Open();
                return true;
            }
            catch
            {
                // Any failure, such as a port in use or a bad name, reaches the caller as
                // UnauthorizedAccessException "Port unavailable".
                this.serPort.DataReceived -= ComPort_DataReceived;
                throw new UnauthorizedAccessException("Port unavailable");
            }
        }

        /// <summary>
        /// Close Com port
        /// </summary>
        private void CloseComm()
        {
            if (serPort.IsOpen)
            {
                // Removing the handler first stops further CMLReceived events from this port. A
                // port that is already closed is left untouched.
                this.serPort.DataReceived -= new SerialDataReceivedEventHandler(ComPort_DataReceived);
                this.serPort.DiscardOutBuffer();
                this.serPort.DiscardInBuffer();
                this.serPort.Dispose();
                this.serPort.Close();
            }
        }


        #endregion

        #region events
        void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AvailableCOMPorts")
            {
                CheckPorts();
            }
        }
        private void CheckPorts()
        {
            // There is no IsOpen check, so the event fires on every list change while the name is
            // missing, even when the port is closed.
            if (!string.IsNullOrEmpty(serPort.PortName))
            {
                if (!SerialPort.GetPortNames().Contains(this.serPort.PortName))
                {
                    // The sender is the SerialPort, not this connection, and the code is -1.
                    this.PortEvent?.Invoke(this.serPort, new PortEventArgs(PortEvents.PORT_NOT_IN_LIST, -1));
                }
            }
        }

        private void ComPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The handler runs on a thread owned by SerialPort. It reads exactly BytesToRead, so
            // one event may carry several messages or only part of one. For example, with 5 bytes
            // waiting, a 5-byte array is passed with n = 5.
            int n = this.serPort.BytesToRead;
            byte[] buffer = new byte[n];
            this.serPort.Read(buffer, 0, n);

            // The sender passed on is the SerialPort that raised DataReceived.
            this.CMLReceived?.Invoke(sender, new CMLReceivedEventArgs(buffer, n));
        }
        #endregion

        #region ICMLPort

        public void CMLConnect(ConnectionInformation ci)
        {
            this.BaudRate = ci.BaudRate;
            // The boolean result is ignored, because failures arrive as exceptions from OpenComm.
            this.OpenComm(ci.COMPortNo);
        }

        public void CMLDisconnect()
        {
            this.CloseComm();
        }

        public bool CMLIsOpen()
        {
            return this.serPort.IsOpen;
        }

        public void CMLWrite(string sendStr)
        {
            var sBytes = System.Text.Encoding.ASCII.GetBytes(sendStr);
            this.CMLWrite(sBytes);
        }

        public void CMLWrite(byte[] data)
        {
            // When the port is closed, the data is silently dropped.
            if (serPort.IsOpen)
            {
                try
                {
                    lock (ThisLock)  // Serial port is CRICIAL TASK CODE! Protect it.
                    {
                        serPort.Write(data, 0, data.Length);
                    }
                }
                catch
                {
                    // Any write error is replaced by a plain Exception carrying only this message.
                    throw new Exception("Serial Port failure");
                }
            }
        }

        private string[] ListAllPorts()
        {
            string[] allports;
            byte i = 0;
            allports = System.IO.Ports.SerialPort.GetPortNames();

            foreach (string s in allports)
            {
                // Strips the first three characters of each name in place, so "COM12" becomes
                // "12".
                allports[i++] = s.Remove(0, 3);
            }
            return allports;
        }
        #endregion
    }
}
