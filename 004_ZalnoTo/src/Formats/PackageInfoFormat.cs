/*
 * Parses package index entries in one of two layouts chosen by the constructor flag: local XML
 * package elements, or hex-escaped name=value text from the CMS. The static helpers pick the
 * tokenizer and the converter because the base constructor call needs them before the instance
 * exists.
 */
using System;
using System.Linq;
using Format;
using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;
using Utilities;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    /// <summary>
    /// Describes the format of the package index from the CMS.
    /// </summary>
    public class PackageInfoFormat : Format<PackageInfo>
    {
        static ITokenizer GetTokenizer(bool local)
        {
            if (local) return new XmlTokenizer("package");
            else return new NameValueTokenizer();
        }

        static IValueConverter GetValueConverter(bool local)
        {
            // Local XML values get no converter, so only the remote text is hex-unescaped.
            if (local) return null;
            else return new HexEscapeValueConverter();
        }

        public PackageInfoFormat(bool local)
            : base(GetTokenizer(local), GetValueConverter(local))
        {
            // Local format uses <package ... />, whereas remote format uses name=value pairs
            if (local) Parameters.Add(new Parameter<PackageInfo>("name", "Name", FormatParameterType.String));
            else Parameters.Add(new Parameter<PackageInfo>("package", "Name", FormatParameterType.String));
            Parameters.Add(new Parameter<PackageInfo>("version", "Version", FormatParameterType.String));
            // filename and action are optional in both layouts, defaulting to empty and 0.
            Parameters.Add(new Parameter<PackageInfo>("filename", "Filename", FormatParameterType.String) { Required = false, Default = "" });
            Parameters.Add(new Parameter<PackageInfo>("action",   "Action",   FormatParameterType.Integer) { Required = false, Default = "0" });
        }
    }
}
