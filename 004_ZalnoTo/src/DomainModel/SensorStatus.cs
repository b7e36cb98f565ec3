using System;
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// The latest reading of one sensor, for binding. Statuses compare by value, so the highest
    /// reading of several sensors can be found; a status without a value is the lowest.
    /// </summary>
    public class SensorStatus : INotifyPropertyChanged, IComparable<SensorStatus>
    {
        #region properties
        private string sensorID;
        public string SensorID
        {
            get { return sensorID; }
            set { sensorID = value; Changed("SensorID"); }
        }

        private int? value;
        public int? Value
        {
            get { return this.value; }
            set { this.value = value; Changed("Value"); }
        }

        private SensorErrorStatus error;
        public SensorErrorStatus Error
        {
            get { return error; }
            set { error = value; Changed("Error"); Changed("HasError"); }
        }

        public bool HasError { get { return Error != SensorErrorStatus.Ok; } }

        private DateTime time;
        /// <summary>
        /// When the reading was received.
        /// </summary>
        public DateTime Time
        {
            get { return time; }
            set { time = value; Changed("Time"); }
        }
        #endregion

        #region constructors
        public SensorStatus(string sensorID)
        {
            this.sensorID = sensorID;
        }
        #endregion

        public int CompareTo(SensorStatus other)
        {
            if (other == null)
                return 1;
            return Nullable.Compare(Value, other.Value);
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
