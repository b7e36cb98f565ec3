/*
 * Reads and writes a SensorLog as name/value pairs instead of XML, passing values through
 * HexEscapeValueConverter. The lower-case keys from_time, to_time, step and data are bound to
 * FromTimestamp, ToTimestamp, Step and Data.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;
using Format.Converters;

namespace ZalnoTo.Formats
{
  public class SensorLogFormat : Format<SensorLog>
  {
    #region constructors
    public SensorLogFormat() : base(new NameValueTokenizer(), new HexEscapeValueConverter())
    {
      Parameters.Add(new Parameter<SensorLog>("from_time", "FromTimestamp", FormatParameterType.Int64));
      Parameters.Add(new Parameter<SensorLog>("to_time", "ToTimestamp", FormatParameterType.Int64));
      Parameters.Add(new Parameter<SensorLog>("step", "Step", FormatParameterType.Int64));
      Parameters.Add(new Parameter<SensorLog>("data", "Data", FormatParameterType.String));
    }
    #endregion
  }
}
