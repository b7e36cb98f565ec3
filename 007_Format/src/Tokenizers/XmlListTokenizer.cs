/*
 * Splits an XML document into the markup of its root's child elements, and wraps such markup back
 * under a root element named RootElementName. Reading ignores the root's own name, attributes and
 * text, so only child elements survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Format.Tokenizers
{
    /// <summary>
    /// Tokenizes a list of Xml Elements into a list of strings
    /// </summary>
    public class XmlListTokenizer : IListTokenizer
    {
        public string RootElementName { get; set; }
        public XmlListTokenizer()
            : base()
        {
            RootElementName = "root";
        }

        public XmlListTokenizer(string rootElementName)
            : base()
        {
            RootElementName = rootElementName;
        }

        public IEnumerable<string> Tokenize(string data)
        {
            // Empty or whitespace-only input yields no items instead of a parse error.
            if (data.Trim(" \t\r\n".ToCharArray()) != "")
            {
                XElement root = XElement.Parse(data);
                foreach (XElement child in root.Elements())
                {
                    yield return child.ToString();
                }
            }
        }

        public string UnTokenize(IEnumerable<string> keyValues)
        {
            StringBuilder builder = new StringBuilder();
            // OmitXmlDeclaration limits the result to the bare root element, and disposing the
            // writer flushes it into the builder.
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true, CloseOutput = false }))
            {
                CreateElement(keyValues, writer);
            }
            return builder.ToString();
        }

        public void UnTokenize(IEnumerable<string> keyValues, Stream stream)
        {
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { OmitXmlDeclaration = true, CloseOutput = false });
            CreateElement(keyValues, writer);
            writer.Flush();
        }

        private void CreateElement(IEnumerable<string> keyValues, XmlWriter writer)
        {
            writer.WriteStartElement(RootElementName);
            foreach (string value in keyValues)
            {
                // WriteRaw inserts each string unescaped and unchecked, so every item must already
                // be well-formed element markup, such as the markup Tokenize produces.
                writer.WriteRaw(value);
            }
            writer.WriteEndElement();
        }

    }
}
