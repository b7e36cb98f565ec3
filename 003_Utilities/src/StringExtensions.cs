using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
    public static class StringExtensions
    {
        public static string RemoveChars(this string s, params char[] chars)
        {
            return new string(s.Where(c => !chars.Contains(c)).ToArray());
        }

        /// <summary>
        /// Keeps the ASCII letters and digits and the additionally allowed characters, e.g.
        /// "North_Side!" with "_" gives "North_Side".
        /// </summary>
        public static string AlphaNumeric(this string s, string additionalAllowedChars = "")
        {
            return new string(s.Where(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') ||
                additionalAllowedChars.IndexOf(c) >= 0).ToArray());
        }

        /// <summary>
        /// Keeps only the listed characters, so "a\nb\n".OnlyValidChars("\n").Length counts lines.
        /// </summary>
        public static string OnlyValidChars(this string s, string validChars)
        {
            return new string(s.Where(c => validChars.IndexOf(c) >= 0).ToArray());
        }

        public static string OnlyValidChars(this StringBuilder sb, string validChars)
        {
            return sb.ToString().OnlyValidChars(validChars);
        }

        /// <summary>
        /// Writes a hexadecimal ID as upper case with the given number of digits, dropping a "0x"
        /// prefix: "1a2b" with 6 gives "001A2B".
        /// </summary>
        public static string Hexadecimal(this string s, int digits)
        {
            s = s.Trim();
            if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(2);
            return s.ToUpperInvariant().PadLeft(digits, '0');
        }

        /// <summary>
        /// Encrypts for the current Windows user (DPAPI), as Base64. Null or empty stays as it is.
        /// </summary>
        public static string Encrypt(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(s), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(s), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
