using ZalnoTo.DomainModel;
using System.Linq;

namespace BuCoClient.Views.Wizard.Interfaces
{
    /// <summary>
    /// An IPIO and the sensorboxes linked to this ipio.
    /// </summary>
    public class IPIOSensorboxes
    {
        /// <summary>
        /// The ipio.
        /// </summary>
        public IPIO IPIO { get; set; }

        /// <summary>
        /// Outdoor Sensorbox 1.
        /// </summary>
        public Hardware OSB1 { get; set; }
        /// <summary>
        /// Outdoor Sensorbox 2.
        /// </summary>
        public Hardware OSB2 { get; set; }
        /// <summary>
        /// Indoor Sensorbox 1.
        /// </summary>
        public Hardware ISB1 { get; set; }
        /// <summary>
        /// Indoor Sensorbox 2.
        /// </summary>
        public Hardware ISB2 { get; set; }

        /// <summary>
        /// Reads as an empty string when OSB1 is not detected, so bindings never see null; the
        /// setter then does nothing.
        /// </summary>
        public string OSB1Name
        {
            get { return OSB1 == null ? "" : OSB1.Name; }
            set
            {
                var hw = OSB1;
                // A missing box, or a value equal to the current name, returns before the
                // duplicate check, so setting a name to itself never throws.
                if (hw == null || hw.Name == value)
                    return;

                // The check covers every hardware item of the same BuCo, not only sensorboxes, and
                // skips the box itself; a duplicate name throws and leaves the current name
                // unchanged.
                if (hw.BuCo.Hardware.Any(h => h.Name == value && h != hw))
                    throw new System.Exception("Sensorbox with this ID already exists.");

                hw.Name = value;
            }
        }
        public string OSB2Name
        {
            get { return OSB2 == null ? "" : OSB2.Name; }
            set
            {
                var hw = OSB2;
                if (hw == null || hw.Name == value)
                    return;

                // Same rule as OSB1Name: names must be unique across the BuCo's hardware,
                // excluding this box.
                if (hw.BuCo.Hardware.Any(h => h.Name == value && h != hw))
                    throw new System.Exception("Sensorbox with this ID already exists.");

                hw.Name = value;
            }
        }
        public string ISB1Name
        {
            get { return ISB1 == null ? "" : ISB1.Name; }
            set
            {
                var hw = ISB1;
                if (hw == null || hw.Name == value)
                    return;

                // Same rule as OSB1Name: names must be unique across the BuCo's hardware,
                // excluding this box.
                if (hw.BuCo.Hardware.Any(h => h.Name == value && h != hw))
                    throw new System.Exception("Sensorbox with this ID already exists.");

                hw.Name = value;
            }
        }
        public string ISB2Name
        {
            get { return ISB2 == null ? "" : ISB2.Name; }
            set
            {
                var hw = ISB2;
                if (hw == null || hw.Name == value)
                    return;

                // Same rule as OSB1Name: names must be unique across the BuCo's hardware,
                // excluding this box.
                if (hw.BuCo.Hardware.Any(h => h.Name == value && h != hw))
                    throw new System.Exception("Sensorbox with this ID already exists.");

                hw.Name = value;
            }
        }

        /// <summary>
        /// Indicator if OSB1 is to be used.
        /// </summary>
        public bool Outside1Enabled
        {
            // An undetected box always reads as not used, so a checkbox for a missing box stays
            // off.
            get { return OSB1 != null && OSB1.Use; }
            set
            {
                // With no box, the value is dropped and the getter still returns false, so the
                // setting never sticks.
                if (OSB1 != null)
                    OSB1.Use = value;
            }
        }
        /// <summary>
        /// Indicator if OSB2 is to be used.
        /// </summary>
        public bool Outside2Enabled
        {
            get { return OSB2 != null && OSB2.Use; }
            set
            {
                if (OSB2 != null)
                    OSB2.Use = value;
            }
        }
        /// <summary>
        /// Indicator if ISB1 is to be used.
        /// </summary>
        public bool Inside1Enabled
        {
            get { return ISB1 != null && ISB1.Use; }
            set
            {
                if (ISB1 != null)
                    ISB1.Use = value;
            }
        }
        /// <summary>
        /// Indicator if ISB2 is to be used.
        /// </summary>
        public bool Inside2Enabled
        {
            get { return ISB2 != null && ISB2.Use; }
            set
            {
                if (ISB2 != null)
                    ISB2.Use = value;
            }
        }

        /// <summary>
        /// Indicator if OSB1 is detected.
        /// </summary>
        public bool Outside1Detected
        {
            // Detected only means a hardware item is assigned; it says nothing about whether the
            // box is used.
            get { return OSB1 != null; }
        }
        /// <summary>
        /// Indicator if OSB2 is detected.
        /// </summary>
        public bool Outside2Detected
        {
            get { return OSB2 != null; }
        }
        /// <summary>
        /// Indicator if ISB1 is detected.
        /// </summary>
        public bool Inside1Detected
        {
            get { return ISB1 != null; }
        }
        /// <summary>
        /// Indicator if ISB2 is detected.
        /// </summary>
        public bool Inside2Detected
        {
            get { return ISB2 != null; }
        }

        /// <summary>
        /// Indicator if the ipio has no outdoor sensor assigned (to outdoor 1).
        /// </summary>
        public bool Outside1NotConfigured { get; set; }
        /// <summary>
        /// Indicator if the ipio has no outdoor sensor assigned (to outdoor 2).
        /// </summary>
        public bool Outside2NotConfigured { get; set; }

        /// <summary>
        /// Indicator if the ipio has no indoor sensor assigned (to indoor 1).
        /// </summary>
        public bool Inside1NotConfigured { get; set; }
        /// <summary>
        /// Indicator if the ipio has no indoor sensor assigned (to indoor 2).
        /// </summary>
        public bool Inside2NotConfigured { get; set; }
    }
}
