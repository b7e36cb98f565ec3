/*
 * Null-tolerant readers of an XmlElement's inner text, as a string or an int.
 */
using System;
using System.Xml;

namespace Utilities
{
    public static class XmlExtensions
    {
        public static string GetInnerText(this XmlElement node)
        {
            if (node != null)
                return node.InnerText;
            return "";
        }
        public static int GetInnerTextInt(this XmlElement node)
        {
            // A null node, non-numeric text or an out-of-range value gives 0; "42" gives 42.
            try
            {
                if (node != null)
                    return Convert.ToInt32(node.InnerText);
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}
