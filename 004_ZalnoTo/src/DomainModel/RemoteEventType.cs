/*
 * Lists remote event kinds, from None at 0 to Position at 5.
 */
namespace ZalnoTo.DomainModel
{
    public enum RemoteEventType
    {
        None,
        Release,
        Press,
        HoldShort,
        HoldLong,
        Position
    }
}
