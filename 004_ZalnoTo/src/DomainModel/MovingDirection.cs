/*
 * Gives movement direction; Stopped is 0, so a default value means stopped.
 */
namespace ZalnoTo.DomainModel
{
    public enum MovingDirection
    {
        Stopped,
        Up,
        Down
    }
}
