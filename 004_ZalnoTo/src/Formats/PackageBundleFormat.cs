/*
 * Describes the packagebundle XML element: the bundle's name, target, version and format number,
 * plus an optional nested list of packages.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;
using Utilities;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    public class PackageBundleFormat : Format<PackageBundle>
    {
        /// <summary>
        /// These are public static bounds on the format number. This class does not compare against
        /// them, and the format attribute itself defaults to 1.
        /// </summary>
        public static int OldestSupportedFormat = 1;
        public static int NewestSupportedFormat = 2;

        public PackageBundleFormat()
            : base(new XmlTokenizer("packagebundle"))
        {
            // <packagebundle name="" target="" version="" format="" >
            Parameters.Add(new Parameter<PackageBundle>("name", "Name", FormatParameterType.String));
            Parameters.Add(new Parameter<PackageBundle>("target", "Target", FormatParameterType.String));
            Parameters.Add(new Parameter<PackageBundle>("version", "Version", FormatParameterType.String));
            Parameters.Add(new Parameter<PackageBundle>("format", "Format", FormatParameterType.Integer) { Required = false, Default = "1" });
            // Each package is parsed with the local PackageInfoFormat from inside the packages
            // element. The factory creates each PackageInfo with the owning bundle passed to its
            // constructor.
            Parameters.Add(new ListParameter<PackageBundle, PackageInfo>(
                "packages",
                "Packages",
                new PackageInfoFormat(true),
                (PackageBundle o, Type t) => { return new PackageInfo(o); },
                new XmlListTokenizer("packages")) { Required = false, Default = "" });
        }
    }
}
