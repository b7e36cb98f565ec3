using System.Collections.Generic;
using System.Xml.Linq;
using Format.Tokenizers;
using ZalnoTo.Formats;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A file of predefined time periods: one root element holding an element per item, in the
    /// form TimePeriodFormat writes.
    /// </summary>
    public class TimePeriodCollection
    {
        public List<TimePeriod> TimePeriods { get; private set; }

        private TimePeriodCollection()
        {
            TimePeriods = new List<TimePeriod>();
        }

        public static TimePeriodCollection Load(string file)
        {
            TimePeriodCollection collection = new TimePeriodCollection();
            XElement root = XElement.Load(file);
            TimePeriodFormat format = new TimePeriodFormat();
            foreach (string item in new XmlListTokenizer(root.Name.LocalName).Tokenize(root.ToString()))
            {
                collection.TimePeriods.Add(format.Parse(item, new TimePeriod()));
            }
            return collection;
        }
    }
}
