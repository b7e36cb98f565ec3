/*
 * Maps a FunctionTimer to an XML element named FunctionTimer, with ID, Period, StartTime and
 * StopTime all kept as strings and none marked optional. FunctionFormat lists these under
 * FunctionTimers.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  public class FunctionTimerFormat : Format<FunctionTimer>
  {
    #region constructors
    public FunctionTimerFormat() : base(new XmlTokenizer("FunctionTimer"))
    {
      Parameters.Add(new Parameter<FunctionTimer>("ID", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionTimer>("Period", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionTimer>("StartTime", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionTimer>("StopTime", FormatParameterType.String));
    }
    #endregion
  }
}
