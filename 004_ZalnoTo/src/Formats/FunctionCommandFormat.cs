/*
 * Describes how a FunctionCommand is read from and written to an XML element named
 * FunctionCommand, with one Parameter per value. FunctionFormat uses it as the item format of its
 * FunctionCommands list.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  public class FunctionCommandFormat : Format<FunctionCommand>
  {
    #region constructors
    public FunctionCommandFormat() : base(new XmlTokenizer("FunctionCommand"))
    {
      // The first five parameters have no Required setting. The last five are marked optional and
      // carry no Default.
      Parameters.Add(new Parameter<FunctionCommand>("ID", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCommand>("OnDelay", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCommand>("OffDelay", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCommand>("Position", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCommand>("Angle", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCommand>("Suntrack", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<FunctionCommand>("SuntrackParameters", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<FunctionCommand>("ForceAuto", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<FunctionCommand>("ErrorActive", FormatParameterType.Bool) { Required = false });
      // The two-name form pairs the key ErrorAction with the member ErrorActionString, so this
      // value stays text while ErrorActive above is parsed as Bool.
      Parameters.Add(new Parameter<FunctionCommand>("ErrorAction", "ErrorActionString", FormatParameterType.String) { Required = false });
    }
    #endregion
  }
}
