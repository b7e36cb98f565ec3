/*
 * Maps a FunctionMatrix to an XML element named FunctionMatrix, holding an ID and a nested
 * FunctionConditions list whose items are built empty and filled by FunctionConditionFormat.
 */
using System;
using Format;
using Format.Tokenizers;
using Format.Parameters;
using ZalnoTo.DomainModel;

namespace ZalnoTo.Formats
{
  public class FunctionMatrixFormat : Format<FunctionMatrix>
  {
    #region constructors
    public FunctionMatrixFormat() : base(new XmlTokenizer("FunctionMatrix"))
    {
      Parameters.Add(new Parameter<FunctionMatrix>("ID", FormatParameterType.String));
      Parameters.Add(new ListParameter<FunctionMatrix, FunctionCondition>("FunctionConditions", "Conditions", 
        new FunctionConditionFormat(), (o, t) => new FunctionCondition(), new XmlListTokenizer("FunctionConditions")));
    }
    #endregion
  }
}
