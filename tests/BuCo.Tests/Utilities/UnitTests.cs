using System;
using System.Globalization;
using System.Threading;
using Utilities;
using Xunit;

namespace BuCo.Tests.Utilities
{
    // The client's unit lists: the first unit of a list is the one values are kept in, the user's
    // choice is the one they are shown in. UnitsConverter is a WPF IValueConverter and cannot load
    // under Mono, so these are the calls it and the sensor log make on the units.
    public class UnitTests : IDisposable
    {
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        private readonly Unit celsius = new Unit("Celsius", "°C", 1, 1);
        private readonly Unit fahrenheit = new Unit("Fahrenheit", "°F", 9, 5) { Offset = 32 };
        private readonly Unit metersPerSecond = new Unit("m/s", "m/s", 1, 1);
        private readonly Unit kilometersPerHour = new Unit("km/h", "km/h", 36, 10);

        public UnitTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void StoredValuesAreShownInTheChosenUnitAndReadBack()
        {
            // Convert: stored Celsius shown in Fahrenheit.
            Assert.Equal("68 °F", fahrenheit.GetUnitValueString(celsius.ConvertValueTo(fahrenheit, 20), true));
            Assert.Equal("-40", fahrenheit.GetUnitValueString(celsius.ConvertValueTo(fahrenheit, -40), false));

            // ConvertBack: the text typed in Fahrenheit, stored in Celsius.
            Assert.Equal(20d, fahrenheit.ConvertValueTo(celsius, celsius.GetUnitValueFromString("68 °F")), 9);
            Assert.Equal(-20d, fahrenheit.ConvertValueTo(celsius, celsius.GetUnitValueFromString(" -4")), 9);
            Assert.Equal(1234.5, celsius.GetUnitValueFromString("1,234.5°C"), 9);

            Assert.Equal("36 km/h", kilometersPerHour.GetUnitValueString(metersPerSecond.ConvertValueTo(kilometersPerHour, 10), true));
            Assert.Equal(12.5, kilometersPerHour.ConvertValueTo(metersPerSecond, 45), 9);

            // A sensor log's raw values in the display unit.
            Assert.Equal(-4d, fahrenheit.GetUnitValue(-20), 9);
            Assert.Equal(10d, celsius.GetUnitValue(10), 9);
            Assert.Equal("Fahrenheit", fahrenheit.ToString());
        }

        [Theory]
        [InlineData("warm")]
        [InlineData("")]
        [InlineData("°F 68")]
        public void TextThatIsNoNumberIsRefused(string text)
        {
            Assert.Throws<FormatException>(() => celsius.GetUnitValueFromString(text));
        }
    }
}
