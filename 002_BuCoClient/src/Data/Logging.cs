/*
 * Holds a sensor's logged data: a SensorLog row with running figures, its BuCo and a set of
 * SensorLogLine samples. Each line stores raw integer Average, Min and Max, and converts them
 * through the Unit its parent log picks from SensorType, using unit objects from the
 * SelectionEvents service in App.Container.
 */
using System;
using System.Collections.Generic;
using Unity;
using Utilities;
using BuCoClient.EventHandlers;

namespace BuCoClient.Data
{
    public class SensorLog
    {
        /// <summary>
        /// Starts with an empty set, so lines can be added before any are loaded.
        /// </summary>
        public SensorLog()
        {
            SensorLogLines = new HashSet<SensorLogLine>();
        }

        public int SensorLogID { get; set; }
        public string BuCoID { get; set; }
        public string SensorID { get; set; }
        public DateTime? LastTime { get; set; }
        public double? CurrentAverage { get; set; }
        public double? CurrentMax { get; set; }
        public double? CurrentMin { get; set; }
        public int? CurrentSamples { get; set; }
        public DateTime? CurrentStart { get; set; }
        public int? CurrentErrors { get; set; }
        public int? SensorType { get; set; }

        public virtual BuCo BuCo { get; set; }
        public virtual ICollection<SensorLogLine> SensorLogLines { get; set; }

        /// <summary>
        /// Resolved from the container on first use, then reused by this log.
        /// </summary>
        private SelectionEvents events = null;
        private SelectionEvents Events
        {
            get
            {
                if (events == null)
                {
                    events = App.Container.Resolve<SelectionEvents>();
                }
                return events;
            }
        }

        private Unit unit = null;
        /// <summary>
        /// Chosen once from SensorType: 0 gives light level, 1 temperature and 3 speed, while any
        /// other value, including 2 or null, gives null. A found unit is cached, so a later change
        /// to SensorType does not change it; a null result is looked up again on each read.
        /// </summary>
        public Unit Unit
        {
            get
            {
                if (unit == null)
                {
                    switch (SensorType)
                    {
                        case 0: unit = Events.LightLevelUnit; break;
                        case 1: unit = Events.TempratureUnit; break;
                        case 3: unit = Events.SpeedUnit; break;
                        default: unit = null; break;
                    }
                }
                return unit;
            }
        }
    }
    public class SensorLogLine
    {
        public int SensorLogID { get; set; }
        public DateTime Time { get; set; }
        public int? Average { get; set; }
        public int? Max { get; set; }
        public int? Min { get; set; }

        public virtual SensorLog SensorLog { get; set; }

        public SensorLogLine() { }

        /// <summary>
        /// Links the line to the given log and copies the entry's time and figures.
        /// </summary>
        public SensorLogLine(ZalnoTo.DomainModel.SensorLogEntry entry, SensorLog sensorLog)
        {
            SensorLog = sensorLog;
            Time = entry.DateTime;
            Average = entry.Average;
            Min = entry.Min;
            Max = entry.Max;
        }

        /// <summary>
        /// With a unit and a value, converts through GetUnitValue. Otherwise the raw value is
        /// widened to double?, so null stays null and a log with SensorType 2 shows raw numbers.
        /// MinUnitValue and MaxUnitValue follow the same rule, and all three need SensorLog set.
        /// </summary>
        public double? AverageUnitValue
        {
            get
            {
                var unit = SensorLog.Unit;
                return unit != null && Average != null ? unit.GetUnitValue(Average.Value) : (double?)Average;
            }
        }

        public double? MinUnitValue
        {
            get
            {
                var unit = SensorLog.Unit;
                return unit != null && Min != null ? unit.GetUnitValue(Min.Value) : (double?)Min;
            }
        }

        public double? MaxUnitValue
        {
            get
            {
                var unit = SensorLog.Unit;
                return unit != null && Max != null ? unit.GetUnitValue(Max.Value) : (double?)Max;
            }
        }
    }
}
