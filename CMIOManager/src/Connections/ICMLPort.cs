/*
 * Declares what CMLChannel needs from a link: connect, write, an open check, and events for
 * received bytes and port changes. It also holds their argument types and the connection
 * description.
 */
using System;

namespace CMIOManager.Connections
{
    /// <summary>
    /// A link that carries command lines to a motor and raises what comes back.
    /// </summary>
    internal interface ICMLPort : IDisposable
    {
        event EventHandler<CMLReceivedEventArgs> CMLReceived;
        event EventHandler<PortEventArgs> PortEvent;

        void CMLConnect(ConnectionInformation ci);
        void CMLDisconnect();
        void CMLWrite(string msg);
        void CMLWrite(byte[] msg);
        bool CMLIsOpen();
    }

    public class CMLReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the first count bytes of data are valid; CMLChannel decodes just those.
        /// </summary>
        public CMLReceivedEventArgs(byte[] data, int count)
        {
            Data = data;
            Count = count;
        }

        public byte[] Data { get; private set; }
        public int Count { get; private set; }
    }

    public enum PortEvents
    {
        /// <summary>
        /// CM3 disconnects when a port raises this.
        /// </summary>
        PORT_NOT_IN_LIST
    }

    public class PortEventArgs : EventArgs
    {
        public PortEventArgs(PortEvents portEvent, int value)
        {
            Event = portEvent;
        }

        public PortEvents Event { get; private set; }
    }

    public enum ConnectionType
    {
        COM,
        IP
    }

    public class ConnectionInformation
    {
        public string COMPortNo { get; set; }
        public int BaudRate { get; set; }
        /// <summary>
        /// CM3.Connect opens an IP connection for IP and a serial one otherwise.
        /// </summary>
        public ConnectionType Type { get; set; }
        public string IPAddr { get; set; }
    }
}
