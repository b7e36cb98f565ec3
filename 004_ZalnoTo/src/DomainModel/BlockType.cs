/*
 * Names block categories, numbered implicitly from Actuator at 0 to System at 7.
 */
namespace ZalnoTo.DomainModel
{
    public enum BlockType
    {
        Actuator,
        Group,
        Hardware,
        Function,
        Remote,
        User,
        Script,
        System
    }
}
