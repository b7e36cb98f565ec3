using System;
using Format;
using Format.Parameters;
using Format.Tokenizers;
using Format.Converters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    /// <summary>
    /// Doman model format for ZalnoTo.DomainModel.Sensor
    /// </summary>
    public class SensorFormat : Format<Sensor>
    {
        /// <summary>
        /// Gets IValueConverter based on the destination's format.
        /// </summary>
        /// <param name="local">Is the destination local?</param>
        /// <returns>Value converter, or null if the tokenizer is used to convert any values.</returns>
        private static IValueConverter GetValueConverter(bool local)
        {
            // As with remotes, local XML is written unconverted and device values are hex-escaped.
            if(local)
                return null;

            return new HexEscapeValueConverter();
        }

        /// <summary>
        /// Gets ITokenizer based on the destination's format.
        /// </summary>
        /// <param name="local">Is the destination local?</param>
        private static ITokenizer GetTokenizer(bool local)
        {
            // Local XML elements are named "sensor"; the device uses name/value pairs.
            if(local)
                return new XmlTokenizer("sensor");
            else
                return new NameValueTokenizer();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SensorFormat(bool local) : base(GetTokenizer(local), GetValueConverter(local))
        {
            this.Parameters.Add(new Parameter<Sensor>("sensor_id", "ID", FormatParameterType.String));
            this.Parameters.Add(new Parameter<Sensor>("sensor_name", "Name", FormatParameterType.String));
            this.Parameters.Add(new Parameter<Sensor>("sensor_ndx", "Index", FormatParameterType.Enumeration));
            this.Parameters.Add(new Parameter<Sensor>("sensor_type", "Type", FormatParameterType.Enumeration));
            // Actuator info is kept raw and not parsed into objects, unlike the list used for
            // remotes.
            this.Parameters.Add(new Parameter<Sensor>("oActuatorInfo", "ActuatorInfo", FormatParameterType.Raw));
            this.Parameters.Add(new Parameter<Sensor>("hardware_id", "HardwareID", FormatParameterType.String));
            this.Parameters.Add(new Parameter<Sensor>("emulated", "Emulated", FormatParameterType.Bool));
            // A sensor with no use flag is treated as in use ("1").
            this.Parameters.Add(new Parameter<Sensor>("use_sensor", "Use", FormatParameterType.Bool) { Required = false, Default = "1" });

            // A missing subtype parses as 0.
            this.Parameters.Add(new Parameter<Sensor>("subtype", "SensorBoxSubType", FormatParameterType.Int) { Required = false, Default = "0" });
        }
    }
}
