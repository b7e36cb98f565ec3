/*
 * Two ways of determining state: by object positions or contained objects.
 */
namespace Utilities
{
    public enum StateDeterminationType
    {
        ObjectPositions, ContainedObjects
    }
}
