/*
 * Parses remote-control event records from hex-escaped name=value text. A type converter built in
 * the constructor translates between UInt32 and DateTime. It is attached only to the two time
 * fields, last_used and last_prog_button.
 */
using System;
using System.Collections.Generic;
using Format;
using Format.Tokenizers;
using Format.Converters;
using Format.Parameters;
using Utilities;
using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;

namespace ZalnoTo.Formats
{
    public class RemoteEventFormat : Format<RemoteEvent>
    {
        public RemoteEventFormat()
            : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            var c = new GenericTypeConverter();
            // The conversion is registered in both directions, keyed by source and target type, so
            // the same converter can read a 32-bit value into a DateTime and write it back.
            c.Converters.Add(new KeyValuePair<Type, Type>(typeof(UInt32), typeof(DateTime)), BuCoConverters.LongWordToDateTime);
            c.Converters.Add(new KeyValuePair<Type, Type>(typeof(DateTime), typeof(UInt32)), BuCoConverters.DateTimeToLongWord);

            Parameters.Add(new Parameter<RemoteEvent>("remote_id", "RemoteID", FormatParameterType.String));
            Parameters.Add(new Parameter<RemoteEvent>("hardware_id", "HardwareID", FormatParameterType.String));
            // remote_type is an optional byte defaulting to 1, while the button and event codes
            // are required bytes.
            Parameters.Add(new Parameter<RemoteEvent>("remote_type", "RemoteType", FormatParameterType.Byte) { Required=false, Default="1" });
            Parameters.Add(new Parameter<RemoteEvent>("last_button_code", "LastButton", FormatParameterType.Byte));
            Parameters.Add(new Parameter<RemoteEvent>("last_event", "LastEvent", FormatParameterType.Byte));
            Parameters.Add(new Parameter<RemoteEvent>("last_used", "LastUsed", FormatParameterType.Time, c));
            Parameters.Add(new Parameter<RemoteEvent>("last_prog_button", "LastProgUsed", FormatParameterType.Time, c));
            // Position and angle are optional and default to -2 when absent.
            Parameters.Add(new Parameter<RemoteEvent>("position", "Position", FormatParameterType.Integer) { Required = false, Default = "-2" });
            Parameters.Add(new Parameter<RemoteEvent>("angle", "Angle", FormatParameterType.Integer) { Required = false, Default = "-2" });
        }
    }
}
