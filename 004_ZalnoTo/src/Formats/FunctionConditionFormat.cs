/*
 * Maps a FunctionCondition to an XML element named FunctionCondition; FunctionMatrixFormat nests
 * these as the Conditions list of each matrix.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  public class FunctionConditionFormat : Format<FunctionCondition>
  {
    #region constructors
    public FunctionConditionFormat() : base(new XmlTokenizer("FunctionCondition"))
    {
      // ErrorActive and ErrorAction are required here, while FunctionCommandFormat marks both
      // optional and reads ErrorAction as text rather than Int32.
      Parameters.Add(new Parameter<FunctionCondition>("ErrorActive", FormatParameterType.Bool));
      Parameters.Add(new Parameter<FunctionCondition>("ErrorAction", FormatParameterType.Int32));
      Parameters.Add(new Parameter<FunctionCondition>("Sensors", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCondition>("CompareValue", FormatParameterType.String));

      // OffCompareValue falls back to an empty string when absent, whereas Span, also optional,
      // has no Default.
      Parameters.Add(new Parameter<FunctionCondition>("OffCompareValue", FormatParameterType.String) { Required = false, Default = "" });
      Parameters.Add(new Parameter<FunctionCondition>("Span", FormatParameterType.String) { Required = false });
      // SensorComposition and Operator are keyed by these names but bound to their String members,
      // and both are required.
      Parameters.Add(new Parameter<FunctionCondition>("SensorComposition", "SensorCompositionString", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionCondition>("Operator", "OperatorString", FormatParameterType.String));
    }
    #endregion
  }
}
