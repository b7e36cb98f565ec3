/*
 * Lists manufacturers with codes from 1, so the default value 0 names no member.
 */
namespace ZalnoTo.DomainModel
{
    public enum Manufacturer
    {
        Velux = 1,
        Sydera = 2,
        HoneyWell = 3,
        Hormann = 4,
        AssaAbloy = 5,
    }
}
