using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// Represents an iPIO instance or the BaseUnit itself
    /// </summary>
    public class IPIO : ModelObject, IEquatable<IPIO> {

        /// <summary>
        /// Replaces the old ipio with a new ipio.
        /// </summary>
        /// <param name="OldIPIO">The iPIO which will be removed</param>
        /// <param name="NewIPIO">The iPIO which will be added. This has to already be in the parent buco's iPIO collection and connected to the controller!</param>
        /// <param name="controller">The buco controller of the buco</param>
        public static void Replace(IPIO OldIPIO, IPIO NewIPIO, IBuCoController controller) {
            // The new iPIO must already be in the BuCo and connected; only the old one is removed
            // here.
            BuCo buco = OldIPIO.BuCo;

            //Remove old Actuator-Hardware links
            foreach (Hardware hw in OldIPIO.Hardware.ToList()) {
                // ToList snapshots let the BuCo collections be modified inside the loops.
                foreach (ActuatorHardware actorHw in buco.ActuatorHardware.Where(ah => ah.HardwareID == hw.ID).ToList()) {
                    buco.ActuatorHardware.Remove(actorHw);
                }
            }

            //Assign new hardware to all actuators
            List<Actuator> tmpActuators = buco.Actuators.Where((a) => a.Hardware != null && a.Hardware.IPIO_ID == OldIPIO.ID).ToList();
            foreach (Actuator actor in tmpActuators) {
                // Each actuator is reassigned to some hardware; one that cannot be placed anywhere
                // is deleted from the BuCo.
                if (!buco.AssignHardware(actor)) {
                    buco.Actuators.Remove(actor);
                }
            }

            // Keyed by the old box, so each old box appears at most once; the new box may be null.
            Dictionary<Hardware, Hardware> replacements = new Dictionary<Hardware, Hardware>();

            if (OldIPIO.OutsideSensorBox1 != null) { replacements.Add(OldIPIO.OutsideSensorBox1, NewIPIO.OutsideSensorBox1); }
            if (OldIPIO.OutsideSensorBox2 != null) { replacements.Add(OldIPIO.OutsideSensorBox2, NewIPIO.OutsideSensorBox2); }
            if (OldIPIO.InsideSensorBox1 != null) { replacements.Add(OldIPIO.InsideSensorBox1, NewIPIO.InsideSensorBox1); }
            if (OldIPIO.InsideSensorBox2 != null)  { replacements.Add(OldIPIO.InsideSensorBox2, NewIPIO.InsideSensorBox2); }

            //replace the sensoboxes, if empty
            foreach (KeyValuePair<Hardware, Hardware> pair in replacements) {
                if (pair.Key == null) { continue; }
                // Sensors move only to a new box that exists and is empty; otherwise the old
                // sensors and their functions are deleted rather than merged.
                if (pair.Value != null && pair.Value.Sensors.Count() <= 0) {
                    DomainModel.Hardware.ReplaceItems(pair.Key, pair.Value);
                }
                else {
                    //delete the boxes and their sensors
                    buco.RemoveAssociatedFunctions(pair.Key.Sensors);
                    foreach (Sensor sensor in pair.Key.Sensors.ToList()) {
                        buco.Sensors.Remove(sensor);
                    }
                }
            }


            // Old hardware is removed only after its actuators and sensors have been moved off it.
            foreach (Hardware hw in OldIPIO.Hardware.ToList()) {
                buco.Hardware.Remove(hw);
            }

            // The controller is told before the iPIO leaves the BuCo collection.
            controller.RemoveIPIO(OldIPIO);
            buco.IPIOs.Remove(OldIPIO);
            
        }






        /// <summary>
        /// BuCo instance
        /// </summary>
        public BuCo BuCo { get; set; }

        public override string ID { get { return base.ID; } set { base.ID = value; } }

        private string address;
        public string Address { get { return address; } set { address = value; Changed("Address"); } }

        private string port;
        public string Port { get { return port; } set { port = value; Changed("Port"); } }

        private string host;
        public string Host { get { return host; } set { host = value; Changed("Host"); } }

        private int lastUptime;
        public int LastUptime { get { return lastUptime; } set { lastUptime = value; Changed("LastUptime"); } }

        private int rebootCount;
        public int RebootCount { get { return rebootCount; } set { rebootCount = value; Changed("RebootCount"); } }

        private int restartCount;
        public int RestartCount { get { return restartCount; } set { restartCount = value; Changed("RestartCount"); } }
        
        private bool emulated;
        public bool Emulated { get { return emulated; } set { emulated = value; Changed("Emulated"); } }


        /// <summary>
        /// The friendly name of the iPIO
        /// </summary>
        public override string Name {
            get {
                // An empty ID stands for the BuCo itself, whose name is fixed and cannot be set.
                if (string.IsNullOrEmpty(ID)) { return "BuCo"; }
                // Names are stored as BuCo parameters under "I" + ID + ".name", defaulting to the
                // ID.
                return BuCo.GetParameter("I" + ID + ".name", ID);
            }
            set {
                if (string.IsNullOrEmpty(ID)) { return; }
                BuCo.SetParameter("I" + ID + ".name", value);
                Changed("Name");
            }
        }

        /// <summary>
        /// Returns Name, if exists, otherwise ID
        /// </summary>
        public string NameOrID { get { return Name ?? ID; } }

        /// <summary>
        /// List of attached hardware interfaces
        /// </summary>
        public IEnumerable<Hardware> Hardware { get { return BuCo.Hardware.Where((h) => h.IPIO_ID == ID); } }
        
        /// <summary>
        /// List of all actuators on all attached interfaces
        /// </summary>
        public IEnumerable<Actuator> Actuators { get { return Hardware.SelectMany((hw) => hw.Actuators.Select((a)=>a.Actuator)).Distinct(); } }

        /// <summary>
        /// List of all sensors on all attached interfaces
        /// </summary>
        public IEnumerable<Sensor> Sensors { get { return Hardware.SelectMany((hw) => hw.Sensors).Distinct(); } }

		/// <summary>
		/// Indicates if this instance is the BuCo itself
		/// </summary>
		public bool IsBuCo { get { return string.IsNullOrEmpty(ID); } }

        /// <summary>
        /// Gets the iPIO status
        /// </summary>
        public IPIOStatus Status {
            get {
                // Any attached hardware reporting a status other than Ok marks the whole unit as a
                // hardware error; hardware with no status is ignored.
                if (Hardware.Any(hw => hw.Status != null && hw.Status.Status != HardwareStatus.Error.Ok)) {
                    return ZalnoTo.DomainModel.IPIOStatus.HardwareError;
                }
                else {
                    return ZalnoTo.DomainModel.IPIOStatus.Ok;
                }
            }
        }
        
        private IPIOState state;

        /// <summary>
        /// Indicates the operating state of this unit.
        /// </summary>
        public IPIOState State { get { return state; } set { state = value; Changed("State"); } }

        /// <summary>
        /// With several boxes of the same type, only the first is returned.
        /// </summary>
        public Hardware OutsideSensorBox1 { get { return Hardware.FirstOrDefault((hw) => hw.Type == HardwareType.OSB1); } }
        public Hardware OutsideSensorBox2 { get { return Hardware.FirstOrDefault((hw) => hw.Type == HardwareType.OSB2); } }
        public Hardware InsideSensorBox1 { get { return Hardware.FirstOrDefault((hw) => hw.Type == HardwareType.ISB1); } }
        public Hardware InsideSensorBox2 { get { return Hardware.FirstOrDefault((hw) => hw.Type == HardwareType.ISB2); } }

        private string softwareVersion;

        /// <summary>
        /// The software version of this iPIO
        /// </summary>
        public string SoftwareVersion { get { return softwareVersion; } set { softwareVersion = value; Changed("SoftwareVersion"); } }
        



        protected override IEnumerable<IModelObject> collection { get { return BuCo.IPIOs; } }





        #region constructors

        public IPIO(BuCo buCo) {
            this.BuCo = buCo;
        }

        #endregion

        public IPIO Copy(BuCo buCo) {
            IPIO n = new IPIO(buCo);
            // Like Hardware.Copy, the copy is made by generating and reparsing the text format.
            Formats.IPIOFormat format = new ZalnoTo.Formats.IPIOFormat(true, false);
            string data = format.Generate(this);
            return format.Parse(data, n);
        }

        public override bool Equals(object obj) {
            return Equals(obj as IPIO);
        }

        public bool Equals(IPIO obj) {
            if (obj == null) { return false; }
            return this.ID == obj.ID;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            return ID + " (" + Name + ")";
        }
    }
}
