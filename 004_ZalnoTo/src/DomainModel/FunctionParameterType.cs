using System;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// The values are implicit, so appending new kinds is safer than inserting them. The blank-line
    /// groupings are visual only and do not affect the values.
    /// </summary>
    public enum FunctionParameterType
    {
        Text,
        ReadonlyText,

        Position,

        Angle,
        SuntrackPosition,

        Direction,
        WindSpeed,
        DirectionSpan,

        WindSpeedSensors,
        WindDirectionSensors,
        RainSensors,
        SwitchSensors,

        LightLevel,
        SunSensors,

        Temperature,
        TemperatureSensors,

        TimeSpan,
        Time,
        TimeHour,
        TimeDay,
        TimeMonth,

        TimePeriod,

        Timers,
        LocalTimers,

        Sensors,

        Boolean,

        /// <summary>
        /// Hidden is the last member; new parameter kinds should go before it only if no stored
        /// value depends on its number.
        /// </summary>
        Hidden
    }
}
