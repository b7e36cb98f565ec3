using System;
using System.Collections.Generic;
using Utilities;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// The actuator format can encode the actuator data for protocol messages or behaviour xml.
	/// </summary>
	public class ActuatorFormat : Format<Actuator>
	{
		/// <summary>
		/// Gets the token strategy for the format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		/// <returns>The token strategy for the format.</returns>
		private static ITokenizer GetTokenizer(bool local)
		{
			// Local files are XML under an "actuator" element; protocol messages are name-value
			// pairs.
			if(local == true)
			{
				return new XmlTokenizer("actuator");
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
				// No value converter for local XML; only protocol values are hex-escaped.
				return null;
			}
			return new HexEscapeValueConverter();
		}

		/// <summary>
		/// Makes a blank record for each characteristics entry before it is filled from the list
		/// text.
		/// </summary>
		private static ListParameter<Actuator, ActuatorCharacteristics>.ObjectConstructor objectConstructorActuatorCharacteristics = delegate(Actuator owner, Type type)
		{
			return new ActuatorCharacteristics();
		};

		private static ListParameter<Actuator, byte>.ObjectConstructor objectConstructorByte = delegate(Actuator owner, Type type)
		{
			// Placeholder entry for each IP position; the byte format then sets its value.
			return (byte)00;
		};

		/// <summary>
		/// Construct the definition for the actuator format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		public ActuatorFormat(bool local)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			// Converts between the integer "cardinal_direction" value, treated as degrees, and
			// GroupDirection in both directions.
			GenericTypeConverter directionConverter = new GenericTypeConverter();
			directionConverter.Converters.Add(new System.Collections.Generic.KeyValuePair<System.Type,System.Type>(typeof(int), typeof(GroupDirection)), BuCoConverters.DegreeToGroupDirection);
			directionConverter.Converters.Add(new System.Collections.Generic.KeyValuePair<System.Type,System.Type>(typeof(GroupDirection), typeof(int)), BuCoConverters.GroupDirectionToDegree);

			this.Parameters.Add(new Parameter<Actuator>("actuator_id", "ID", FormatParameterType.String));
			this.Parameters.Add(new Parameter<Actuator>("actuator_name", "Name", FormatParameterType.String));
			this.Parameters.Add(new Parameter<Actuator>("hardware_id", "HardwareID", FormatParameterType.String));
			this.Parameters.Add(new Parameter<Actuator>("secure_position", "SecurePosition", FormatParameterType.Byte));
			this.Parameters.Add(new ListParameter<Actuator, ActuatorCharacteristics>("oActuatorInfo", "Characteristics", new ActuatorCharacteristicsFormat(), objectConstructorActuatorCharacteristics));
			this.Parameters.Add(new Parameter<Actuator>("emulated", "Emulated", FormatParameterType.Boolean));
			this.Parameters.Add(new Parameter<Actuator>("motor_type", "MotorType", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("product_type", "Type", FormatParameterType.Integer));
			this.Parameters.Add(new Parameter<Actuator>("sdn_nodetype", "NodeType", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("voltage", "Voltage", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("torque", "Torque", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("speed_rpm_max", "SpeedMax", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("speed_rpm_min", "SpeedMin", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("speed_rpm_up", "SpeedUp", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("speed_rpm_down", "SpeedDown", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("speed_rpm_slow", "SpeedSlow", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<Actuator>("direction", "TurnDirection", FormatParameterType.Boolean));
			this.Parameters.Add(new Parameter<Actuator>("up_limit", "UpLimit", FormatParameterType.Integer));
			this.Parameters.Add(new Parameter<Actuator>("down_limit", "DownLimit", FormatParameterType.Integer));
			// Optional; when the key is absent the manufacturer ID takes "2".
			this.Parameters.Add(new Parameter<Actuator>("manufacturer_id", "ManufacturerID", FormatParameterType.Byte) { Default = "2", Required = false });
			this.Parameters.Add(new Parameter<Actuator>("cardinal_direction", "Direction", FormatParameterType.Integer) { Converter = directionConverter, Required = false});
			// Each IP position is one hex byte under the key "Default"; the list value is split by
			// HexEscapeValueTokenizer.
			Format<byte> formatByte = new Format<byte>(new IgnoreTokenizer("Default"), new HexValueConverter());
			formatByte.Parameters.Add(new Parameter<byte>("Default", "", FormatParameterType.Byte) { Required = false });
			this.Parameters.Add(new ListParameter<Actuator,byte>("ip_positions", "IPPositions", formatByte, objectConstructorByte, new HexEscapeValueTokenizer()) { Required = false });
		}

		/// <summary>
		/// Act on the data after it is parsed.
		/// </summary>
		/// <param name="obj">The parsed object.</param>
		public override void Parsed(ref Actuator obj)
		{
			// After parsing, the actuator is passed to its BuCo owner's IsActuatorUnassigned
			// check, so BuCo must be set on the parsed object.
			obj.BuCo.IsActuatorUnassigned(obj);
		}
	}
}
