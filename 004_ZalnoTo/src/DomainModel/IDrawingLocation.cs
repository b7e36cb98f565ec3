/*
 * Describes an item's placement on a drawing: X and Y position, optional Width and Height, Angle,
 * Floor and FloorPlan, plus an OnFloorPlan flag; RelatedItems is read-only and yields further
 * placements.
 */
using System.Collections.Generic;

namespace ZalnoTo.DomainModel
{
    public interface IDrawingLocation
    {
        double X { get; set; }
        double Y { get; set; }
        double? Width { get; set; }
        double? Height { get; set; }
        double Angle { get; set; }
        string Floor { get; set; }
        string FloorPlan { get; set; }
        bool OnFloorPlan { get; set; }
        IEnumerable<IDrawingLocation> RelatedItems { get; }
    }
}
