using System;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// Base32 with the RFC 4648 alphabet (A-Z, 2-7) and no padding, so the text is safe in URLs
    /// and file names. Decoding ignores case.
    /// </summary>
    public static class Base32Url
    {
        private const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string ToBase32String(byte[] data)
        {
            var sb = new StringBuilder((data.Length * 8 + 4) / 5);
            int buffer = 0;
            int bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    sb.Append(alphabet[(buffer >> bits) & 0x1F]);
                }
            }
            // The last group is filled with zero bits.
            if (bits > 0)
                sb.Append(alphabet[(buffer << (5 - bits)) & 0x1F]);
            return sb.ToString();
        }

        /// <summary>
        /// A character outside the alphabet throws ArgumentException. Bits left over at the end,
        /// fewer than a byte, are dropped.
        /// </summary>
        public static byte[] FromBase32String(string text)
        {
            var result = new byte[text.Length * 5 / 8];
            int buffer = 0;
            int bits = 0;
            int index = 0;
            foreach (char c in text)
            {
                int value = alphabet.IndexOf(char.ToUpperInvariant(c));
                if (value < 0)
                    throw new ArgumentException("Invalid character in base32 text: '" + c + "'.", "text");
                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    result[index++] = (byte)(buffer >> bits);
                }
            }
            return result;
        }
    }
}
