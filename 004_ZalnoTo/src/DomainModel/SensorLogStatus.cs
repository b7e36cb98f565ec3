using System;
using Utilities;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// What the BuCo holds of one sensor's log: whether it exists and the times of its first and
    /// latest values (Unix seconds).
    /// </summary>
    public class SensorLogStatus
    {
        public string SensorID { get; set; }
        public uint FirstValueTimeStamp { get; set; }
        public uint LatestValueTimeStamp { get; set; }
        public bool LogExists { get; set; }
        public bool Error { get; set; }

        public DateTime FirstValue { get { return Timestamp.FromUnixTimestamp(FirstValueTimeStamp, true); } }
        public DateTime LatestValue { get { return Timestamp.FromUnixTimestamp(LatestValueTimeStamp, true); } }
    }
}
