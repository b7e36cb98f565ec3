/*
 * Maps hardware records to Hardware objects, reading XML when local is true and name/value pairs
 * with hex-escaped values otherwise. The fields fall into three runs: identity and port placement,
 * the io_ settings, and the sensor-box settings.
 */
using System;

using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	public class HardwareFormat : Format<Hardware>
	{
		private static ITokenizer GetTokenizer(bool local)
		{
			if (local)
				return new XmlTokenizer("hardware");
			else
				return new NameValueTokenizer();
		}

		private static IValueConverter GetValueConverter(bool local)
		{
			if (local)
				return null;
			else
				return new HexEscapeValueConverter();
		}

		public HardwareFormat(bool local)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			// The first string in each pair is the record key and the second the Hardware property
			// it fills; ipio_id is the same key IPIOFormat uses for an IPIO's ID.
			Parameters.Add(new Parameter<Hardware>("hardware_id", "ID"));
			Parameters.Add(new Parameter<Hardware>("hardware_name", "Name"));
			Parameters.Add(new Parameter<Hardware>("hwtype", "Type", FormatParameterType.Integer));
			Parameters.Add(new Parameter<Hardware>("porttype", "PortType", FormatParameterType.Integer));
			Parameters.Add(new Parameter<Hardware>("dev_index", "DeviceIndex", FormatParameterType.Integer));
			Parameters.Add(new Parameter<Hardware>("ipio_id", "IPIO_ID"));

			// These three are declared with hex parameter types rather than Integer, so their text
			// form is hexadecimal.
			Parameters.Add(new Parameter<Hardware>("io_systemid", "IOSystemID", FormatParameterType.HexInt));
			Parameters.Add(new Parameter<Hardware>("io_masteraddr", "IOMasterAddress", FormatParameterType.Hex16));
			Parameters.Add(new Parameter<Hardware>("io_key2w", "IOTwoWayKey", FormatParameterType.Hex16));
			// The two node limits are optional and default to 50 through the constructor's default
			// argument, while the three busy-channel values are optional with no default given.
			Parameters.Add(new Parameter<Hardware>("io_max_disc_nodes", "IOMaxDiscNodes", "50", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("io_max_paired_nodes", "IOMaxPairedNodes", "50", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("io_busy1", "IOBusyChannel1", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("io_busy2", "IOBusyChannel2", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("io_busy3", "IOBusyChannel3", FormatParameterType.Integer) { Required = false });

			// sensorbox_config is required, while the sensor-type and sensor-box version fields
			// after it may all be absent.
			Parameters.Add(new Parameter<Hardware>("sensorbox_config", "Sensorbox_Config", FormatParameterType.Hex16));
			Parameters.Add(new Parameter<Hardware>("wind1_type", "WindSensorType1", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("wind2_type", "WindSensorType2", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("wind_dir_type", "WindDirSensorType", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("sun_type", "SunSensorsType", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("sb_ver_major", "SensorBoxMajorVersion", FormatParameterType.Integer) { Required = false });
			Parameters.Add(new Parameter<Hardware>("sb_ver_minor", "SensorBoxMinorVersion", FormatParameterType.Integer) { Required = false });
		}
	}
}
