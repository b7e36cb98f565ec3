/*
 * Maps a User, with ID, real name, password and a numeric user type. When local is true it uses an
 * XML element named user; otherwise it uses name/value text with hex-escaped values.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using Format.Converters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    public class UserFormat : Format<User>
    {
        /// <summary>
        /// Static because it is called inside the base constructor call, before the instance
        /// exists. GetValueConverter is paired with it and gives no converter for the local XML
        /// form.
        /// </summary>
        private static Format.Tokenizers.ITokenizer GetTokenizer(bool local)
        {
            if (local)
                return new XmlTokenizer("user");
            else
                return new NameValueTokenizer();
        }
        
        private static Format.Converters.IValueConverter GetValueConverter(bool local)
        {
            if (local)
                return null;
            else
                return new HexEscapeValueConverter();
        }
        
        public UserFormat(bool local)
            : base(GetTokenizer(local), GetValueConverter(local))
        {
            Parameters.Add(new Parameter<User>("user_id", "ID", FormatParameterType.String));
            Parameters.Add(new Parameter<User>("realname", "Name", FormatParameterType.String) { Default = "" });
            Parameters.Add(new Parameter<User>("password", "Password", FormatParameterType.String));

            Parameters.Add(new Parameter<User>("user_type", "UserType", FormatParameterType.Number));
        }
    }
}
