/*
 * Maps a FunctionExecute to an XML element named FunctionExecute; FunctionFormat uses it for its
 * FunctionExecutes list, bound to the member ExecuteList.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  public class FunctionExecuteFormat : Format<FunctionExecute>
  {
    #region constructors
    public FunctionExecuteFormat() : base(new XmlTokenizer("FunctionExecute"))
    {
      Parameters.Add(new Parameter<FunctionExecute>("ID", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionExecute>("Matrix", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionExecute>("Command", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionExecute>("Timer", FormatParameterType.String));

      // Every optional parameter from here on has a Default written as text, even for the Int32
      // InternalID. An absent InternalID yields -1, and the absent string parameters yield an
      // empty string.
      Parameters.Add(new Parameter<FunctionExecute>("InternalID", FormatParameterType.Int32) { Required = false, Default = "-1" });
      Parameters.Add(new Parameter<FunctionExecute>("CommandTimers", FormatParameterType.String) { Required = false, Default = "" });
      Parameters.Add(new Parameter<FunctionExecute>("ConditionalParameter1", FormatParameterType.String) { Required = false, Default = "" });
      Parameters.Add(new Parameter<FunctionExecute>("ConditionalParameter2", FormatParameterType.String) { Required = false, Default = "" });
      // Condition is keyed as Condition but bound to ConditionString, and it defaults to the text
      // Equals when the element omits it.
      Parameters.Add(new Parameter<FunctionExecute>("Condition", "ConditionString", FormatParameterType.String) { Required = false, Default = "Equals" });
    }
    #endregion
  }
}
