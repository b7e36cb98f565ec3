/*
 * Models one hardware interface of a BuCo, either a sensor box (types ISB1, ISB2, OSB1, OSB2) or
 * an actuator interface (USBIO, SERIALIO, SDN), with its settings exposed as properties that raise
 * Changed on assignment. Its links to sensors and actuators are not stored here: sensors and
 * actuators point at it through their HardwareID, and Sensors is a live query over BuCo.Sensors
 * rebuilt each time ID is set. The constructor must run with a BuCo before ID is assigned, or
 * Sensors stays null. The four sensor-subtype setters push their value down to the matching
 * sensors of an outside sensor box, and Copy rebuilds an instance by generating and re-parsing
 * format text.
 */
using System;
using Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;
using ZalnoTo.Formats;
using System.Linq;

namespace ZalnoTo.DomainModel {
    /// <summary>
    /// Represents a sensor or actuator interface
    /// </summary>
    public class Hardware : ModelObject, IEquatable<Hardware> {

        /// <summary>
        /// Replaces hardware
        /// </summary>
        /// <param name="oldHardware">Current hardware, who's sensors and actuators are to be removed</param>
        /// <param name="newHardware">New hardware, who gets the sensors and actuators taken over</param>
        public static void ReplaceItems(Hardware oldHardware, Hardware newHardware) {
            // A type mismatch returns silently and moves nothing, so an OSB1 box can only hand its
            // items to another OSB1.
            if (oldHardware.Type != newHardware.Type) { return; }
            // The snapshot keeps the loop valid if reassigning HardwareID changes the collection
            // being walked.
            foreach (ActuatorHardware actorHw in oldHardware.Actuators.ToList()) {
                // Ownership moves by rewriting the actuator's HardwareID to the new ID; the
                // ActuatorHardware entry itself is left as it is.
                actorHw.Actuator.HardwareID = newHardware.ID;
            }
            // Sensors re-filters on HardwareID changes, so each reassigned sensor leaves it;
            // iterating a ToList copy avoids enumerating a collection that shrinks underneath.
            foreach (Sensor sensor in oldHardware.Sensors.ToList()) {
                sensor.HardwareID = newHardware.ID;
            }
        }

        /// <summary>
        /// Set only through Initialize; it can be null when Copy is given a null BuCo.
        /// </summary>
        public BuCo BuCo { get; private set; }

        private HardwareType type;
        /// <summary>
        /// These plain setters raise Changed on every assignment, even when the value is the same.
        /// </summary>
        public HardwareType Type { get { return type; } set { type = value; Changed("Type"); } }

        private HardwarePortType portType;
        public HardwarePortType PortType { get { return portType; } set { portType = value; Changed("PortType"); } }

        private int deviceIndex;
        public int DeviceIndex { get { return deviceIndex; } set { deviceIndex = value; Changed("DeviceIndex"); } }

        /// <summary>
        /// Resolved on each read by matching ipio_id against BuCo.IPIOs; it yields null when no
        /// IPIO has that ID.
        /// </summary>
        public IPIO IPIO { get { return BuCo.IPIOs.FirstOrDefault((i) => i.ID == ipio_id); } }

        private string ipio_id;
        public string IPIO_ID { get { return ipio_id; } set { ipio_id = value; Changed("IPIO_ID"); } }

        private byte ioSystemID;
        public byte IOSystemID { get { return ioSystemID; } set { ioSystemID = value; Changed("IOSystemID"); } }

        private string ioMasterAddress;
        public string IOMasterAddress { get { return ioMasterAddress; } set { ioMasterAddress = value; Changed("IOMasterAddress"); } }

        private string ioTwoWayKey;
        public string IOTwoWayKey { get { return ioTwoWayKey; } set { ioTwoWayKey = value; Changed("IOUSB_TwoWayKey"); } }

        private int iOMaxDiscNodes;
        public int IOMaxDiscNodes { get { return iOMaxDiscNodes; } set { iOMaxDiscNodes = value; Changed("IOMaxDiscNodes"); } }

        private int iOMaxPairedNodes;
        public int IOMaxPairedNodes { get { return iOMaxPairedNodes; } set { iOMaxPairedNodes = value; Changed("IOMaxPairedNodes"); } }

        private int iOBusyChannel1;
        public int IOBusyChannel1 { get { return iOBusyChannel1; } set { iOBusyChannel1 = value; Changed("IOBusyChannel1"); } }

        private int iOBusyChannel2;
        public int IOBusyChannel2 { get { return iOBusyChannel2; } set { iOBusyChannel2 = value; Changed("IOBusyChannel2"); } }

        private int iOBusyChannel3;
        public int IOBusyChannel3 { get { return iOBusyChannel3; } set { iOBusyChannel3 = value; Changed("IOBusyChannel3"); } }

        private HardwareStatus status;
        public HardwareStatus Status { get { return status; } set { status = value; Changed("Status"); } }

        /// <summary>
        /// Only the four sensor-box types count; IsInsideSensorBox and IsOutsideSensorBox split
        /// them into ISB and OSB pairs.
        /// </summary>
        public bool IsSensorBox { get { return this.type == HardwareType.ISB1 || this.type == HardwareType.ISB2 || this.type == HardwareType.OSB1 || this.type == HardwareType.OSB2; } }
        public bool IsInsideSensorBox { get { return this.type == HardwareType.ISB1 || this.type == HardwareType.ISB2; } }
        public bool IsOutsideSensorBox { get { return this.type == HardwareType.OSB1 || this.type == HardwareType.OSB2; } }

        /// <summary>
        /// USBIO and SERIALIO are IO interfaces and SDN is its own kind; together they make up the
        /// actuator interfaces.
        /// </summary>
        public bool IsActuatorInterface { get { return this.IsIOInterface || this.IsSDNInterface; } }
        public bool IsIOInterface { get { return this.type == HardwareType.USBIO || this.type == HardwareType.SERIALIO; } }
        public bool IsSDNInterface { get { return this.type == HardwareType.SDN; } }


        /// <summary>
        /// List of actuator hardware interfaces (switch, ...)
        /// </summary>
        public ObservableCollection<ActuatorHardware> Actuators { get; private set; }

        /// <summary>
        /// List of attached sensors (e.g. sensorbox)
        /// </summary>
        public BindableQueryCollection<Sensor> Sensors { get; private set; }

        /// <summary>
        /// List of all attached actuators and/or sensors
        /// </summary>
        public IEnumerable<IModelObject> ControledObjects {
            get {
                // Sensor boxes report their live Sensors query.
                if (IsSensorBox) {
                    return Sensors.Cast<IModelObject>();
                } else {
                    // Other hardware scans all BuCo actuators for this ID rather than reading the
                    // Actuators collection, so it reflects AssignActuator at once.
                    return BuCo.Actuators.Where((a) => a.HardwareID == ID).Cast<IModelObject>();
                }
            }
        }

        /// <summary>
        /// Gets the hardware type as user friendly string
        /// </summary>
        public string HardwareTypeName {
            get {
                // USBIO and SERIALIO share one label; any type without a case falls back to its
                // enum name.
                switch (type) {
                    case HardwareType.USBIO: return "IO interface";
                    case HardwareType.SERIALIO: return "IO interface";
                    case HardwareType.OSB1: return "Outside sensorbox 1";
                    case HardwareType.OSB2: return "Outside sensorbox 2";
                    case HardwareType.ISB1: return "Inside sensorbox 1";
                    case HardwareType.ISB2: return "Inside sensorbox 2";
                    case HardwareType.SDN: return "SDN interface";
                    default: return this.type.ToString();
                }
            }
        }

        public string Sensorbox_Config { get; set; }

        /// <summary>
        /// New hardware starts out in use.
        /// </summary>
        private bool use = true;

        public bool Use { get { return use; } set { use = value; Changed("Use"); } }



        private SensorBoxSensorSubType windSensorType1;
        public SensorBoxSensorSubType WindSensorType1 {
            get { return windSensorType1; }
            set {
                // An equal value returns early, so no notification is raised and no sensor is
                // touched.
                if (windSensorType1 == value) { return; }
                windSensorType1 = value;
                Changed("WindSensorType1");
                // IsElsnerSensorbox is derived from the four subtypes, so it is announced
                // alongside.
                Changed("IsElsnerSensorbox");
                // On an inside box or an actuator interface the value is stored but not pushed to
                // the sensors.
                if (!this.IsOutsideSensorBox) { return; }
                foreach (Sensor sensor in this.Sensors) {
                    // Only wind-1 sensors take the value; for example, setting Elsner on an OSB1
                    // box marks each of its wind-1 sensors Elsner and makes IsElsnerSensorbox
                    // true.
                    if (!sensor.IsOSBWind1) { continue; }
                    sensor.SensorBoxSubType = value;
                }
            }
        }

        private SensorBoxSensorSubType windSensorType2;
        public SensorBoxSensorSubType WindSensorType2 {
            get { return windSensorType2; }
            set {
                // Works the same way as WindSensorType1, but targets the wind-2 sensors.
                if (windSensorType2 == value) { return; }
                windSensorType2 = value;
                Changed("WindSensorType2");
                Changed("IsElsnerSensorbox");
                if (!this.IsOutsideSensorBox) { return; }
                foreach (Sensor sensor in this.Sensors) {
                    if (!sensor.IsOSBWind2) { continue; }
                    sensor.SensorBoxSubType = value;
                }
            }
        }

        private SensorBoxSensorSubType windDirSensorType;
        public SensorBoxSensorSubType WindDirSensorType {
            get { return windDirSensorType; }
            set {
                // Works the same way, but targets the wind-direction sensors.
                if (windDirSensorType == value) { return; }
                windDirSensorType = value;
                Changed("WindDirSensorType");
                Changed("IsElsnerSensorbox");
                if (!this.IsOutsideSensorBox) { return; }
                foreach (Sensor sensor in this.Sensors) {
                    if (!sensor.IsOSBWindDir) { continue; }
                    sensor.SensorBoxSubType = value;
                }
            }
        }

        private SensorBoxSensorSubType sunSensorsType;
        public SensorBoxSensorSubType SunSensorsType {
            get { return sunSensorsType; }
            set {
                // Works the same way, but applies to every sun sensor of an outside box.
                if (sunSensorsType == value) { return; }
                sunSensorsType = value;
                Changed("SunSensorsType");
                Changed("IsElsnerSensorbox");
                if (!this.IsOutsideSensorBox) { return; }
                foreach (Sensor sensor in this.Sensors) {
                    if (!sensor.IsOSBSun) { continue; }
                    sensor.SensorBoxSubType = value;
                }
            }
        }
        
        /// <summary>
        /// Indicates if any of the wind, wind direction or sun sensor types is Elsner
        /// </summary>
        public bool IsElsnerSensorbox { get { return WindSensorType1 == SensorBoxSensorSubType.Elsner || WindSensorType2 == SensorBoxSensorSubType.Elsner || WindDirSensorType == SensorBoxSensorSubType.Elsner || SunSensorsType == SensorBoxSensorSubType.Elsner; } }


        private int sensorBoxMajorVersion;
        /// <summary>
        /// Version is built from both numbers, so it is announced as well; major 2 and minor 5 show
        /// as "v2.5".
        /// </summary>
        public int SensorBoxMajorVersion { get { return sensorBoxMajorVersion; } set { sensorBoxMajorVersion = value; Changed("SensorBoxMajorVersion"); Changed("Version"); } }

        private int sensorBoxMinorVersion;
        public int SensorBoxMinorVersion { get { return sensorBoxMinorVersion; } set { sensorBoxMinorVersion = value; Changed("SensorBoxMinorVersion"); Changed("Version"); } }

        /// <summary>
        /// Gets the sensorbox firmware version.
        /// Returns "-" if this hardware is not a sensorbox
        /// </summary>
        public string Version { get { return IsSensorBox ? "v" + SensorBoxMajorVersion + "." + SensorBoxMinorVersion : "-"; } }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="buCo">Building controller instance</param>
        public Hardware(BuCo buCo) {
            // ID is not set here, so Sensors remains null until an ID is assigned.
            Initialize(buCo);
        }

        /// <summary>
        /// Initialize the object
        /// </summary>
        /// <param name="buCo">Building controller instance</param>
        private void Initialize(BuCo buCo) {
            this.BuCo = buCo;
            this.Actuators = new ObservableCollection<ActuatorHardware>();
            // Assigned to the field directly, so no Changed is raised during construction.
            this.status = new HardwareStatus(buCo);
        }

        /// <summary>
        /// Copies this instance
        /// </summary>
        /// <param name="newBuco">The new instance where to put the copy to (or null)</param>
        /// <returns>The copied instance</returns>
        public Hardware Copy(BuCo newBuco) {
            HardwareFormat format = new HardwareFormat(true);
            // The first pass writes the non-metadata settings of this instance as text.
            string nonMetadata = format.Generate(this);
            // A null newBuco is allowed here; the copy then has no sensor collection, and the
            // metadata step, which looks the ID up in the new BuCo, is skipped.
            Hardware newHw = new Hardware(newBuco);
            // Parse's return value replaces newHw, so the copy is the object the format hands
            // back.
            newHw = format.Parse(nonMetadata, newHw);
            if (newBuco == null) { return newHw; }
            HardwareMetadataFormat metaFormat = new HardwareMetadataFormat();
            // The same variable is reused here for the metadata text.
            nonMetadata = metaFormat.Generate(this);
            return metaFormat.Parse(nonMetadata, newHw);
        }
        
        /// <summary>
        /// Assigns actuator to this hardware
        /// </summary>
        /// <param name="actuator">Actuator</param>
        public void AssignActuator(Actuator actuator) {
            // Only the actuator's HardwareID changes; ControledObjects is announced because it is
            // computed from that ID.
            actuator.HardwareID = ID;
            Changed("ControledObjects");
        }

        /// <summary>
        /// To string override
        /// </summary>
        public override string ToString() {
            // For example, ID "H1", name "Box" and type OSB1 give "H1 (Box) Type: OSB1".
            return ID + " (" + Name + ") Type: " + this.Type;
        }

        public override string ID { get { return base.ID; } set { 
            base.ID = value;
            // Without a BuCo there is no sensor list to query, so Sensors is left as it was.
            if (BuCo == null) { return; }
            // The predicate uses the ID copied at this moment, and every later ID change builds a
            // new collection, so references held to the old one keep the old filter.
            string id = ID;
            // Listing "HardwareID" lets the query re-evaluate a sensor when that property changes,
            // so sensors move in and out as they are reassigned.
            this.Sensors = new BindableQueryCollection<Sensor>(BuCo.Sensors, (s) => s.HardwareID == id, new string[] { "HardwareID" });
        } }

        public override bool Equals(object obj) {
            return Equals(obj as Hardware);
        }

        public bool Equals(Hardware obj) {
            if (obj == null) { return false; }
            // Identity is the ID alone, so two separate objects with the same ID compare equal.
            return this.ID == obj.ID;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }
}
