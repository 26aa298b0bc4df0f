/*
 * Checks that a UDPConnection keeps only datagrams from the address it is connected to. It also
 * checks that a disposed connection no longer hears the shared UDPListener port.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CMIOManager.Connections;
using Xunit;

namespace CMIO.Tests
{
    public class ConnectionsTests
    {
        [Fact]
        public void UDPConnectionKeepsOnlyDatagramsFromItsRemoteAddress()
        {
            string received = null;
            var got = new ManualResetEventSlim();
            bool disposedHeard = false;
            var disposed = new UDPConnection();
            disposed.receivedData += data => disposedHeard = true;
            // Connected to the address used later and then disposed: disposedHeard must stay false
            // when that address sends.
            disposed.Connect("127.0.0.1", 9);
            disposed.Dispose();

            using (var udp = new UDPConnection())
            using (var sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                udp.receivedData += data => { received = Encoding.ASCII.GetString(data); got.Set(); };
                udp.Connect("127.0.0.2", 9);

                var listener = new IPEndPoint(IPAddress.Loopback, UDPListener.Port);
                sender.Send(new byte[] { 1 }, 1, listener);
                Assert.False(got.Wait(300));

                udp.Disconnect();
                udp.Connect("127.0.0.1", 9);
                sender.Send(Encoding.ASCII.GetBytes("ST.1=1"), 6, listener);
                Assert.True(got.Wait(2000));
                Assert.Equal("ST.1=1", received);
                Assert.False(disposedHeard);
            }
        }
    }
}
