/*
 * Sends datagrams from its own socket to the endpoint given to Connect. It receives through the
 * UDPListener type's receivedData event. Only packets whose source address matches the send
 * endpoint's address are passed on through this class's receivedData, without the sender's
 * endpoint. Connect must come before Write and before any packet is filtered, because both use
 * send_ep.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace CMIOManager.Connections
{
    internal class UDPConnection : IDisposable
    {
        public delegate void UDPDataReceived(byte[] receivedData);

        public event UDPDataReceived receivedData;

        /// <summary>
        /// Set by Connect. The filter compares only its address, never its port.
        /// </summary>
        private IPEndPoint send_ep;
        /// <summary>
        /// Created with the object and used only for sending. Dispose closes it.
        /// </summary>
        private Socket UDPSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        public UDPConnection() { IsConnected = false; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disconnect();
                UDPSocket.Close();
                UDPListener.Disconnect();
            }
        }

        #region Methods

        #region Public Methods

        public bool IsConnected { get; set; }

        public void Connect(string IP, int port)
        {
            try
            {
                // If Parse fails, the catch removes the handler, clears IsConnected and rethrows
                // the original exception.
                send_ep = new IPEndPoint(IPAddress.Parse(IP), port);

                // One handler however often Connect is called; Disconnect removes it.
                UDPListener.receivedData -= udpListener_receivedData;
                UDPListener.receivedData += new UDPListener.UDPDataReceived(udpListener_receivedData);
                UDPListener.Connect();

                IsConnected = true;
            }
            catch
            {
                Disconnect();
                throw;
            }
        }

        public void Disconnect()
        {
            UDPListener.receivedData -= udpListener_receivedData;
            IsConnected = false;
        }

        public void Write(byte[] msg)
        {
            UDPSocket.SendTo(msg, msg.Length, SocketFlags.None, send_ep);
        }

        public void Write(string msg)
        {
            var msgByte = System.Text.Encoding.ASCII.GetBytes(msg);
            this.Write(msgByte);
        }

        public void udpListener_receivedData(byte[] data, IPEndPoint remote_ep)
        {
            if (remote_ep.Address.ToString() == send_ep.Address.ToString())
            {
                if (receivedData != null) receivedData.Invoke(data);
            }
        }



        #endregion
        #endregion 
    }
}
