using System;
using System.Collections.Generic;
using Utilities;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A stretch of a sensor's log as the BuCo sends it: one sample every Step seconds from
    /// FromTimestamp on. Data holds the samples separated by ';', each "average:min:max", or empty
    /// where the BuCo has no value for that step.
    /// </summary>
    public class SensorLog
    {
        public long FromTimestamp { get; set; }
        public long ToTimestamp { get; set; }
        public long Step { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// The samples whose time lies between from and to, both included.
        /// </summary>
        public IEnumerable<SensorLogEntry> GetRange(DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(Data))
                yield break;

            string[] samples = Data.Split(';');
            for (int i = 0; i < samples.Length; i++)
            {
                long timestamp = FromTimestamp + i * Step;
                if (timestamp > ToTimestamp)
                    yield break;

                DateTime time = Timestamp.FromUnixTimestamp((uint)timestamp, true);
                if (time < from || time > to)
                    continue;

                SensorLogEntry entry = new SensorLogEntry { DateTime = time };
                string[] values = samples[i].Split(':');
                if (values.Length == 3)
                {
                    entry.Average = ParseValue(values[0]);
                    entry.Min = ParseValue(values[1]);
                    entry.Max = ParseValue(values[2]);
                }
                yield return entry;
            }
        }

        private static int? ParseValue(string text)
        {
            int value;
            if (int.TryParse(text, out value))
                return value;
            return null;
        }
    }
}
