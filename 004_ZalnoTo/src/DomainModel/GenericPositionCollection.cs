using System.Collections.Generic;
using System.Xml.Linq;
using Format.Tokenizers;
using ZalnoTo.Formats;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A file of predefined generic positions: one root element holding an element per item, in the
    /// form GenericPositionFormat writes.
    /// </summary>
    public class GenericPositionCollection
    {
        public List<GenericPosition> Positions { get; private set; }

        private GenericPositionCollection()
        {
            Positions = new List<GenericPosition>();
        }

        public static GenericPositionCollection Load(string file)
        {
            GenericPositionCollection collection = new GenericPositionCollection();
            XElement root = XElement.Load(file);
            GenericPositionFormat format = new GenericPositionFormat();
            foreach (string item in new XmlListTokenizer(root.Name.LocalName).Tokenize(root.ToString()))
            {
                collection.Positions.Add(format.Parse(item, new GenericPosition()));
            }
            return collection;
        }
    }
}
