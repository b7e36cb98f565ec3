using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BuCo.Tests.Controller;
using Xunit;
using ZalnoTo;
using ZalnoTo.DomainModel;
using UISensor = AnimeoGUIControls.UISensor;

namespace BuCo.Tests.AnimeoGUIControls
{
    /// <summary>
    /// UISensor is what the monitor's sensor view shows and what its demo mode drives: the sensors
    /// of the running configuration of the device stand-in, read through the state monitor.
    /// </summary>
    [Collection("BuCoDevice")]
    public class UISensorTests
    {
        private readonly DeviceFixture device;

        public UISensorTests(DeviceFixture device)
        {
            this.device = device;
        }

        private BuCoController Connect()
        {
            return new BuCoController(DeviceFixture.Host, device.Port, DeviceFixture.User, DeviceFixture.Password, (h, p) => new BuCoSocket(h, p), false);
        }

        private static int? DeviceValue(BuCoController c, Sensor sensor)
        {
            Assert.True(c.UpdateSensorState(sensor.BuCo));
            return c.Monitor.GetSensorStatus(sensor.ID).Value;
        }

        [Fact]
        public void ValueSetOnAnEmulatedSensorReachesTheDevice()
        {
            using (var c = Connect())
            {
                var sensor = c.RunningConfig.Sensors.First();
                sensor.Emulated = true;
                var ui = new UISensor { Controller = c, Sensor = sensor };

                ui.Value = 33;

                // The value goes out through the change buffer, on its own thread.
                var watch = Stopwatch.StartNew();
                while (DeviceValue(c, sensor) != 33 && watch.Elapsed < TimeSpan.FromSeconds(5))
                    Thread.Sleep(100);
                Assert.Equal(33, DeviceValue(c, sensor));
                Assert.Equal(33, ui.Value);
            }
        }

        [Fact]
        public void ValueSetOnARealSensorIsNotSent()
        {
            using (var c = Connect())
            {
                var sensor = c.RunningConfig.Sensors.Last();
                sensor.Emulated = false;
                var ui = new UISensor { Controller = c, Sensor = sensor };
                int? before = DeviceValue(c, sensor);

                ui.Value = (before ?? 0) + 5;
                Thread.Sleep(1000);

                Assert.Equal(before, DeviceValue(c, sensor));
            }
        }

        [Theory]
        [InlineData(SensorType.Temp, 20, -128, 124, 148, 252)]
        [InlineData(SensorType.Rain, 30, 0, 60, 30, 60)]
        [InlineData(SensorType.WindDir, 90, 0, 359, 90, 359)]
        [InlineData(SensorType.Humidity, 700, 0, 65500, 700, 65500)]
        [InlineData(SensorType.Master, 1, 0, 1, 1, 1)]
        [InlineData(SensorType.Twilight, 0, 0, 1, 0, 1)]
        [InlineData(SensorType.Sun, 500, 0, 0, 500, 0)]
        public void RangeOfTheSliderFollowsTheSensorType(SensorType type, int value, int min, int max, int positiveValue, int positiveMax)
        {
            using (var c = Connect())
            {
                var sensor = c.RunningConfig.Sensors.First();
                sensor.Type = type;
                sensor.Status.Value = value;
                var ui = new UISensor { Sensor = sensor };

                Assert.Equal(new[] { min, max }, new[] { ui.MinimumValue, ui.MaximumValue });
                Assert.Equal(new[] { 0, positiveValue, positiveMax }, new[] { ui.PositiveMinimumValue, ui.PositiveValue, ui.PositiveMaximumValue });
            }
        }

        [Theory]
        [InlineData(0, "North")]
        [InlineData(45, "North-East")]
        [InlineData(90, "East")]
        [InlineData(135, "South-East")]
        [InlineData(180, "South")]
        [InlineData(225, "South-West")]
        [InlineData(270, "West")]
        [InlineData(315, "North-West")]
        [InlineData(400, "North")] // a direction outside 0..359: North's sector has no upper end, so no value reads "Unknown"
        public void WindDirectionIsNamedByItsSector(int degrees, string text)
        {
            using (var c = Connect())
            {
                var sensor = c.RunningConfig.Sensors.First();
                sensor.Status.Value = degrees;
                var ui = new UISensor { Sensor = sensor };

                Assert.Equal(text, ui.WindDirText);
            }
        }
    }
}
