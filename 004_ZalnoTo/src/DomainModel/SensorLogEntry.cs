using System;
using System.Collections.Generic;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// One sample of a sensor log; the values are null where the BuCo logged none.
    /// </summary>
    public class SensorLogEntry
    {
        public DateTime DateTime { get; set; }
        public int? Average { get; set; }
        public int? Min { get; set; }
        public int? Max { get; set; }

        /// <summary>
        /// Entries are the same when they are for the same time.
        /// </summary>
        public class SensorLogEntryComparerByTimestamp : IEqualityComparer<SensorLogEntry>
        {
            public bool Equals(SensorLogEntry x, SensorLogEntry y)
            {
                if (object.ReferenceEquals(x, y))
                    return true;
                return x != null && y != null && x.DateTime == y.DateTime;
            }

            public int GetHashCode(SensorLogEntry obj)
            {
                return obj.DateTime.GetHashCode();
            }
        }
    }
}
