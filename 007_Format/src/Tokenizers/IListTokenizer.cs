using System.Collections.Generic;

namespace Format.Tokenizers
{
    /// <summary>
    /// A basic list tokenizer - allows for the list of tokens to be tokenized and untokenized
    /// </summary>
    public interface IListTokenizer
    {
        /// <summary>
        /// Tokenize the list
        /// </summary>
        /// <param name="data">the values as a list of tokens</param>
        /// <returns>list of values</returns>
        IEnumerable<string> Tokenize(string data);

        /// <summary>
        /// Untokenize a list
        /// </summary>
        /// <param name="keyValues">the list of values</param>
        /// <returns>the string representation of the values</returns>
        string UnTokenize(IEnumerable<string> keyValues);
    }
}
