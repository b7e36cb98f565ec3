/*
 * Validates a host name: rejects any text containing a space character, then anything
 * Uri.CheckHostName cannot classify as a DNS name or an IPv4 or IPv6 address, and finally applies
 * the base length check. Null or empty input never reaches this override, because the base public
 * Validate handles it first.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using System.Net.Sockets;

namespace AnimeoGUIControls.ValidationRules
{
    public class HostValidationRule : TextValidationRule

    {
        protected override ValidationResult Validate(string val, CultureInfo cultureInfo)
        {
            if (val.LastIndexOfAny(new char[] { ' ' }) >= 0)
            {
                return new ValidationResult(false, "Cannot include white spaces");
            }

            if (!IsValidDomainName(val))
            {
                return new ValidationResult(false, "Wrong host name format");
            }

            return base.Validate(val, cultureInfo);
        }

        private static bool IsValidDomainName(string name)
        {
            return Uri.CheckHostName(name) != UriHostNameType.Unknown;
        }
    }
}
