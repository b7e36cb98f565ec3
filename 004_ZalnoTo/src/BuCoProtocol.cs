using System;
using System.Collections.Generic;
using System.Linq;
using Format;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo.FormatHelpers;
using ZalnoTo.Formats;

namespace ZalnoTo
{
    /// <summary>
    /// The payloads the BuCoController and the device agree on, where the code gives no other
    /// evidence. Frames are those of BuCoSocket: request (path | payload), reply Return = the request
    /// code on success, 0 (msg_error) on failure; the reply payload may carry an error text then.
    /// "ok" = success with an empty payload. "lines" = BuCoListTokenizer lines, one record each.
    /// "rec(a,b)" = a name=value record of a RecordFormat below (values hex-escaped).
    /// A download reply carries Size = total bytes, Offset = start of the chunk (the device may send
    /// all of it at once); uploads of files and packages go in ChunkSize pieces, request Offset = the
    /// position (0 starts a new file).
    ///
    ///   1 nop, 6 presence          ("" | "")                          → ok
    ///  133 login_plain             ("" | rec(user,password))          → AdminUserFormat record (user,user_level=(int)UserLevel); refused: 0
    ///        (the wizard's "&lt;default-user&gt;"/"&lt;default-password&gt;" log in at UserLevel.Clear;
    ///        a session is per connection and the controller logs in again on every new connection)
    ///  136 logout                  ("" | "")                          → ok
    ///  162 get_buco_type           ("" | "")                          → DeviceType member name as text
    ///  140 get_configmode          ("" | "")                          → the owner text, empty = none
    ///  141 set_configmode          ("" | owner text, empty = release) → ok
    ///  95/96/97 download running/tmp/commissioning config
    ///        ("" | "")             → whole config text (BuCo.Generate / BuCoFormat)
    ///        (table name | "")     → that section's lines (ConfigDatabaseList names; ipio of running with state: IPIOFormat(false, true))
    ///        (Metadata | "")       → BuCoMetadataFormat XML or empty;  (Floorplans | "") → floorplans XML or empty
    ///  98/99 upload tmp/running    ("" | config text), (Metadata | xml), (Floorplans | xml),
    ///        ("parameter" | lines of ParameterFormat(false)): each replaces/adds the parameter with that parameter_id → ok
    ///  80/81/82 clear commissioning/tmp/running ("" | rec(floorplans=0/1)) → ok
    ///  83 clear_stored_data        (ClearDataType name | "")          → ok
    ///  86/87 commit tmp/commissioning → running ("" | rec(floorplans=0/1)) → ok; the device sets COMMIT_NR = COMMIT_NR + 1
    ///  88 commit_scripts, 89 config_write ("" | "")                   → ok
    ///  70 script_upload (name | text) → ok;   71 script_download (name | "") → text, unknown: 0
    ///  72 file_upload (name | bytes, Offset) → ok;  73 file_download (name | "") → bytes, unknown: 0
    ///  74 file_delete (name | "") → ok;  75 file_info (name | "") → FileInfoFormat record (file=,error=1 when missing)
    ///  76 file_rename (old name | new name as text) → ok
    ///  130 get_time  ("" | "") → rec(utc,local,timezone,location) (unix seconds; local = the wall clock of the zone)
    ///  131 set_time  ("" | rec(time=unix utc,timezone)) → ok
    ///  125 admin_user_list ("" | "") → lines of AdminUserFormat
    ///  126 admin_user_add (user | rec(user,password,user_level)) → ok;  127 admin_user_del (user | "") → ok
    ///  132 set_password (user | rec(user,password)) → ok
    ///  68 block  ("" | "") → lines of BlockFormat (the block list)
    ///            (source id | BlockFormat record) → ok (block_id = owner; BlockType.System blocks: ID = BuCoSystemFunction name)
    ///  56 block_reset (source id or "" | rec(block_id,priority,single)) → ok; removes the blocks whose
    ///            Source = path (unless ""), ID = block_id (if given) and Priority = priority (if given);
    ///            single=0 also removes every priority above it
    ///  30 wink_actuator (actuator id | "") → ok
    ///  101 detect_hardware ("" | "") → ok;  103 discover (hardware id | "") → decimal count of devices found
    ///            (the actuators of an SDN adapter, the sensors of a sensor box)
    ///  104 discover_actuator (actuator id | "") → ok;  110 detect_remote ("" | "") → ok
    ///  51 find_actuator_single (actuator id | rec(update=0/1)) → decimal DetectHardwareResult
    ///  43 find_remote (remote id | "") → RemoteFormat(false) record, unknown: 0
    ///  111 show_remote_list ("" | "") → lines of RemoteEventFormat
    ///  65 remote_send (remote id | rec(remote_id,hardware_id,last_button_code,last_event,position,angle)) → ok
    ///  64 set_remote_timeout (remote id or "" for all | rec(timeout)) → ok
    ///  66 remote_disable (remote id or "" for all | rec(time=0)) → ok   (ResetLocalToAutomatic)
    ///  124 remote_reconfigure (remote id | RemoteFormat(false) record) → ok
    ///  112 generate_2w_key ("" | "") → key text;  114 share_2w_key ("" | rec(mode=0/1)) → message text
    ///  20 ipio_register (ipio id | rec(remove=1)) → ok   (RemoveIPIO)
    ///  24 hardware_status ("" | "") → lines of HardwareStatusFormat
    ///  27 actuator_status (ActuatorsAll or actuator id | rec(uncached=0/1)) → lines / one ActuatorStateFormat record, unknown id: 0
    ///  28 all_sensor_values ("" | "") → lines of SensorValueFormat
    ///  26 set_sensor_value (sensor id | rec(sensor_id,value)) → ok
    ///  48 command_list ("" | "") → lines of CommandStateFormat
    ///  42 update_actuator_groups (actuator id | lines of rec(group_id,actuator_id)) → ok
    ///  145 actuator_virgin (actuator id | rec(virgin=1)) → ok
    ///  146 set_actuator_turn_direction (actuator id | rec(direction=0/1)) → ok
    ///  147 actuator_endlimits (actuator id | rec(down_limit,jog) or rec(delete=1)) → ok
    ///  148 actuator_label (actuator id | rec(actuator_name)) → the name as stored (text), or empty
    ///  149 actuator_ip (actuator id | rec(ip_positions="p;p;p")) → ok
    ///  150 log_read ("" | rec(from,to) unix, to 0 = now; request Offset = cookie)
    ///            → LogLine text lines joined by LogLineSeparator after the cookie; reply Offset = new cookie (unchanged when none)
    ///  151 sensor_log_read (sensor id | rec(from_time,to_time,step)) → SensorLogFormat record
    ///  152 sensor_log_info ("" | "") → lines of SensorLogStatusFormat
    ///  190 get_maintanence_mode ("" | "") → rec(mode,exit_action,message)
    ///  191 set_maintanence_mode ("" | rec(mode=0/1,exit_action=(int)BuCoMaintenanceExitAction,message)) → ok
    ///  181 opkg_list_installed ("" | "") → lines of PackageInfoFormat(false)
    ///  182 opkg_install / 183 opkg_install_test (file name | "") → ok
    ///  185 opkg_upload (file name | bytes, Offset) → ok   (also FirmwareImageUpload)
    ///  187 opkg_file_dir ("" or DumpDirectory | "") → lines of FileInfoFormat (file=…,size,mtime)
    ///  188 opkg_file_delete (file name | "") → ok;  189 opkg_file_download (file name | "") → bytes, unknown: 0
    ///            (PackagesInfo → PackageBundleFormat XML)
    ///  192 firmware_info_get ("" | "") → firmware description XML
    ///            &lt;firmware type=""&gt;&lt;version major minor release build qualificationlevel/&gt;&lt;platforms&gt;&lt;platform name/&gt;&lt;/platforms&gt;&lt;/firmware&gt;
    ///            (type: FirmwareType, that of the firmware.desc the client installs with its updates)
    ///  194 firmware_install ("" | "") → ok
    ///  anything else → 0
    /// </summary>
    public static class BuCoProtocol
    {
        public const int OldestProtocolVersion = 8;
        public const int CurrentProtocolVersion = 9;
        public const int NewestProtocolVersion = 9;

        public const int ChunkSize = 32768;

        public const string ConfigWhole = "";
        public const string Metadata = "metadata";
        public const string Floorplans = "floorplans";
        public const string ActuatorsAll = "all";
        public const string DumpDirectory = "coredumps";
        public const string PackagesInfo = "packages.info";
        public const string ConfigScriptName = "ConfigScript";
        public const string CommitNumberParameter = "COMMIT_NR";
        public const string LogLineSeparator = "\n";
        public const string FirmwareType = "AnimeoIP";

        public static RecordFormat Login { get { return new RecordFormat("user", "password"); } }
        public static AdminUserFormat LoginReply { get { return new AdminUserFormat(); } }
        public static RecordFormat ClearOrCommit { get { return new RecordFormat("floorplans"); } }
        public static RecordFormat Time { get { return new RecordFormat("utc", "local", "timezone", "location"); } }
        public static RecordFormat SetTime { get { return new RecordFormat("time", "timezone"); } }
        public static RecordFormat AddUser { get { return new RecordFormat("user", "password", "user_level"); } }
        public static RecordFormat SetPassword { get { return new RecordFormat("user", "password"); } }
        public static RecordFormat BlockReset { get { return new RecordFormat("block_id", "priority", "single"); } }
        public static RecordFormat FindActuator { get { return new RecordFormat("update"); } }
        public static RecordFormat RemoteSend { get { return new RecordFormat("remote_id", "hardware_id", "last_button_code", "last_event", "position", "angle"); } }
        public static RecordFormat RemoteTimeout { get { return new RecordFormat("timeout"); } }
        public static RecordFormat RemoteDisable { get { return new RecordFormat("time"); } }
        public static RecordFormat KeyTransfer { get { return new RecordFormat("mode"); } }
        public static RecordFormat RemoveIPIO { get { return new RecordFormat("remove"); } }
        public static RecordFormat ActuatorStatus { get { return new RecordFormat("uncached"); } }
        public static RecordFormat SensorValue { get { return new RecordFormat("sensor_id", "value"); } }
        public static RecordFormat ActuatorGroup { get { return new RecordFormat("group_id", "actuator_id"); } }
        public static RecordFormat ActuatorVirgin { get { return new RecordFormat("virgin"); } }
        public static RecordFormat TurnDirection { get { return new RecordFormat("direction"); } }
        public static RecordFormat EndLimits { get { return new RecordFormat("down_limit", "jog", "delete"); } }
        public static RecordFormat NodeLabel { get { return new RecordFormat("actuator_name"); } }
        public static RecordFormat IpPositions { get { return new RecordFormat("ip_positions"); } }
        public static ListTokenizer IpPositionList { get { return new ListTokenizer(";"); } }
        public static RecordFormat LogRead { get { return new RecordFormat("from", "to"); } }
        public static RecordFormat SensorLogRead { get { return new RecordFormat("from_time", "to_time", "step"); } }
        public static RecordFormat Maintenance { get { return new RecordFormat("mode", "exit_action", "message"); } }

        /// <summary>
        /// Joins records into list lines; no records give "".
        /// </summary>
        public static string ToLines(IEnumerable<string> records)
        {
            return new BuCoListTokenizer().UnTokenize(records);
        }

        /// <summary>
        /// The records of a list text.
        /// </summary>
        public static IEnumerable<string> FromLines(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return Enumerable.Empty<string>();
            return new BuCoListTokenizer().Tokenize(text).ToList();
        }

        /// <summary>
        /// A name=value record of plain values, hex-escaped like the device's other records. A null
        /// value is left out; a field that is absent reads as missing from the dictionary.
        /// </summary>
        public class RecordFormat : Format<Dictionary<string, string>>
        {
            public RecordFormat(params string[] names)
                : base(new NameValueTokenizer(), new HexEscapeValueConverter())
            {
                foreach (var name in names)
                {
                    Parameters.Add(new DelegateParameter<Dictionary<string, string>>(name,
                        (DelegateParameter<Dictionary<string, string>> p, ref Dictionary<string, string> obj, string data) => { obj[p.Name] = data; },
                        (p, obj) => { string v; return obj.TryGetValue(p.Name, out v) ? v : null; }) { Required = false, Default = null });
                }
            }

            public override void Parsing(Dictionary<string, string> parameters, ref Dictionary<string, string> obj)
            {
                if (obj == null)
                    obj = new Dictionary<string, string>();
            }

            public Dictionary<string, string> Parse(string data)
            {
                return base.Parse(data ?? "", null);
            }

            public string Generate(params object[] nameValues)
            {
                var values = new Dictionary<string, string>();
                for (int i = 0; i + 1 < nameValues.Length; i += 2)
                    if (nameValues[i + 1] is bool)
                        values[(string)nameValues[i]] = (bool)nameValues[i + 1] ? "1" : "0";
                    else if (nameValues[i + 1] != null)
                        values[(string)nameValues[i]] = Convert.ToString(nameValues[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                return base.Generate(values);
            }
        }
    }
}
