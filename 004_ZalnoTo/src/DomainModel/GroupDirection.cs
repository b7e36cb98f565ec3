/*
 * Lists sixteen compass points clockwise from North at 0, one step per point: East is 4, South 8,
 * West 12.
 */
namespace ZalnoTo.DomainModel
{
    public enum GroupDirection
    {
        North, NorthNorthEast, NorthEast, EastNorthEast,
        East, EastSouthEast, SouthEast, SouthSouthEast,
        South, SouthSouthWest, SouthWest, WestSouthWest,
        West, WestNorthWest, NorthWest, NorthNorthWest
    }
}
