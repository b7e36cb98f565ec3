/*
 * Turns system anomalies into readable messages for display. The constructor registers one text
 * per anomaly kind under the catalog name Main.Anomaly, keyed as the anomaly type and subtype
 * joined by an underscore. Convert, used as a WPF value converter, rebuilds that key from a
 * SystemAnomaly, fills the text's placeholders from the anomaly's component and parameter, and
 * returns the finished string. Show makes the main view visible. The keys written in the
 * constructor and the key Convert builds must stay in step, because a mismatch makes Convert fall
 * back to returning the bare anomaly type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using BuCoClient.Views.Interfaces;
using I18n;
using ZalnoTo.DomainModel;
using Unity;

namespace BuCoClient.Catalogs
{
    using System.Windows.Data;

    /// <summary>
    /// Each text is stored with an ordered list of field names, and Convert maps them to
    /// placeholders {0}, {1} and so on. The order in the third constructor argument therefore
    /// decides which value lands in which placeholder.
    /// </summary>
    public class AnomalyCatalog : TextCatalog, IValueConverter
    {
        
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the AnomalyCatalog class. 
        /// </summary>
        public AnomalyCatalog() : 
                base("Main.Anomaly")
        {
            // The key ActuatorError_ActuatorError is what Convert builds for Type ActuatorError
            // with SubType ActuatorError. The name entry makes Convert put the component's Name
            // into {0}, or an empty string when the anomaly has no component.
            this.AddProperty(new TextProperty("ActuatorError_ActuatorError", "An unknown error on Motor {0}.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_IPIOUnknown", "Motor {0} is connected to an Unknown SubCo.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_IPIONoResult", "Error on Motor {0}, no result from SubCo.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorOverheated", "Motor {0} is overheated.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorObstacle", "Actuator {0} has been blocked.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorNoResult", "No response from Motor {0}.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorLocked", "Motor {0} is Locked.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorLockError", "Lock error on Motor {0}.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorNotConfigured", "Motor {0} is connected but not configured.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorDisabled", "The Motor {0} has been disabled.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorUnknown", "Unknown Motor {0}.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorOvercurrent", "Motor {0} has been stopped due to over current.", "#name"));
            this.AddProperty(new TextProperty("ActuatorError_ActuatorEncoderError", "Encoder error on Motor {0}.", "#name"));


            // Sensor entries follow the same Type_SubType scheme. For example, SubType Shorted on
            // a component named S3 gives "Sensor S3 is shorted."
            this.AddProperty(new TextProperty("SensorError_Error", "Could not read Sensor {0}.", "#name"));
            this.AddProperty(new TextProperty("SensorError_SensorUnknown", "Unknown Sensor {0}.", "#name"));
            this.AddProperty(new TextProperty("SensorError_IPIOUnknown", "Sensor {0} is connected to an unknown SubCo.", "#name"));
            this.AddProperty(new TextProperty("SensorError_IPIONoResult", "Error on Sensor {0}, no result from SubCo.", "#name"));
            this.AddProperty(new TextProperty("SensorError_Shorted", "Sensor {0} is shorted.", "#name"));
            this.AddProperty(new TextProperty("SensorError_WrongConnected", "Sensor {0} is connected but not configured.", "#name"));
            this.AddProperty(new TextProperty("SensorError_NotConnected", "Sensor {0} is not connected.", "#name"));
            this.AddProperty(new TextProperty("SensorError_BusError", "Sensorbox read errors on {0}", "#name"));

            this.AddProperty(new TextProperty("HardwareError_Error", "Could not communicate with Hardware {0}.", "#name"));
            this.AddProperty(new TextProperty("HardwareError_Unknown", "Unknown error on Hardware {0}.", "#name"));
            this.AddProperty(new TextProperty("HardwareError_IPIOUnknown", "Hardware {0} is connected to an unknown SubCo.", "#name"));
            this.AddProperty(new TextProperty("HardwareError_IPIONoResult", "Error on Hardware {0}, no result from SubCo.", "#name"));
            this.AddProperty(new TextProperty("HardwareError_BuzyTime", "Hardware {0}, has not responded for some time.", "#name"));
            this.AddProperty(new TextProperty("HardwareError_BuzyTimeLong", "Hardware {0} does not respond.", "#name"));

            // SubCo entries take the SubCo component's name in {0}. Init, FirmwareUpgrade and
            // Rebooting describe transitional states rather than failures.
            this.AddProperty(new TextProperty("IPIOError_Restarted", "SubCo {0} has restarted.", "#name"));
            this.AddProperty(new TextProperty("IPIOError_Timeout", "SubCo {0} has timed out.", "#name"));
            this.AddProperty(new TextProperty("IPIOError_HardwareError", "Detected an hardware error on SubCo {0}.", "#name"));
            this.AddProperty(new TextProperty("IPIOError_Unknown", "No response from SubCo {0}.", "#name"));
            this.AddProperty(new TextProperty("IPIOError_Init", "SubCo {0} is starting up", "#name"));
            this.AddProperty(new TextProperty("IPIOError_FirmwareUpgrade", "SubCo {0} is upgrading its firmware", "#name"));
            this.AddProperty(new TextProperty("IPIOError_Rebooting", "SubCo {0} is rebooting", "#name"));
            this.AddProperty(new TextProperty("IPIOError_NoHardware", "SubCo {0} is not used.", "#name"));

            // These two entries list name, but their texts contain no {0}. string.Format ignores
            // the extra argument, so the computed name does not appear in the message.
            this.AddProperty(new TextProperty("BuCoError_Restarted", "BuCo has restarted.", "#name"));
            this.AddProperty(new TextProperty("BuCoError_Timeout", "BuCo has timed out.", "#name"));
            // With no parameter list, Convert builds an empty argument array and returns the text
            // unchanged.
            this.AddProperty(new TextProperty("BuCoError_Unknown", "Errors detected on the BuCo's hardware interfaces."));

            // The Configuration and State entries likewise take no values, so their messages are
            // fixed.
            this.AddProperty(new TextProperty("Configuration_UnassignedActuators", "There are unassigned motors in the current configuration."));
            this.AddProperty(new TextProperty("Configuration_UnassignedSensors", "There are unused sensors in the current configuration."));
            this.AddProperty(new TextProperty("Configuration_DisabledFunctions", "There are disabled functions in the current configuration."));

            this.AddProperty(new TextProperty("State_MajorAlarm", "The Fire Alarm input on the BuCo indicates alarm."));
            this.AddProperty(new TextProperty("State_KeyLock", "The Key input on the BuCo is active."));

            // Service texts use param, so {0} is the anomaly's Parameter string rather than a
            // component name. It is empty when Parameter is null.
            this.AddProperty(new TextProperty("Service_InvalidKey", "The Service {0} has an invalid key and is disabled.", "#param"));
            this.AddProperty(new TextProperty("Service_Expired", "The Service {0} has expired and is disabled.", "#param"));
            this.AddProperty(new TextProperty("Service_ExpireSoon", "The Service {0} will expire soon.", "#param"));
            // With two parameters, {0} is the component name and {1} is the Parameter. A component
            // named Z1 with Parameter S4 reads "Major Error on Security Zone Z1 activated by error
            // on Sensor S4."
            this.AddProperty(new TextProperty("Function_MajorErrorSensor", "Major Error on Security Zone {0} activated by error on Sensor {1}.", "#name #param"));

            // The three Time entries differ only in their unit. Convert does not choose among
            // them, so the anomaly's SubType decides which one applies. {0} is the Parameter text
            // as given: Parameter "15" with SubType DiffMinutes gives "...differs from this
            // computer by 15 minutes."
            this.AddProperty(new TextProperty("Time_DiffMinutes", "The time set on the BuCo differs from this computer by {0} minutes.", "#param"));
            this.AddProperty(new TextProperty("Time_DiffHours", "The time set on the BuCo differs from this computer by {0} hours.", "#param"));
            this.AddProperty(new TextProperty("Time_DiffDays", "The time set on the BuCo differs from this computer by {0} days.", "#param"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // Showing this catalog opens the main view, which is a window of its own.
            App.Container.Resolve<IMainView>().Visible = true;
        }

        /// <summary>
        /// Builds the key from Type and SubType, looks it up, and formats the text with values
        /// chosen by the property's parameter names. It returns null for anything that is not a
        /// SystemAnomaly, and returns the Type itself when no text matches.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast yields null both for null and for any other type, so a binding to the
            // wrong source shows nothing instead of throwing.
            SystemAnomaly anomaly = value as SystemAnomaly;
            if (anomaly == null)
            {
                return null;
            }
            string key;
            TextProperty property = null;
            // No key registered in the constructor lacks an underscore. With the entries added
            // here, an anomaly with an empty or null SubType therefore finds no text and reaches
            // the fallback below.
            if (string.IsNullOrEmpty(anomaly.SubType))
            {
                key = anomaly.Type.ToString();
            }
            else
            {
                // For example, Type SensorError with SubType Shorted gives SensorError_Shorted.
                key = String.Format("{0}_{1}", anomaly.Type.ToString(), anomaly.SubType);
            }
            // The existence check comes first so the indexer is only read for a registered key;
            // property stays null otherwise.
            if (ContainsProperty(key))
            {
                property = this[key];
            }
            if (property == null)
            {
                // The fallback returns the Type value itself, not a string, and the binding then
                // shows it through its ToString.
                return anomaly.Type;
            }
            // There is one argument slot per declared parameter, in declared order.
            // Function_MajorErrorSensor gets two slots and BuCoError_Unknown gets none.
            string[] p = new string[property.FormatParameters.Count];
            for (int i = 0; i < property.FormatParameters.Count;i++)
            {
                string actKey = property.FormatParameters[i];
                if (actKey == "name")
                {
                    p[i] = anomaly.Component != null ? anomaly.Component.Name : "";
                }
                else if (actKey == "id")
                {
                    // No text registered here declares id, but a text that does would receive the
                    // component's ID, or an empty string when there is no component.
                    p[i] = anomaly.Component != null ? anomaly.Component.ID : "";
                }
                else if (actKey == "param")
                {
                    // The null-coalescing keeps every slot a non-null string.
                    p[i] = anomaly.Parameter ?? "";
                }
                else
                {
                    // Unrecognised parameter names become empty strings, so each declared name
                    // still occupies its position.
                    p[i] = "";
                }
            }
            // The string array is passed as the params argument array. A text whose highest
            // placeholder index is not below its parameter count makes string.Format throw
            // FormatException, so each text and its parameter list must agree.
            return string.Format(property.Text, p);
        }

        /// <summary>
        /// Conversion is one way. A binding that tries to write a message back gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
