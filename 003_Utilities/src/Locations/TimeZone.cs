/*
 * One time zone row; LocationManager reads only its Name.
 */
using System;

namespace Utilities.Locations
{
    public class TimeZone
    {
        public string Name { get; set; }
        public double? UTCOffset { get; set; }
        public double? DSTOffset { get; set; }
    }
}
