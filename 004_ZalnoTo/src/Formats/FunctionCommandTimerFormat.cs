/*
 * Declares the layout of a function command timer, read from FunctionCommandTimer XML elements
 * with no value converter.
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
    public class FunctionCommandTimerFormat : Format<FunctionCommandTimer>
    {
        public FunctionCommandTimerFormat()
            : base(new XmlTokenizer("FunctionCommandTimer"))
        {
            // Each parameter uses one name for both the XML attribute and the property. StartTime
            // and StopTime are floats, and Position and Angle are integers.
            Parameters.Add(new Parameter<FunctionCommandTimer>("TimerID", FormatParameterType.String));
            Parameters.Add(new Parameter<FunctionCommandTimer>("StartTime", FormatParameterType.Float));
            Parameters.Add(new Parameter<FunctionCommandTimer>("StopTime", FormatParameterType.Float));
            Parameters.Add(new Parameter<FunctionCommandTimer>("IsGenericPosition", FormatParameterType.Boolean));
            // Only PositionName (default empty) and LocalAction (default 0) may be absent.
            Parameters.Add(new Parameter<FunctionCommandTimer>("PositionName", FormatParameterType.String) { Required=false, Default="" });
            Parameters.Add(new Parameter<FunctionCommandTimer>("Position", FormatParameterType.Integer));
            Parameters.Add(new Parameter<FunctionCommandTimer>("Angle", FormatParameterType.Integer));
            Parameters.Add(new Parameter<FunctionCommandTimer>("LocalAction", FormatParameterType.Integer) { Default="0",Required=false});
        }
    }
}
