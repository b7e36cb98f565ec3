/*
 * Describes the XML element named function, which is the root of the Function formats. Besides
 * plain values it registers six ListParameters, and each one hands its entries to another Format
 * from this folder. Parsing one function element therefore descends into parameters, matrices
 * (and, through FunctionMatrixFormat, into their conditions), commands, timers, command timers and
 * executes. One nested format instance is built for each list here.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  /// <summary>
  /// Formats a function
  /// </summary>
  public class FunctionFormat : Format<Function>
  {
    #region constructors
    public FunctionFormat() : base(new XmlTokenizer("function"))
    {
      // Name, Enabled, Priority and Type have no Required setting, unlike the optional block after
      // the lists.
      Parameters.Add(new Parameter<Function>("Name", FormatParameterType.String));

      Parameters.Add(new Parameter<Function>("Enabled", FormatParameterType.Bool));
      Parameters.Add(new Parameter<Function>("Priority", FormatParameterType.Int32));
      Parameters.Add(new Parameter<Function>("Type", FormatParameterType.Int32));

      // Each list is keyed by its XML wrapper name (FunctionParameters) and bound to a shorter
      // member name (Parameters). The factory ignores both of its arguments and returns a fresh
      // empty item for the element format to fill.
      Parameters.Add(new ListParameter<Function, FunctionParameter>("FunctionParameters", "Parameters", 
        new FunctionParameterFormat(), (o, t) => new FunctionParameter(), new XmlListTokenizer("FunctionParameters")));
      Parameters.Add(new ListParameter<Function, FunctionMatrix>("FunctionMatrices", "Matrices", 
        new FunctionMatrixFormat(), (o, t) => new FunctionMatrix(), new XmlListTokenizer("FunctionMatrices")));
      Parameters.Add(new ListParameter<Function, FunctionCommand>("FunctionCommands", "Commands", 
        new FunctionCommandFormat(), (o, t) => new FunctionCommand(), new XmlListTokenizer("FunctionCommands")));
      Parameters.Add(new ListParameter<Function, FunctionTimer>("FunctionTimers", "Timers", 
        new FunctionTimerFormat(), (o, t) => new FunctionTimer(), new XmlListTokenizer("FunctionTimers")));
      Parameters.Add(new ListParameter<Function, FunctionCommandTimer>("FunctionCommandTimers", "CommandTimers", 
        new FunctionCommandTimerFormat(), (o, t) => new FunctionCommandTimer(), new XmlListTokenizer("FunctionCommandTimers")));
      Parameters.Add(new ListParameter<Function, FunctionExecute>("FunctionExecutes", "ExecuteList",
        new FunctionExecuteFormat(), (o, t) => new FunctionExecute(), new XmlListTokenizer("FunctionExecutes")));

      // Owner and ID are optional with no Default. The rest fall back to the text given, e.g.
      // Ordinal 100, MaxAllowed 8 and Version 0, and the Bool flags AlwaysAssigned,
      // MultipleAllowed and CanDisable to "0".
      Parameters.Add(new Parameter<Function>("Owner", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<Function>("Alias", FormatParameterType.String) { Required = false, Default = "" });
      Parameters.Add(new Parameter<Function>("ID", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<Function>("Parent", FormatParameterType.String) { Required = false, Default = "" });
      Parameters.Add(new Parameter<Function>("Ordinal", FormatParameterType.Int32) { Required = false, Default = "100" });
      Parameters.Add(new Parameter<Function>("AlwaysAssigned", FormatParameterType.Bool) { Required = false, Default = "0" });
      Parameters.Add(new Parameter<Function>("MultipleAllowed", FormatParameterType.Bool) { Required = false, Default = "0" });
      Parameters.Add(new Parameter<Function>("MaxAllowed", FormatParameterType.Int32) { Required = false, Default = "8" });
      Parameters.Add(new Parameter<Function>("Replaces", FormatParameterType.String) { Required = false, Default = "" });
      Parameters.Add(new Parameter<Function>("CanDisable", FormatParameterType.Bool) { Required = false, Default = "0" });
      Parameters.Add(new Parameter<Function>("Version", FormatParameterType.Int32) { Required = false, Default = "0" });
    }
    #endregion
  }
}
