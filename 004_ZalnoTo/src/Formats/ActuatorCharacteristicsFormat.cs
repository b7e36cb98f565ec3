/*
 * Reads and writes one actuator characteristics record held as a fixed-width string of fourteen
 * fields, each mapped by its position key to a property. Parsing first passes the incoming text
 * through the escape converter and then the hex converter, and checks that the reverse path
 * reproduces the input. Generated applies that reverse path to built output. Both converters are
 * static, so every instance shares them.
 */
using System;
using System.Media;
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
	/// This class contains the model for the ActuatorCharacteristics format.
	/// </summary>
	public class ActuatorCharacteristicsFormat : Format<ActuatorCharacteristics>
	{
		/// <summary>
		/// The model for the ActuatorCharacteristics format.
		/// </summary>
		public ActuatorCharacteristicsFormat()
			: base(new FixedLengthTokenizer(lengths), new HexValueConverter())
		{
			// Keys are field positions "0" to "13" written as strings, and must stay in the same
			// order as the lengths table below.
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("0", "SystemID", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("1", "ActuatorAddress", FormatParameterType.Integer));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("2", "BackboneAddress", FormatParameterType.Integer));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("3", "NodeType", FormatParameterType.UnsignedShort));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("4", "NodeSubType", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("5", "ManufacturerID", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("6", "MultiInformation", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("7", "TimeStamp", FormatParameterType.UnsignedShort));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("8", "SlaveType", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("9", "SyderaProfile", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("10", "Status2WKey", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("11", "TimeClass", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("12", "TransferStatus", FormatParameterType.Byte));
			this.Parameters.Add(new Parameter<ActuatorCharacteristics>("13", "NextActuator", FormatParameterType.Byte));
		}

		/// <summary>
		/// Character widths of the fields, in parameter order: SystemID takes 2 characters, then
		/// each address takes 6, and so on. The widths add up to 40 characters, the full record
		/// length.
		/// </summary>
		private static int[] lengths = new int[]
		{
			2,
			6,6,
			4,
			2,2,2,
			4,
			2,2,2,
			2,2,
			2
		};

		private static HexEscapeValueConverter converter = new HexEscapeValueConverter();
		private static HexValueConverter internalConverter = new HexValueConverter();

		/// <summary>
		/// Prepares parser.
		/// </summary>
		/// <param name="data">Reference to data</param>
		public override void Parsing(ref string data)
		{
			// The untouched input is kept so the round trip below can compare against it.
			string original = data;
			data = converter.ConvertTo(data, FormatParameterType.Raw);
			data = internalConverter.ConvertFrom(data, FormatParameterType.Raw);
			// Running the result back through the two converters in reverse order must rebuild the
			// original text exactly. A mismatch triggers only Debugger.Break, and the converted
			// data still goes on to parsing.
			string check = data;
			check = internalConverter.ConvertTo(check, FormatParameterType.Raw);
			check = converter.ConvertFrom(check, FormatParameterType.Raw);
			if(check != original)
			{
				System.Diagnostics.Debugger.Break();
			}
		}

		/// <summary>
		/// Prepares generator.
		/// </summary>
		/// <param name="data">Reference to data</param>
		public override void Generated(ref string data)
		{
			// This reverses the order used in Parsing, so generated text is escaped the same way
			// input is unescaped.
			data = internalConverter.ConvertTo(data, FormatParameterType.Raw);
			data = converter.ConvertFrom(data, FormatParameterType.Raw);
		}
	}
}
