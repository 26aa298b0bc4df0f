/*
 * Checks MotorParameters: Copy writes values into its existing sub-objects, and change
 * notifications fire only for new values. The Resolution limits scale with Resolution and
 * SpeedUnit.
 */
using System.Collections.Generic;
using CMIOManager.Motor;
using Xunit;

namespace CMIO.Tests
{
    public class MotorParametersTests
    {
        [Fact]
        public void CopyTakesEveryValueIntoTheSameParts()
        {
            var parameters = new MotorParameters();
            var resolution = parameters.Resolution;
            var record = parameters.MotionRecords[4];
            parameters.Resolution.Resolution = 12000;
            parameters.GainSettings.SCurveGain = 300;
            parameters.SpeedOverride = 7;
            record.Position = 500;

            parameters.Copy(new MotorParameters());

            Assert.Same(resolution, parameters.Resolution);
            Assert.Same(record, parameters.MotionRecords[4]);
            Assert.Equal(new MotorParameters().Resolution.Resolution, resolution.Resolution);
            Assert.Equal(0, parameters.GainSettings.SCurveGain);
            Assert.Equal(100, parameters.SpeedOverride);
            Assert.Equal(0, record.Position);
        }

        [Fact]
        public void OnlyANewValueRaisesAChange()
        {
            var parameters = new MotorParameters();
            var changes = new List<string>();
            parameters.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            parameters.Resolution.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            // Self-assignment must raise nothing. Setting MotorPartNumber to 3 raises exactly that
            // one name, and nothing from Resolution.
            parameters.MotorPartNumber = parameters.MotorPartNumber;
            parameters.MotorType = parameters.MotorType;
            parameters.Resolution.Resolution = parameters.Resolution.Resolution;
            parameters.Resolution.SpeedUnit = parameters.Resolution.SpeedUnit;
            Assert.Empty(changes);

            parameters.MotorPartNumber = 3;
            Assert.Equal(new[] { "MotorPartNumber" }, changes);
        }

        [Fact]
        public void LimitsFollowResolutionAndSpeedUnit()
        {
            var resolution = new MotorParameters().Resolution;
            var changes = new List<string>();
            resolution.PropertyChanged += (s, e) => changes.Add(e.PropertyName);
            int positionLimit = resolution.PositionLimit;
            int speedLimit = resolution.SpeedLimit;

            // Both limits are proportional to Resolution: doubling it doubles them.
            resolution.Resolution *= 2;
            Assert.Equal(2 * positionLimit, resolution.PositionLimit);
            Assert.Equal(2 * speedLimit, resolution.SpeedLimit);
            Assert.Contains("PositionLimit", changes);

            changes.Clear();
            // After the doubling, SpeedLimit was 2 × speedLimit. Dividing SpeedUnit by 10
            // multiplies it by 10, giving 20 × speedLimit. Only SpeedUnit and SpeedLimit are
            // raised, in that order, since PositionLimit does not depend on SpeedUnit.
            resolution.SpeedUnit /= 10;
            Assert.Equal(20 * speedLimit, resolution.SpeedLimit);
            Assert.Equal(new[] { "SpeedUnit", "SpeedLimit" }, changes);
        }
    }
}
