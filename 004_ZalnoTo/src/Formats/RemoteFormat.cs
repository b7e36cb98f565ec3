using System;
using System.Collections.Generic;
using Format;
using Format.Parameters;
using Format.Tokenizers;
using Format.Converters;
using ZalnoTo.DomainModel;
using Utilities;

namespace ZalnoTo.Formats
{
    /// <summary>
    /// Doman model format for ZalnoTo.DomainModel.Remote
    /// </summary>
    public class RemoteFormat : Format<ZalnoTo.DomainModel.Remote>
    {
        private bool copy = false;

        /// <summary>
        /// Gets IValueConverter based on the destination's format.
        /// </summary>
        /// <param name="local">Is the destination local?</param>
        /// <returns>Value converter, or null if the tokenizer is used to convert any values.</returns>
        private static IValueConverter GetValueConverter(bool local)
        {
            // Local (XML) output gets no value converter, so values are written as-is; the device
            // format escapes values as hex.
            if(local)
                return null;

            return new HexEscapeValueConverter();
        }

        /// <summary>
        /// Gets ITokenizer based on the destination's format.
        /// </summary>
        /// <param name="local">Is the destination local?</param>
        private static ITokenizer GetTokenizer(bool local)
        {
            // The same parameter list serves both destinations; only the tokenizer differs, XML
            // elements named "remote" locally and name/value pairs on the wire.
            if(local)
                return new XmlTokenizer("remote");
            else
                return new NameValueTokenizer();
        }

        /// <summary>
        /// Used when cloning / copying Remotes
        /// </summary>
        public RemoteFormat(bool local, bool copy) : this(local)
        {
            // Set after the chained constructor has registered the parameters, so Parsing can see
            // it.
            this.copy = copy;
        }

        /// <summary>
        /// Used when parsing and generating data from/to the Remote object
        /// </summary>
        public RemoteFormat(bool local) : base(GetTokenizer(local), GetValueConverter(local))
        {
            this.Parameters.Add(new Parameter<Remote>("remote_id", "ID", FormatParameterType.String));
            this.Parameters.Add(new Parameter<Remote>("remote_name", "Name", FormatParameterType.String));
            // Optional fields default to empty strings, so a remote without hardware, script or
            // group still parses.
            this.Parameters.Add(new Parameter<Remote>("hardware_id", "HardwareID", FormatParameterType.String) { Required = false, Default = "" });
            this.Parameters.Add(new Parameter<Remote>("script_id", "ScriptID", FormatParameterType.String) { Required = false, Default = "" });
            this.Parameters.Add(new Parameter<Remote>("group_id", "LocalGroupID", FormatParameterType.String) { Required = false, Default = "" });

            // Characteristics are a nested list parsed with their own format; each entry starts as
            // a fresh ActuatorCharacteristics.
            this.Parameters.Add(new ListParameter<Remote, ActuatorCharacteristics>("oActuatorInfo", "Characteristics", new ActuatorCharacteristicsFormat(), (o, t) => new ActuatorCharacteristics()) { Required = false });

            this.Parameters.Add(new Parameter<Remote>("remote_type", "RemoteType", FormatParameterType.Enumeration));
            // Bools are written as "0"/"1", so a missing flag means not emulated and a missing
            // timeout means zero.
            this.Parameters.Add(new Parameter<Remote>("emulated", "Emulated", FormatParameterType.Bool) { Required = false, Default = "0" });
            this.Parameters.Add(new Parameter<Remote>("timeout", "Timeout", FormatParameterType.Int) { Required = false, Default = "0" });
        }

        /// <summary>
        /// Parsing overloaded to remove LocalGroupID if copy bit is set
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="obj"></param>
        public override void Parsing(Dictionary<string, string> parameters, ref Remote obj)
        {
            // A copied remote must not keep the source's group, so the group is blanked before
            // base parsing applies it. This overwrites the caller's dictionary entry.
            if(copy)
                parameters["group_id"] = "";

            base.Parsing(parameters, ref obj);
        }

    }
}
