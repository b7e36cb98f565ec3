// Stand-in for the BuCo building controller device (the device is not rebuilt): answers, from
// DeviceState, each message of RequestPacketType that ZalnoTo.BuCoController sends, with the
// payloads settled in ZalnoTo.BuCoProtocol.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoDevice
{
    public class Device
    {
        public const int ProtocolVersion = BuCoProtocol.CurrentProtocolVersion;
        public const string DefaultUser = "<default-user>";
        public const string DefaultPassword = "<default-password>";
        private const int MaxSamples = 10000;

        private readonly DeviceState state;

        public Device(DeviceState state)
        {
            this.state = state;
        }

        public Reply Handle(Session session, RequestPacketType type, string path, byte[] payload, int offset)
        {
            string text = Encoding.UTF8.GetString(payload);
            lock (state.Lock)
            {
                switch (type)
                {
                    case RequestPacketType.msg_nop:
                    case RequestPacketType.msg_presence:
                        return Reply.Done();
                    case RequestPacketType.msg_login_plain:
                        return Login(session, BuCoProtocol.Login.Parse(text));
                    case RequestPacketType.msg_logout:
                        session.User = null;
                        return Reply.Done();
                    case RequestPacketType.msg_get_buco_type:
                        return Reply.Text(state.DeviceType);
                }

                if (!session.LoggedIn)
                    return Reply.Error("not logged in");

                switch (type)
                {
                    case RequestPacketType.msg_get_configmode:
                        return Reply.Text(state.ConfigMode);
                    case RequestPacketType.msg_set_configmode:
                        state.ConfigMode = text;
                        return Reply.Done();

                    case RequestPacketType.msg_download_running_config:
                    case RequestPacketType.msg_download_tmp_config:
                    case RequestPacketType.msg_download_commissioning_config:
                        return Download(state.Store(type), type == RequestPacketType.msg_download_running_config, path);
                    case RequestPacketType.msg_upload_running_config:
                    case RequestPacketType.msg_upload_tmp_config:
                        return Upload(state.Store(type), path, text);
                    case RequestPacketType.msg_clear_running_config:
                    case RequestPacketType.msg_clear_tmp_config:
                    case RequestPacketType.msg_clear_commissioning_config:
                        state.Store(type).Clear(Flag(BuCoProtocol.ClearOrCommit.Parse(text), "floorplans", true));
                        if (type == RequestPacketType.msg_clear_running_config)
                            state.SyncDevices();
                        return Reply.Done();
                    case RequestPacketType.msg_clear_stored_data:
                        return ClearStoredData(path);
                    case RequestPacketType.msg_commit_tmp_config:
                    case RequestPacketType.msg_commit_commissioning_config:
                        return Commit(state.Store(type), Flag(BuCoProtocol.ClearOrCommit.Parse(text), "floorplans", true));
                    case RequestPacketType.msg_config_write:
                        return Reply.Done();

                    case RequestPacketType.msg_script_upload:
                        state.Scripts[path] = text;
                        return Reply.Done();
                    case RequestPacketType.msg_script_download:
                        return state.Scripts.ContainsKey(path) ? Reply.Text(state.Scripts[path]) : Reply.Error("no such script");
                    case RequestPacketType.msg_commit_scripts:
                        state.ActiveScripts = new Dictionary<string, string>(state.Scripts);
                        state.AddLog("CONFIG_SCRIPT", "scripts=" + state.Scripts.Count + ";");
                        return Reply.Done();

                    case RequestPacketType.msg_file_upload:
                        return UploadFile(state.Files, path, payload, offset);
                    case RequestPacketType.msg_file_download:
                        return state.Files.ContainsKey(path) ? Reply.Bytes(state.Files[path].Data) : Reply.Error("no such file");
                    case RequestPacketType.msg_file_delete:
                        return Reply.If(state.Files.Remove(path), "no such file");
                    case RequestPacketType.msg_file_info:
                        return Reply.Text(FileInfoRecord(path, state.Files).ToString());
                    case RequestPacketType.msg_file_rename:
                        return Rename(state.Files, path, text);

                    case RequestPacketType.msg_get_time:
                        return GetTime();
                    case RequestPacketType.msg_set_time:
                        return SetTime(BuCoProtocol.SetTime.Parse(text));

                    case RequestPacketType.msg_admin_user_list:
                        return Reply.Text(BuCoProtocol.ToLines(state.Users.Select(u => UserRecord(u.Name, u.Level))));
                    case RequestPacketType.msg_admin_user_add:
                        return AddUser(BuCoProtocol.AddUser.Parse(text), path);
                    case RequestPacketType.msg_admin_user_del:
                        return Reply.If(state.Users.RemoveAll(u => u.Name == path) > 0, "no such user");
                    case RequestPacketType.msg_set_password:
                        return SetPassword(BuCoProtocol.SetPassword.Parse(text), path);

                    case RequestPacketType.msg_block:
                        return path == "" && text == "" ? Reply.Text(BuCoProtocol.ToLines(state.Blocks.Select(b => b.Record.ToString()))) : Block(path, text);
                    case RequestPacketType.msg_block_reset:
                        return BlockReset(path, BuCoProtocol.BlockReset.Parse(text));
                    case RequestPacketType.msg_command_list:
                        return Reply.Text(BuCoProtocol.ToLines(CommandStates()));

                    case RequestPacketType.msg_wink_actuator:
                        return Reply.If(state.Actuators.Any(a => a.ID == path), "no such actuator");

                    case RequestPacketType.msg_detect_hardware:
                        return DetectHardware();
                    case RequestPacketType.msg_discover:
                        return Discover(path);
                    case RequestPacketType.msg_discover_actuator:
                        return Reply.If(AddToCommissioning(path) != null, "no such actuator");
                    case RequestPacketType.msg_find_actuator_single:
                        return FindActuator(path, Flag(BuCoProtocol.FindActuator.Parse(text), "update", false));

                    case RequestPacketType.msg_detect_remote:
                        return DetectRemote();
                    case RequestPacketType.msg_find_remote:
                        return FindRemote(path);
                    case RequestPacketType.msg_show_remote_list:
                        return Reply.Text(BuCoProtocol.ToLines(state.RemoteEvents.Select(r => r.ToString())));
                    case RequestPacketType.msg_remote_send:
                        return RemoteSend(path, BuCoProtocol.RemoteSend.Parse(text));
                    case RequestPacketType.msg_set_remote_timeout:
                        return SetRemoteTimeout(path, BuCoProtocol.RemoteTimeout.Parse(text));
                    case RequestPacketType.msg_remote_disable:
                        return ResetLocal(path);
                    case RequestPacketType.msg_remote_reconfigure:
                        return ReplaceRecord("remote", "remote_id", path, Record.Parse(text));

                    case RequestPacketType.msg_generate_2w_key:
                        state.Key2w = new Random().Next(0x10000).ToString("X4");
                        foreach (var store in state.Stores)
                            store.SetParameter("ioKey2w", state.Key2w);
                        return Reply.Text(state.Key2w);
                    case RequestPacketType.msg_share_2w_key:
                        return Reply.Text(Flag(BuCoProtocol.KeyTransfer.Parse(text), "mode", false) ? "key transfer mode on" : "key transfer mode off");
                    case RequestPacketType.msg_ipio_register:
                        return RemoveIPIO(path, Flag(BuCoProtocol.RemoveIPIO.Parse(text), "remove", false));

                    case RequestPacketType.msg_hardware_status:
                        return Reply.Text(BuCoProtocol.ToLines(state.Running.Table("hardware").Select(h => new Record("hardware_id", h.Get("hardware_id"),
                            "port_initiated", 1, "hw_initiated", 1, "busy_time", 0, "expected_busy_time", 0, "error", 0).ToString())));
                    case RequestPacketType.msg_actuator_status:
                        return ActuatorStatus(path);
                    case RequestPacketType.msg_all_sensor_values:
                        return Reply.Text(BuCoProtocol.ToLines(state.Sensors.Select(s => SensorRecord(s).ToString())));
                    case RequestPacketType.msg_set_sensor_value:
                        return SetSensorValue(path, BuCoProtocol.SensorValue.Parse(text));

                    case RequestPacketType.msg_update_actuator_groups:
                        return UpdateActuatorGroups(path, text);
                    case RequestPacketType.msg_actuator_virgin:
                        // a virgin motor forgets what was programmed into it: its groups and end limit
                        UpdateActuatorGroups(path, "");
                        return Reply.If(ChangeActuator(path, r => r.Set("down_limit", "0")), "no such actuator");
                    case RequestPacketType.msg_set_actuator_turn_direction:
                        return SetActuatorField(path, "direction", BuCoProtocol.TurnDirection.Parse(text), "direction");
                    case RequestPacketType.msg_actuator_endlimits:
                        var limits = BuCoProtocol.EndLimits.Parse(text);
                        if (Flag(limits, "delete", false))
                            limits["down_limit"] = "0";
                        return SetActuatorField(path, "down_limit", limits, "down_limit");
                    case RequestPacketType.msg_actuator_label:
                        var label = BuCoProtocol.NodeLabel.Parse(text);
                        var labelled = SetActuatorField(path, "actuator_name", label, "actuator_name");
                        return labelled.Ok ? Reply.Text(label["actuator_name"]) : labelled;
                    case RequestPacketType.msg_actuator_ip:
                        return SetIpPositions(path, BuCoProtocol.IpPositions.Parse(text));

                    case RequestPacketType.msg_log_read:
                        return ReadLog(BuCoProtocol.LogRead.Parse(text), offset);
                    case RequestPacketType.msg_sensor_log_read:
                        return ReadSensorLog(path, BuCoProtocol.SensorLogRead.Parse(text));
                    case RequestPacketType.msg_sensor_log_info:
                        return Reply.Text(BuCoProtocol.ToLines(state.Sensors.Select(s => new Record("sensor_id", s.ID,
                            "first", s.Log.Count > 0 ? s.Log.First().Key : 0, "last", s.Log.Count > 0 ? s.Log.Last().Key : 0,
                            "exists", s.Log.Count > 0 ? 1 : 0, "error", 0).ToString())));

                    case RequestPacketType.msg_get_maintanence_mode:
                        return Reply.Text(BuCoProtocol.Maintenance.Generate("mode", state.Maintenance, "exit_action", state.MaintenanceExitAction, "message", state.MaintenanceMessage));
                    case RequestPacketType.msg_set_maintanence_mode:
                        var mode = BuCoProtocol.Maintenance.Parse(text);
                        state.Maintenance = Flag(mode, "mode", false);
                        state.MaintenanceExitAction = Int(mode, "exit_action", 0);
                        state.MaintenanceMessage = mode.ContainsKey("message") ? mode["message"] : "";
                        return Reply.Done();

                    case RequestPacketType.msg_opkg_list_installed:
                        return Reply.Text(BuCoProtocol.ToLines(state.InstalledPackages.Select(r => r.ToString())));
                    case RequestPacketType.msg_opkg_install:
                        return InstallPackage(path);
                    case RequestPacketType.msg_opkg_install_test:
                        return Reply.If(state.PackageFiles.ContainsKey(path), "no such package file");
                    case RequestPacketType.msg_opkg_upload:
                        return UploadFile(state.PackageFiles, path, payload, offset);
                    case RequestPacketType.msg_opkg_file_dir:
                        var dir = path == BuCoProtocol.DumpDirectory ? state.Dumps : state.PackageFiles;
                        return Reply.Text(BuCoProtocol.ToLines(dir.Keys.Select(f => FileInfoRecord(f, dir).ToString())));
                    case RequestPacketType.msg_opkg_file_delete:
                        return Reply.If(state.PackageFiles.Remove(path) || state.Dumps.Remove(path), "no such file");
                    case RequestPacketType.msg_opkg_file_download:
                        return DownloadPackageFile(path);

                    case RequestPacketType.msg_firmware_info_get:
                        return Reply.Text(FirmwareInfo());
                    case RequestPacketType.msg_firmware_install:
                        return InstallFirmware();
                }
                return Reply.Error("unknown message " + (int)type);
            }
        }

        #region session, config

        private Reply Login(Session session, Dictionary<string, string> login)
        {
            string user = Value(login, "user");
            string password = Value(login, "password");
            int level;
            if (user == DefaultUser && password == DefaultPassword && state.Running.Virgin)
                level = (int)UserLevel.Clear;
            else
            {
                var entry = state.Users.FirstOrDefault(u => u.Name == user && u.Password == password);
                if (entry == null)
                    return Reply.Error("login refused");
                level = entry.Level;
            }
            session.User = user;
            session.Level = level;
            state.AddLog("CLIENT_CONNECTED", "user=" + user + ";");
            return Reply.Text(UserRecord(user, level));
        }

        private static string UserRecord(string name, int level)
        {
            return BuCoProtocol.LoginReply.Generate(new AdminUser { Username = name, Level = (UserLevel)level });
        }

        private Reply Download(ConfigStore store, bool running, string path)
        {
            if (path == BuCoProtocol.ConfigWhole)
                return Reply.Text(store.Text);
            if (path == BuCoProtocol.Metadata)
                return Reply.Text(store.Metadata);
            if (path == BuCoProtocol.Floorplans)
                return Reply.Text(store.Floorplans);
            if (!Enum.GetNames(typeof(ConfigDatabaseList)).Contains(path))
                return Reply.Error("no such table");

            var records = store.Table(path).Select(r => r.Clone()).ToList();
            if (running && path == ConfigDatabaseList.ipio.ToString())
                foreach (var ipio in records)
                    ipio.Set("macaddr", state.Running.GetParameter("BUCO_MACADDRESS")).Set("port", "0").Set("host", "127.0.0.1")
                        .Set("last_uptime", "0").Set("reboot_cnt", "0").Set("restart_cnt", "0").Set("version", "3").Set("state", "1");
            return Reply.Text(Record.ListText(records));
        }

        private Reply Upload(ConfigStore store, string path, string text)
        {
            if (path == BuCoProtocol.ConfigWhole)
                store.Text = text;
            else if (path == BuCoProtocol.Metadata)
                store.Metadata = text;
            else if (path == BuCoProtocol.Floorplans)
                store.Floorplans = text;
            else if (path == ConfigDatabaseList.parameter.ToString())
            {
                foreach (var record in Record.ParseList(text))
                    store.SetParameter(record.Get("parameter_id"), record.Get("parameter_value"));
            }
            else if (Enum.GetNames(typeof(ConfigDatabaseList)).Contains(path))
            {
                var table = store.Table(path);
                table.Clear();
                table.AddRange(Record.ParseList(text));
            }
            else
                return Reply.Error("no such table");

            if (store == state.Running)
                state.SyncDevices();
            return Reply.Done();
        }

        private Reply Commit(ConfigStore source, bool floorplans)
        {
            string keep = state.Running.Floorplans;
            state.Commit(source);
            if (!floorplans)
                state.Running.Floorplans = keep;
            return Reply.Done();
        }

        private Reply ClearStoredData(string path)
        {
            ClearDataType type;
            if (!Enum.TryParse(path, out type))
                return Reply.Error("unknown data type");
            switch (type)
            {
                case ClearDataType.sensor_logs:
                    state.Sensors.ForEach(s => s.Log.Clear());
                    break;
                case ClearDataType.client_files:
                    state.Files.Clear();
                    break;
                case ClearDataType.packages:
                    state.PackageFiles.Clear();
                    break;
                case ClearDataType.logs:
                    state.Log.Clear();
                    break;
                case ClearDataType.coredumps:
                    state.Dumps.Clear();
                    break;
            }
            return Reply.Done();
        }

        #endregion

        #region files, time, users

        private Reply UploadFile(Dictionary<string, FileEntry> files, string name, byte[] data, int offset)
        {
            FileEntry entry;
            if (!files.TryGetValue(name, out entry))
                files[name] = entry = new FileEntry();
            if (offset == 0)
            {
                entry.Data = new byte[0];
                entry.Version++;
            }
            if (offset > entry.Data.Length)
                return Reply.Error("offset beyond end of file");

            byte[] merged = new byte[Math.Max(entry.Data.Length, offset + data.Length)];
            Buffer.BlockCopy(entry.Data, 0, merged, 0, entry.Data.Length);
            Buffer.BlockCopy(data, 0, merged, offset, data.Length);
            entry.Data = merged;
            entry.Modified = state.UtcNow;
            return Reply.Done();
        }

        private Record FileInfoRecord(string name, Dictionary<string, FileEntry> files)
        {
            FileEntry entry;
            if (!files.TryGetValue(name, out entry))
                return new Record("file", name, "error", 1);
            return new Record("file", name, "error", 0, "size", entry.Data.Length, "version", entry.Version, "mtime", DeviceState.Unix(entry.Modified));
        }

        private Reply Rename(Dictionary<string, FileEntry> files, string from, string to)
        {
            FileEntry entry;
            if (to == "" || !files.TryGetValue(from, out entry))
                return Reply.Error("no such file");
            files.Remove(from);
            files[to] = entry;
            return Reply.Done();
        }

        private Reply GetTime()
        {
            DateTime utc = state.UtcNow;
            TimeSpan zone = TimeSpan.Zero;
            try
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById(state.TimeZone).GetUtcOffset(utc);
            }
            catch (Exception)
            {
            }
            return Reply.Text(BuCoProtocol.Time.Generate("utc", DeviceState.Unix(utc), "local", DeviceState.Unix(utc + zone), "timezone", state.TimeZone, "location", state.Location));
        }

        private Reply SetTime(Dictionary<string, string> time)
        {
            long unix;
            if (!long.TryParse(Value(time, "time"), out unix))
                return Reply.Error("no time");
            state.ClockOffset = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unix) - DateTime.UtcNow;
            if (time.ContainsKey("timezone"))
                state.TimeZone = time["timezone"];
            return Reply.Done();
        }

        private Reply AddUser(Dictionary<string, string> user, string path)
        {
            string name = Value(user, "user") ?? path;
            if (string.IsNullOrEmpty(name) || state.Users.Any(u => u.Name == name))
                return Reply.Error("user exists");
            state.Users.Add(new AdminUserEntry { Name = name, Password = Value(user, "password") ?? "", Level = Int(user, "user_level", 0) });
            return Reply.Done();
        }

        private Reply SetPassword(Dictionary<string, string> user, string path)
        {
            var entry = state.Users.FirstOrDefault(u => u.Name == (Value(user, "user") ?? path));
            if (entry == null)
                return Reply.Error("no such user");
            entry.Password = Value(user, "password") ?? "";
            return Reply.Done();
        }

        #endregion

        #region blocks

        /// <summary>
        /// A block moves the actuators it covers (an actuator, or the members of a group) to its
        /// position and angle; -1 and -2 leave them where they are.
        /// </summary>
        private Reply Block(string source, string text)
        {
            var block = new BlockEntry { Record = Record.Parse(text) };
            if (block.ID == null || block.Record.Get("block_type") == null)
                return Reply.Error("no block");
            if (block.Source == null)
                block.Record.Set("source", source);

            state.Blocks.RemoveAll(b => b.ID == block.ID && b.Source == block.Source && b.Priority == block.Priority);
            state.Blocks.Add(block);

            int position = block.Record.GetInt("position", -1);
            int angle = block.Record.GetInt("angle", -2);
            foreach (var actuator in Covered(block))
            {
                if (position >= 0)
                    actuator.Position = position;
                if (angle >= 0)
                    actuator.Angle = angle;
            }
            state.AddLog("ACT_BLOCKED", "source=" + block.Source + ";priority=" + block.Priority + ";");
            return Reply.Done();
        }

        private IEnumerable<ActuatorEntry> Covered(BlockEntry block)
        {
            var type = (BlockType)block.Record.GetInt("block_type", 0);
            if (type == BlockType.Actuator)
                return state.Actuators.Where(a => a.ID == block.Source);
            if (type == BlockType.Group)
            {
                var members = state.Running.Table("act_group").Where(r => r.Get("group_id") == block.Source).Select(r => r.Get("actuator_id")).ToList();
                return state.Actuators.Where(a => members.Contains(a.ID));
            }
            return Enumerable.Empty<ActuatorEntry>();
        }

        /// <summary>
        /// Removes the blocks on the source (all sources for ""), of that block id when given, and
        /// of that priority when given: only that one with single (the default), that one and all
        /// above it with single=0.
        /// </summary>
        private Reply BlockReset(string source, Dictionary<string, string> reset)
        {
            string id = Value(reset, "block_id");
            int priority = Int(reset, "priority", int.MinValue);
            bool single = Flag(reset, "single", true);

            state.Blocks.RemoveAll(b => (source == "" || b.Source == source) && (id == null || b.ID == id)
                && (priority == int.MinValue || (single ? b.Priority == priority : b.Priority >= priority)));
            return Reply.Done();
        }

        private IEnumerable<string> CommandStates()
        {
            foreach (var block in state.Blocks)
            {
                bool group = block.Record.GetInt("block_type", 0) == (int)BlockType.Group;
                foreach (var actuator in Covered(block))
                    yield return new Record("track_id", state.Blocks.IndexOf(block) + 1, "actuator_id", actuator.ID, "line", 0,
                        "cmd_type", (int)CommandStateType.Block, "group", group ? block.Source : "", "owner", block.ID, "priority", block.Priority,
                        "position", block.Record.GetInt("position", -1), "current_position", actuator.Position,
                        "angle", block.Record.GetInt("angle", -2), "current_angle", actuator.Angle,
                        "active", 1, "func_active", 0, "on_time", 0, "off_time", 0).ToString();
            }
        }

        #endregion

        #region hardware, actuators, sensors, remotes

        private Reply DetectHardware()
        {
            var table = state.Commissioning.Table("hardware");
            foreach (var hardware in state.PhysicalHardware)
                if (!table.Any(r => r.Get("hardware_id") == hardware.Get("hardware_id")))
                    table.Add(hardware.Clone());
            if (state.Commissioning.Table("ipio").Count == 0)
                state.Commissioning.Table("ipio").AddRange(state.Running.Table("ipio").Select(r => r.Clone()));
            return Reply.Done();
        }

        private Reply Discover(string hardwareID)
        {
            if (!state.PhysicalHardware.Any(h => h.Get("hardware_id") == hardwareID))
                return Reply.Error("no such hardware");
            int found = 0;
            foreach (var actuator in state.PhysicalActuators.Where(a => a.Get("hardware_id") == hardwareID))
                if (AddToCommissioning(actuator.Get("actuator_id")) != null)
                    found++;
            foreach (var sensor in state.PhysicalSensors.Where(s => s.Get("hardware_id") == hardwareID))
            {
                if (state.Commissioning.Find("sensor", "sensor_id", sensor.Get("sensor_id")) == null)
                    state.Commissioning.Table("sensor").Add(sensor.Clone());
                found++;
            }
            return Reply.Text(found.ToString());
        }

        private Record AddToCommissioning(string actuatorID)
        {
            var physical = state.PhysicalActuators.FirstOrDefault(a => a.Get("actuator_id") == actuatorID);
            if (physical == null)
                return null;
            var existing = state.Commissioning.Find("actuator", "actuator_id", actuatorID);
            if (existing != null)
                return existing;
            state.Commissioning.Table("actuator").Add(physical.Clone());
            state.Commissioning.Table("act_hardware").Add(new Record("actuator_id", actuatorID, "hardware_id", physical.Get("hardware_id")));
            return physical;
        }

        private Reply FindActuator(string actuatorID, bool update)
        {
            DetectHardwareResult result;
            if (!state.PhysicalActuators.Any(a => a.Get("actuator_id") == actuatorID))
                result = DetectHardwareResult.NotFound;
            else if (state.Commissioning.Find("actuator", "actuator_id", actuatorID) != null)
                result = DetectHardwareResult.AlreadyExisted;
            else
            {
                result = DetectHardwareResult.Found;
                if (update)
                    AddToCommissioning(actuatorID);
            }
            return Reply.Text(((int)result).ToString());
        }

        private Reply DetectRemote()
        {
            string id = state.PhysicalRemote.Get("remote_id");
            if (state.Commissioning.Find("remote", "remote_id", id) == null)
                state.Commissioning.Table("remote").Add(state.PhysicalRemote.Clone());
            return Reply.Done();
        }

        private Reply FindRemote(string remoteID)
        {
            if (remoteID != "" && remoteID != state.PhysicalRemote.Get("remote_id"))
                return Reply.Error("no such remote");
            return Reply.Text(state.PhysicalRemote.ToString());
        }

        private Reply RemoteSend(string remoteID, Dictionary<string, string> command)
        {
            var remote = state.Running.Find("remote", "remote_id", remoteID);
            if (remote == null)
                return Reply.Error("no such remote");
            state.RemoteEvents.RemoveAll(e => e.Get("remote_id") == remoteID);
            long now = DeviceState.Unix(state.UtcNow);
            state.RemoteEvents.Add(new Record("remote_id", remoteID, "hardware_id", Value(command, "hardware_id") ?? remote.Get("hardware_id"),
                "remote_type", remote.Get("remote_type") ?? "1", "last_button_code", Int(command, "last_button_code", 0),
                "last_event", Int(command, "last_event", 0), "last_used", now, "last_prog_button", 0,
                "position", Int(command, "position", -2), "angle", Int(command, "angle", -2)));
            return Reply.Done();
        }

        private Reply SetRemoteTimeout(string remoteID, Dictionary<string, string> timeout)
        {
            int value = Int(timeout, "timeout", 0);
            if (remoteID == "")
                state.RemoteTimeouts.Keys.ToList().ForEach(k => state.RemoteTimeouts[k] = value);
            state.RemoteTimeouts[remoteID] = value;
            return Reply.Done();
        }

        /// <summary>
        /// Local (remote) commands end: the blocks a remote holds go, for one remote or for all.
        /// </summary>
        private Reply ResetLocal(string remoteID)
        {
            state.Blocks.RemoveAll(b => b.Record.GetInt("block_type", 0) == (int)BlockType.Remote && (remoteID == "" || b.Source == remoteID));
            return Reply.Done();
        }

        private Reply RemoveIPIO(string ipioID, bool remove)
        {
            if (!remove)
                return Reply.Done();
            bool found = false;
            foreach (var store in state.Stores)
                found |= store.Table("ipio").RemoveAll(r => r.Get("ipio_id") == ipioID) > 0;
            return Reply.If(found, "no such ipio");
        }

        private Reply ReplaceRecord(string table, string idField, string id, Record record)
        {
            bool found = false;
            foreach (var store in state.Stores)
            {
                var list = store.Table(table);
                int index = list.FindIndex(r => r.Get(idField) == id);
                if (index >= 0)
                {
                    list[index] = record.Clone();
                    found = true;
                }
            }
            return Reply.If(found, "no such " + table);
        }

        private Reply ActuatorStatus(string path)
        {
            if (path == BuCoProtocol.ActuatorsAll)
                return Reply.Text(BuCoProtocol.ToLines(state.Actuators.Select(a => ActuatorRecord(a).ToString())));
            var actuator = state.Actuators.FirstOrDefault(a => a.ID == path);
            return actuator == null ? Reply.Error("no such actuator") : Reply.Text(ActuatorRecord(actuator).ToString());
        }

        private Record ActuatorRecord(ActuatorEntry a)
        {
            return new Record("actuator_id", a.ID, "remainingtime", 0, "targetposition", a.Position, "currentposition", a.Position,
                "targetangle", a.Angle, "currentangle", a.Angle, "commandage", 0, "status", a.Status, "speed", 50);
        }

        private Record SensorRecord(SensorEntry s)
        {
            return new Record("sensor_id", s.ID, "value", s.Value, "error", s.Error);
        }

        private Reply SetSensorValue(string sensorID, Dictionary<string, string> value)
        {
            var sensor = state.Sensors.FirstOrDefault(s => s.ID == (Value(value, "sensor_id") ?? sensorID));
            int v;
            if (sensor == null || !int.TryParse(Value(value, "value"), out v))
                return Reply.Error("no such sensor");
            sensor.Value = v;
            sensor.Log.Add(new KeyValuePair<long, int>(DeviceState.Unix(state.UtcNow), v));
            return Reply.Done();
        }

        /// <summary>
        /// Programming an actuator changes its record in every store that holds it.
        /// </summary>
        private Reply SetActuatorField(string actuatorID, string field, Dictionary<string, string> values, string key)
        {
            if (!values.ContainsKey(key))
                return Reply.Error("no " + key);
            return Reply.If(ChangeActuator(actuatorID, r => r.Set(field, values[key])), "no such actuator");
        }

        private Reply SetIpPositions(string actuatorID, Dictionary<string, string> values)
        {
            var bytes = BuCoProtocol.IpPositionList.Tokenize(Value(values, "ip_positions") ?? "").Select(p => ((byte)int.Parse(p)).ToString("X2"));
            string escaped = new Format.Tokenizers.HexEscapeValueTokenizer().UnTokenize(bytes);
            return Reply.If(ChangeActuator(actuatorID, r => r.SetRaw("ip_positions", escaped)), "no such actuator");
        }

        private bool ChangeActuator(string actuatorID, Action<Record> change)
        {
            bool found = false;
            foreach (var store in state.Stores)
            {
                var record = store.Find("actuator", "actuator_id", actuatorID);
                if (record != null)
                {
                    change(record);
                    found = true;
                }
            }
            return found;
        }

        private Reply UpdateActuatorGroups(string actuatorID, string text)
        {
            var links = BuCoProtocol.FromLines(text).Select(l => BuCoProtocol.ActuatorGroup.Parse(l)).ToList();
            foreach (var store in state.Stores)
            {
                if (store.Find("actuator", "actuator_id", actuatorID) == null)
                    continue;
                var table = store.Table("act_group");
                table.RemoveAll(r => r.Get("actuator_id") == actuatorID);
                table.AddRange(links.Select(l => new Record("group_id", Value(l, "group_id"), "actuator_id", actuatorID)));
            }
            return Reply.If(state.Actuators.Any(a => a.ID == actuatorID), "no such actuator");
        }

        #endregion

        #region logs

        /// <summary>
        /// The cookie is the number of log lines already read; lines past it within from..to go
        /// out and the reply's Offset is the new cookie.
        /// </summary>
        private Reply ReadLog(Dictionary<string, string> range, int cookie)
        {
            long from = Long(range, "from", 0);
            long to = Long(range, "to", 0);
            if (to == 0)
                to = long.MaxValue;
            if (cookie < 0 || cookie > state.Log.Count)
                cookie = 0;

            var lines = new List<string>();
            foreach (var line in state.Log.Skip(cookie))
            {
                long time = long.Parse(line.Substring(0, line.IndexOf(' ')));
                if (time >= from && time <= to)
                    lines.Add(line);
            }
            return new Reply { Ok = true, Payload = Encoding.UTF8.GetBytes(string.Join(BuCoProtocol.LogLineSeparator, lines)), Offset = state.Log.Count };
        }

        private Reply ReadSensorLog(string sensorID, Dictionary<string, string> range)
        {
            var sensor = state.Sensors.FirstOrDefault(s => s.ID == sensorID);
            if (sensor == null)
                return Reply.Error("no such sensor");
            long from = Long(range, "from_time", 0);
            long to = Long(range, "to_time", 0);
            long step = Long(range, "step", 0);
            if (step <= 0)
                step = 60;
            if (to < from)
                return Reply.Error("empty range");
            if ((to - from) / step > MaxSamples)
                step = (to - from) / MaxSamples + 1;

            var samples = new List<string>();
            for (long start = from; start <= to; start += step)
            {
                var values = sensor.Log.Where(e => e.Key >= start && e.Key < start + step).Select(e => e.Value).ToList();
                samples.Add(values.Count == 0 ? "" : (int)values.Average() + ":" + values.Min() + ":" + values.Max());
            }
            return Reply.Text(new Record("from_time", from, "to_time", to, "step", step, "data", string.Join(";", samples)).ToString());
        }

        #endregion

        #region packages, firmware

        private static string PackageName(string file)
        {
            int dot = file.IndexOf('.');
            return dot > 0 ? file.Substring(0, dot) : file;
        }

        private Reply InstallPackage(string file)
        {
            if (!state.PackageFiles.ContainsKey(file))
                return Reply.Error("no such package file");
            state.InstalledPackages.RemoveAll(r => r.Get("package") == PackageName(file));
            state.InstalledPackages.Add(new Record("package", PackageName(file), "version", state.PackageFiles[file].Version, "filename", file, "action", 0));
            state.AddLog("FW_UPGRADE_PACKAGE", "package=" + PackageName(file) + ";");
            return Reply.Done();
        }

        private Reply DownloadPackageFile(string file)
        {
            if (file == BuCoProtocol.PackagesInfo)
            {
                var packages = state.InstalledPackages.Select(r => "<package name=\"" + SecurityElement.Escape(r.Get("package")) + "\" version=\"" +
                    SecurityElement.Escape(r.Get("version")) + "\" filename=\"" + SecurityElement.Escape(r.Get("filename")) + "\" action=\"0\" />");
                return Reply.Text("<packagebundle name=\"BuCo\" target=\"picocom\" version=\"" + state.Firmware.ToString() +
                    "\" format=\"1\"><packages>" + string.Join("", packages) + "</packages></packagebundle>");
            }
            FileEntry entry;
            if (state.PackageFiles.TryGetValue(file, out entry) || state.Dumps.TryGetValue(file, out entry))
                return Reply.Bytes(entry.Data);
            return Reply.Error("no such file");
        }

        private string FirmwareInfo()
        {
            var v = state.Firmware;
            string type = state.FirmwareType != null ? " type=\"" + SecurityElement.Escape(state.FirmwareType) + "\"" : "";
            return "<firmware" + type + "><version major=\"" + v.Major + "\" minor=\"" + v.Minor + "\" release=\"" + v.Build +
                "\" build=\"" + v.Revision + "\" qualificationlevel=\"" + SecurityElement.Escape(state.FirmwareQualification) + "\" /><platforms><platform name=\"picocom\" /></platforms></firmware>";
        }

        /// <summary>
        /// Installs what the client uploaded: the version and qualification of its package
        /// (update.bpk2, read as the client reads it), or of the firmware description when there
        /// is no package; the description's type when given. Without either there is nothing to install.
        /// </summary>
        private Reply InstallFirmware()
        {
            FileEntry entry, package;
            bool described = state.PackageFiles.TryGetValue("firmware.desc", out entry);
            if (!state.PackageFiles.TryGetValue("update.bpk2", out package) && !described)
                return Reply.Error("no firmware uploaded");
            try
            {
                if (described)
                {
                    // Load, not Parse: the client's description starts with a byte order mark
                    var firmware = System.Xml.Linq.XElement.Load(new MemoryStream(entry.Data));
                    var version = firmware.Element("version");
                    state.Firmware = new Version((int)version.Attribute("major"), (int)version.Attribute("minor"),
                        (int)version.Attribute("release"), (int)version.Attribute("build"));
                    state.FirmwareType = (string)firmware.Attribute("type");
                    state.FirmwareQualification = (string)version.Attribute("qualificationlevel");
                }
                if (package != null)
                    state.Firmware = PackageVersion(package.Data, out state.FirmwareQualification);
            }
            catch (Exception ex)
            {
                return Reply.Error("bad firmware: " + ex.Message);
            }
            state.AddLog("FW_UPGRADE_DONE", "version=" + state.Firmware + ";");
            return Reply.Done();
        }

        private static Version PackageVersion(byte[] data, out string level)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, data);
                using (var package = new BuCoClient.BPK2File(file))
                {
                    Version version;
                    if (!package.Load() || !package.GetVersion(out version, out level))
                        throw new FormatException("not a firmware package");
                    return version;
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        #endregion

        private static string Value(Dictionary<string, string> values, string key)
        {
            string value;
            return values != null && values.TryGetValue(key, out value) ? value : null;
        }

        private static int Int(Dictionary<string, string> values, string key, int fallback)
        {
            int value;
            return int.TryParse(Value(values, key), out value) ? value : fallback;
        }

        private static long Long(Dictionary<string, string> values, string key, long fallback)
        {
            long value;
            return long.TryParse(Value(values, key), out value) ? value : fallback;
        }

        private static bool Flag(Dictionary<string, string> values, string key, bool fallback)
        {
            string value = Value(values, key);
            return value == null ? fallback : value == "1" || value.ToLower() == "true";
        }
    }
}
