/*
 * Drives a CM3 over TCP against the fixture's Motor, which MotorServer serves on the loopback
 * address. The tests cover connecting, saving and reading parameters, motion commands, error
 * handling, polled inputs, record edits, raw CML lines and link loss. Every test shares the one
 * MotorFixture, so a test that changes the motor's state (its series, inputs or server) puts it
 * back before it ends. Most tests start with fixture.Connect and end with Disconnect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CM3Motor;
using CMIOManager.Connections;
using CMIOManager.Motor;
using Xunit;

namespace CMIO.Tests
{
    /// <summary>
    /// The xUnit collection gives every class in "Motor" one MotorFixture and runs those tests one
    /// at a time, since they share one motor and one port.
    /// </summary>
    [Collection("Motor")]
    public class CM3Tests
    {
        private readonly MotorFixture fixture;

        public CM3Tests(MotorFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ConnectIdentifiesTheMotorAndItsSeries()
        {
            var cm = fixture.Connect();
            Assert.Equal(MotorSeries.CM3, cm.AttachedSeries);
            Assert.True(cm.IsCorrectSeries);
            Assert.Equal("3.02", cm.MotorFirmware);
            Assert.Equal("A00123", cm.MotorSerialNumber);
            Assert.Equal(1, cm.MotorParameters.MotorPartNumber);
            Assert.True(cm.IsPortOpen && cm.IsResponding);
            cm.Disconnect();
            Assert.False(cm.Connected || cm.IsPortOpen);

            // With the motor reporting CM2, the CM3 sees the wrong series while connected.
            // IsCorrectSeries reads true again after Disconnect. The finally block restores CM3
            // for the later tests.
            fixture.Motor.Series = "CM2";
            try
            {
                cm = fixture.Connect();
                Assert.Equal(MotorSeries.CM2, cm.AttachedSeries);
                Assert.False(cm.IsCorrectSeries);
                cm.Disconnect();
                Assert.True(cm.IsCorrectSeries);
            }
            finally
            {
                fixture.Motor.Series = "CM3";
            }
        }

        [Fact]
        public async Task SavedParametersAndRecordsReadBackAfterLocalChanges()
        {
            var cm = fixture.Connect();
            var parameters = cm.MotorParameters;
            parameters.SpeedOverride = 250;
            parameters.Resolution.Resolution = 2000;
            parameters.OriginRoutine.Offset = -300;
            parameters.StatusParameters.OverloadDetectionTime = 4000;
            parameters.MotionRecords[3].Type = 1;
            parameters.MotionRecords[3].Position = -1234;
            parameters.MotionRecords[7].ZoneOutputHigh = 77;
            // The local values are scrambled after the save, so the values checked after
            // QueryAllMotorData can only have come back from the motor.
            await cm.SaveAllParameters();

            parameters.SpeedOverride = 1;
            parameters.Resolution.Resolution = 300;
            parameters.OriginRoutine.Offset = 0;
            parameters.StatusParameters.OverloadDetectionTime = 100;
            parameters.MotionRecords[3].Position = 0;
            parameters.MotionRecords[7].ZoneOutputHigh = 0;
            await cm.QueryAllMotorData();

            Assert.Equal(250, parameters.SpeedOverride);
            Assert.Equal(2000, parameters.Resolution.Resolution);
            Assert.Equal(-300, parameters.OriginRoutine.Offset);
            Assert.Equal(4000, parameters.StatusParameters.OverloadDetectionTime);
            Assert.Equal(1, parameters.MotionRecords[3].Type);
            Assert.Equal(-1234, parameters.MotionRecords[3].Position);
            Assert.Equal(77, parameters.MotionRecords[7].ZoneOutputHigh);

            // ChangeType writes the type and reads everything back.
            parameters.SpeedOverride = 5;
            // SpeedOverride was set locally to 5. Reading 250 afterwards shows that ChangeType
            // re-reads every parameter, not only the type.
            await cm.ChangeType(2);
            Assert.Equal(2, parameters.MotorType);
            Assert.Equal(250, parameters.SpeedOverride);
            await cm.QueryAllMotorData();
            Assert.Equal(2, parameters.MotorType);
            cm.Disconnect();
        }

        [Fact]
        public void CommandsMoveTheMotor()
        {
            var cm = fixture.Connect();
            var motor = fixture.Motor;
            // Motion needs the servo enabled; without it, Jog raises an error (see the servo-off
            // test).
            cm.EnableMotor(true);
            MotorFixture.WaitFor(() => cm.IsEnabled);

            // The record is written straight into the motor. Field 1 is the position, so executing
            // record 2 ends at 1500.
            motor.Execute("R2.1=0,1500,100,100,100,100,50,0,0");
            cm.ExecuteMotionRecord(2);
            MotorFixture.WaitFor(() => motor.Position == 1500);

            cm.Jog(20);
            MotorFixture.WaitFor(() => motor.Position > 1600);
            cm.Stop();
            // Two samples 100 ms apart must match, which shows the motor has stopped, not just
            // slowed.
            Thread.Sleep(100);
            int stopped = motor.Position;
            Thread.Sleep(100);
            Assert.Equal(stopped, motor.Position);

            // Inch is relative: −100 from the stopped position. Home then returns to 0, and Zero
            // brings the reading back to 0 after inching to 300.
            cm.Inch(-100, 100);
            MotorFixture.WaitFor(() => motor.Position == stopped - 100);
            cm.Home();
            MotorFixture.WaitFor(() => motor.Position == 0);
            cm.Inch(300, 100);
            MotorFixture.WaitFor(() => motor.Position == 300);
            cm.Zero();
            MotorFixture.WaitFor(() => motor.Position == 0);

            cm.EnableMotor(false);
            MotorFixture.WaitFor(() => !cm.IsEnabled);
            Assert.False(cm.IsError);
            cm.Disconnect();
        }

        [Fact]
        public void MotionWithTheServoOffRaisesAnErrorThatClearErrorClears()
        {
            var cm = fixture.Connect();
            // No EnableMotor call here, so the jog must raise IsError and leave the position at 0.
            cm.Jog(10);
            MotorFixture.WaitFor(() => cm.IsError);
            Assert.Equal(0, fixture.Motor.Position);

            cm.ClearError();
            MotorFixture.WaitFor(() => !cm.IsError);
            cm.Disconnect();
        }

        [Fact]
        public void PolledInputsReachInputStatus()
        {
            var cm = fixture.Connect();
            // Inputs are reset first, so that writing 42 is a real change that raises InputStatus.
            fixture.Motor.Execute("IN.1=0");
            bool raised = false;
            cm.PropertyChanged += (s, e) => raised |= e.PropertyName == "InputStatus";

            // 42 is binary 101010, so bits 1, 3 and 5 are set: IN2, IN4 and IN6 read 1, and IN1,
            // IN3 and IN5 read 0.
            fixture.Motor.Execute("IN.1=42");
            MotorFixture.WaitFor(() => raised);
            var inputs = cm.InputStatus;
            Assert.Equal(new[] { 0, 1, 0, 1, 0, 1 }, new[] { inputs.IN1, inputs.IN2, inputs.IN3, inputs.IN4, inputs.IN5, inputs.IN6 });
            // Inputs are cleared again because the motor is shared with the later tests.
            fixture.Motor.Execute("IN.1=0");
            cm.Disconnect();
        }

        [Fact]
        public void RecordEditsReachTheMotorOnlyWhileEnabled()
        {
            var cm = fixture.Connect();
            var record = cm.MotorParameters.MotionRecords[5];
            fixture.Motor.Execute("R5.1=-1,0,0,0,0,0,0,0,0");

            // EnableCMLParameterChanged is still off, so the edit stays local. The 200 ms pause
            // gives any stray write time to arrive before position field 1 is checked.
            record.Position = 42;
            Thread.Sleep(200);
            Assert.Equal(0, fixture.Motor.Record(5)[1]);

            record.EnableCMLParameterChanged = true;
            record.Speed = 33;
            record.EnableCMLParameterChanged = false;
            MotorFixture.WaitFor(() => fixture.Motor.Record(5)[2] == 33);
            Assert.Equal(42, fixture.Motor.Record(5)[1]);
            cm.Disconnect();
        }

        [Fact]
        public void LinesWrittenOnCMLComeBackThroughCMLReceived()
        {
            var cm = fixture.Connect();
            // Polling is switched off before listening, so the CML traffic comes from the two
            // written lines.
            cm.EnablePolling = false;
            var received = new StringBuilder();
            // The handler can run on another thread than the WaitFor loop, so the builder is
            // locked on both sides.
            cm.CML.CMLReceived += (s, e) => { lock (received) received.Append(Encoding.ASCII.GetString(e.Data)); };

            cm.CML.WriteCML("K9.1=61\r\n?K9.1\r\n");
            // Replies may arrive in several chunks, so the test waits for the text to contain the
            // query's answer, not for an exact match.
            MotorFixture.WaitFor(() => { lock (received) return received.ToString().Contains("K9.1=61\r\n"); });
            cm.Disconnect();
        }

        [Fact]
        public void ALinkTheRemoteSideDropsDisconnectsTheMotor()
        {
            // The fixture's server is disposed to free MotorServer.Port for a bare listener. The
            // finally block stops that listener and restarts the server.
            fixture.Server.Dispose();
            var remote = new TcpListener(IPAddress.Loopback, MotorServer.Port);
            try
            {
                remote.Start();
                var cm = new CM3();
                cm.Connect(new ConnectionInformation { Type = ConnectionType.IP, IPAddr = "127.0.0.1" });
                using (var link = remote.AcceptTcpClient())
                {
                    // A linger time of zero makes closing the accepted socket reset the
                    // connection. The CM3 must then notice the drop and close its port.
                    link.LingerState = new LingerOption(true, 0);
                }
                MotorFixture.WaitFor(() => !cm.IsPortOpen);
            }
            finally
            {
                remote.Stop();
                fixture.Server.Start();
            }
        }

        [Fact]
        public async Task QueriesAndSavesWithoutAMotorThrow()
        {
            // This CM3 was never connected, so both calls must fail with TimeoutException.
            var cm = new CM3();
            await Assert.ThrowsAsync<TimeoutException>(() => cm.QueryAllMotorData());
            await Assert.ThrowsAsync<TimeoutException>(() => cm.SaveAllParameters());
        }
    }
}
