/*
 * Splits a text configuration into named sections and rebuilds such text from key/value pairs. A
 * line of the form "!name" opens a section whose value is the following lines joined by "\n",
 * lines starting with "#" are skipped, and a trailing "\r" is removed from each line. Tokenize is
 * a lazy iterator, so no parsing happens until the result is enumerated. Both UnTokenize overloads
 * merge pairs that share a key under one header, so reading their output back gives one pair per
 * key.
 */
#region using

using Format.Tokenizers;
using System.Collections.Generic;
using Utilities;
using System.Linq;
using System.Text;
using System.IO;

#endregion

namespace ZalnoTo.FormatHelpers
{
    public class BuCoConfigTokenizer : ITokenizer
    {
        /// <summary>
        /// Example: "!net\r\nip=1\r\nmask=2\r\n" splits into "!net\r", "ip=1\r" and "mask=2\r", and
        /// yields the single pair ("net", "ip=1\nmask=2"). A section with no body lines yields an
        /// empty value.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Tokenize(string data)
        {
            string[] lines = data.Split("\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

            string name = "";

            // Guards the ElementAt(0) capacity calculation below, which needs at least one line;
            // empty input yields nothing.
            if (lines.Length == 0)
                yield break;

            StringBuilder sb = new StringBuilder(100 * lines.ElementAt(0).Length);

            foreach (string line in lines)
            {
                // Checked before the "\r" test, so a comment line is dropped whether or not it
                // ends in "\r".
                if (line.StartsWith("#"))
                {
                    //do nothing, comment
                }
                else if (line.EndsWith("\r"))
                {
                    string cleanedLine = line.Substring(0, line.Length - 1);
                    if (line.StartsWith("!"))
                    {
                        // A new header flushes the section collected so far. The name is empty
                        // only before the first header, so nothing is yielded then.
                        if (name != "")
                        {
                            string text = sb.ToString();
                            if (text.EndsWith("\n"))
                            {
                                // Drops the separator added after the section's last line, so
                                // values don't end in "\n".
                                text = text.Substring(0, sb.Length - 1);
                            }
                            yield return new KeyValuePair<string, string>(name, text);
                            sb = new StringBuilder(100 * lines.ElementAt(0).Length);
                        }
                        name = cleanedLine.Substring(1);
                    }
                    else
                    {
                        sb.Append(cleanedLine + "\n");
                    }
                }
                else if (line.StartsWith("!"))
                {
                    if (name != "")
                    {
                    	string text = sb.ToString();
                        if (text.EndsWith("\n"))
                        {
                            text = text.Substring(0, sb.Length - 1);
                        }
                        yield return new KeyValuePair<string, string>(name, text);
                        sb = new StringBuilder(lines.Length * lines.ElementAt(0).Length);
                    }
                    name = line.Substring(1);
                }
                else
                {
                    sb.Append(line + "\n");
                }
            }

            // Flushes the last section, which no following header closes.
            if (name != "")
            {
                string text = sb.ToString();
                if (text.EndsWith("\n"))
                {
                    text = text.Substring(0, sb.Length - 1);
                }
                yield return new KeyValuePair<string, string>(name, text);
            }
        }

        public string UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyValue in keyValues)
            {
                // A repeated key appends its value to the earlier ones, so ("a","1") and ("a","2")
                // become "!a\n1\n2\n".
                if (dic.Keys.Contains(keyValue.Key))
                {
                    dic[keyValue.Key] += keyValue.Value + "\n";
                }
                else
                {
                    dic[keyValue.Key] = keyValue.Value + "\n";
                }
            }

            StringBuilder sb = new StringBuilder(8192);
            // Keys are written in the dictionary's enumeration order. Every value ends with "\n",
            // so the result ends with a newline.
            foreach (var element in dic.Keys)
            {
                sb.Append("!" + element + "\n");
                sb.Append(dic[element]);
            }
            return sb.ToString();
        }

        public void UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues, ref System.IO.Stream stream)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyValue in keyValues)
            {
                if (dic.Keys.Contains(keyValue.Key))
                {
                    dic[keyValue.Key] += keyValue.Value + "\n";
                }
                else
                {
                    dic[keyValue.Key] = keyValue.Value + "\n";
                }
            }

            // Disposing the StreamWriter flushes it and also closes the caller's stream, so the
            // stream can't be written to after this call.
            using (StreamWriter sw = new StreamWriter(stream))
            {
                foreach (var element in dic.Keys)
                {
                    sw.Write("!{0}\n", element);
                    sw.Write(dic[element]);
                }
            }
        }
    }
}
