/*
 * Runs a line to a device over TCP on port 10001. Connect opens a fresh TcpClient and starts a
 * background reader thread. That thread copies each chunk it reads into its own array and raises
 * CMLReceived. Writes go straight to the network stream. _tcpClient, rx and IsConnected are shared
 * between the caller's thread and the reader. When the reader ends, it clears IsConnected and
 * raises PortEvent, as the serial connection does when its port disappears.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;

namespace CMIOManager.Connections
{
    internal class IPConnection : ICMLPort
    {
        public event EventHandler<CMLReceivedEventArgs> CMLReceived;
        public event EventHandler<PortEventArgs> PortEvent;

        /// <summary>
        /// Replaced on each connect, because Connect closes the old client before creating a new
        /// one.
        /// </summary>
        private TcpClient _tcpClient = new TcpClient();
        /// <summary>
        /// Only the reader thread uses this buffer, one read at a time. Each chunk is copied out
        /// before CMLReceived is raised, so handlers never see it overwritten.
        /// </summary>
        private byte[] rxBuffer = new byte[256];
        private Thread rx;

        public IPConnection() { IsConnected = false; }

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
                // Disconnect only aborts rx while the client still reports Connected, so this also
                // covers a reader left behind after the link dropped.
                if (rx != null) rx.Abort();
            }
        }

        #region Methods

        #region Public Methods

        private bool IsConnected { get; set; }
        
        private void Connect(string IP, int port)
        {
            try
            {
                // When already connected, the call does nothing, so a second reader thread is
                // never started.
                if (!_tcpClient.Connected)
                {
                    _tcpClient.Close();
                    _tcpClient = new TcpClient();
                    // A bad address string fails in IPAddress.Parse before any socket work and
                    // ends up in the catch below.
                    _tcpClient.Connect(IPAddress.Parse(IP), port);
                    IsConnected = true;

                    // The thread is a background thread, so it does not keep the process alive on
                    // exit.
                    rx = new Thread(rxTCP);
                    rx.IsBackground = true;
                    rx.Start();
                }
            }
            catch
            {
                // Every failure, whether parsing or connecting, reaches the caller as a new
                // SocketException, and IsConnected is left false.
                IsConnected = false;
                throw new SocketException();
            }
        }


        private void Disconnect()
        {
            try
            {
                if (_tcpClient != null && _tcpClient.Connected)
                {
                    // The reader is aborted before the stream closes, so closing it locally is not
                    // reported through PortEvent.
                    rx.Abort();
                    _tcpClient.GetStream().Close();
                    _tcpClient.Client.Close();
                    _tcpClient.Close();
                    IsConnected = false;
                }
            }
            catch
            {
                // Errors while closing are swallowed, and the link is treated as closed anyway.
                IsConnected = false;
            }
        }

        public void CMLConnect(ConnectionInformation ci)
        {
            // Only the IP address from ConnectionInformation is used, and the port is always
            // 10001.
            Connect(ci.IPAddr, 10001);
        }

        public void CMLDisconnect()
        {
            Disconnect();
        }

        public void CMLWrite(byte[] msg)
        {
            // When not connected, the message is silently dropped. Stream errors propagate here,
            // while the string overload swallows them.
            if (_tcpClient.Connected)
            {
                NetworkStream ns = _tcpClient.GetStream();
                ns.Write(msg, 0, msg.Length);
            }
        }

        public void CMLWrite(string msg)
        {
            if (_tcpClient.Connected)
            {
                try
                {
                    // ASCII encoding turns any character above 127 into '?'.
                    var msgByte = Encoding.ASCII.GetBytes(msg);
                    NetworkStream ns = _tcpClient.GetStream();
                    ns.Write(msgByte, 0, msgByte.Length);
                }
                catch { }
            }
        }

        public bool CMLIsOpen()
        {
            return IsConnected;
        }
        #endregion

        #region Private Methods

        private void rxTCP()
        {
            try
            {
                NetworkStream ns = _tcpClient.GetStream();
                while (true)
                {
                    // Blocks until data arrives. A count of 0 means the remote side closed the
                    // link, which ends this thread as a failed read does.
                    Int32 i = ns.Read(rxBuffer, 0, rxBuffer.Length);
                    if (i == 0) break;
                    // For example, a read of 10 bytes gives i = 10, and handlers receive a new
                    // 10-byte array with a length of 10.
                    byte[] tmpbuf = new byte[i];
                    Buffer.BlockCopy(rxBuffer, 0, tmpbuf, 0, i);

                    // Handlers run on the reader thread, not the caller's.
                    CMLReceived?.Invoke(this, new CMLReceivedEventArgs(tmpbuf, i));
                }
            }
            catch (Exception)
            {
            }

            // The remote side dropped the link (a local Disconnect aborts this thread first). As
            // with a serial port that leaves the system's list, the link no longer counts as open
            // and the owner hears of it, off this thread, which closing the port aborts.
            IsConnected = false;
            // The sender is this connection object, and the code is always -1.
            ThreadPool.QueueUserWorkItem(_ => PortEvent?.Invoke(this, new PortEventArgs(PortEvents.PORT_NOT_IN_LIST, -1)));
        }
        #endregion
        #endregion
    }
}
