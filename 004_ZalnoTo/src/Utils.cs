using System;
using System.Linq;
using System.Text;
using System.Windows;
using ZalnoTo.DomainModel;
using System.Globalization;

namespace ZalnoTo
{
    public static class Utils
    {
        /// <summary>
        /// Reversing the bytes gives big-endian order on little-endian machines. Example: 255 gives
        /// "000000ff", trimmed to "ff"; 0 trims to empty and returns "0".
        /// </summary>
        public static string ToHex(this Int32 value)
        {
            //Reverse the bytes of the int, convert it to hex and remove all dashes. Then remove leading zeroes.
            string result = BitConverter.ToString(BitConverter.GetBytes(value).Reverse().ToArray()).Replace("-", "").ToLower().TrimStart('0');
            return result.Length == 0 ? "0" : result;
        }

        public static int FromHex(string value)
        {
            // Throws on an empty string, non-hex input or values beyond 32 bits; "ff" gives 255.
            return Int32.Parse(value, NumberStyles.HexNumber);
        }
    }
}
