using System.Linq;

namespace ZalnoTo
{
    /// <summary>
    /// Each member's numeric value is the message code on the wire, so a value must never be
    /// renumbered or reused. Gaps in the numbering are codes this client does not name.
    /// </summary>
    public enum RequestPacketType
    {
        /// <summary>
        /// Code zero is an error reply, so a default-initialized field of this type reads as an
        /// error rather than as no message.
        /// </summary>
        msg_error = 0, /* error messages */
        msg_nop = 1, /* empty ping if could not send something useful */
        msg_presence = 6, /* keep alive two way mesage */
        msg_ipio_register = 20, /* i/o system is there */
        msg_ipio_info = 22, /* i/o system information */
        msg_hardware_status = 24, /* operational status of hardware and ip-io's */
        msg_sensor_value = 25, /* single sensor value */
        msg_set_sensor_value = 26, /* set single sensor value */
        msg_actuator_status = 27, /* position + status of single actuator */
        msg_all_sensor_values = 28, /* get all sensor values in one message */
        msg_wink_actuator = 30, /* wink specified actuator */
        msg_wink_ipio = 31, /* wink specified ipio unit */
        msg_activatefunc_one = 35, /* activate single input-function (to client) */
        /// <summary>
        /// Messages marked "to client" flow from the controller and those marked "from client" flow
        /// to it. The paired codes here and below must be kept apart by direction.
        /// </summary>
        msg_queue_activatefunc_one = 36, /* set this single activation to be done (from client) */
        msg_queue_activatefunc_type = 37, /* activate all functions of this functiontype and set this single activation */
        msg_activatestate = 38, /* return state of single function (result of activation) */
        msg_activatefunc_group = 39, /* activate single input-function for group (to client) */
        msg_queue_activatefunc_group = 40, /* set this single activation to be done (from client) */
        msg_activatestate_group = 41, /* return state of single function (result of activation) per group */
        msg_update_actuator_groups = 42, /* update actuator group membership of one actuator or whole list */
        msg_find_remote = 43, /* find the remote control responding to button activity */
        msg_find_actuator = 44, /* find the actuator responding */
        msg_remote_set_addr = 47, /* set rts remote address */
        msg_command_list = 48, /* send output command-list (to client) */
        msg_command_list_group = 49, /* send output command-list for group (to client) */
        /// <summary>
        /// This asks the controller itself to reset; it is distinct from msg_block_reset, which
        /// clears blocked devices.
        /// </summary>
        msg_command_reset = 50, /* client requested BuCo to reset */
        msg_find_actuator_single = 51, /* find a single actuator */
        msg_command_queue_list = 52, /* queue command-list (from client) */
        msg_lock = 53, /* lock device of type (facade) */
        msg_lock_group = 54, /* lock device of type (group) */
        msg_block_reset = 56, /* reset blocked device(s) */
        msg_test_cmd = 59, /* Test command */
        msg_actuator_is_blocked = 61, /* returns if an actuator can run or not */
        msg_set_remote_priority = 62, /* handle priority between remotes for actuators */
        msg_get_remote_timeout = 63, /* request timeout for remote nodes in BuCo */
        msg_set_remote_timeout = 64, /* set timeout for remote nodes in BuCo */
        msg_remote_send = 65, /* send remote command, copy of ip-io remote command */
        msg_remote_disable = 66, /* disable remote for time in seconds */
        msg_function_disable = 67, /* disable function for time in seconds */
        msg_block = 68, /* manual block until reset */
        msg_script_upload = 70, /* upload script file to buco, when done syntax check is performed */
        msg_script_download = 71, /* download script file from buco as seen by buco syntax parser */
        msg_file_upload = 72, /* upload administrative file to buco, when done syntax check is performed if possible */
        msg_file_download = 73, /* download administrative file from buco to client */
        msg_file_delete = 74, /* delete administrative file from buco */
        msg_file_info = 75, /* get administrative file info from buco */
        msg_file_rename = 76, /* rename administrative file on buco */
        /// <summary>
        /// The clear, copy and commit codes operate on three configuration stores: commissioning,
        /// tmp and running. Each copy code names its source first and its target second.
        /// </summary>
        msg_clear_commissioning_config = 80, /* clear all configuration information in commissioning_config */
        msg_clear_tmp_config = 81, /* clear all configuration information in tmp_config */
        msg_clear_running_config = 82, /* clear all configuration information in running_config */
        msg_clear_stored_data = 83, /* clear all data that has benn uploaded into /tmp */
        msg_verify_tmp_config = 85, /* tmp_config storage */
        /// <summary>
        /// Committing makes tmp the running config. Saving to nvram is a separate code,
        /// msg_config_write.
        /// </summary>
        msg_commit_tmp_config = 86, /* activate tmp_config making it running_config */
        msg_commit_commissioning_config = 87, /* activate commissioning config making it running_config */
        msg_commit_scripts = 88, /* activate scripts, what else */
        msg_config_write = 89, /* save configuration to nvram */
        msg_copy_config_running_to_tmp = 90, /* override tmp config with running config */
        msg_copy_config_running_to_commissioning = 91, /* override commissioning config with running config */
        msg_copy_config_tmp_to_running = 92, /* override running config with tmp config */
        msg_copy_config_commissioning_to_tmp = 93, /* override tmp config with commissioning config */
        msg_copy_config_commissioning_to_running = 94, /* override running config with commissioning config */
        msg_download_running_config = 95, /* download running config of any kind */
        msg_download_tmp_config = 96, /* download tmp config of any kind */
        msg_download_commissioning_config = 97, /* download commissioning config of any kind */
        msg_upload_tmp_config = 98, /* upload tmp config of any kind */
        msg_upload_running_config = 99, /* upload running config of any kind */
        /// <summary>
        /// The single-step discovery codes only arm detection for a following message; the plain
        /// codes run discovery at once.
        /// </summary>
        msg_detect_hardware_single = 100, /* trigger hardware discovering on next mesg(2) */
        msg_detect_hardware = 101, /* questions all plugged hardware what it is */
        msg_discover_single = 102, /* trigger device discovering on next mesg(4) */
        msg_discover = 103, /* questions all plugged devices what it is */
        msg_discover_actuator = 104, /* questions a specific plugged actuator what it is */
        msg_nr_emulated_devices = 105, /* set or get number of emulated devices of all */
        msg_detect_remote = 110, /* send message to wireless interface with id +0000000 */
        msg_show_remote_list = 111, /* shows remotes list */
        msg_generate_2w_key = 112, /* calculate local two-way key */
        msg_initiate_io_card = 113, /* initiate io cards in case loss of connection */
        msg_share_2w_key = 114, /* arrives encrypted on its way through the network */
        msg_update_command_list = 115, /* update existing command for actuator list */
        msg_trig_command_list = 116, /* trig command for actuator list */
        msg_remote_cgiscript = 120, /* remote request for cgi form action */
        msg_remote_cgisave = 121, /* remote change in form */
        msg_remote_user_list = 122, /* get remote user list */
        msg_remote_cgiupdate = 123, /* remote request page update */
        msg_remote_reconfigure = 124, /* remote config change */
        msg_admin_user_list = 125, /* get user list */
        msg_admin_user_add = 126, /* add user to list */
        msg_admin_user_del = 127, /* remove user from list */
        msg_get_time = 130, /* get Buco time */
        msg_set_time = 131, /* set Buco time */
        msg_set_password = 132, /* set password */
        msg_login_plain = 133, /* login with plain password */
        /// <summary>
        /// The crypt and challenge logins are each two-step exchanges. The init code must be sent
        /// before the matching password code.
        /// </summary>
        msg_login_crypt_init = 134, /* login with crypted password (init) */
        msg_login_crypt_password = 135, /* login with crypted password (password) */
        msg_logout = 136, /* logout */
        msg_login_challenge_init = 137, /* signal user login */
        msg_login_challenge_password = 138, /* send user login password */
        msg_user_access_check = 139, /* check a destination for access rights */
        msg_get_configmode = 140, /* get configuration mode; static or serial */
        msg_set_configmode = 141, /* set configuration node; static or serial */
        msg_actuator_virgin = 145, /* query status of actuator virgin flag */
        msg_set_actuator_turn_direction = 146, /* changes calibration values for given actuator */
        msg_actuator_endlimits = 147, /* changes calibration values for given actuator */
        msg_actuator_label = 148, /* changes the label for a given actuator */
        msg_actuator_ip = 149, /* changes the ipio of the given actuator */
        msg_log_read = 150, /* get txt log file of press's and releases */
        msg_sensor_log_read = 151, /* get txt log file of sensor values */
        msg_sensor_log_info = 152, /* get sensor log info */
        msg_log_event = 153, /* logs number of event */
        msg_get_rssi = 160, /* Get radio strenght RSSI */
        msg_set_hardware_actators = 161, /* set the number of actuators the Buco hardware can run */
        msg_get_buco_type = 162, /* returns which type of Buco hardware it is */
        msg_opkg_list = 180, /* print all packages available on server */
        msg_opkg_list_installed = 181, /* print all packages on buco */
        msg_opkg_install = 182, /* install package */
        msg_opkg_install_test = 183, /* test to install single package or list */
        msg_opkg_remove = 184, /* remove package */
        msg_opkg_upload = 185, /* upload package */
        msg_opkg_cmd = 186, /* cmd for opkg interface to start and stop a package */
        msg_opkg_file_dir = 187, /* read list of files in a specific directory */
        msg_opkg_file_delete = 188, /* deletes packages saved on buco */
        msg_opkg_file_download = 189, /* download backup and log files from buco */
        /// <summary>
        /// Codes 190 to 194 carry no description; 193 is not named.
        /// </summary>
        msg_get_maintanence_mode = 190,
        msg_set_maintanence_mode = 191,
        msg_firmware_info_get = 192,
        msg_firmware_install = 194,
        msg_sendmail = 200, /* Send mail  */

    }
}
