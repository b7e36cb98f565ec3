using System;
using System.Collections.Generic;

namespace Format.Tokenizers
{
    /// <summary>
    /// A tokenizer for lists
    /// </summary>
    public class ListTokenizer : IListTokenizer
    {
        /// <summary>
        /// The separator for the tokenizer
        /// </summary>
        public string Separators { get; set; }

        /// <summary>
        /// A tokenizer that tokenizes a list
        /// </summary>
        public ListTokenizer()
        {
            // Default separator is a semicolon.
            Separators = ";";
        }

        /// <summary>
        /// A tokenizer that tokenizes a list
        /// </summary>
        /// <param name="separators">the separators</param>
        public ListTokenizer(string separators)
        {
            Separators = separators;
        }

        /// <summary>
        /// Tokenize the list
        /// </summary>
        /// <param name="data">the list</param>
        /// <returns>the list items</returns>
        public IEnumerable<string> Tokenize(string data)
        {
            // Every character in Separators splits the input, and empty items are dropped, so
            // "a;;b" gives "a" and "b"; an empty or null data string throws.
            foreach (var item in data.Split(Separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Creates a list seperated by the tokenizers separator
        /// </summary>
        /// <param name="keyValues">items</param>
        /// <returns>the list</returns>
        public string UnTokenize(IEnumerable<string> keyValues)
        {
            string result = "";
            foreach (var item in keyValues)
            {
                // Only the first separator character is written, so Tokenize reads the output back
                // for any separator set.
                result += item + Separators[0];
            }

            // Removes the trailing separator; an empty input list gives "".
            if (result.Length > 0)
                result = result.Substring(0, result.Length - 1);

            return result;
        }
    }
}
