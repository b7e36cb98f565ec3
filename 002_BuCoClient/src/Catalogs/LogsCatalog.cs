/*
 * Registers, under the catalog name Main.Logs, one display text per log event code, each with an
 * ordered list of the named values that fill its placeholders. The codes cover function
 * activation, motor and zone commands and their failures, sensor status changes, configuration
 * commits, firmware upgrades, connection events, and BuCo inputs and outputs. Entries without a
 * parameter list contain no placeholders. Show makes the logs view visible.
 */
using System.Linq;
using System.Windows.Controls;
using BuCoClient.Controls;
using BuCoClient.Views.Interfaces;
using I18n;
using Unity;

namespace BuCoClient.Catalogs
{
    public class LogsCatalog : TextCatalog
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the LogsCatalog class. 
        /// </summary>
        public LogsCatalog() : 
                base("Main.Logs")
        {
            // {0} is function_name, {1} is actuator_name and {2} is group_name, in the order
            // listed in the third argument. Keep the text and the list in step when editing
            // either.
            this.AddProperty(new TextProperty("CMD_ACTIVATE_GROUP", "Function {0} activated on motor {1}, zone {2}.", "#function_name #actuator_name #group_name"));
            this.AddProperty(new TextProperty("CMD_ACTIVATE_ACTUATOR", "Function {0} activated on motor {1}.", "#function_name #actuator_name"));
            this.AddProperty(new TextProperty("CMD_OVERRIDE", "Function {0} overridden by other function on motor {1}.", "#function_name #actuator_name"));
            this.AddProperty(new TextProperty("CMD_EXPIRED", "Function {0} expired on motor {1}.", "#function_name #actuator_name"));
            // The position and angle values fill {1} and {2}. Motor M1 with position 50 and angle
            // 30 reads "Motor M1 sent to position 50 and angle 30."
            this.AddProperty(new TextProperty("ACT_FUNC", "Motor {0} sent to position {1} and angle {2}.", "#actuator_name #position #angle"));
            // The retry variant adds a fourth value, retry, as {3}.
            this.AddProperty(new TextProperty("ACT_FUNC_RETRY", "Motor {0} sent to position {1} and angle {2}, retry {3}.", "#actuator_name #position #angle #retry"));
            // The zone variants use group_name in {0} in place of the motor name.
            this.AddProperty(new TextProperty("ACT_FUNC_GROUP", "Zone {0} sent to position {1} and angle {2}.", "#group_name #position #angle"));
            this.AddProperty(new TextProperty("ACT_FUNC_GROUP_FAIL", "Failed to send command to zone {0}.", "#group_name"));
            this.AddProperty(new TextProperty("ACT_FUNC_FAIL_ABORT", "Failed to send command to motor {0}, aborted!", "#actuator_name"));
            this.AddProperty(new TextProperty("ACT_FUNC_FAIL", "Failed to send command to motor {0}.", "#actuator_name"));
            // FUNC_ALARM_ACTIVE, FUNC_REMOTE_ACTIVE and FUNC_ACTIVE_ACTUATOR share one text, so
            // these events read the same in the log.
            this.AddProperty(new TextProperty("FUNC_ALARM_ACTIVE", "Function {0} active on motor {1}.", "#function_name #actuator_name"));
            this.AddProperty(new TextProperty("FUNC_REMOTE_ACTIVE", "Function {0} active on motor {1}.", "#function_name #actuator_name"));
            this.AddProperty(new TextProperty("FUNC_ACTIVE_GROUP", "Function {0} active on motor {1}, group {2}.", "#function_name #actuator_name #group_name"));
            this.AddProperty(new TextProperty("FUNC_ACTIVE_ACTUATOR", "Function {0} active on motor {1}.", "#function_name #actuator_name"));
            this.AddProperty(new TextProperty("FUNC_INACTIVE", "Function {0} no longer active on motor {1}.", "#function_name #actuator_name"));
            // The FUNCGROUP entries name a zone instead of a motor, so group_name fills {1}.
            this.AddProperty(new TextProperty("FUNCGROUP_ACTIVE", "Function {0} active on zone {1}.", "#function_name #group_name"));
            this.AddProperty(new TextProperty("FUNCGROUP_INACTIVE", "Function {0} no longer active on zone {1}.", "#function_name #group_name"));
            this.AddProperty(new TextProperty("FUNCGROUP_REMOTE_ACTIVE", "Function {0} active on zone {1}.", "#function_name #group_name"));
            // Here actuator_name fills the word before "zone", so the line reads like "on M1 zone
            // Z2" without the word "motor".
            this.AddProperty(new TextProperty("CMD_BLOCK_REMOVED_GROUP", "Function {0} no longer active on {1} zone {2}.", "#function_name #actuator_name #group_name"));
            this.AddProperty(new TextProperty("CMD_BLOCK_REMOVED_ACTUATOR", "Function {0} no longer active on motor {1}.", "#function_name #actuator_name"));
            // Both status-change codes share one text. The old status is {1} and the new one is
            // {2}.
            this.AddProperty(new TextProperty("SENSOR_STATUS_CHANGE", "The sensor {0} changed status from {1} to {2}.", "#sensor_name #sensor_status_from #sensor_status_to"));
            this.AddProperty(new TextProperty("SENSOR_STATUS_CHANGE_TO_OK", "The sensor {0} changed status from {1} to {2}.", "#sensor_name #sensor_status_from #sensor_status_to"));
            // The same wording appears for SensorError_BusError in the anomaly catalog, but here
            // the value is named sensorbox_name.
            this.AddProperty(new TextProperty("SENSORBOX_READERROR", "Sensorbox read errors on {0}", "#sensorbox_name"));
            // The ipio_name value also fills the heartbeat and firmware entries further down.
            this.AddProperty(new TextProperty("INIT_IPIO", "IPIO {0} started.", "#ipio_name"));
            this.AddProperty(new TextProperty("INIT_BUCO", "BuCo started."));
            this.AddProperty(new TextProperty("NEW_LOG", "New log session started."));
            // CONFIG and CONFIG_SCRIPT report outcomes, while CONFIG_COMMIT and CONFIG_COMMIT_DONE
            // report the commit itself; none of them takes a value.
            this.AddProperty(new TextProperty("CONFIG", "Configuration committed successfully."));
            this.AddProperty(new TextProperty("CONFIG_ERROR", "Configuration was rejected from the BuCo."));
            this.AddProperty(new TextProperty("CONFIG_SCRIPT", "Configuration Script committed successfully."));
            this.AddProperty(new TextProperty("CONFIG_SCRIPT_ERROR", "Configuration Script was rejected from the BuCo."));
            this.AddProperty(new TextProperty("CONFIG_COMMIT", "Committing Configuration to the BuCo."));
            this.AddProperty(new TextProperty("CONFIG_COMMIT_DONE", "A new Configuration has been committed to the BuCo."));
            // These two firmware entries take no value, so they do not name the SubCo concerned.
            this.AddProperty(new TextProperty("FW_UPGRADE_BLOCKED", "Upgrade of the Sub-Controller is blocked due to the current upgrading policy (no downgrade or upgrades not allowed)."));
            this.AddProperty(new TextProperty("FW_UPGRADE_ABORTED", "Something went wrong during upgrade, will retry later."));
            this.AddProperty(new TextProperty("CLIENT_DISCONNECTED", "PC Client disconnected from BuCo."));
            this.AddProperty(new TextProperty("CLIENT_CONNECTED", "PC Client connected to BuCo."));
            // The BuCo input and output events come in active and inactive pairs and take no
            // values.
            this.AddProperty(new TextProperty("KEY_IN_ACTIVE", "Key input on the BuCo has been activated."));
            this.AddProperty(new TextProperty("KEY_IN_INACTIVE", "Key input on the BuCo is no longer active."));
            this.AddProperty(new TextProperty("ALARM_IN_ACTIVE", "Fire Alarm Input on the BuCo has been activated."));
            this.AddProperty(new TextProperty("ALARM_IN_INACTIVE", "Fire Alarm Input on the BuCo is no longer active."));
            this.AddProperty(new TextProperty("ERROR_OUT_ERROR", "Error Output on the BuCo has been released to indicate an error."));
            this.AddProperty(new TextProperty("ERROR_OUT_NOERROR", "Error Output on the BuCo has been closed to indicate that everything is fine."));
            // FIRE and KEYLOCK report which motor a fixed function moved, with the motor name as
            // {0}.
            this.AddProperty(new TextProperty("FIRE", "Fire function has been activated on motor {0}.", "#actuator_name"));
            this.AddProperty(new TextProperty("KEYLOCK", "Building Key Lock function has been activated on motor {0}.", "#actuator_name"));
            // This registers the major error entry under its own key.
            this.AddProperty(new TextProperty("MAJOR_ERROR", "Major Error function has been activated on motor {0}.", "#actuator_name"));
            // The heartbeat pair marks the loss and the return of one SubCo connection, both named
            // through ipio_name.
            this.AddProperty(new TextProperty("HEARTBEAT_ERROR", "Connection to SubCo {0} lost.", "#ipio_name"));
            this.AddProperty(new TextProperty("HEARTBEAT_RESET", "Connection to SubCo {0} re-established.", "#ipio_name"));
            this.AddProperty(new TextProperty("ACT_BLOCKED", "Motor {0} is blocked and can not move.", "#actuator_name"));
            // Two values here: the blocked motor is {0} and the zone causing the block is {1}.
            this.AddProperty(new TextProperty("ACT_BLOCKED_GROUP", "Motor {0} is blocked and can not move because of a zone block on zone {1}.", "#actuator_name #group_name"));
            // The plural REMOTES keys toggle local control as a whole and take no value. The
            // singular REMOTE keys name one remote through remote_name.
            this.AddProperty(new TextProperty("PARAMETER_REMOTES_DISABLE", "Local Control has been disabled."));
            this.AddProperty(new TextProperty("PARAMETER_REMOTES_ENABLE", "Local Control has been enabled."));
            this.AddProperty(new TextProperty("PARAMETER_REMOTE_DISABLE", "Remote {0} has been disabled.", "#remote_name"));
            this.AddProperty(new TextProperty("PARAMETER_REMOTE_ENABLE", "Remote {0} has been enabled.", "#remote_name"));
            // The firmware entries follow the upgrade from start through each package to the
            // reboot, all naming the SubCo in {0}.
            this.AddProperty(new TextProperty("FW_UPGRADE_START", "Firmware upgrade started on SubCo {0}.", "#ipio_name"));
            this.AddProperty(new TextProperty("FW_UPGRADE_DONE", "Firmware upgrade - upgrade of package done on SubCo {0}.", "#ipio_name"));
            this.AddProperty(new TextProperty("FW_UPGRADE_PACKAGE", "Firmware upgrade - upgrading package on SubCo {0}.", "#ipio_name"));
            this.AddProperty(new TextProperty("IPIO_REBOOT_FIRMWARE_PACKAGE", "Firmware upgrade finished on SubCo {0}. SubCo will now reboot.", "#ipio_name"));
            // A plain system event with no values.
            this.AddProperty(new TextProperty("SCHEDULE_REBOOT", "System is performing a scheduled reboot."));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // Showing this catalog opens the logs view, which is a window of its own.
            App.Container.Resolve<ILogsView>().Visible = true;
        }

        #endregion
    }
}
