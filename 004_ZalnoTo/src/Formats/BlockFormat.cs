/*
 * Maps BuCo memory blocks to name-value pairs and passes values through a HexEscapeValueConverter.
 * Each external lower-case key is bound to a capitalised member, for example block_type to Type.
 */
using ZalnoTo.DomainModel;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;

namespace ZalnoTo.Formats
{
	/// <summary>
	/// Format for text blocks in the BuCo's memory
	/// </summary>
	
	public class BlockFormat : Format<Block>
	{
		public BlockFormat() : base(new NameValueTokenizer(), new HexEscapeValueConverter())
		{
			Parameters.Add(new Parameter<Block>("block_id", "ID", FormatParameterType.String));
			Parameters.Add(new Parameter<Block>("priority", "Priority", FormatParameterType.Numeric));
			Parameters.Add(new Parameter<Block>("position", "Position", FormatParameterType.Numeric));
			// Angle is the only optional field here and takes -2 when absent. Every other field
			// must be present.
			Parameters.Add(new Parameter<Block>("angle", "Angle", FormatParameterType.Numeric) { Required = false, Default = "-2" });
			Parameters.Add(new Parameter<Block>("block_type", "Type", FormatParameterType.Numeric));
			Parameters.Add(new Parameter<Block>("source", "Source", FormatParameterType.String));
			Parameters.Add(new Parameter<Block>("owner", "Owner", FormatParameterType.String));
		}
	}
}
