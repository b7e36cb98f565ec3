namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// The vendor codes step by 16. The Sydera wind-speed variants use the low values, 17 and 18,
    /// within the Sydera block.
    /// </summary>
    public enum SensorBoxSensorSubType
    {
        Unknown = 0,
        Sydera = 16,
        SyderaWindSpeedBig = 17,
        SyderaWindSpeedSmall = 18,
        Halenco = 32,
        Thies = 48,
        Elsner = 64
    }
}
