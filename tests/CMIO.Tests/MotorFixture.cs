using System;
using System.Diagnostics;
using System.Threading;
using CM3Motor;
using CMIOManager.Connections;
using CMIOManager.Motor;
using Xunit;

namespace CMIO.Tests
{
    /// <summary>
    /// One motor stand-in for every test that needs it, since IPConnection dials port 10001 only.
    /// </summary>
    public class MotorFixture : IDisposable
    {
        public MotorServer Server { get; }

        public MotorFixture()
        {
            Server = new MotorServer(Motor);
            Server.Start();
        }

        public Motor Motor { get; } = new Motor();

        /// <summary>
        /// A CM3 connected to the stand-in, restarted and at position 0.
        /// </summary>
        public CM3 Connect()
        {
            Motor.Execute("W.1=7117,|4.1,|2.1");
            var cm = new CM3();
            cm.Connect(new ConnectionInformation { Type = ConnectionType.IP, IPAddr = "127.0.0.1" });
            WaitFor(() => cm.Connected);
            return cm;
        }

        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 3000) Thread.Sleep(20);
            Assert.True(condition());
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("Motor")]
    public class MotorCollection : ICollectionFixture<MotorFixture>
    {
    }
}
