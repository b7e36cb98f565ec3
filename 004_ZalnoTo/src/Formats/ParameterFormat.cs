/*
 * Maps key/value parameter records to Parameter objects, using XML when local is true and
 * name/value pairs with hex-escaped values otherwise; parameter_id fills Key and parameter_value
 * fills Value.
 */
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
	public class ParameterFormat : Format<Parameter>
	{
		private static ITokenizer GetTokenizer(bool local)
		{
			if (local)
				return new XmlTokenizer("parameter");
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

		public ParameterFormat(bool local)
			: base(GetTokenizer(local), GetValueConverter(local))
		{
			Parameters.Add(new Parameter<Parameter>("parameter_id", "Key"));
			Parameters.Add(new Parameter<Parameter>("parameter_value", "Value"));
		}
	}
}
