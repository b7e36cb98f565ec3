/*
 * Splits a string of hex byte pairs, each optionally written with a leading backslash, into one
 * two-character token per byte. It also joins tokens back into the backslash-escaped form.
 */
using Format.Parameters;
using System;
using System.Collections.Generic;

namespace Format.Tokenizers
{
    public class HexEscapeValueTokenizer : IListTokenizer
    { 
        public HexEscapeValueTokenizer()
        {

        }

        #region Tokenizer Methods

        /// <summary>
        /// Yields tokens as they are enumerated and does not check that they are hex, so "\41\42"
        /// and "4142" both give "41" and "42". A single leftover character throws FormatException
        /// when it is reached.
        /// </summary>
        public IEnumerable<string> Tokenize(string data)
        {
            while (data.Length > 0)
            {
                if (data[0] == '\\' && data.Length >= 3)
                {
                    var val = data.Substring(1, 2);
                    yield return val;
                    data = data.Remove(0, 3);
                }
                else if (data.Length >= 2)
                {
                    var val = data.Substring(0, 2);
                    yield return val;
                    data = data.Remove(0, 2);
                }
                else
                {
                    throw new FormatException("Invalid hexencoded string");
                }
            }
        }

        /// <summary>
        /// A three-character token starting with a backslash is kept as is, a two-character token
        /// gets a backslash added, and any other length throws. So {"41", "\42"} gives "\41\42".
        /// </summary>
        public string UnTokenize(IEnumerable<string> keyValues)
        {
            string ret = "";

            foreach(var hex in keyValues)
            {
                if (hex.Length == 3 && hex[0] == '\\')
                {
                    ret += hex;
                }
                else if (hex.Length == 2)
                {
                    ret += '\\';
                    ret += hex;
                }
                else
                {
                    throw new FormatException("Invalid hex string");
                }
            }

            return ret;
        }

        #endregion

    }
}
