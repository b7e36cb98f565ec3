/*
 * Translates between an escaped text form, in which a backslash and two hex digits stand for one
 * byte, and the values handed to or taken from parameters. ConvertFrom turns an object's value
 * into the escaped form, and ConvertTo turns escaped data back. Both pick a private helper by
 * FormatParameterType, pass Ignore through unchanged and send every type not listed to the string
 * helpers. The string helpers work on UTF-8 bytes, so a character outside ASCII becomes one escape
 * per byte and is rebuilt from those bytes when read back.
 */
using System;
using System.Linq;
using System.Text;

using Format.Parameters;

namespace Format.Converters
{
    public class HexEscapeValueConverter : IValueConverter
    {
        /// <summary>
        /// Checked by IsHexDigit for the two characters after each backslash; both upper and lower
        /// case digits are accepted.
        /// </summary>
        private const string HexDigits = "01234567890abcdefABCDEF";

        ///<inheritdoc/>
        public string ConvertTo(string value, FormatParameterType type)
        {
            switch (type)
            {
                case FormatParameterType.BinaryString:
                    return ToBinaryString(value);
                // Boolean text passes through unchanged in this direction; only ConvertFrom
                // normalises it.
                case FormatParameterType.Boolean:
                    return value;
                case FormatParameterType.Ignore:
                    return value;
                default:
                    return ToString(value, false);
            }
        }

        ///<inheritdoc/>
        public string ConvertFrom(string value, FormatParameterType type)
        {
            switch (type)
            {
                case FormatParameterType.BinaryString:
                    return FromBinaryString(value);
                case FormatParameterType.Boolean:
                    // The comparison ignores case, so "True" gives "1"; any other text, including
                    // "1", gives "0".
                    return (value.ToLower() == "true") ? "1" : "0";
                case FormatParameterType.Ignore:
                    return value;
                default:
                    return FromString(value);
            }
        }

        /// <summary>
        /// Scans for each backslash and copies the UTF-8 bytes of the text before it. It then
        /// decodes the two hex digits after the backslash as one raw byte, and at the end decodes
        /// all collected bytes as UTF-8. Example: "a\2Cb" gives bytes 61 2C 62 and returns "a,b",
        /// and "\C3\A9" gives the two bytes of é.
        /// </summary>
        private string ToString(string invalue, bool binary)
        {
            string value = invalue;
            int index = value.IndexOf('\\');
            // Sized by the UTF-8 byte count of the input; each escape of three characters yields one
            // byte and each other character its UTF-8 bytes.
            byte[] buffer = new byte[Encoding.UTF8.GetByteCount(invalue)];
            int length = 0;
            System.Text.Encoding encoding = Encoding.UTF8;
            while (index >= 0)
            {
                if (index > 0)
                {
                    foreach (byte ch in encoding.GetBytes(value.Substring(0, index)))
                    {
                        buffer[length++] = ch;
                    }
                }
                // Drops the text already copied and the backslash itself, so value now starts at
                // the two escape digits.
                value = value.Remove(0, index + 1);

                // A trailing backslash, or one followed by a single character, throws
                // ArgumentException.
                if (value.Length < 2)
                {
                    throw new ArgumentException("Cannot convert value, string does not contain more chars to convert from hex.");
                }

                if (!IsHexDigit(value[0]) || !IsHexDigit(value[1]))
                {
                    throw new ArgumentException("Cannot convert value, chars after \\ escape are not hex digits.");
                }

                buffer[length++] = Convert.ToByte(value.Substring(0, 2), 16);
                value = value.Remove(0, 2);
                index = value.IndexOf('\\');
            }

            foreach (byte ch in encoding.GetBytes(value))
            {
                buffer[length++] = ch;
            }

            string res = encoding.GetString(buffer, 0, length);

            return res;
        }

        /// <summary>
        /// Resolves escapes like ToString, but instead of decoding text it writes every resulting
        /// byte as two uppercase hex digits. Literal characters contribute the hex of their UTF-8
        /// bytes, so "A\0a" gives 41 and 0A, which is "410A".
        /// </summary>
        private string ToBinaryString(string invalue)
        {
            string value = invalue;
            System.Text.Encoding encoding = Encoding.UTF8;
            int index = value.IndexOf('\\');
            string ret = "";
            while (index >= 0)
            {
                if (index > 0)
                {
                    foreach (byte ch in encoding.GetBytes(value.Substring(0, index)))
                    {
                        ret += this.ByteToHex(ch);
                    }
                }
                value = value.Remove(0, index + 1);

                if (value.Length < 2)
                {
                    throw new ArgumentException("Cannot convert value, string does not contain more chars to convert from hex.");
                }

                if (!IsHexDigit(value[0]) || !IsHexDigit(value[1]))
                {
                    throw new ArgumentException("Cannot convert value, chars after \\ escape are not hex digits.");
                }

                ret += this.ByteToHex(Convert.ToByte(value.Substring(0, 2), 16));
                value = value.Remove(0, 2);
                index = value.IndexOf('\\');
            }

            foreach (byte ch in encoding.GetBytes(value))
            {
                ret += this.ByteToHex(ch);
            }

            return ret;
        }

        /// <summary>
        /// Format "X" gives uppercase digits with no leading zero, so 10 becomes "A" and is then
        /// padded to "0A".
        /// </summary>
        private string ByteToHex(byte b)
        {
            string ret = b.ToString("X");
            while (ret.Length < 2)
            {
                ret = "0" + ret;
            }
            return ret;
        }

        /// <summary>
        /// Escapes each UTF-8 byte below 0x20, each byte of 0x7F or above, and the bytes of ',',
        /// '=' and backslash, writing each as a backslash and two uppercase hex digits. Other bytes
        /// are copied as their single ASCII character. Example: "a,b" gives "a\2Cb", and é (bytes
        /// C3 A9) gives "\C3\A9".
        /// </summary>
        private string FromString(string value)
        {
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;

            byte[] bytes = encoding.GetBytes(value);
            string ret = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                byte b = bytes[i];
                if (b < ' ' || b >= 127 || b == ',' || b == '=' || b == '\\')
                {
                    string hex = b.ToString("X");
                    while (hex.Length < 2) hex = "0" + hex;
                    ret = ret + "\\" + hex;
                }
                else
                {
                    // Only bytes below 127 reach this branch, and each is a complete one-byte
                    // UTF-8 character, so decoding it alone is exact.
                    ret = ret + encoding.GetString(bytes, i, 1);
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the value as hex pairs and writes each pair as an escape with uppercase digits, so
        /// "0aff" gives "\0A\FF". An odd count of digits throws FormatException when the single
        /// last digit is reached.
        /// </summary>
        private string FromBinaryString(string invalue)
        {
            string value = invalue;
            string ret = "";
            while (value.Length > 0)
            {
                if (value.Length >= 2)
                {
                    ret = ret + "\\" + this.ByteToHex(Convert.ToByte(value.Substring(0, 2), 16));
                    value = value.Remove(0, 2);
                }
                else
                {
                    throw new FormatException("Invalid binary string");
                }
            }

            return ret;
        }

        private bool IsHexDigit(char c)
        {
            return HexDigits.Contains(c);
        }
    }
}
