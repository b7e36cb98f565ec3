/*
 * Maps the link between a user and a remote, binding the disabled key to the Access member as a
 * byte. It uses the XML element user_remote when local is true and hex-escaped name/value text
 * otherwise.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using Format.Converters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    public class UserRemoteFormat : Format<UserRemote>
    {
        private static Format.Tokenizers.ITokenizer GetTokenizer(bool local)
        {
            if (local)
                return new XmlTokenizer("user_remote");
            else
                return new NameValueTokenizer();
        }

        /// <summary>
        /// Returns null for the local form, so the XML form gets no value converter, as in
        /// UserFormat.
        /// </summary>
        private static Format.Converters.IValueConverter GetValueConverter(bool local)
        {
            if (local)
                return null;
            else
                return new HexEscapeValueConverter();
        }

        public UserRemoteFormat(bool local)
            : base(GetTokenizer(local), GetValueConverter(local))
        {
            Parameters.Add(new Parameter<UserRemote>("user_id", "UserID", FormatParameterType.String));
            Parameters.Add(new Parameter<UserRemote>("remote_id", "RemoteID", FormatParameterType.String));
            Parameters.Add(new Parameter<UserRemote>("disabled", "Access", FormatParameterType.Byte));
        }
    }
}
