/*
 * Records how well one piece of hardware hears one actuator: the two IDs plus up to three RSSI
 * readings, each with a companion counter field. When built with a BuCo, the IDs are resolved on
 * demand into the live Actuator and Hardware objects; without one both lookups return null.
 * Instances sort by average RSSI, while equality and hashing use only the two IDs, so ordering and
 * set membership follow different keys.
 */
using System;
using System.Linq;
using log4net;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Max 3 rssi values per BuCo/Hardware/Actuator Combination
    /// </summary>
    public class ActuatorHardware : IComparable<ActuatorHardware>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ActuatorHardware));

        /// <summary>
        /// Actuator ID
        /// </summary>
        public string ActuatorID { get; set; }

        /// <summary>
        /// Hardware ID
        /// </summary>
        public string HardwareID { get; set; }

        /// <summary>
        /// First RSSI value
        /// </summary>
        public int Rssi1 { get; set; }

        /// <summary>
        /// Second RSSI value
        /// </summary>
        public int Rssi2 { get; set; }

        /// <summary>
        /// Third RSSI value
        /// </summary>
        public int Rssi3 { get; set; }


        /// <summary>
        /// A value above zero marks the matching RssiN reading as present; AverageRSSI counts
        /// these.
        /// </summary>
        public int Rssi_Nr1 { get; set; }
        public int Rssi_Nr2 { get; set; }
        public int Rssi_Nr3 { get; set; }

        /// <summary>
        /// Set only by the constructors; the Actuator and Hardware lookups depend on it.
        /// </summary>
        private BuCo buco;

        public Actuator Actuator
        {
            get
            {
                if (buco == null)
                    return null;

                return buco.Actuators[ActuatorID];
            }
        }

        public Hardware Hardware
        {
            get
            {
                if (buco == null)
                    return null;

                // Null when no hardware with this ID belongs to the BuCo.
                return buco.Hardware.FirstOrDefault(h => h.ID == HardwareID);
            }
        }


        /// <summary>
        /// Sums all three readings but divides by the number of positive Rssi_Nr fields, with
        /// integer division truncating toward zero. Example: readings -60, -70, 0 with counters 1,
        /// 1, 0 give -130 / 2 = -65; no positive counter gives 0. Every read writes a log line.
        /// </summary>
        public int AverageRSSI
        {
            get
            {
                int count = 0;
                if (Rssi_Nr1 > 0)
                    count++;
                if (Rssi_Nr2 > 0)
                    count++;
                if (Rssi_Nr3 > 0)
                    count++;

                if (count == 0)
                    return 0;

                log.Info("Analyse;actuator;" + ActuatorID + ";hardware;" + HardwareID + ";Rssi1;" + Rssi1 + ";Rssi2;" + Rssi2 + ";Rssi3;" + Rssi3 + ";average;" + (Rssi1 + Rssi2 + Rssi3) / count);

                return (Rssi1 + Rssi2 + Rssi3) / count;
            }
        }
        #region constructors

        public ActuatorHardware()
        {
            Initialize("", "");
        }

        public ActuatorHardware(BuCo buco)
        {
            this.buco = buco;
            Initialize("", "");
        }

        public ActuatorHardware(BuCo buco, string actuatorID, string hardwareID)
        {
            this.buco = buco;
            Initialize(actuatorID, hardwareID);
        }

        #endregion

        #region private methods
        private void Initialize(string actuatorID, string hardwareID)
        {
            ActuatorID = actuatorID;
            HardwareID = hardwareID;

        }
        #endregion

        /// <summary>
        /// Carries over the BuCo and the IDs but none of the readings or counters, so the copy's
        /// AverageRSSI is 0.
        /// </summary>
        public ActuatorHardware Copy()
        {
            return new ActuatorHardware(buco, ActuatorID, HardwareID);
        }

        #region Equals and GetHashCode implementation
        public override bool Equals(object obj)
        {
            return Equals(obj as ActuatorHardware);
        }

        public bool Equals(ActuatorHardware obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (ReferenceEquals(obj, null))
                return false;

            return (this.ActuatorID == obj.ActuatorID) && (this.HardwareID == obj.HardwareID);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null IDs hash like empty strings.
                return ((ActuatorID ?? "").GetHashCode() * 397) ^ (HardwareID ?? "").GetHashCode();
            }
        }
        #endregion

        public override string ToString()
        {
            return this.ActuatorID + " <-> " + this.HardwareID;
        }

        #region IComparable<ActuatorHardware> Members

        public int CompareTo(ActuatorHardware other)
        {
            return this.AverageRSSI.CompareTo(other.AverageRSSI);
        }

        #endregion
    }
}
