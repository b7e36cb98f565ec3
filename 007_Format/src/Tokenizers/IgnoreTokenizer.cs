/*
 * Passes data through whole: Tokenize wraps the entire string as one pair under DefaultKey, and
 * both UnTokenize forms write the values back to back with the keys dropped, so a round trip
 * returns the input unchanged.
 */
using System.Collections.Generic;
using System.IO;

namespace Format.Tokenizers
{
    /// <summary>
    /// Tokenizes a list to be exactly the same, does not separate
    /// </summary>
    public class IgnoreTokenizer : ITokenizer
    {

        public string DefaultKey { get; set; }
        public IgnoreTokenizer(): base()
        {
            DefaultKey = "Default";
        }
        public IgnoreTokenizer(string defaultKey)
            : base()
        {
            DefaultKey = defaultKey;
        }

        public IEnumerable<KeyValuePair<string, string>> Tokenize(string data)
        {
            // No splitting or trimming happens, so an empty string still yields one pair with an
            // empty value.
            return new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(DefaultKey, data) };
        }

        public string UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            string outputStr = "";
            foreach(var kv in keyValues)
            {
                // Keys are ignored; several pairs are simply joined in order.
                outputStr += kv.Value;
            }
            return outputStr;
        }

        public void UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues, ref Stream stream)
        {
            using (StreamWriter wr = new StreamWriter(stream))
            {
                foreach (var kv in keyValues)
                {
                    wr.Write(kv.Value);
                }
            }
        }
    }
}
