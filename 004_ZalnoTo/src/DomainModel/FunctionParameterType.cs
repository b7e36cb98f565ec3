/*
 * Lists the kinds of parameter a function can take, numbered implicitly in declaration order from
 * Text at 0, so inserting a member anywhere shifts every later value. Counting through the list
 * gives Boolean 25, Hidden 26, ValueDevice 27 and Position2D 28; the blank lines only group
 * members and do not affect numbering.
 */
using System;

namespace ZalnoTo.DomainModel
{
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
        /// Hidden keeps its number; new parameter kinds go after it.
        /// </summary>
        Hidden,

        ValueDevice,
        Position2D
    }
}
