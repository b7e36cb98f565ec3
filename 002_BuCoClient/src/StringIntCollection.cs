using System.Collections.Generic;
using System.Linq;

namespace BuCoClient
{
    /// <summary>
    /// A name with a number, as the settings keep them: a recent host with its port, or a zoom level by key.
    /// </summary>
    public class NameValue
    {
        public string Name { get; set; }
        public int Value { get; set; }

        public NameValue()
        {
        }

        public NameValue(string name, int value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>
    /// The list of NameValues the settings store (XML serialized). Read by name it serves as a map.
    /// </summary>
    public class StringIntCollection : List<NameValue>
    {
        public int this[string name]
        {
            get { return this.First(e => e.Name == name).Value; }
            set
            {
                var entry = this.FirstOrDefault(e => e.Name == name);
                if (entry == null)
                    Add(new NameValue(name, value));
                else
                    entry.Value = value;
            }
        }

        public int Get(string name, int defaultValue)
        {
            var entry = this.FirstOrDefault(e => e.Name == name);
            return entry == null ? defaultValue : entry.Value;
        }
    }
}
