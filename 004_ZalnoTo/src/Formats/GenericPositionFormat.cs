/*
 * Reads named positions from position XML elements, each holding an ID, a name, a position and an
 * angle.
 */
using System;
using System.Collections.Generic;
using Format;
using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;
using Utilities;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
    public class GenericPositionFormat : Format<GenericPosition>
    {
        public GenericPositionFormat()
            : base(new XmlTokenizer("position"))
        {
            Parameters.Add(new Parameter<GenericPosition>("ID", FormatParameterType.String));
            Parameters.Add(new Parameter<GenericPosition>("Name", FormatParameterType.String));
            Parameters.Add(new Parameter<GenericPosition>("Position", FormatParameterType.Integer));
            Parameters.Add(new Parameter<GenericPosition>("Angle", FormatParameterType.Integer));
        }

        public override void Parsing(Dictionary<string, string> parameters, ref GenericPosition obj)
        {
            // Create a fake value in case that it is missing
            if (!parameters.ContainsKey("ID"))
            {
                // The name doubles as the ID. This writes into the caller's dictionary, and if
                // Name is missing too, the indexer throws KeyNotFoundException.
                parameters["ID"] = parameters["Name"];
            }
            // This runs after the substitution, so the required ID parameter is present whenever
            // Name was.
            base.Parsing(parameters, ref obj);
        }
    }
}
