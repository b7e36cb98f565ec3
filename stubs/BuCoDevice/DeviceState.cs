// Stand-in for the BuCo building controller device (the device is not rebuilt): the state it keeps,
// held in the device's own encodings (config tables as BuCoListTokenizer lines of name=value
// records), and the small seed configuration it starts with.
using System;
using System.Collections.Generic;
using System.Linq;
using Format.Converters;
using Format.Parameters;
using Format.Tokenizers;
using ZalnoTo;
using ZalnoTo.FormatHelpers;

namespace BuCoDevice
{
    /// <summary>
    /// One name=value record; values are kept hex-escaped as they travel, so a record goes back out
    /// exactly as it came in.
    /// </summary>
    public class Record
    {
        private static readonly NameValueTokenizer tokenizer = new NameValueTokenizer();
        private static readonly HexEscapeValueConverter converter = new HexEscapeValueConverter();

        public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public Record() { }

        public Record(params object[] namesAndValues)
        {
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
                Set((string)namesAndValues[i], Convert.ToString(namesAndValues[i + 1]));
        }

        public static Record Parse(string text)
        {
            var record = new Record();
            if (!string.IsNullOrEmpty(text))
                record.Fields.AddRange(tokenizer.Tokenize(text));
            return record;
        }

        public string Get(string name)
        {
            foreach (var field in Fields)
                if (field.Key == name)
                    return converter.ConvertTo(field.Value, FormatParameterType.String);
            return null;
        }

        public int GetInt(string name, int fallback)
        {
            int value;
            return int.TryParse(Get(name), out value) ? value : fallback;
        }

        public Record Set(string name, string value)
        {
            var field = new KeyValuePair<string, string>(name, converter.ConvertFrom(value ?? "", FormatParameterType.String));
            int index = Fields.FindIndex(f => f.Key == name);
            if (index >= 0)
                Fields[index] = field;
            else
                Fields.Add(field);
            return this;
        }

        /// <summary>
        /// Sets a value that is already in its wire form.
        /// </summary>
        public Record SetRaw(string name, string raw)
        {
            Set(name, "");
            Fields[Fields.FindIndex(f => f.Key == name)] = new KeyValuePair<string, string>(name, raw);
            return this;
        }

        /// <summary>
        /// The wire form of a binary field: every byte escaped, e.g. "0102" gives "\01\02".
        /// </summary>
        public static string Escaped(string hex)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i + 1 < hex.Length; i += 2)
                sb.Append('\\').Append(hex, i, 2);
            return sb.ToString();
        }

        public Record Clone()
        {
            return new Record { Fields = new List<KeyValuePair<string, string>>(Fields) };
        }

        public override string ToString()
        {
            return tokenizer.UnTokenize(Fields);
        }

        public static string ListText(IEnumerable<Record> records)
        {
            return new BuCoListTokenizer().UnTokenize(records.Select(r => r.ToString()));
        }

        public static List<Record> ParseList(string text)
        {
            return new BuCoListTokenizer().Tokenize(text ?? "").Select(Parse).ToList();
        }
    }

    /// <summary>
    /// One configuration store (running, tmp or commissioning): its tables by the device's table
    /// names, plus the metadata and floor plan XML kept beside them.
    /// </summary>
    public class ConfigStore
    {
        public List<KeyValuePair<string, List<Record>>> Tables = new List<KeyValuePair<string, List<Record>>>();
        public string Metadata = "";
        public string Floorplans = "";

        public List<Record> Table(string name)
        {
            foreach (var table in Tables)
                if (table.Key == name)
                    return table.Value;
            var list = new List<Record>();
            Tables.Add(new KeyValuePair<string, List<Record>>(name, list));
            return list;
        }

        public bool Empty { get { return Tables.All(t => t.Value.Count == 0); } }

        public string Text
        {
            get
            {
                if (Empty)
                    return "";
                return new BuCoConfigTokenizer().UnTokenize(Tables.Select(t => new KeyValuePair<string, string>(t.Key, Record.ListText(t.Value))));
            }
            set
            {
                Tables.Clear();
                foreach (var section in new BuCoConfigTokenizer().Tokenize(value ?? ""))
                    Table(section.Key).AddRange(Record.ParseList(section.Value));
            }
        }

        /// <summary>
        /// A unit nobody has configured yet: no configuration tool has written it.
        /// </summary>
        public bool Virgin { get { return string.IsNullOrEmpty(GetParameter("Configuration.Tool")); } }

        public string GetParameter(string key)
        {
            var record = Table(ConfigDatabaseList.parameter.ToString()).FirstOrDefault(r => r.Get("parameter_id") == key);
            return record == null ? null : record.Get("parameter_value");
        }

        public void SetParameter(string key, string value)
        {
            var table = Table(ConfigDatabaseList.parameter.ToString());
            var record = table.FirstOrDefault(r => r.Get("parameter_id") == key);
            if (record == null)
                table.Add(new Record("parameter_id", key, "parameter_value", value));
            else
                record.Set("parameter_value", value);
        }

        public Record Find(string table, string idField, string id)
        {
            return Table(table).FirstOrDefault(r => r.Get(idField) == id);
        }

        public void Clear(bool floorplans)
        {
            Tables.Clear();
            Metadata = "";
            if (floorplans)
                Floorplans = "";
        }

        public void CopyTo(ConfigStore target)
        {
            target.Tables = Tables.Select(t => new KeyValuePair<string, List<Record>>(t.Key, t.Value.Select(r => r.Clone()).ToList())).ToList();
            target.Metadata = Metadata;
            target.Floorplans = Floorplans;
        }
    }

    public class AdminUserEntry { public string Name; public string Password; public int Level; }

    public class FileEntry { public byte[] Data = new byte[0]; public int Version; public DateTime Modified = DateTime.UtcNow; }

    public class ActuatorEntry
    {
        public string ID;
        public string HardwareID;
        public int Position;
        public int Angle;
        public int Status;
    }

    public class SensorEntry
    {
        public string ID;
        public int Value;
        public int Error;
        public List<KeyValuePair<long, int>> Log = new List<KeyValuePair<long, int>>();
    }

    public class BlockEntry
    {
        public Record Record;
        public string ID { get { return Record.Get("block_id"); } }
        public string Source { get { return Record.Get("source"); } }
        public string Owner { get { return Record.Get("owner"); } }
        public int Priority { get { return Record.GetInt("priority", 0); } }
    }

    /// <summary>
    /// Everything the device remembers. One lock guards it all; connections share it.
    /// </summary>
    public class DeviceState
    {
        public readonly object Lock = new object();

        public ConfigStore Running = new ConfigStore();
        public ConfigStore Temporary = new ConfigStore();
        public ConfigStore Commissioning = new ConfigStore();

        public string ConfigMode = "";
        public Dictionary<string, string> Scripts = new Dictionary<string, string>();
        public Dictionary<string, string> ActiveScripts = new Dictionary<string, string>();
        public Dictionary<string, FileEntry> Files = new Dictionary<string, FileEntry>();
        public Dictionary<string, FileEntry> PackageFiles = new Dictionary<string, FileEntry>();
        public Dictionary<string, FileEntry> Dumps = new Dictionary<string, FileEntry>();
        public List<Record> InstalledPackages = new List<Record>();
        public List<AdminUserEntry> Users = new List<AdminUserEntry>();

        public TimeSpan ClockOffset = TimeSpan.Zero;
        public string TimeZone = "UTC";
        public string Location = "";

        public List<BlockEntry> Blocks = new List<BlockEntry>();
        public List<ActuatorEntry> Actuators = new List<ActuatorEntry>();
        public List<SensorEntry> Sensors = new List<SensorEntry>();
        public List<Record> RemoteEvents = new List<Record>();
        public Dictionary<string, int> RemoteTimeouts = new Dictionary<string, int>();

        /// <summary>
        /// The application log, one LogLine text a line; the cookie is the count of lines read.
        /// </summary>
        public List<string> Log = new List<string>();
        public int TrackID;

        public bool Maintenance;
        public int MaintenanceExitAction;
        public string MaintenanceMessage = "";

        public string DeviceType = ZalnoTo.DeviceType.SDN.ToString();
        public Version Firmware = new Version(3, 0, 0, 0);
        public string FirmwareType = BuCoProtocol.FirmwareType;
        public string FirmwareQualification = "release";
        public string Key2w = "";

        /// <summary>
        /// What the bus holds: hardware detection and discovery copy these into the commissioning
        /// store.
        /// </summary>
        public List<Record> PhysicalHardware = new List<Record>();
        public List<Record> PhysicalActuators = new List<Record>();
        public List<Record> PhysicalSensors = new List<Record>();
        public Record PhysicalRemote;

        public DeviceState()
        {
            Seed();
        }

        public ConfigStore[] Stores { get { return new[] { Running, Temporary, Commissioning }; } }

        public DateTime UtcNow { get { return DateTime.UtcNow + ClockOffset; } }

        public static long Unix(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public void AddLog(string id, string parameters)
        {
            Log.Add(Unix(UtcNow) + " " + id + " #" + (++TrackID) + ":" + parameters);
        }

        public ConfigStore Store(RequestPacketType type)
        {
            switch (type)
            {
                case RequestPacketType.msg_download_running_config:
                case RequestPacketType.msg_upload_running_config:
                case RequestPacketType.msg_clear_running_config:
                    return Running;
                case RequestPacketType.msg_download_tmp_config:
                case RequestPacketType.msg_upload_tmp_config:
                case RequestPacketType.msg_clear_tmp_config:
                case RequestPacketType.msg_commit_tmp_config:
                    return Temporary;
                default:
                    return Commissioning;
            }
        }

        /// <summary>
        /// Commit copies a store to running; the commit number rises by one from the number the
        /// committed configuration holds (or from the running one when it holds none).
        /// </summary>
        public void Commit(ConfigStore source)
        {
            int number;
            if (!int.TryParse(source.GetParameter(BuCoProtocol.CommitNumberParameter) ?? Running.GetParameter(BuCoProtocol.CommitNumberParameter), out number))
                number = 0;
            source.CopyTo(Running);
            Running.SetParameter(BuCoProtocol.CommitNumberParameter, (number + 1).ToString());
            SyncDevices();
            AddLog("CONFIG_COMMIT_DONE", "commit_nr=" + (number + 1) + ";");
        }

        /// <summary>
        /// The actuators and sensors the device drives are those of the running configuration;
        /// their positions and values survive a commit.
        /// </summary>
        public void SyncDevices()
        {
            var actuators = new List<ActuatorEntry>();
            foreach (var record in Running.Table("actuator"))
            {
                string id = record.Get("actuator_id");
                var entry = Actuators.FirstOrDefault(a => a.ID == id) ?? new ActuatorEntry { ID = id };
                entry.HardwareID = record.Get("hardware_id");
                actuators.Add(entry);
            }
            Actuators = actuators;

            var sensors = new List<SensorEntry>();
            foreach (var record in Running.Table("sensor"))
            {
                string id = record.Get("sensor_id");
                sensors.Add(Sensors.FirstOrDefault(s => s.ID == id) ?? new SensorEntry { ID = id });
            }
            Sensors = sensors;
        }

        private void Seed()
        {
            // Every instance of this stub reports the same fixed MAC address, whereas each real
            // unit reports the address of its own network hardware.
            Running.SetParameter("BUCO_MACADDRESS", "00:11:22:33:44:55");
            Running.SetParameter(BuCoProtocol.CommitNumberParameter, "1");
            Running.SetParameter("Configuration.ModelVersion", "11");
            Running.SetParameter("BuCoVersion", "3");
            Running.SetParameter("Configuration.Tool", "BuCoClient");

            Running.Table("ipio").Add(new Record("ipio_id", "IPIO1", "emulated", "0"));

            var adapter = new Record("hardware_id", "HW1", "hardware_name", "SDN adapter", "hwtype", ((int)ZalnoTo.DomainModel.HardwareType.SDN).ToString(), "porttype", "1", "dev_index", "0",
                "ipio_id", "IPIO1", "io_systemid", "0", "io_masteraddr", "0000", "io_key2w", "0000", "sensorbox_config", "0000");
            var sensorbox = new Record("hardware_id", "HW2", "hardware_name", "Sensor box", "hwtype", "2", "porttype", "2", "dev_index", "1",
                "ipio_id", "IPIO1", "io_systemid", "0", "io_masteraddr", "0000", "io_key2w", "0000", "sensorbox_config", "0000");
            Running.Table("hardware").Add(adapter);
            Running.Table("hardware").Add(sensorbox);

            for (int i = 1; i <= 2; i++)
            {
                Running.Table("actuator").Add(new Record("actuator_id", "A" + i, "actuator_name", "Actuator " + i, "hardware_id", "HW1",
                    "secure_position", "0", "oActuatorInfo", "",
                    "emulated", "0", "motor_type", "0", "product_type", "0", "sdn_nodetype", "0", "voltage", "0", "torque", "0",
                    "speed_rpm_max", "0", "speed_rpm_min", "0", "speed_rpm_up", "0", "speed_rpm_down", "0", "speed_rpm_slow", "0",
                    "direction", "0", "up_limit", "0", "down_limit", "1000")
                    .SetRaw("oActuatorInfo", Record.Escaped("01000" + i + "0000000000000000000000000000000000")));
                Running.Table("act_hardware").Add(new Record("actuator_id", "A" + i, "hardware_id", "HW1"));
            }

            Running.Table("group").Add(new Record("group_id", "G1", "group_name", "Building", "type", 1, "group_address", -1));
            Running.Table("act_group").Add(new Record("group_id", "G1", "actuator_id", "A1"));
            Running.Table("act_group").Add(new Record("group_id", "G1", "actuator_id", "A2"));
            Running.Table("remote").Add(new Record("remote_id", "R1", "remote_name", "Remote 1", "hardware_id", "HW1", "remote_type", 0));
            Running.Table("user").Add(new Record("user_id", "U1", "realname", "User 1", "password", "", "user_type", 0));
            Running.Table("user_remote").Add(new Record("user_id", "U1", "remote_id", "R1", "disabled", 0));

            Running.Table("sensor").Add(new Record("sensor_id", "S1", "sensor_name", "Wind", "sensor_ndx", "0", "sensor_type", "0",
                "oActuatorInfo", "", "hardware_id", "HW2", "emulated", "1"));

            Running.CopyTo(Commissioning);
            PhysicalHardware.AddRange(Running.Table("hardware").Select(r => r.Clone()));
            PhysicalActuators.AddRange(Running.Table("actuator").Select(r => r.Clone()));
            PhysicalActuators.Add(PhysicalActuators[0].Clone().Set("actuator_id", "A3").Set("actuator_name", "Actuator 3")
                .SetRaw("oActuatorInfo", Record.Escaped("0100030000000000000000000000000000000000")));
            PhysicalSensors.AddRange(Running.Table("sensor").Select(r => r.Clone()));
            PhysicalRemote = Running.Table("remote")[0].Clone();

            Users.Add(new AdminUserEntry { Name = "administrator", Password = "administrator", Level = (int)UserLevel.Admin });
            SyncDevices();
            foreach (var sensor in Sensors)
                sensor.Log.Add(new KeyValuePair<long, int>(Unix(UtcNow), sensor.Value));
            AddLog("INIT_BUCO", "version=3;");
        }
    }
}
