/*
 * Reads script metadata from script XML elements: a required ID and name, plus optional type,
 * version, text and include fields.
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
    public class ScriptMetadataFormat : Format<Script>
    {
        public ScriptMetadataFormat()
            : base(new XmlTokenizer("script"))
        {
            Parameters.Add(new Parameter<Script>("ID",
                FormatParameterType.String));
            Parameters.Add(new Parameter<Script>("Name",
                FormatParameterType.String));
            Parameters.Add(new Parameter<Script>("ScriptType",
                FormatParameterType.Integer) { Default = "None", Required=false});
            Parameters.Add(new Parameter<Script>("Version",
                FormatParameterType.Integer) { Default = "0", Required = false });
            // The XML attribute Text is paired with the TextXML property, while every other
            // parameter uses one name for both.
            Parameters.Add(new Parameter<Script>("Text", "TextXML",
                FormatParameterType.String) { Default = "",Required=false });
            Parameters.Add(new Parameter<Script>("Include",
                FormatParameterType.String) { Default = "", Required = false });
            }
    }
}
