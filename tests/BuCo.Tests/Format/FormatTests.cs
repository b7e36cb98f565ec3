using System.Collections.Generic;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using Xunit;

namespace BuCo.Tests.Format
{
    public class FormatTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public bool On { get; set; }
        }

        public class Unit
        {
            public string Id { get; set; }
            public List<Item> Items { get; set; } = new List<Item>();
            public List<string> Tags { get; set; } = new List<string>();
            public List<byte> Positions { get; set; } = new List<byte>();
        }

        public class Record
        {
            public byte System { get; set; }
            public ushort Node { get; set; }
            public int Address { get; set; }
            public string Label { get; set; }
        }

        // An item as the protocol (name=value, hex escaped) or the local XML file writes it.
        private static Format<Item> ItemFormat(ITokenizer tokenizer, IValueConverter converter)
        {
            var f = new Format<Item>(tokenizer, converter);
            f.Parameters.Add(new Parameter<Item>("name", "Name", FormatParameterType.String));
            f.Parameters.Add(new Parameter<Item>("count", "Count", FormatParameterType.Integer));
            f.Parameters.Add(new Parameter<Item>("on", "On", "false", FormatParameterType.Boolean));
            return f;
        }

        private static Format<Item> ProtocolItem() { return ItemFormat(new NameValueTokenizer(), new HexEscapeValueConverter()); }

        private static Format<Item> XmlItem() { return ItemFormat(new XmlTokenizer("item"), null); }

        // A unit in the local XML file, its items nested in an <Items> list element.
        private static Format<Unit> XmlUnit()
        {
            var f = new Format<Unit>(new XmlTokenizer("unit"));
            f.Parameters.Add(new Parameter<Unit>("id", "Id", FormatParameterType.String));
            f.Parameters.Add(new ListParameter<Unit, Item>("Items", "Items", XmlItem(), (o, t) => new Item(), new XmlListTokenizer("Items")));
            return f;
        }

        // A 10-byte record as hex text in fixed-width fields, like the actuator characteristics.
        private static Format<Record> FixedRecord()
        {
            var f = new Format<Record>(new FixedLengthTokenizer(new[] { 2, 4, 8, 6 }), new HexValueConverter());
            f.Parameters.Add(new Parameter<Record>("0", "System", FormatParameterType.Byte));
            f.Parameters.Add(new Parameter<Record>("1", "Node", FormatParameterType.Word));
            f.Parameters.Add(new Parameter<Record>("2", "Address", FormatParameterType.Integer));
            f.Parameters.Add(new Parameter<Record>("3", "Label", FormatParameterType.String));
            return f;
        }

        private static void AssertItem(Item expected, Item actual)
        {
            Assert.Equal(expected.Name, actual.Name);
            Assert.Equal(expected.Count, actual.Count);
            Assert.Equal(expected.On, actual.On);
        }

        [Fact]
        public void NameValueWithHexEscapeConverterRoundTrips()
        {
            var f = ProtocolItem();
            var item = new Item { Name = "a=b,c\\é", Count = -3, On = true };

            var text = f.Generate(item);

            Assert.Equal("name=a\\3Db\\2Cc\\5C\\C3\\A9,count=-3,on=1", text);
            AssertItem(item, f.Parse(text, new Item()));
        }

        [Fact]
        public void HexEscapeConverterReadsUnescapedNonAsciiText()
        {
            Assert.Equal("café", ProtocolItem().Parse("name=café,count=1", new Item()).Name);
        }

        [Fact]
        public void ParseFillsDefaultOfAbsentOptionalParameter()
        {
            var back = ProtocolItem().Parse("name=x,count=2", new Item { On = true });

            Assert.False(back.On);
        }

        [Fact]
        public void XmlRoundTrips()
        {
            var f = XmlItem();
            var item = new Item { Name = "<x & y>", Count = 7, On = true };

            var text = f.Generate(item);

            Assert.Equal("<item name=\"&lt;x &amp; y&gt;\" count=\"7\" on=\"True\" />", text);
            AssertItem(item, f.Parse(text, new Item()));
        }

        [Fact]
        public void XmlListRoundTripsNestedItems()
        {
            var f = XmlUnit();
            var unit = new Unit { Id = "u1" };
            unit.Items.Add(new Item { Name = "a", Count = 1 });
            unit.Items.Add(new Item { Name = "b", Count = 2, On = true });

            var text = f.Generate(unit);
            var back = f.Parse(text, new Unit());

            Assert.Contains("<Items>", text);
            Assert.Equal("u1", back.Id);
            Assert.Equal(2, back.Items.Count);
            AssertItem(unit.Items[0], back.Items[0]);
            AssertItem(unit.Items[1], back.Items[1]);
        }

        [Fact]
        public void ListTokenizerWithIgnoreTokenizedItemsRoundTrips()
        {
            var tag = new Format<string>(new IgnoreTokenizer());
            tag.Parameters.Add(new Parameter<string>("Default", "", FormatParameterType.String));
            var f = new Format<Unit>(new NameValueTokenizer(), new HexEscapeValueConverter());
            f.Parameters.Add(new Parameter<Unit>("id", "Id", FormatParameterType.String));
            f.Parameters.Add(new ListParameter<Unit, string>("tags", "Tags", tag, (o, t) => "", new ListTokenizer()));
            var unit = new Unit { Id = "u1", Tags = { "alpha", "beta" } };

            var text = f.Generate(unit);
            var back = f.Parse(text, new Unit());

            Assert.Equal("id=u1,tags=alpha;beta", text);
            Assert.Equal(new[] { "alpha", "beta" }, back.Tags);
        }

        [Fact]
        public void HexEscapeTokenizerWithHexConverterRoundTripsBytes()
        {
            // The actuator's ip_positions: each byte a hex pair under the ignore tokenizer's key.
            var position = new Format<byte>(new IgnoreTokenizer("Default"), new HexValueConverter());
            position.Parameters.Add(new Parameter<byte>("Default", "", FormatParameterType.Byte) { Required = false });
            var f = new Format<Unit>(new NameValueTokenizer(), new HexEscapeValueConverter());
            f.Parameters.Add(new ListParameter<Unit, byte>("ip_positions", "Positions", position, (o, t) => 0, new HexEscapeValueTokenizer()) { Required = false });
            var unit = new Unit { Positions = { 1, 0xAB, 0 } };

            var text = f.Generate(unit);
            var back = f.Parse(text, new Unit());

            Assert.Equal("ip_positions=\\01\\AB\\00", text);
            Assert.Equal(new byte[] { 1, 0xAB, 0 }, back.Positions);
        }

        [Fact]
        public void FixedLengthWithHexConverterRoundTrips()
        {
            var f = FixedRecord();
            var record = new Record { System = 5, Node = 0x1234, Address = 10, Label = "AB" };

            var text = f.Generate(record);
            var back = f.Parse(text, new Record());

            Assert.Equal("0512340000000A414200", text);
            Assert.Equal(5, back.System);
            Assert.Equal(0x1234, back.Node);
            Assert.Equal(10, back.Address);
            Assert.Equal("AB", back.Label);
        }

        private static Unit SampleUnit()
        {
            var unit = new Unit { Id = "u1" };
            unit.Items.Add(new Item { Name = "a", Count = 1 });
            unit.Items.Add(new Item { Name = "b", Count = 2, On = true });
            return unit;
        }

        [Fact]
        public void EqualsComparesEveryParameterIncludingListItems()
        {
            var f = XmlUnit();
            var changedId = SampleUnit();
            changedId.Id = "u2";
            var changedItem = SampleUnit();
            changedItem.Items[1].Count = 3;
            var fewerItems = SampleUnit();
            fewerItems.Items.RemoveAt(1);

            Assert.True(f.Equals(SampleUnit(), SampleUnit()));
            Assert.False(f.Equals(SampleUnit(), changedId));
            Assert.False(f.Equals(SampleUnit(), changedItem));
            Assert.False(f.Equals(SampleUnit(), fewerItems));
        }

        [Fact]
        public void CloneCopiesEveryParameterIntoNewListItems()
        {
            var f = XmlUnit();
            // A list without a property, which the constructors allow, has nothing to copy or compare.
            f.Parameters.Add(new ListParameter<Unit, Item>("Extra", "", XmlItem(), (o, t) => new Item(), new XmlListTokenizer("Extra")));
            var src = SampleUnit();
            var dst = new Unit();

            var ret = f.Clone(src, ref dst);

            Assert.Same(dst, ret);
            Assert.Equal("u1", dst.Id);
            Assert.True(f.Equals(src, dst));
            Assert.NotSame(src.Items[0], dst.Items[0]);
        }

        [Fact]
        public void CloneIntoEqualSizedListCopiesItemsInPlace()
        {
            var f = XmlUnit();
            var dst = new Unit { Items = { new Item(), new Item() } };
            var kept = dst.Items[0];

            f.Clone(SampleUnit(), ref dst);

            Assert.Equal(2, dst.Items.Count);
            Assert.Same(kept, dst.Items[0]);
            AssertItem(SampleUnit().Items[0], dst.Items[0]);
        }

        [Theory]
        [InlineData("nv", "name=a=b,count=1")]     // a value holding the value separator
        [InlineData("nv", "name=x,count=abc")]     // a value that does not cast to its type
        [InlineData("nv", "name=\\ZZ,count=1")]    // an escape that is not hex
        [InlineData("nv", "count=1")]              // the required name is missing
        [InlineData("xml", "<item name=\"x\"")]    // unclosed element
        [InlineData("xml", "<item count=\"1\" />")] // the required name is missing
        [InlineData("fixed", "0512")]              // shorter than the field widths
        public void MalformedOrIncompleteInputThrowsFormatParserException(string kind, string data)
        {
            if (kind == "fixed")
            {
                Assert.Throws<FormatParserException>(() => FixedRecord().Parse(data, new Record()));
                return;
            }
            var f = kind == "nv" ? ProtocolItem() : XmlItem();

            Assert.Throws<FormatParserException>(() => f.Parse(data, new Item()));
        }

        [Fact]
        public void GenerateWithoutRequiredValueThrowsFormatParserException()
        {
            Assert.Throws<FormatParserException>(() => ProtocolItem().Generate(new Item { Count = 1 }));
        }
    }
}
