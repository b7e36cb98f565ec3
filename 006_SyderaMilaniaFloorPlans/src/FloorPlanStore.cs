using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// The floorplans XML of a configuration: reads the drawings from it, and keeps the last cached
    /// drawings as XML so Save can run on any thread (auto save) without touching the drawings'
    /// controls.
    /// </summary>
    internal class FloorPlanStore
    {
        private readonly object sync = new object();
        private List<XElement> cache = new List<XElement>();
        private bool loaded;
        private bool changed;

        /// <summary>
        /// The drawings of the Floorplan elements; none when the controller sent no floorplans.
        /// </summary>
        public static IList<FloorPlanDrawing> Read(XElement floorplans)
        {
            if (floorplans == null)
            {
                return new List<FloorPlanDrawing>();
            }
            return floorplans.Elements(FloorPlanDrawing.ElementName).Select(FloorPlanDrawing.FromXml).ToList();
        }

        /// <summary>
        /// Caches the drawings; changed marks them as differing from the configuration's XML.
        /// </summary>
        public void Keep(IEnumerable<FloorPlanDrawing> drawings, bool changed)
        {
            var xml = drawings.Select(d => d.ToXml()).ToList();
            lock (sync)
            {
                cache = xml;
                loaded = true;
                this.changed = changed;
            }
        }

        /// <summary>
        /// Replaces the content of floorplans with the cached drawings when they changed since the
        /// last load or save, or when forced. Before anything is loaded the XML is left as it is.
        /// Returns whether it was written, which decides whether the floorplans are uploaded.
        /// </summary>
        public bool Save(XElement floorplans, bool force)
        {
            lock (sync)
            {
                if (!loaded || !(changed || force))
                {
                    return false;
                }
                floorplans.RemoveNodes();
                foreach (var drawing in cache)
                {
                    floorplans.Add(new XElement(drawing));
                }
                changed = false;
                return true;
            }
        }
    }
}
