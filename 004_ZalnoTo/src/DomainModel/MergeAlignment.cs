/*
 * Lists merge alignments, numbered implicitly from Top at 0 to RightBottom at 5.
 */
namespace ZalnoTo.DomainModel
{
    public enum MergeAlignment
    {
        Top,
        Bottom,
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom,
    }
}
