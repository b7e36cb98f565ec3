using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Sydera.Milania.FloorPlans;
using Xunit;

namespace BuCo.Tests.FloorPlans
{
    // FloorPlanManager.Save and Load run on FloorPlanStore and FloorPlanDrawing; FloorPlan itself is
    // a WPF control, which Mono can't load, so the manager is followed down to these.
    public class FloorPlanXmlTests
    {
        private static FloorPlanDrawing Drawing(string name, byte[] picture = null)
        {
            return new FloorPlanDrawing { Name = name, OriginalFile = @"C:\plans\" + name + ".jpg", ScaleFactor = 0.5, IsBlackAndWhite = true, Picture = picture };
        }

        [Fact]
        public void SaveWritesTheDrawingsThatLoadReadsBack()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE a culture-bound number format would write 0.5 as "0,5", so the
            // ScaleFactor round trip only passes if Save and Read ignore the current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var store = new FloorPlanStore();
                // The picture holds 0 and 255, which raw XML text cannot carry, and Roof has no
                // picture, which must come back null rather than empty.
                store.Keep(new[] { Drawing("Ground", new byte[] { 137, 80, 78, 71, 0, 255 }), Drawing("Roof") }, true);
                // The existing "Old" entry must be replaced: Read expects exactly Ground and Roof.
                var floorplans = new XElement("Floorplans", new XElement("Floorplan", new XAttribute("Name", "Old")));

                // Keep with true marks the store changed, so an unforced Save writes.
                Assert.True(store.Save(floorplans, false));
                // The configuration file carries the XML as text.
                var read = FloorPlanStore.Read(XElement.Parse(floorplans.ToString()));

                Assert.Equal(new[] { "Ground", "Roof" }, read.Select(d => d.Name));
                Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 255 }, read[0].Picture);
                Assert.Null(read[1].Picture);
                Assert.Equal(@"C:\plans\Ground.jpg", read[0].OriginalFile);
                Assert.Equal(0.5, read[0].ScaleFactor);
                Assert.True(read[0].IsBlackAndWhite);
            }
            finally
            {
                // The culture belongs to the test thread and must be restored for the tests that
                // run after this one.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SaveWritesOnlyWhenChangedOrForced()
        {
            var store = new FloorPlanStore();
            var floorplans = new XElement("Floorplans", new XElement("Floorplan", new XAttribute("Name", "FromFile")));

            // Nothing loaded yet: the configuration keeps the floor plans it was read with.
            Assert.False(store.Save(floorplans, true));
            Assert.Equal("FromFile", (string)floorplans.Element("Floorplan").Attribute("Name"));

            // Keep with false leaves the store unchanged, so only a forced Save writes.
            store.Keep(new[] { Drawing("Ground") }, false);
            Assert.False(store.Save(floorplans, false));
            Assert.True(store.Save(floorplans, true));
            Assert.Equal("Ground", (string)floorplans.Element("Floorplan").Attribute("Name"));

            store.Keep(new[] { Drawing("Ground"), Drawing("Roof") }, true);
            Assert.True(store.Save(floorplans, false));
            // A save clears the changed mark, so a second unforced save writes nothing.
            Assert.False(store.Save(floorplans, false));
            // Save replaces the Floorplan children rather than appending: two drawings give two
            // elements.
            Assert.Equal(2, floorplans.Elements().Count());
        }

        [Fact]
        public void ReadTakesMissingValuesAsDefaults()
        {
            // A null element reads as no drawings, not as an exception.
            Assert.Empty(FloorPlanStore.Read(null));

            var drawing = FloorPlanStore.Read(XElement.Parse("<Floorplans><Floorplan Name=\"Ground\" /></Floorplans>")).Single();

            Assert.Equal("Ground", drawing.Name);
            // An absent ScaleFactor reads as 1, not 0.
            Assert.Equal(1, drawing.ScaleFactor);
            Assert.False(drawing.IsBlackAndWhite);
            Assert.Null(drawing.Picture);
        }
    }
}
