/*
 * Parses sensor log summaries from hex-escaped name=value text. For each sensor ID it gives the
 * first and latest log timestamps, whether a log exists, and an error flag.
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
    /// Describes the format of the sensor log state summary objects from the CMS.
    /// </summary>
    public class SensorLogStatusFormat : Format<SensorLogStatus>
    {
        public SensorLogStatusFormat()
            : base(new NameValueTokenizer(), new HexEscapeValueConverter())
        {
            Parameters.Add(new Parameter<SensorLogStatus>("sensor_id", "SensorID", FormatParameterType.String));
            // Both timestamps and the error flag are optional and default to 0, while sensor_id
            // and exists are required.
            Parameters.Add(new Parameter<SensorLogStatus>("first", "FirstValueTimeStamp", FormatParameterType.Time) { Required = false, Default = "0" });
            Parameters.Add(new Parameter<SensorLogStatus>("last", "LatestValueTimeStamp", FormatParameterType.Time) { Required = false, Default = "0" });
            Parameters.Add(new Parameter<SensorLogStatus>("exists", "LogExists", FormatParameterType.Boolean));
            Parameters.Add(new Parameter<SensorLogStatus>("error", "Error", FormatParameterType.Boolean) { Required = false, Default = "0" });
        }
    }
}
