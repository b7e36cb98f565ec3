/*
 * Two graph direction choices: one way or two way.
 */
namespace Utilities
{
    public enum GraphDirections
    {
        OneWay, TwoWay,
    }
}
