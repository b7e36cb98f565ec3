/*
 * Maps sixteen compass points to degrees clockwise from North, rounded down to whole numbers: the
 * 22.5-degree steps give 22, 67, 112 and so on up to 337, unlike GroupDirection's plain indexes.
 */
namespace ZalnoTo.FormatHelpers
{
    public enum CardinalDirection
    {
        North = 0,
        NorthNorthEast = 22,
        NorthEast = 45,
        EastNorthEast = 67,
        East = 90,
        EastSouthEast = 112,
        SouthEast = 135,
        SouthSouthEast = 157,
        South = 180,
        SouthSouthWest = 202,
        SouthWest = 225,
        WestSouthWest = 247,
        West = 270,
        WestNorthWest = 292,
        NorthWest = 315,
        NorthNorthWest = 337,
    }
}
