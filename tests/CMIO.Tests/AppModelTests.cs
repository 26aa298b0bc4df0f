/*
 * Checks the application model through four separate tests. A Project with two axes is saved to a
 * temporary file and loaded back. An Axis is duplicated, a DataService's selected view and axis
 * are switched, and a MotionDataRecord's values are pushed past their limits. Each test builds its
 * own objects, and only the duplication test touches shared state: the static SimpleIoc.Default
 * container.
 */
using System.IO;
using CMIOApp.Model;
using CMIOApp.Services;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace CMIO.Tests
{
    public class AppModelTests
    {
        [Fact]
        public void ASavedProjectLoadsBackWithItsAxesAndParameters()
        {
            var serializer = new DataContractSerializationService();
            var project = new Project("Line");
            var x = new Axis("X");
            x.LocalMotorParameters.SpeedOverride = 321;
            x.LocalMotorParameters.Resolution.Resolution = 6000;
            x.LocalMotorParameters.MotionRecords[2].Position = 99;
            var y = new Axis("Y");
            y.LocalMotorParameters.MotorType = 2;
            project.Axes.Add(x);
            project.Axes.Add(y);

            // GetTempFileName creates an empty file on disk, so the finally block deletes it even
            // when an assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                serializer.Save(path, project);
                var loaded = serializer.Load<Project>(path);
                foreach (var axis in loaded.Axes) axis.LoadMotor();

                Assert.Equal(project.Id, loaded.Id);
                Assert.Equal("Line", loaded.Name);
                Assert.Equal(new[] { "X", "Y" }, new[] { loaded.Axes[0].Name, loaded.Axes[1].Name });
                Assert.Equal(new[] { x.Id, y.Id }, new[] { loaded.Axes[0].Id, loaded.Axes[1].Id });

                var parameters = loaded.Axes[0].LocalMotorParameters;
                Assert.Same(parameters, loaded.Axes[0].Motor.MotorParameters);
                Assert.Equal(321, parameters.SpeedOverride);
                Assert.Equal(6000, parameters.Resolution.Resolution);
                Assert.Equal(99, parameters.MotionRecords[2].Position);
                Assert.Equal(2, loaded.Axes[1].Motor.MotorParameters.MotorType);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ADuplicatedAxisHasItsOwnIdAndParameters()
        {
            // SimpleIoc.Default is one static container for the whole test run, so the serializer
            // is registered only if no earlier test has done it.
            if (!SimpleIoc.Default.IsRegistered<ISerializerService>())
            {
                SimpleIoc.Default.Register<ISerializerService, DataContractSerializationService>();
            }
            var axis = new Axis("Z") { PositionUnit = "mm", SpeedUnit = "mm/s", AccelerationUnit = "mm/s²", IsSynchronised = true };
            axis.LocalMotorParameters.TorqueLimit = 55;

            var copy = new Axis(axis);
            Assert.Equal("Z Copy", copy.Name);
            Assert.Equal(new[] { "mm", "mm/s", "mm/s²" }, new[] { copy.PositionUnit, copy.SpeedUnit, copy.AccelerationUnit });
            Assert.True(copy.IsSynchronised);
            Assert.NotEqual(axis.Id, copy.Id);
            Assert.Equal(55, copy.LocalMotorParameters.TorqueLimit);
            Assert.Same(copy.LocalMotorParameters, copy.Motor.MotorParameters);

            copy.LocalMotorParameters.TorqueLimit = 10;
            copy.LocalMotorParameters.MotionRecords[0].Speed = 7;
            Assert.Equal(55, axis.LocalMotorParameters.TorqueLimit);
            Assert.NotEqual(7, axis.LocalMotorParameters.MotionRecords[0].Speed);
        }

        [Fact]
        public void TheTerminalViewFollowsTheSelectedAxis()
        {
            // Made without its constructor, whose error path needs WPF, which Mono has not.
            var dataService = (DataService)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DataService));
            var x = new Axis("X");
            var y = new Axis("Y");
            // X is selected first, so that moving to Y shows what happens to an axis that leaves
            // the terminal view.
            dataService.SelectedAxis = x;

            // As a tree item does: the view first, then its axis.
            dataService.SelectedView = CMIOApp.ViewModel.Views.Terminal;
            // Selecting Y after the Terminal view puts Y in that view with its motor's polling
            // off. X, which is left behind, gets polling back on.
            dataService.SelectedAxis = y;

            Assert.True(y.InTerminalView);
            Assert.False(y.Motor.EnablePolling);
            Assert.False(x.InTerminalView);
            Assert.True(x.Motor.EnablePolling);
        }

        [Fact]
        public void MotionDataRecordKeepsValuesInsideItsLimits()
        {
            // With a limit of 1000, Position 5000 becomes 1000 and ZoneLow −2000 becomes −1000.
            // With a speed limit of 50, Speed −80 becomes −50, so values are clamped to ±limit.
            var record = new MotionDataRecord(0) { PositionLimit = 1000, SpeedLimit = 50 };
            record.Position = 5000;
            Assert.Equal(1000, record.Position);
            record.Position = -800;
            record.Speed = -80;
            Assert.Equal(-50, record.Speed);
            record.ZoneLow = -2000;
            record.ZoneHigh = 800;
            Assert.Equal(-1000, record.ZoneLow);

            // Lowering a limit re-clamps values already stored. Position −800 and ZoneLow −1000
            // become −500, ZoneHigh 800 becomes 500, and Speed −50 becomes −20.
            record.PositionLimit = 500;
            record.SpeedLimit = 20;
            Assert.Equal(-500, record.Position);
            Assert.Equal(-500, record.ZoneLow);
            Assert.Equal(500, record.ZoneHigh);
            Assert.Equal(-20, record.Speed);

            record.Position = 1000000000;
            record.PositionLimit = 10;
            Assert.Equal(1000000000, record.Position);
        }
    }
}
