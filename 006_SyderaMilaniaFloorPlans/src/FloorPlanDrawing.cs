using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

[assembly: InternalsVisibleTo("BuCo.Tests")]

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// One floor's drawing as the floorplans XML holds it:
    /// &lt;Floorplan Name="..." File="..." Scale="1" BlackAndWhite="false"&gt;PNG as base64&lt;/Floorplan&gt;.
    /// The positions of the items drawn on it are kept on each item, not here.
    /// </summary>
    internal class FloorPlanDrawing
    {
        public const string ElementName = "Floorplan";

        public FloorPlanDrawing()
        {
            ScaleFactor = 1;
        }

        public string Name { get; set; }
        public string OriginalFile { get; set; }
        public double ScaleFactor { get; set; }
        public bool IsBlackAndWhite { get; set; }

        /// <summary>
        /// The imported picture (scaled, and black and white if chosen) as PNG; null without one.
        /// </summary>
        public byte[] Picture { get; set; }

        public XElement ToXml()
        {
            return new XElement(ElementName,
                new XAttribute("Name", Name ?? ""),
                new XAttribute("File", OriginalFile ?? ""),
                new XAttribute("Scale", ScaleFactor),
                new XAttribute("BlackAndWhite", IsBlackAndWhite),
                Picture != null ? Convert.ToBase64String(Picture) : null);
        }

        public static FloorPlanDrawing FromXml(XElement element)
        {
            string picture = element.Value.Trim();
            return new FloorPlanDrawing
            {
                Name = (string)element.Attribute("Name") ?? "",
                OriginalFile = (string)element.Attribute("File") ?? "",
                ScaleFactor = (double?)element.Attribute("Scale") ?? 1,
                IsBlackAndWhite = (bool?)element.Attribute("BlackAndWhite") ?? false,
                Picture = picture.Length > 0 ? Convert.FromBase64String(picture) : null
            };
        }
    }
}
