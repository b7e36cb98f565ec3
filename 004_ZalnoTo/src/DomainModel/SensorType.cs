/*
 * Lists sensor kinds from Sun at 0; Any and None sit mid-list at 6 and 7.
 */
namespace ZalnoTo.DomainModel
{
    public enum SensorType
    {
        Sun = 0,
        Temp,
        Switch,
        WindSpeed,
        WindDir,
        Rain,
        Any,
        None,
        Humidity,
        Master,
        Twilight,
        PIR
    }
}
