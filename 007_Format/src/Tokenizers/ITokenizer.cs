using System.Collections.Generic;

using System.IO;

namespace Format.Tokenizers
{
    /// <summary>
    /// A key-value tokenizer
    /// </summary>
    public interface ITokenizer
    {
        /// <summary>
        /// Tokenizes a data string
        /// </summary>
        /// <param name="data">the data to tokenize</param>
        /// <returns>the key-value tokens</returns>
        IEnumerable<KeyValuePair<string, string>> Tokenize(string data);

        /// <summary>
        /// Untokenize as a string
        /// </summary>
        /// <param name="keyValues">the key-value tokens</param>
        /// <returns>the joined tokens</returns>
        string UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues);

        /// <summary>
        /// Untokenize as a stream
        /// </summary>
        /// <param name="keyValues">the key-value tokens</param>
        /// <param name="stream">the destination data stream</param>
        void UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues, ref Stream stream);
    }
}
