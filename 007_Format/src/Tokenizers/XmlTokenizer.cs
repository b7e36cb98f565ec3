/*
 * Maps one XML element to key/value pairs and back: attributes become pairs of name and value, and
 * child elements become pairs of name and full markup. When writing, a value beginning with '<' is
 * added as a child element and any other value as an attribute, all under an element named
 * ElementName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Format.Tokenizers
{
    /// <summary>
    /// Tokenizes XML into a list of Key/values
    /// </summary>
    public class XmlTokenizer : ITokenizer
    {
        public string ElementName { get; set; }
        public XmlTokenizer(): base()
        {
            ElementName = "element";
        }
        public XmlTokenizer(string elementName)
            : base()
        {
            ElementName = elementName;
        }

        public IEnumerable<KeyValuePair<string, string>> Tokenize(string data)
        {
            if (data.Trim(" \t\r\n".ToCharArray()) != "")
            {
                XElement element = XElement.Parse(data);
                // Attributes come first, then children; the element's own name and text are
                // dropped, and repeated child names give repeated keys.
                foreach (XAttribute attribute in element.Attributes())
                {
                    yield return new KeyValuePair<string, string>(attribute.Name.LocalName, attribute.Value);
                }

                foreach (XElement child in element.Elements())
                {
                    yield return new KeyValuePair<string, string>(child.Name.LocalName, child.ToString());
                }
                yield break;
            }
        }

        public string UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            XElement root = CreateElement(keyValues);
            return root.ToString();
        }

        public void UnTokenize(IEnumerable<KeyValuePair<string, string>> keyValues, ref Stream stream)
        {
            // CloseOutput false leaves the caller's stream open when the writer is disposed and
            // flushed.
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { OmitXmlDeclaration = true, CloseOutput = false }))
            {
                XElement newElement = CreateElement(keyValues);
                newElement.Save(writer);
            }
        }

        private XElement CreateElement(IEnumerable<KeyValuePair<string, string>> keyValues)
        {
            XElement newElement = new XElement(ElementName);
            foreach (var kv in keyValues)
            {
                try
                {
                    string val = kv.Value;
                    // The key of a child-element value is not used, because the parsed element
                    // keeps its own name.
                    if (!string.IsNullOrEmpty(val) && val[0] == '<')
                    {
                        newElement.Add(XElement.Parse(val));
                    }
                    else
                    {
                        newElement.Add(new XAttribute(kv.Key, val));
                    }
                }
                catch
                {
                    // Markup that fails to parse, such as "<a", is kept as attribute text under
                    // its key.
                    newElement.Add(new XAttribute(kv.Key, kv.Value));
                }
            }
            return newElement;
        }

    }
}
