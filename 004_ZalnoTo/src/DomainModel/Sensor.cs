using System.Collections.Generic;
using System.Linq;
using ZalnoTo.Formats;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A sensor of a sensor box (or an emulated one). Its readings are kept by the state monitor.
    /// </summary>
    public class Sensor : ModelObject
    {
        #region Properties

        public BuCo BuCo { get; private set; }

        private int index;
        /// <summary>
        /// Position of the sensor on its sensor box.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; Changed("Index"); }
        }

        private SensorType type;
        public SensorType Type
        {
            get { return type; }
            set { type = value; Changed("Type"); }
        }

        private string actuatorInfo = "";
        /// <summary>
        /// The sensor's node information as hex text.
        /// </summary>
        public string ActuatorInfo
        {
            get { return actuatorInfo; }
            set { actuatorInfo = value; Changed("ActuatorInfo"); }
        }

        private string hardwareID = "";
        /// <summary>
        /// Hardware.Sensors requeries when this changes.
        /// </summary>
        public string HardwareID
        {
            get { return hardwareID; }
            set { hardwareID = value; Changed("HardwareID"); Changed("Hardware"); }
        }

        private bool emulated;
        public bool Emulated
        {
            get { return emulated; }
            set { emulated = value; Changed("Emulated"); }
        }

        private bool use = true;
        public bool Use
        {
            get { return use; }
            set { use = value; Changed("Use"); }
        }

        private SensorBoxSensorSubType sensorBoxSubType;
        public SensorBoxSensorSubType SensorBoxSubType
        {
            get { return sensorBoxSubType; }
            set { sensorBoxSubType = value; Changed("SensorBoxSubType"); }
        }

        private bool isDetected;
        public bool IsDetected
        {
            get { return isDetected; }
            set { isDetected = value; Changed("IsDetected"); }
        }

        /// <summary>
        /// Null when HardwareID matches no hardware in the BuCo.
        /// </summary>
        public Hardware Hardware
        {
            get { return BuCo == null ? null : BuCo.Hardware.FirstOrDefault(hw => hw.ID == HardwareID); }
        }

        public SensorStatus Status
        {
            get
            {
                if (BuCo == null || BuCo.Monitor == null)
                    return null;
                return BuCo.Monitor.GetSensorStatus(ID);
            }
        }

        /// <summary>
        /// First wind speed sensor (by Index) of an outside sensor box.
        /// </summary>
        public bool IsOSBWind1 { get { return WindSpeedRank == 0; } }

        /// <summary>
        /// Second wind speed sensor (by Index) of an outside sensor box.
        /// </summary>
        public bool IsOSBWind2 { get { return WindSpeedRank == 1; } }

        public bool IsOSBWindDir { get { return IsOnOutsideSensorBox && Type == SensorType.WindDir; } }

        public bool IsOSBSun { get { return IsOnOutsideSensorBox && Type == SensorType.Sun; } }

        private bool IsOnOutsideSensorBox
        {
            get
            {
                Hardware hw = Hardware;
                return hw != null && hw.IsOutsideSensorBox;
            }
        }

        private int WindSpeedRank
        {
            get
            {
                if (!IsOnOutsideSensorBox || Type != SensorType.WindSpeed)
                    return -1;
                return Hardware.Sensors.Where(s => s.Type == SensorType.WindSpeed).OrderBy(s => s.Index).ToList().IndexOf(this);
            }
        }

        protected override IEnumerable<IModelObject> collection
        {
            get { return BuCo.Sensors.Cast<IModelObject>(); }
        }

        #endregion

        public Sensor(BuCo buCo)
        {
            BuCo = buCo;
            ID = "";
            Name = "";
        }

        /// <summary>
        /// Copies the sensor with its metadata into another BuCo, through the formats.
        /// </summary>
        public Sensor Copy(BuCo newBuco)
        {
            SensorFormat format = new SensorFormat(true);
            Sensor sensor = format.Parse(format.Generate(this), new Sensor(newBuco));
            SensorMetadataFormat metaFormat = new SensorMetadataFormat(true);
            return metaFormat.Parse(metaFormat.Generate(this), sensor);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Sensor);
        }

        /// <summary>
        /// Sensors are equal by ID, like the other objects BuCo.Equals compares, and hash by it.
        /// </summary>
        public bool Equals(Sensor obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj != null && ID == obj.ID;
        }

        public override int GetHashCode()
        {
            return ID == null ? 0 : ID.GetHashCode();
        }
    }
}
