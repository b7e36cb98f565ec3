using System.Collections.Generic;
using System.Xml.Linq;
using Format.Tokenizers;
using ZalnoTo.Formats;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A file of predefined suntrack positions: one root element holding an element per item, in the
    /// form SuntrackPositionFormat writes.
    /// </summary>
    public class SuntrackPositionCollection
    {
        public List<SuntrackPosition> SuntrackPositions { get; private set; }

        private SuntrackPositionCollection()
        {
            SuntrackPositions = new List<SuntrackPosition>();
        }

        public static SuntrackPositionCollection Load(string file)
        {
            SuntrackPositionCollection collection = new SuntrackPositionCollection();
            XElement root = XElement.Load(file);
            SuntrackPositionFormat format = new SuntrackPositionFormat();
            foreach (string item in new XmlListTokenizer(root.Name.LocalName).Tokenize(root.ToString()))
            {
                collection.SuntrackPositions.Add(format.Parse(item, new SuntrackPosition()));
            }
            return collection;
        }
    }
}
