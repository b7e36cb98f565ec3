using Format;
using Format.Parameters;
using Format.Tokenizers;
using Xunit;

namespace BuCo.Tests.Format
{
    public class FormatTests
    {
        public class Item { public string Name { get; set; } public int Count { get; set; } }

        [Fact]
        public void NameValueRoundTrip()
        {
            var f = new Format<Item>(new NameValueTokenizer());
            f.Parameters.Add(new Parameter<Item>("name", "Name", FormatParameterType.String));
            f.Parameters.Add(new Parameter<Item>("count", "Count", FormatParameterType.Integer));
            var text = f.Generate(new Item { Name = "a", Count = 3 });
            var back = f.Parse(text, new Item());
            Assert.Equal("a", back.Name);
            Assert.Equal(3, back.Count);
        }
    }
}
