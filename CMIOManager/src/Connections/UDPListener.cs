using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CMIOManager.Connections
{
    /// <summary>
    /// One receiver for every UDPConnection: datagrams that reach the local port are raised with
    /// their sender, and each connection keeps those of its own remote address.
    /// </summary>
    internal static class UDPListener
    {
        public const int Port = 10001;

        public delegate void UDPDataReceived(byte[] data, IPEndPoint remote);

        public static event UDPDataReceived receivedData;

        private static readonly object listenerLock = new object();
        private static UdpClient client;

        public static void Connect()
        {
            lock (listenerLock)
            {
                if (client != null) return;

                client = new UdpClient(Port);
                var rx = new Thread(Receive) { IsBackground = true };
                rx.Start(client);
            }
        }

        public static void Disconnect()
        {
            lock (listenerLock)
            {
                client?.Close();
                client = null;
            }
        }

        private static void Receive(object state)
        {
            var udp = (UdpClient)state;
            try
            {
                while (true)
                {
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udp.Receive(ref remote);
                    receivedData?.Invoke(data, remote);
                }
            }
            catch (Exception)
            {
                // The client was closed by Disconnect.
            }
        }
    }
}
