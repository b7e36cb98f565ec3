using System;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// The actuator group format can encode the actuator group data for protocol messages or behaviour xml.
	/// </summary>
	public class ActuatorGroupFormat : Format<ActuatorGroup>
	{
		/// <summary>
		/// Gets the token strategy for the format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		/// <returns>The token strategy for the format.</returns>
		private static ITokenizer GetTokenizer(bool local)
		{
			// Local files use an "act_group" XML element; protocol messages use name-value pairs.
			if (local == true)
			{
				return new XmlTokenizer("act_group");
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
		/// Construct the definition for the actuator group format.
		/// </summary>
		/// <param name="local">Set to true to use local xml, false for protocol encoding.</param>
		public ActuatorGroupFormat(bool local)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			// One record links a single actuator to a single group; membership in several groups
			// takes several records.
			this.Parameters.Add(new Parameter<ActuatorGroup>("group_id", "GroupID", FormatParameterType.String));
			this.Parameters.Add(new Parameter<ActuatorGroup>("actuator_id", "ActuatorID", FormatParameterType.String));
		}
	}
}
