// Stand-in for the CM3 motor: the links it is reached on, TCP 127.0.0.1:10001 (the port the
// program's IP connection dials) and, when named, a serial port at 38400 baud.
using System;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CM3Motor
{
    public class MotorServer : IDisposable
    {
        public const int Port = 10001;

        private readonly Motor motor;
        private TcpListener listener;
        private SerialPort serial;
        private readonly StringBuilder serialLine = new StringBuilder();

        public MotorServer(Motor motor)
        {
            this.motor = motor;
        }

        public void Start(string serialPortName = null)
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();

            if (serialPortName != null)
            {
                serial = new SerialPort(serialPortName, 38400, Parity.None, 8, StopBits.One);
                serial.DataReceived += Serial_DataReceived;
                serial.Open();
            }
        }

        public void Dispose()
        {
            listener?.Stop();
            serial?.Close();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var line = new StringBuilder();
                    var buffer = new byte[256];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte[] answer = Receive(line, Encoding.ASCII.GetString(buffer, 0, count));
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (IOException)
                {
                    // The program closed the link.
                }
            }
        }

        private void Serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] answer = Receive(serialLine, serial.ReadExisting());
            serial.Write(answer, 0, answer.Length);
        }

        /// <summary>
        /// Adds text to the line being received and runs each line that a carriage return ends.
        /// </summary>
        private byte[] Receive(StringBuilder line, string text)
        {
            var answers = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\r')
                {
                    answers.Append(motor.Execute(line.ToString()));
                    line.Clear();
                }
                else
                {
                    line.Append(c);
                }
            }
            return Encoding.ASCII.GetBytes(answers.ToString());
        }
    }
}
