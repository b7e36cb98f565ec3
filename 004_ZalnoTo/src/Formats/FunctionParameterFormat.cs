/*
 * Maps a FunctionParameter to an XML element named FunctionParameter and serves as the item format
 * for the FunctionParameters list in FunctionFormat.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  public class FunctionParameterFormat : Format<FunctionParameter>
  {
    #region constructors
    public FunctionParameterFormat() : base(new XmlTokenizer("FunctionParameter"))
    {
      Parameters.Add(new Parameter<FunctionParameter>("ID", FormatParameterType.String));

      Parameters.Add(new Parameter<FunctionParameter>("Group", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<FunctionParameter>("Value", FormatParameterType.String));
      // Min and Max are Int32 and Tolerance is Double, while LessThan and GreaterThan stay
      // strings. All five are optional with no Default.
      Parameters.Add(new Parameter<FunctionParameter>("Min", FormatParameterType.Int32) { Required = false });
      Parameters.Add(new Parameter<FunctionParameter>("Max", FormatParameterType.Int32) { Required = false });

      // Type is required and keyed as Type but bound to the member TypeString.
      Parameters.Add(new Parameter<FunctionParameter>("Type", "TypeString", FormatParameterType.String));
      Parameters.Add(new Parameter<FunctionParameter>("Tolerance", FormatParameterType.Double) { Required = false });
      Parameters.Add(new Parameter<FunctionParameter>("LessThan", FormatParameterType.String) { Required = false });
      Parameters.Add(new Parameter<FunctionParameter>("GreaterThan", FormatParameterType.String) { Required = false });
    }
    #endregion
  }
}
