using System;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// The actuator hardware format can encode the actuator hardware data for protocol messages or behaviour xml.
	/// </summary>
	public class ActuatorHardwareFormat : Format<ActuatorHardware>
	{
		/// <summary>
		/// Gets the token strategy for the format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		/// <returns>The token strategy for the format.</returns>
		private static ITokenizer GetTokenizer(bool local)
		{
			// Local files use an "act_hardware" XML element; protocol messages use name-value
			// pairs.
			if (local == true)
			{
				return new XmlTokenizer("act_hardware");
			}
			return new NameValueTokenizer();
		}

		/// <summary>
		/// Gets the value converter for the format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		/// <returns>The value converter for the format.</returns>
		private static IValueConverter GetValueConverter(bool local)
		{
			if (local == true)
			{
				// Local XML values are stored without hex escaping.
				return null;
			}
			return new HexEscapeValueConverter();
		}

		/// <summary>
		/// Construct the definition for the actuator hardware format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		public ActuatorHardwareFormat(bool local)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			this.Parameters.Add(new Parameter<ActuatorHardware>("hardware_id", "HardwareID", FormatParameterType.String));
			this.Parameters.Add(new Parameter<ActuatorHardware>("actuator_id", "ActuatorID", FormatParameterType.String));
			// The RSSI readings and their "nr" counterparts are all optional, so a record holding
			// only the two IDs still parses.
			this.Parameters.Add(new Parameter<ActuatorHardware>("rssi1", "Rssi1", FormatParameterType.Integer) { Required=false });
			this.Parameters.Add(new Parameter<ActuatorHardware>("rssi2", "Rssi2", FormatParameterType.Integer) { Required = false });
			this.Parameters.Add(new Parameter<ActuatorHardware>("rssi3", "Rssi3", FormatParameterType.Integer) { Required = false });
			this.Parameters.Add(new Parameter<ActuatorHardware>("rssi_nr1", "Rssi_Nr1", FormatParameterType.Integer) { Required = false });
			this.Parameters.Add(new Parameter<ActuatorHardware>("rssi_nr2", "Rssi_Nr2", FormatParameterType.Integer) { Required = false });
			this.Parameters.Add(new Parameter<ActuatorHardware>("rssi_nr3", "Rssi_Nr3", FormatParameterType.Integer) { Required = false });
		}
	}
}
