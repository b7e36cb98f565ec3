/*
 * Maps between plain values and a hex text form. ConvertFrom renders a value as uppercase hex: a
 * string as its UTF-8 bytes followed by a 00 terminator, a number as fixed-width hex of its
 * reversed BitConverter bytes, and Byte and Boolean as two digits. ConvertTo reverses this: it
 * reads text up to the first 00 byte, parses numbers as hex and returns them as decimal text.
 * BinaryString and Ignore pass through unchanged in both directions, and types not listed throw.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using Format.Parameters;

namespace Format.Converters
{
    public class HexValueConverter : IValueConverter
    {
        public string ConvertTo(string value, FormatParameterType type)
        {
            switch (type)
            {
                case FormatParameterType.String:
                    return ToString(value);
                case FormatParameterType.BinaryString:
                    return ToBinaryString(value);
                case FormatParameterType.IntegerString:
                    return ToString(value);
                case FormatParameterType.LongWord:
                    return ToLongWord(value).ToString();
                case FormatParameterType.Integer:
                    return ToInteger(value).ToString();
                case FormatParameterType.Word:
                    return ToWord(value).ToString();
                case FormatParameterType.Byte:
                    byte byteValue = ToByte(value);
                    return byteValue.ToString();
                // Only the first two hex digits count, so "01" gives "1" and "FF" gives "255"; the
                // result is not reduced to 0 or 1.
                case FormatParameterType.Boolean:
                    return ToByte(value).ToString();
                case FormatParameterType.Ignore:
                    return value;
                default:
                    throw new Exception("Convertion not possible");
            }
        }

        public string ConvertFrom(string value, FormatParameterType type)
        {
            switch (type)
            {
                case FormatParameterType.String:
                    return FromString(value).ToUpper();
                case FormatParameterType.BinaryString:
                    return FromBinaryString(value).ToUpper();
                case FormatParameterType.IntegerString:
                    return FromString(value).ToUpper();
                case FormatParameterType.LongWord:
                    return FromLongWord(value).ToUpper();
                case FormatParameterType.Integer:
                    return FromInteger(value).ToUpper();
                case FormatParameterType.Word:
                    return FromWord(value).ToString().ToUpper();
                case FormatParameterType.Byte:
                    return FromByte(value).ToString().ToUpper();
                case FormatParameterType.Boolean:
                    return FromByte(value).ToString().ToUpper();
                case FormatParameterType.Ignore:
                    return value;
                default:
                    throw new Exception("Convertion not possible");
            }
        }

        /// <summary>
        /// Decodes hex pairs into bytes until a 00 byte or the end of input, then decodes them as
        /// UTF-8 without the terminator. Example: "414200" gives 41 42, stops at 00 and returns
        /// "AB", while "00" and "" both return an empty string. The buffer holds one byte per pair
        /// plus one, so an odd trailing digit still fits.
        /// </summary>
        private string ToString(string value)
        {
            if(value == null)
            {
                return "";
            }

            byte[] buffer = new byte[(value.Length / 2) + 1];
            buffer[buffer.Length - 1] = 0;
            int position = 0;
            while (value.Length > 0)
            {
                // ToByte reads only the first two characters of the remaining text, and a single
                // trailing digit is read alone, so "414" ends with byte 04.
                buffer[position] = ToByte(value);
                value = value.Remove(0, Math.Min(2, value.Length));
                if (buffer[position] == 0)
                {
                    break;
                }
                position++;
            }

            // Raises position to 1 when the first byte was 00 or the input was empty, so the check
            // below can read buffer[0] without a negative index.
            if (position == 0)
            {
                position++;
            }

            // Decrement by one when accept untill 0x00
            if (buffer[position - 1] == 0)
            {
                position--;
            }

            return Encoding.UTF8.GetString(buffer, 0, position);
        }

        private string ToBinaryString(string value)
        {
            return value;
        }

        private uint ToLongWord(string value)
        {
            if (value == null) return 0;

            return uint.Parse(value, NumberStyles.HexNumber);
        }

        private int ToInteger(string value)
        {
            if (value == null) return 0;

            return int.Parse(value, NumberStyles.HexNumber);
        }

        private ushort ToWord(string value)
        {
            if (value == null) return 0;

            return ushort.Parse(value, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Reads at most the first two characters as hex, so "4142" gives 0x41. An empty string
        /// counts as 00, and null gives 0.
        /// </summary>
        private byte ToByte(string value)
        {
            if (value == null) return 0;

            if (value.Length > 2)
            {
                value = value.Substring(0, 2);
            }
            else if (value.Length == 0)
            {
                value = "00";
            }

            return Convert.ToByte(value, 16);
        }

        private bool ToBool(string value)
        {
            if (value == null) return false;

            return (ToByte(value) != 0);
        }

        /// <summary>
        /// Writes each UTF-8 byte as two lowercase hex digits and appends "00" as the terminator
        /// that ToString stops at, so "AB" gives "414200". Each byte goes through FromByte as
        /// decimal text.
        /// </summary>
        private string FromString(string value)
        {
            string converted = "";
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                converted += FromByte(b.ToString());
            }
            converted += FromByte(((byte)0).ToString());

            return converted;
        }

        private string FromBinaryString(string value)
        {
            return value;
        }

        /// <summary>
        /// Parses the value as decimal, takes its BitConverter bytes in machine order and reverses
        /// them. On a little-endian machine that puts the most significant byte first, so 258 gives
        /// "00000102". The width is always eight digits; FromInteger and FromWord work the same
        /// way, giving eight and four digits.
        /// </summary>
        private string FromLongWord(string value)
        {
            uint val = uint.Parse(value);
            return BitConverter.ToString(BitConverter.GetBytes(val).Reverse().ToArray()).Replace("-", "").ToLower();
        }

        private string FromInteger(string value)
        {
            int val = int.Parse(value);
            return BitConverter.ToString(BitConverter.GetBytes(val).Reverse().ToArray()).Replace("-", "").ToLower();
        }

        private string FromWord(string value)
        {
            ushort val = ushort.Parse(value);
            return BitConverter.ToString(BitConverter.GetBytes(val).Reverse().ToArray()).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Expects decimal text from 0 to 255 and pads the result to two digits, so "10" gives
        /// "0a".
        /// </summary>
        private string FromByte(string value)
        {
            byte val = byte.Parse(value);
            string hex = val.ToString("X").ToLower();

            while (hex.Length < 2)
                hex = "0" + hex;

            return hex;
        }

        private string FromBool(string value)
        {
            if (value == "1") return "1";
            else return "0";
        }
    }
}
