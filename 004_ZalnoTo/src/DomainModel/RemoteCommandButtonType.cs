/*
 * Lists button types with values 1, 2 and 4, each a distinct bit.
 */
namespace ZalnoTo.DomainModel
{
    public enum RemoteCommandButtonType
    {
        Up = 1,
        Stop = 2,
        Down = 4
    }
}
