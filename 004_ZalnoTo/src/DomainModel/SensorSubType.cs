/*
 * Lists sensor subtypes with explicit codes: Default 0, Heated 1, Normal 2.
 */
namespace ZalnoTo.DomainModel
{
    public enum SensorSubType
    {
        Default = 0,

        Heated = 1,

        Normal = 2
    }
}
