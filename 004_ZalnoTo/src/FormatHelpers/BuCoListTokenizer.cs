/*
 * Wraps each payload into a checksummed line and unwraps such lines again. A line reads: length
 * field, comma, payload, comma, hash. The length field is rendered by Converter as a Word, and the
 * hash is a CRC8 of everything up to and including the last comma, rendered as a HexByte.
 * ParseLine checks the field position, checksum and length and returns the payload. UnTokenize
 * builds the same layout, so its lines parse back only if the Word rendering is four characters
 * wide.
 */
#region using

using System.Collections.Generic;
using Format.Parameters;
using Utilities;
using Format.Converters;
using System.Linq;
using System;
using System.Text;
using System.IO;

#endregion

namespace ZalnoTo.FormatHelpers
{
    public class BuCoListTokenizer : Format.Tokenizers.IListTokenizer
    {
        public string Name { get; set; }
        public IValueConverter Converter{get;set;}

        public BuCoListTokenizer()
        {
            //Default values
            Name = "";
            // Without arguments the list has no name and uses a HexValueConverter for the length
            // and hash fields.
            Converter = new HexValueConverter();
        }
        
        public BuCoListTokenizer(string name, IValueConverter converter)
        {
            //Initialization of values
            Name = name;
            Converter = converter;
        }
        
        public IEnumerable<string> Lines(Stream data)
        {
            foreach(var adrLine in Tokenize(data)){
                yield return adrLine;
            }
        }
        
        public IEnumerable<string> Tokenize(string data)
        {
            //Just simply the lines after the length statement
            string[] lines = data.Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Empty lines were removed by the split. In the stream overload they are not: an empty
            // line reaches ParseLine and throws because it has no comma.
            foreach (string tempLine in lines)
            {
                yield return ParseLine(tempLine);
            }
        }
        
        public IEnumerable<string> Tokenize(Stream data)
        {
            var reader=new StreamReader(data);
            // ReadLine strips "\r\n" as well as "\n". Nothing is read until the result is
            // enumerated.
            while (!reader.EndOfStream)
            {
                string tempLine = reader.ReadLine();
                yield return ParseLine(tempLine);
            }
        }
        
        private string ParseLine(string tempLine)
        {
            //Lets catch the length statement from the line
            int commaPos = tempLine.IndexOf(',');
            // Requires the first comma at index 4, so the length field is exactly four characters.
            if (commaPos != 4)
            {
                throw new ArgumentException("Invalid format, contains no length.");
            }
            int length = Int32.Parse(Converter.ConvertTo(tempLine.Substring(0, commaPos), FormatParameterType.Word));

            //Get hash at the end
            int lastCommaPos = tempLine.LastIndexOf(',');
            if (lastCommaPos <= 0)
            {
                throw new ArgumentException("Invalid format, contains no hash.");
            }
            
            byte hash = byte.Parse(Converter.ConvertTo(tempLine.Substring(lastCommaPos + 1), FormatParameterType.HexByte));
            string withoutHMAC = tempLine.Substring(0, lastCommaPos + 1); // Keep the trailing comma: the hash covers it
            byte correctHash = Hash.SensorboxCRC8(Encoding.UTF8.GetBytes(withoutHMAC), 0);
            if (hash != correctHash)
            {
                throw new ArgumentException("Hash is not correct.");
            }
            // Strips the length field and the trailing comma, leaving the payload.
            withoutHMAC = withoutHMAC.Substring(commaPos + 1, Math.Max(0, lastCommaPos - commaPos - 1));

            // The length field counts the whole line, including itself, both commas and the hash.
            // It is checked last, after the checksum.
            if (length != tempLine.Length)
                throw new ArgumentException("Length parameter is not correctly set.");

            return withoutHMAC;
        }

        public string UnTokenize(IEnumerable<string> lines)
        {
            StringBuilder sb = new StringBuilder(8192);

            foreach (string line in lines)
            {   
                // The length adds 5 for the four-character field and its comma, 1 for the trailing
                // comma and 2 for the hash, so a payload "ab" gives 10. The CRC is taken over this
                // prefix only, matching what ParseLine hashes.
                StringBuilder tempLine=new StringBuilder(Converter.ConvertFrom((5 + line.Length + 1 + 2).ToString(), FormatParameterType.Word) + "," + line + ",");
                sb.Append(tempLine);
                byte hash = Hash.SensorboxCRC8(Encoding.UTF8.GetBytes(tempLine.ToString()), 0);
                sb.Append(Converter.ConvertFrom(hash.ToString(), FormatParameterType.HexByte));
                sb.Append("\n");
            }

            string text = sb.ToString();
            // Removes the newline after the last line, so the text has no trailing separator.
            if (text.EndsWith("\n"))
            {
                text = text.Substring(0, sb.Length - 1);
            }
            
            sb = null;
            return text;
        }
    }
}
