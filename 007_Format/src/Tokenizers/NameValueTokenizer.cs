/*
 * Splits flat text such as "a=1,b=2" into key/value pairs and joins pairs back into that form.
 * Every character of ParameterSeparators and of ValueSeparators counts as a separator when
 * reading, but writing uses only the first character of each. So reading "a=1;b=2" with parameter
 * separators ",;" and writing it again gives "a=1,b=2".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Format.Tokenizers
{
    /// <summary>
    /// Tokenizes a string into Key/Value pairs
    ///    eg "key1=value1,key2=value2,key3=value3"
    /// </summary>
    public class NameValueTokenizer : ITokenizer
    {
        private string valueSeparators = "=";
        private string parameterSeparators = ",";
        public string ValueSeparators
        {
            get
            {
                return valueSeparators;
            }
            set
            {
                valueSeparators = value;
            }
        }
        public string ParameterSeparators
        {
            get
            {
                return parameterSeparators;
            }
            set
            {
                parameterSeparators = value;
            }
        }

        public IEnumerable<KeyValuePair<string, string>> Tokenize(string data)
        {
            // RemoveEmptyEntries drops the blanks left by doubled or trailing separators, so
            // "a=1,,b=2," gives two parameters.
            string[] values = data.Split(parameterSeparators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string param in values)
            {
                string[] keyVals = param.Split(valueSeparators.ToCharArray());
                // Each parameter needs exactly one value separator: "a" or "a=1=2" throws, while
                // "a=" gives key "a" with an empty value. Because this is an iterator, the throw
                // happens during enumeration, not when Tokenize is called.
                if (keyVals.Count() != 2)
                {
                    throw new ArgumentException("Invalid parameter: " + param);
                }
                yield return new KeyValuePair<string, string>(keyVals[0], keyVals[1]);
            }
            yield break;
        }

        public string UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            StringBuilder builder = new StringBuilder(8*1024);
            foreach (var kv in keyValues)
            {
                builder.Append(kv.Key + valueSeparators[0] + kv.Value + parameterSeparators[0]);
            }
            if (builder.Length > 0)
            {
                // Each pair was written with a trailing parameter separator, and dropping the last
                // character turns "a=1,b=2," into "a=1,b=2".
                return builder.ToString(0, builder.Length - 1);
            }
            return builder.ToString();
        }

        public void UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues, ref Stream stream)
        {
            using (StreamWriter wr = new StreamWriter(stream))
            {
                foreach (var kv in keyValues)
                {
                    wr.Write(kv.Key);
                    wr.Write(valueSeparators[0]);
                    wr.Write(kv.Value);
                    wr.Write(parameterSeparators[0]);
                }
                if (keyValues.Count() > 0)
                {
                    // The stream is stepped back one byte and cut there to drop
                    // the trailing separator.
                    wr.Flush();
                    stream.Seek(-1, SeekOrigin.Current);
                    stream.SetLength(stream.Position);
                }
            }
        }
    }
}
