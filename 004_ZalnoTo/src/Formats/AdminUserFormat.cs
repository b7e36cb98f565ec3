/*
 * Maps admin users to name-value pairs, binding "user" to Username and "user_level" to Level, and
 * passes values through a HexEscapeValueConverter.
 */
using ZalnoTo.DomainModel;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

namespace ZalnoTo.Formats
{
	public class AdminUserFormat : Format<AdminUser>
	{
		public AdminUserFormat() : base(new NameValueTokenizer(), new HexEscapeValueConverter())
		{
			Parameters.Add(new Parameter<AdminUser>("user", "Username", FormatParameterType.String));
			Parameters.Add(new Parameter<AdminUser>("user_level", "Level", FormatParameterType.Numeric));
		}
	}
}
