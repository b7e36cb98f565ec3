/*
 * Splits a string into fields of fixed widths, taken in order from Lengths, and keys them "0", "1"
 * and so on. It also joins keyed values back into one string of those widths. Tokenize and both
 * UnTokenize methods walk Lengths in the same order, so the key of a value is its position in that
 * array.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Format.Tokenizers
{
    /// <summary>
    /// Divides a string into parameters by looping though a lengths list and using those lengths to read the parameters
    /// To construct a string it takes the parameters and reverses the tokenization process.
    /// </summary>
    public class FixedLengthTokenizer : ITokenizer
    {
        public int[] Lengths { get; set; }

        public FixedLengthTokenizer(int[] lengths) {
            Lengths = lengths;
        }

        /// <summary>
        /// Each field is cut only when it is enumerated, and input shorter than the fields throws
        /// ArgumentOutOfRangeException at that point. Text beyond the sum of Lengths is ignored.
        /// Example: lengths {2,3} on "AB123X" give "0"="AB" and "1"="123".
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Tokenize(string data)
        {
            int index = 0;
            foreach (int length in Lengths)
            {
                int foundLength = length;
                var val = data.Substring(0, foundLength);
                data = data.Substring(foundLength, data.Length - foundLength);
                yield return new KeyValuePair<string, string>(index.ToString(), val);
                index++;
            }
        }

        public string UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            var ret = new StringBuilder(4 * Lengths.Length); ;
            int index = 0;

            foreach (int length in Lengths)
            {
                string strval = FindValue(index.ToString(), keyValues) ?? "";
                // A missing key is written as an empty value, padded to the field width.
                if (strval != null)
                {
                    // A value longer than its field keeps its rightmost characters, and a shorter
                    // one is padded on the left with '0'. For width 3, "12345" becomes "345" and
                    // "7" becomes "007".
                    if (strval.Length > length)
                    {
                        ret.Append(strval.Substring(strval.Length - length, length));
                    }
                    else if (strval.Length < length)
                    {
                        ret.Append(new string('0', length - strval.Length) + strval);
                    }
                    else
                    {
                        ret.Append(strval);
                    }
                }
                index++;
            }

            return ret.ToString();
        }

        /// <summary>
        /// Untokenize value to a stream.
        /// </summary>
        public void UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues, ref System.IO.Stream stream)
        {
            // Disposing the StreamWriter at the end of the block flushes it and also closes the
            // stream passed in.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                int index = 0;

                foreach (int length in Lengths)
                {
                    string strval = FindValue(index.ToString(), keyValues) ?? "";
                    if (strval != null)
                    {
                        if (strval.Length > length)
                        {
                            writer.Write(strval.Substring(strval.Length - length, length));
                        }
                        else if (strval.Length < length)
                        {
                            writer.Write(new string('0', length - strval.Length) + strval);
                        }
                        else
                        {
                            writer.Write(strval);
                        }
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Searches the pairs in order, so with duplicate keys the first pair wins; a missing key
        /// returns null.
        /// </summary>
        private string FindValue(string index, IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            foreach(var kv in keyValues)
            {
                if(kv.Key == index)
                {
                    return kv.Value;
                }
            }
            return null;
        }
    }
}
