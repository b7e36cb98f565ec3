/*
 * Drives a BuCo unit over a pool of sockets. Every public operation builds a RequestPacket, sends
 * it through Request on a pooled socket that is connected and, when needed, logged in again, and
 * turns the reply into a bool, text, bytes or parsed records. Login and GetSocket share the login
 * state (username, password, loggedIn), so a socket that connects anew replays the last
 * credentials that worked, and Connected follows the outcome of each request. Configuration work
 * goes through the Running, Temporary and Commissioning databases; the running configuration is
 * cached under runningLock and dropped by every call that changes it. Changes to state are
 * announced through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using log4net;
using Utilities;
using ZalnoTo.DomainModel;
using ZalnoTo.Formats;

namespace ZalnoTo
{
    /// <summary>
    /// Talks to a BuCo over BuCoSocket frames. The payloads are listed in BuCoProtocol. Connects and
    /// logs in at construction; every pooled socket that connects anew replays the login, so the
    /// object stays usable after Disconnect and Dispose.
    /// </summary>
    public class BuCoController : IBuCoController
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BuCoController));
        private const int MaxSockets = 8;
        /// <summary>
        /// Serves as both ID and Owner of every block this client sends, and as the block_id when
        /// it resets them, so all controllers on one machine share a single block identity.
        /// </summary>
        private static readonly string ClientOwner = "PC_Client_" + Environment.MachineName;

        private SocketPool pool;
        private BuCoStateMonitor monitor;
        /// <summary>
        /// Guards runningConfig only; InvalidateRunningConfig raises its change event after leaving
        /// the lock.
        /// </summary>
        private readonly object runningLock = new object();
        private BuCo runningConfig;
        private string username;
        private string password;
        /// <summary>
        /// Set once a login has worked and cleared only when a replayed login is refused; GetSocket
        /// replays the stored credentials only while it is set.
        /// </summary>
        private bool loggedIn;
        private bool connected;
        private UserLevel userLevel = UserLevel.None;
        /// <summary>
        /// Stays -1 until the first valid reply. After that every valid reply updates it, a refused
        /// login included.
        /// </summary>
        private int protocolVersion = -1;
        /// <summary>
        /// Filled by the first DeviceType read that succeeds, then kept for the life of the
        /// controller.
        /// </summary>
        private DeviceType? deviceType;
        /// <summary>
        /// AbortDiscover writes it from any thread and Discover's progress checks read it, hence
        /// volatile.
        /// </summary>
        private volatile bool abortDiscover;

        public BuCoController(string host, int port, string username, string password, BuCoSocketConstructor socketConstructor, bool startMonitor = true)
        {
            Host = host;
            Port = port;
            // Every socket the pool creates comes from socketConstructor for this host and port.
            pool = new SocketPool(() => socketConstructor(host, port), MaxSockets);
            monitor = new BuCoStateMonitor(this);

            // A failed first login does not throw. The error is logged and the object is left not
            // connected, so callers must check Connected or LoginFailed.
            try
            {
                Login(username, password, false);
            }
            catch (Exception ex)
            {
                log.Error("BuCoController()", ex);
                SetConnected(false);
            }

            // The monitor threads are started here only when the first login made the controller
            // connected.
            if (startMonitor && Connected)
                monitor.StartThreads();
        }

        #region Session

        public string Host { get; private set; }
        public int Port { get; private set; }
        public bool LoginFailed { get; private set; }
        public bool Local { get { return false; } }

        public bool Connected { get { return connected; } }

        public IBuCoStateMonitor Monitor { get { return monitor; } }

        public UserLevel UserLevel
        {
            get { return userLevel; }
            private set { if (userLevel != value) { userLevel = value; Changed("UserLevel"); } }
        }

        public int ProtocolVersion { get { return protocolVersion; } }
        /// <summary>
        /// A version of -1 (no reply yet) counts as neither too old nor too new. With, say, Oldest
        /// 3, Current 5 and Newest 6, version 4 breaks compatibility, 2 is too old and 7 is too
        /// new.
        /// </summary>
        public bool IsProtocolTooOld { get { return protocolVersion >= 0 && protocolVersion < BuCoProtocol.OldestProtocolVersion; } }
        public bool IsProtocolTooNew { get { return protocolVersion > BuCoProtocol.NewestProtocolVersion; } }
        public bool DoesProtocolBreakCompatibility { get { return protocolVersion >= BuCoProtocol.OldestProtocolVersion && protocolVersion < BuCoProtocol.CurrentProtocolVersion; } }

        /// <summary>
        /// reconnect, or other credentials, drop the pooled sockets first, so the login goes out on a
        /// fresh connection and no socket keeps another user's session. A refused login keeps an
        /// earlier session; without one the controller is not connected.
        /// </summary>
        public bool Login(string user, string password, bool reconnect)
        {
            // With the same credentials and no reconnect, the pooled sockets are kept as they are.
            if (reconnect || user != this.username || password != this.password)
                pool.Clear();

            bool refused;
            UserLevel level;
            // GetSocket(false) keeps a fresh socket from replaying the old credentials before this
            // login goes out.
            IBuCoSocket socket = GetSocket(false);
            if (socket == null)
            {
                // Failing to connect at all is not a refusal, so LoginFailed stays false.
                LoginFailed = false;
                SetConnected(false);
                return false;
            }
            using (socket)
            {
                if (SendLogin(socket, user, password, out level, out refused))
                {
                    this.username = user;
                    this.password = password;
                    loggedIn = true;
                    LoginFailed = false;
                    UserLevel = level;
                    SetConnected(true);
                    return true;
                }
                // The refused connection is dropped, so the next request logs in again with the
                // credentials that worked.
                socket.Disconnect();
            }

            // If an earlier session exists and this login is refused, Connected and UserLevel keep
            // their values and only LoginFailed turns true. If no reply came (refused false), the
            // controller is marked disconnected even with an earlier session.
            LoginFailed = refused;
            if (!loggedIn || !refused)
            {
                if (!loggedIn)
                    UserLevel = UserLevel.None;
                SetConnected(false);
            }
            return false;
        }

        private bool SendLogin(IBuCoSocket socket, string user, string password, out UserLevel level, out bool refused)
        {
            level = UserLevel.None;
            refused = false;
            // Null credentials are sent as empty strings.
            var request = new RequestPacket(RequestPacketType.msg_login_plain, "", BuCoProtocol.Login.Generate("user", user ?? "", "password", password ?? ""));
            ResponsePacket r = socket.SendPacket(request) ? socket.ReceivePacketFilterPings() : null;
            if (r == null || !r.Valid)
                return false;
            // The version is recorded before the refusal check, so even a refused login reveals
            // which protocol the device speaks.
            SetProtocolVersion(r.Version);
            // The device refuses by answering with the msg_error code, the same code Ok treats as
            // failure.
            if (r.Return == (int)RequestPacketType.msg_error)
            {
                refused = true;
                return false;
            }
            // Only the user level is kept from the parsed reply.
            var admin = BuCoProtocol.LoginReply.Parse(r.PayloadAsString, new AdminUser());
            level = admin.Level;
            return true;
        }

        /// <summary>
        /// A pooled socket, connected (and logged in when replay is set and a login worked before),
        /// or null when no connection could be made.
        /// </summary>
        private IBuCoSocket GetSocket(bool replayLogin)
        {
            IBuCoSocket socket;
            try
            {
                socket = pool.GetObject();
            }
            catch (Exception ex)
            {
                log.Error("GetSocket()", ex);
                return null;
            }

            // An already connected socket is returned without a login replay and keeps whatever
            // session it had. Login clears the pool when the credentials change, so no such socket
            // outlives a change of user.
            if (socket.Connected)
                return socket;

            // A socket that cannot connect is disposed instead of returned, and the caller gets
            // null.
            socket.Connect();
            if (!socket.Connected)
            {
                socket.Dispose();
                return null;
            }

            // replayLogin is false only for Login itself, which sends its own credentials.
            if (replayLogin && loggedIn)
            {
                UserLevel level;
                bool refused;
                if (!SendLogin(socket, username, password, out level, out refused))
                {
                    socket.Disconnect();
                    socket.Dispose();
                    // Only a refusal ends the stored session. A lost or invalid reply leaves
                    // loggedIn set, so a later socket tries the same credentials again.
                    if (refused)
                    {
                        loggedIn = false;
                        LoginFailed = true;
                        UserLevel = UserLevel.None;
                    }
                    return null;
                }
                UserLevel = level;
            }
            return socket;
        }

        private ResponsePacket Request(RequestPacket request)
        {
            try
            {
                // Any request can be the one that reconnects and replays the login.
                IBuCoSocket socket = GetSocket(true);
                if (socket == null)
                {
                    SetConnected(false);
                    return null;
                }
                using (socket)
                {
                    ResponsePacket r = socket.SendPacket(request) ? socket.ReceivePacketFilterPings() : null;
                    if (r == null || !r.Valid)
                    {
                        // A missing or invalid reply drops the connection, so the next request
                        // starts on a fresh one.
                        socket.Disconnect();
                        SetConnected(false);
                        return null;
                    }
                    SetProtocolVersion(r.Version);
                    // Connected follows loggedIn, not just the reply. If no login has worked, or a
                    // replay was refused, an answered request still leaves the controller not
                    // connected.
                    SetConnected(loggedIn);
                    return r;
                }
            }
            catch (Exception ex)
            {
                log.Error("Request()", ex);
                SetConnected(false);
                return null;
            }
        }

        private ResponsePacket Request(RequestPacketType type, string path, string payload)
        {
            return Request(new RequestPacket(type, path, payload ?? ""));
        }

        /// <summary>
        /// A reply counts as failed when it is absent, invalid or answers with the msg_error code.
        /// </summary>
        private static bool Ok(ResponsePacket r)
        {
            return r != null && r.Valid && r.Return != (int)RequestPacketType.msg_error;
        }

        private bool Send(RequestPacketType type, string path, string payload = "")
        {
            return Ok(Request(type, path, payload));
        }

        /// <summary>
        /// The reply text, or null on failure.
        /// </summary>
        private string Text(RequestPacketType type, string path, string payload = "")
        {
            var r = Request(type, path, payload);
            return Ok(r) ? r.PayloadAsString : null;
        }

        /// <summary>
        /// The whole reply of a download, re-requesting from Offset while the device sends it in
        /// parts (Size = total); null on failure.
        /// </summary>
        private byte[] Download(RequestPacketType type, string path)
        {
            // One request object serves every part; only its Offset changes between them.
            var request = new RequestPacket(type, path);
            var r = Request(request);
            if (!Ok(r))
                return null;
            // A single reply that already reaches Size is returned as it is, without copying.
            if (r.Offset + r.Payload.Length >= r.Size)
                return r.Payload;

            using (var data = new MemoryStream())
            {
                data.Write(r.Payload, 0, r.Payload.Length);
                // Example: Size 10000 with parts of 4000 bytes. The first reply gives 4000, the
                // loop asks at Offset 4000 and then 8000, and stops at 10000. An empty part ends
                // the loop with the bytes received so far. Any failed part makes the whole
                // download null.
                while (Ok(r) && r.Payload.Length > 0 && data.Length < r.Size)
                {
                    request.Offset = (int)data.Length;
                    r = Request(request);
                    if (!Ok(r))
                        return null;
                    data.Write(r.Payload, 0, r.Payload.Length);
                }
                return data.ToArray();
            }
        }

        private string DownloadText(RequestPacketType type, string path)
        {
            var data = Download(type, path);
            return data != null ? Encoding.UTF8.GetString(data) : null;
        }

        /// <summary>
        /// Sends the stream in ChunkSize pieces, request Offset = position.
        /// </summary>
        private bool Upload(RequestPacketType type, string name, Stream data)
        {
            // Each chunk goes out at the stream position it was read from. A stream of two and a
            // half chunks is sent as full chunks at offsets 0 and ChunkSize, then a half chunk at
            // 2 × ChunkSize.
            byte[] buffer = new byte[BuCoProtocol.ChunkSize];
            int offset = 0;
            do
            {
                int read = 0, n;
                // The buffer is filled completely unless the stream ends, since Read may return
                // fewer bytes than asked.
                while (read < buffer.Length && (n = data.Read(buffer, read, buffer.Length - read)) > 0)
                    read += n;
                byte[] chunk = new byte[read];
                Buffer.BlockCopy(buffer, 0, chunk, 0, read);
                if (!Ok(Request(new RequestPacket(type, name, chunk) { Offset = offset })))
                    return false;
                offset += read;
                // A short chunk marks the end. If the length is a whole number of chunks, an extra
                // empty chunk at the final offset ends the upload; an empty stream sends one empty
                // chunk at offset 0. A failed chunk stops the upload and returns false.
                if (read < buffer.Length)
                    return true;
            } while (true);
        }

        /// <summary>
        /// The records of a list reply, parsed a line each; null on failure.
        /// </summary>
        private List<T> ReadList<T>(RequestPacketType type, string path, Func<string, T> parse)
        {
            string text = Text(type, path);
            // Lines that parse to null are dropped from the list; only a failed request gives
            // null.
            return text != null ? BuCoProtocol.FromLines(text).Select(parse).Where(o => o != null).ToList() : null;
        }

        private void SetConnected(bool value)
        {
            // Events fire only on a real change, so a run of failures raises Connected once.
            if (connected != value)
            {
                connected = value;
                Changed("Connected");
            }
        }

        private void SetProtocolVersion(int version)
        {
            if (protocolVersion != version)
            {
                protocolVersion = version;
                Changed("ProtocolVersion");
            }
        }

        public bool CheckConnected()
        {
            // Send goes first, so Connected reflects this round trip. A device that answers while
            // no login has worked still gives false.
            return Send(RequestPacketType.msg_presence, "") && Connected;
        }

        /// <summary>
        /// Logs out and drops every socket; the next request connects and logs in again.
        /// </summary>
        public void Disconnect()
        {
            // Logout is sent only while connected, since Send from a disconnected state would
            // first open a new connection.
            if (connected)
                Send(RequestPacketType.msg_logout, "");
            // loggedIn and the stored credentials survive, which lets the next request replay the
            // login.
            pool.Clear();
            SetConnected(false);
        }

        public void Dispose()
        {
            monitor.StopThreads(false);
            Disconnect();
        }

        public DeviceType DeviceType
        {
            get
            {
                // Parsing ignores case and surrounding whitespace. A failed or unrecognised reply
                // returns Unknown without caching, so the next read asks the device again.
                if (deviceType == null)
                {
                    DeviceType type;
                    string text = Text(RequestPacketType.msg_get_buco_type, "");
                    if (text == null || !Enum.TryParse(text.Trim(), true, out type))
                        return DeviceType.Unknown;
                    deviceType = type;
                }
                return deviceType.Value;
            }
        }

        #endregion

        #region Configuration

        public BuCo RunningConfig
        {
            get
            {
                lock (runningLock)
                {
                    // A failed download returns the newly built, possibly half-filled object
                    // without caching it, so the next read tries again.
                    if (runningConfig == null)
                    {
                        BuCo buCo = new BuCo(monitor);
                        if (!DownloadConfig(ref buCo, ConfigDatabase.Running))
                            return buCo;
                        runningConfig = buCo;
                    }
                    return runningConfig;
                }
            }
        }

        public void InvalidateRunningConfig()
        {
            lock (runningLock)
                runningConfig = null;
            // The event is raised outside the lock, so handlers run without holding runningLock.
            Changed("RunningConfig");
        }

        /// <summary>
        /// -1 when the configuration names no model version.
        /// </summary>
        public int ModelVersion
        {
            get
            {
                BuCo run = RunningConfig;
                // The check is on the raw parameter, so a configuration that never stored
                // Configuration.ModelVersion reads -1.
                return run.GetParameter("Configuration.ModelVersion") == null ? -1 : run.ModelVersion;
            }
        }

        /// <summary>
        /// Read from the device on every call, so a commit by another client is seen.
        /// </summary>
        public int? CommitNumber
        {
            get
            {
                int value;
                // A missing parameter, a failed read or a non-numeric value gives null.
                return int.TryParse(GetParameter(BuCoProtocol.CommitNumberParameter), out value) ? value : (int?)null;
            }
        }

        public string ConfigModeString
        {
            get
            {
                string text = Text(RequestPacketType.msg_get_configmode, "");
                // An empty reply and a failed request both mean no config mode, which is what
                // ConfigMode tests.
                return !String.IsNullOrEmpty(text) ? text : null;
            }
            set
            {
                // A null value is sent as an empty string. The change events fire only after the
                // device accepted it.
                if (Send(RequestPacketType.msg_set_configmode, "", value ?? ""))
                {
                    Changed("ConfigModeString");
                    Changed("ConfigMode");
                }
            }
        }

        /// <summary>
        /// Every read costs a round trip to the device.
        /// </summary>
        public bool ConfigMode { get { return ConfigModeString != null; } }

        /// <summary>
        /// Any database not listed here has no download code, so every read or download of it
        /// fails.
        /// </summary>
        private static RequestPacketType? DownloadCode(ConfigDatabase db)
        {
            switch (db)
            {
                case ConfigDatabase.Running: return RequestPacketType.msg_download_running_config;
                case ConfigDatabase.Temporary: return RequestPacketType.msg_download_tmp_config;
                case ConfigDatabase.Commissioning: return RequestPacketType.msg_download_commissioning_config;
                default: return null;
            }
        }

        /// <summary>
        /// Only Running and Temporary have an upload code; UploadConfig rejects every other
        /// database.
        /// </summary>
        private static RequestPacketType? UploadCode(ConfigDatabase db)
        {
            switch (db)
            {
                case ConfigDatabase.Running: return RequestPacketType.msg_upload_running_config;
                case ConfigDatabase.Temporary: return RequestPacketType.msg_upload_tmp_config;
                default: return null;
            }
        }

        public bool ReadConfig(ConfigDatabaseList list, ConfigDatabase db, out Stream result)
        {
            result = null;
            var code = DownloadCode(db);
            if (code == null)
                return false;
            // The list is named on the wire by its enum name, sent as the request path.
            var data = Download(code.Value, list.ToString());
            if (data == null)
                return false;
            result = new MemoryStream(data);
            return true;
        }

        public bool ReadConfig(ConfigDatabaseList list, ConfigDatabase db, out string text)
        {
            text = null;
            var code = DownloadCode(db);
            if (code == null)
                return false;
            text = DownloadText(code.Value, list.ToString());
            return text != null;
        }

        /// <summary>
        /// Parses the configuration and its metadata into buCo, which is created when null.
        /// </summary>
        public bool DownloadConfig(ref BuCo buCo, ConfigDatabase db)
        {
            // The whole configuration is downloaded first and the metadata second. Both must
            // succeed, and the metadata is parsed into the same object.
            var code = DownloadCode(db);
            if (code == null)
                return false;
            try
            {
                string text = DownloadText(code.Value, BuCoProtocol.ConfigWhole);
                if (text == null)
                    return false;
                // buCo is created only after the first download worked, so a caller passing null
                // gets null back on an early failure.
                if (buCo == null)
                    buCo = new BuCo(monitor);
                // A blank reply counts as success and leaves buCo as it was.
                if (!String.IsNullOrWhiteSpace(text))
                    buCo.Parse(text);

                string metadata = DownloadText(code.Value, BuCoProtocol.Metadata);
                if (metadata == null)
                    return false;
                if (!String.IsNullOrWhiteSpace(metadata))
                    new BuCoMetadataFormat().Parse(metadata, buCo);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("DownloadConfig()", ex);
                return false;
            }
        }

        public bool UploadConfig(BuCo buCo, ConfigDatabase db, bool uploadConfigScript, bool clearFloorplans = true)
        {
            var code = UploadCode(db);
            if (code == null)
                return false;
            try
            {
                // The target database is cleared first (for Running this also drops the cached
                // running configuration), so a failure later on leaves it cleared or only partly
                // written.
                if (!ClearConfig(db, clearFloorplans))
                    return false;
                // Only uploads to Temporary are stamped with the client's current model version.
                if (db == ConfigDatabase.Temporary)
                    buCo.ModelVersion = BuCo.CurrentModelVersion;
                if (!Send(code.Value, BuCoProtocol.ConfigWhole, buCo.Generate()))
                    return false;
                if (!Send(code.Value, BuCoProtocol.Metadata, new BuCoMetadataFormat().Generate(buCo)))
                    return false;
                if (uploadConfigScript)
                {
                    // The script is generated for the protocol version the device last reported.
                    var script = new Script(buCo) { Name = BuCoProtocol.ConfigScriptName, Text = new ConfigScriptGenerator().GenerateScript(buCo, ProtocolVersion) };
                    if (!UploadScript(script))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error("UploadConfig()", ex);
                return false;
            }
        }

        /// <summary>
        /// Blocks resets every block; Balance has no store on the device.
        /// </summary>
        public bool ClearConfig(ConfigDatabase db, bool clearFloorplans = true)
        {
            RequestPacketType code;
            switch (db)
            {
                case ConfigDatabase.Running: code = RequestPacketType.msg_clear_running_config; break;
                case ConfigDatabase.Temporary: code = RequestPacketType.msg_clear_tmp_config; break;
                case ConfigDatabase.Commissioning: code = RequestPacketType.msg_clear_commissioning_config; break;
                case ConfigDatabase.Blocks: return Send(RequestPacketType.msg_block_reset, "", "");
                // Balance and any other unlisted database count as cleared without a request.
                default: return true;
            }
            // clearFloorplans is sent as the floorplans flag.
            bool ok = Send(code, "", BuCoProtocol.ClearOrCommit.Generate("floorplans", clearFloorplans));
            if (ok && db == ConfigDatabase.Running)
                InvalidateRunningConfig();
            return ok;
        }

        public bool CommitConfig(ConfigDatabase db, bool includeFloorplans)
        {
            RequestPacketType code;
            switch (db)
            {
                case ConfigDatabase.Temporary: code = RequestPacketType.msg_commit_tmp_config; break;
                case ConfigDatabase.Commissioning: code = RequestPacketType.msg_commit_commissioning_config; break;
                default: return false;
            }
            // The commit, the config write and the script commit run in that order and stop at the
            // first failure.
            bool ok = Send(code, "", BuCoProtocol.ClearOrCommit.Generate("floorplans", includeFloorplans))
                && Send(RequestPacketType.msg_config_write, "")
                && CommitScripts();
            // The cache is dropped whatever the outcome, since an earlier step may already have
            // changed the running configuration.
            InvalidateRunningConfig();
            return ok;
        }

        public XElement DownloadFloorplans()
        {
            // Floorplans are read from the running database. A blank reply gives null, and text
            // that is not well-formed XML makes XElement.Parse throw to the caller.
            string xml = DownloadText(RequestPacketType.msg_download_running_config, BuCoProtocol.Floorplans);
            if (String.IsNullOrWhiteSpace(xml))
                return null;
            return XElement.Parse(xml);
        }

        public bool UploadFloorplans(BuCo buCo)
        {
            // Floorplans are written to the temporary database, not the running one.
            return Send(RequestPacketType.msg_upload_tmp_config, BuCoProtocol.Floorplans, buCo.Floorplans.ToString());
        }

        public string GetParameter(string key)
        {
            string text;
            // Every call downloads the whole parameter list from the device instead of using the
            // cached RunningConfig. The first line with the key wins; a missing key or a failed
            // read gives null.
            if (!ReadConfig(ConfigDatabaseList.parameter, ConfigDatabase.Running, out text))
                return null;
            var format = new ParameterFormat(false);
            return BuCoProtocol.FromLines(text).Select(l => format.Parse(l, new Parameter())).Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();
        }

        public bool SetParameter(string key, string value)
        {
            string line = new ParameterFormat(false).Generate(new Parameter(key, value));
            // The single line is sent as a one-line list to the running parameter list. On success
            // the cached configuration is dropped so the next read sees the change.
            bool ok = Send(RequestPacketType.msg_upload_running_config, ConfigDatabaseList.parameter.ToString(), BuCoProtocol.ToLines(new[] { line }));
            if (ok)
                InvalidateRunningConfig();
            return ok;
        }

        public bool ClearStoredData(ClearDataType type)
        {
            return Send(RequestPacketType.msg_clear_stored_data, type.ToString());
        }

        public bool MakeVirgin(bool uploadEmpty)
        {
            // The running configuration is read before anything is cleared, so the values
            // RestoreEverlastingParams keeps come from the unit's state before the reset.
            BuCo run = RunningConfig;
            // All three databases are cleared together with their floorplans, stopping at the
            // first failure.
            bool ok = Send(RequestPacketType.msg_clear_running_config, "", BuCoProtocol.ClearOrCommit.Generate("floorplans", true))
                && Send(RequestPacketType.msg_clear_tmp_config, "", BuCoProtocol.ClearOrCommit.Generate("floorplans", true))
                && Send(RequestPacketType.msg_clear_commissioning_config, "", BuCoProtocol.ClearOrCommit.Generate("floorplans", true));
            if (ok && uploadEmpty)
            {
                // The empty configuration goes through Temporary and a commit, without floorplans
                // and without a config script.
                BuCo virgin = new BuCo(null);
                RestoreEverlastingParams(run, virgin);
                ok = UploadConfig(virgin, ConfigDatabase.Temporary, false) && CommitConfig(ConfigDatabase.Temporary, false);
            }
            // The cache is dropped even on failure, since a partial clear may already have changed
            // the running database.
            InvalidateRunningConfig();
            return ok;
        }

        private static readonly string[] EverlastingParams =
        {
            "BUCO_MACADDRESS", "IPAddress", "SubnetMask", "DefaultGateway", "PrimaryDNS", "SecondaryDNS",
            "UseDHCP", "NtpServer", "TimeZone", "ioKey2w", "BuCoVersion"
        };

        /// <summary>
        /// Carries the parameters the unit needs to stay reachable, and the licence, into the
        /// virgin configuration.
        /// </summary>
        public void RestoreEverlastingParams(BuCo runningBuCo, BuCo virginBuCo)
        {
            // If either configuration is null, nothing is copied.
            if (runningBuCo == null || virginBuCo == null)
                return;
            foreach (var key in EverlastingParams)
            {
                string value = runningBuCo.GetParameter(key);
                // A parameter the running configuration lacks stays unset rather than being
                // written as null.
                if (value != null)
                    virginBuCo.SetParameter(key, value);
            }
            virginBuCo.License = runningBuCo.License;
        }

        #endregion

        #region Scripts

        public bool UploadScript(Script script)
        {
            return Send(RequestPacketType.msg_script_upload, script.Name, script.Text ?? "");
        }

        public bool DownloadScript(string name, out Script script)
        {
            script = null;
            string text = Text(RequestPacketType.msg_script_download, name);
            if (text == null)
                return false;
            // Building the Script reads RunningConfig, which downloads it when it is not cached.
            script = new Script(RunningConfig) { Name = name, Text = text };
            return true;
        }

        public bool CommitScripts()
        {
            return Send(RequestPacketType.msg_commit_scripts, "");
        }

        #endregion

        #region Hardware, discovery, actuators

        public bool DetectHardware()
        {
            return Send(RequestPacketType.msg_detect_hardware, "");
        }

        /// <summary>
        /// The number of devices found on the hardware, -1 on failure.
        /// </summary>
        public int DiscoverHardware(Hardware hw)
        {
            int count;
            string text = Text(RequestPacketType.msg_discover, hw.ID);
            // A failed request and a reply that is not an integer both give -1.
            return text != null && int.TryParse(text.Trim(), out count) ? count : -1;
        }

        public bool FindActuator(string act, bool updateComissioning)
        {
            int result;
            string text = Text(RequestPacketType.msg_find_actuator_single, act, BuCoProtocol.FindActuator.Generate("update", updateComissioning));
            // Any result from AlreadyExisted upward in DetectHardwareResult counts as success.
            // Lower codes and unreadable replies are failures.
            return text != null && int.TryParse(text.Trim(), out result) && result >= (int)DetectHardwareResult.AlreadyExisted;
        }

        /// <summary>
        /// A remote already in buCo is returned as it is.
        /// </summary>
        public bool FindRemote(string remoteID, BuCo buCo, out Remote remote)
        {
            remote = null;
            string text = Text(RequestPacketType.msg_find_remote, remoteID);
            // An empty reply means the remote was not found.
            if (String.IsNullOrEmpty(text))
                return false;
            if (buCo == null)
                buCo = RunningConfig;
            // A null buCo falls back to the running configuration. The reply is parsed into a new
            // Remote only to learn its ID; if buCo already holds that ID, its own object is
            // returned and the parsed one is dropped.
            Remote found = new RemoteFormat(false).Parse(text, new Remote(buCo));
            remote = buCo.Remotes.FirstOrDefault(r => r.ID == found.ID) ?? found;
            return true;
        }

        /// <summary>
        /// Detects the hardware, discovers the actuators on each SDN adapter (and the manual ones),
        /// the sensors on each sensor box and the remotes into the commissioning configuration,
        /// commits it to running and returns it.
        /// </summary>
        public BuCo Discover(BuCoControllerDiscoverEvent progress, string[] manualMotorIDs = null, IEnumerable<string> ignoreHardware = null)
        {
            // Cleared at the start, so an abort from an earlier run does not end this one.
            abortDiscover = false;
            // report forwards progress and answers whether to go on. An abort takes effect only at
            // the next report, after any request in progress has finished.
            Func<DiscoverProgress, int, int, bool> report = (p, step, of) =>
            {
                if (progress != null)
                    progress(this, p, step, of);
                return !abortDiscover;
            };
            // end reports the final state as step 1 of 1 and returns null, the result of every
            // aborted or failed run.
            Func<DiscoverProgress, BuCo> end = (p) =>
            {
                if (progress != null)
                    progress(this, p, 1, 1);
                return null;
            };

            try
            {
                Stream ipios;
                if (!report(DiscoverProgress.DiscoverIPIO, 1, 1))
                    return end(DiscoverProgress.DiscoverAborted);
                // Reading the ipio list of the commissioning database must succeed before anything
                // else starts.
                if (!ReadConfig(ConfigDatabaseList.ipio, ConfigDatabase.Commissioning, out ipios))
                    return end(DiscoverProgress.DiscoverFailed);

                if (!report(DiscoverProgress.DiscoverHardware, 1, 1))
                    return end(DiscoverProgress.DiscoverAborted);
                BuCo commissioning = new BuCo(monitor);
                // Hardware detection runs first. The adapter and sensor box lists below come from
                // the commissioning configuration downloaded after it.
                if (!DetectHardware() || !DownloadConfig(ref commissioning, ConfigDatabase.Commissioning))
                    return end(DiscoverProgress.DiscoverFailed);

                // Hardware whose ID is in ignoreHardware is skipped for both actuators and
                // sensors.
                Func<Hardware, bool> wanted = h => ignoreHardware == null || !ignoreHardware.Contains(h.ID);
                var adapters = commissioning.SDNAdapters.Where(wanted).ToList();
                var manual = manualMotorIDs ?? new string[0];
                // Adapters and manual IDs share one count. Two adapters and three manual IDs
                // report actuator steps 1 to 5 of 5, adapters first.
                int steps = adapters.Count + manual.Length, step = 0;
                foreach (var hw in adapters)
                {
                    if (!report(DiscoverProgress.DiscoverActuators, ++step, steps))
                        return end(DiscoverProgress.DiscoverAborted);
                    if (DiscoverHardware(hw) < 0)
                        return end(DiscoverProgress.DiscoverFailed);
                }
                foreach (var id in manual)
                {
                    if (!report(DiscoverProgress.DiscoverActuators, ++step, steps))
                        return end(DiscoverProgress.DiscoverAborted);
                    if (!Send(RequestPacketType.msg_discover_actuator, id))
                        return end(DiscoverProgress.DiscoverFailed);
                }

                var sensorboxes = commissioning.Sensorboxes.Where(wanted).ToList();
                // Sensor steps count again from 1, out of the number of sensor boxes kept.
                step = 0;
                foreach (var hw in sensorboxes)
                {
                    if (!report(DiscoverProgress.DiscoverSensors, ++step, sensorboxes.Count))
                        return end(DiscoverProgress.DiscoverAborted);
                    if (DiscoverHardware(hw) < 0)
                        return end(DiscoverProgress.DiscoverFailed);
                }

                if (!report(DiscoverProgress.DiscoverRemotes, 1, 1))
                    return end(DiscoverProgress.DiscoverAborted);
                if (!Send(RequestPacketType.msg_detect_remote, ""))
                    return end(DiscoverProgress.DiscoverFailed);
                // No message optimizes radio coverage: the client picks each actuator's adapter
                // (BuCo.AssignHardware) from the discovered RSSI values.
                if (!report(DiscoverProgress.DiscoverOptimizing, 1, 1))
                    return end(DiscoverProgress.DiscoverAborted);
                if (!report(DiscoverProgress.DiscoverCommit, 1, 1))
                    return end(DiscoverProgress.DiscoverAborted);
                // The commissioning database is committed, then downloaded again, so the result
                // holds what the device stored.
                if (!CommitConfig(ConfigDatabase.Commissioning, false))
                    return end(DiscoverProgress.DiscoverFailed);

                BuCo result = new BuCo(monitor);
                if (!DownloadConfig(ref result, ConfigDatabase.Commissioning))
                    return end(DiscoverProgress.DiscoverFailed);
                // The answer of the success report is ignored, so an abort asked for at this point
                // no longer drops the result.
                report(DiscoverProgress.DiscoverSuccess, 1, 1);
                return result;
            }
            catch (Exception ex)
            {
                log.Error("Discover()", ex);
                return end(DiscoverProgress.DiscoverFailed);
            }
        }

        public void AbortDiscover()
        {
            // Can be called from another thread while Discover runs; it only sets the flag the
            // next progress check reads.
            abortDiscover = true;
        }

        public string GenerateIOKey2w()
        {
            return Text(RequestPacketType.msg_generate_2w_key, "");
        }

        public bool SetKeyTransferMode(bool state, ref string msg)
        {
            // msg changes only on success, and then holds the reply text.
            string text = Text(RequestPacketType.msg_share_2w_key, "", BuCoProtocol.KeyTransfer.Generate("mode", state));
            if (text == null)
                return false;
            msg = text;
            return true;
        }

        public bool RemoveIPIO(IPIO oldIPIO)
        {
            return Send(RequestPacketType.msg_ipio_register, oldIPIO.ID, BuCoProtocol.RemoveIPIO.Generate("remove", true));
        }

        public bool MakeActuatorVirgin(Actuator actuator)
        {
            return Send(RequestPacketType.msg_actuator_virgin, actuator.ID, BuCoProtocol.ActuatorVirgin.Generate("virgin", true));
        }

        public bool SetActuatorTurnDirection(Actuator actuator, bool direction)
        {
            return Send(RequestPacketType.msg_set_actuator_turn_direction, actuator.ID, BuCoProtocol.TurnDirection.Generate("direction", direction));
        }

        public bool SetEndLimits(string actuatorID, int downLimit, int jogPulses)
        {
            return Send(RequestPacketType.msg_actuator_endlimits, actuatorID, BuCoProtocol.EndLimits.Generate("down_limit", downLimit, "jog", jogPulses));
        }

        public bool DeleteEndLimits(string actuatorID)
        {
            return Send(RequestPacketType.msg_actuator_endlimits, actuatorID, BuCoProtocol.EndLimits.Generate("delete", true));
        }

        /// <summary>
        /// name comes back as the device stored it.
        /// </summary>
        public bool SetNodeLabel(string actuatorID, ref string name)
        {
            string text = Text(RequestPacketType.msg_actuator_label, actuatorID, BuCoProtocol.NodeLabel.Generate("actuator_name", name));
            if (text == null)
                return false;
            // An empty reply keeps the name the caller passed in.
            if (text.Length > 0)
                name = text;
            return true;
        }

        public bool SetIpPositions(string actuatorID, IEnumerable<int> positions)
        {
            // The positions are written as decimal strings joined by the IpPositionList format,
            // then sent as one field.
            string list = BuCoProtocol.IpPositionList.UnTokenize(positions.Select(p => p.ToString()));
            return Send(RequestPacketType.msg_actuator_ip, actuatorID, BuCoProtocol.IpPositions.Generate("ip_positions", list));
        }

        public bool HardCodeGroups2Actuator(string actuatorID, IEnumerable<string> groupIDs)
        {
            var format = BuCoProtocol.ActuatorGroup;
            // One line is built per group, each naming the same actuator. An empty groupIDs sends
            // an empty list.
            var lines = groupIDs.Select(g => format.Generate("group_id", g, "actuator_id", actuatorID));
            return Send(RequestPacketType.msg_update_actuator_groups, actuatorID, BuCoProtocol.ToLines(lines));
        }

        public bool Wink(Actuator act)
        {
            return Send(RequestPacketType.msg_wink_actuator, act.ID);
        }

        public bool Wink(Group act)
        {
            bool ok = true;
            // The actuator list is copied first. Every actuator is winked even after a failure,
            // and the result is true only if all succeeded.
            foreach (var a in act.Actuators.ToList())
                ok &= Wink(a);
            return ok;
        }

        public ActuatorState GetActivateState(Actuator act)
        {
            return GetActivateState(act.ID, false);
        }

        /// <summary>
        /// Never null: an unknown state is ActuatorUnknown. The monitor's state is updated too.
        /// </summary>
        public ActuatorState GetActivateState(string actuatorID, bool uncached)
        {
            try
            {
                string text = Text(RequestPacketType.msg_actuator_status, actuatorID, BuCoProtocol.ActuatorStatus.Generate("uncached", uncached));
                if (!String.IsNullOrEmpty(text))
                {
                    // The format is given the monitor, and through it the parse updates the
                    // monitor's state. Exceptions from the request or the parse are logged, and
                    // the call falls through to an unknown state.
                    var state = new ActuatorStateFormat { Monitor = monitor }.Parse(text, null);
                    if (state != null)
                        return state;
                }
            }
            catch (Exception ex)
            {
                log.Error("GetActivateState()", ex);
            }
            return new ActuatorState(actuatorID) { Status = ActuatorStatus.ActuatorUnknown };
        }

        /// <summary>
        /// data is the raw reply; with parse set, the states also go into the monitor.
        /// </summary>
        public bool GetActuatorStateInfo(string actuatorID, out Stream data, bool uncached, bool parse)
        {
            data = null;
            var r = Request(RequestPacketType.msg_actuator_status, actuatorID, BuCoProtocol.ActuatorStatus.Generate("uncached", uncached));
            if (!Ok(r))
                return false;
            // data holds the raw payload whether or not it is also parsed.
            data = r.PayloadAsStream;
            if (parse)
                ParseActuatorStates(r.PayloadAsString, monitor);
            return true;
        }

        private void ParseActuatorStates(string text, IBuCoStateMonitor target)
        {
            var format = new ActuatorStateFormat { Monitor = target };
            // Each line is parsed only for its effect on target; the objects it returns are
            // dropped.
            foreach (var line in BuCoProtocol.FromLines(text))
                format.Parse(line, null);
        }

        /// <summary>
        /// The states of all actuators go into the monitor passed in, not the controller's own.
        /// BuCoStateMonitor.UseUncachedActuatorState decides the uncached flag.
        /// </summary>
        public bool UpdateActuatorsState(IBuCoStateMonitor monitor)
        {
            string text = Text(RequestPacketType.msg_actuator_status, BuCoProtocol.ActuatorsAll, BuCoProtocol.ActuatorStatus.Generate("uncached", BuCoStateMonitor.UseUncachedActuatorState));
            if (text == null)
                return false;
            ParseActuatorStates(text, monitor);
            return true;
        }

        public bool UpdateActuatorsState(Group group)
        {
            bool ok = true;
            // One request is sent per actuator, and every actuator is asked. The result is false
            // if any state came back unknown.
            foreach (var a in group.Actuators.ToList())
                ok &= GetActivateState(a.ID, false).Status != ActuatorStatus.ActuatorUnknown;
            return ok;
        }

        public bool UpdateCommandState(IBuCoStateMonitor monitor)
        {
            var format = new CommandStateFormat { Monitor = monitor };
            // The parsed list is discarded, since the parse feeds monitor. The call returns true
            // whenever the list could be read.
            return ReadList(RequestPacketType.msg_command_list, "", l => format.Parse(l, null)) != null;
        }

        public bool UpdateHardwareState(BuCo buCo)
        {
            var format = new HardwareStatusFormat();
            return ReadList(RequestPacketType.msg_hardware_status, "", l => format.Parse(l, null, buCo)) != null;
        }

        public bool UpdateSensorState(BuCo buCo)
        {
            // The BuCo's own monitor is used first, with the controller's monitor as the fallback.
            var format = new SensorValueFormat { Monitor = buCo.Monitor ?? monitor };
            return ReadList(RequestPacketType.msg_all_sensor_values, "", l => format.Parse(l, null)) != null;
        }

        public bool SetEmulatedSensorValue(Sensor sensor, int value)
        {
            return Send(RequestPacketType.msg_set_sensor_value, sensor.ID, BuCoProtocol.SensorValue.Generate("sensor_id", sensor.ID, "value", value));
        }

        #endregion

        #region Remotes

        public bool GetRemoteEventList(out List<RemoteEvent> events)
        {
            var format = new RemoteEventFormat();
            events = ReadList(RequestPacketType.msg_show_remote_list, "", l => format.Parse(l, new RemoteEvent()));
            return events != null;
        }

        public bool RemoteCommand(Remote remote, RemoteEventType eventType, RemoteCommandButtonType button)
        {
            return Send(RequestPacketType.msg_remote_send, remote.ID, BuCoProtocol.RemoteSend.Generate(
                "remote_id", remote.ID, "hardware_id", remote.HardwareID, "last_button_code", (int)button, "last_event", (int)eventType));
        }

        public bool RemoteCommand(Remote remote, int position, int angle)
        {
            return Send(RequestPacketType.msg_remote_send, remote.ID, BuCoProtocol.RemoteSend.Generate(
                "remote_id", remote.ID, "hardware_id", remote.HardwareID, "last_event", (int)RemoteEventType.Position, "position", position, "angle", angle));
        }

        public bool SetRemoteTimeout(Remote remote, int timeout)
        {
            return Send(RequestPacketType.msg_set_remote_timeout, remote != null ? remote.ID : "", BuCoProtocol.RemoteTimeout.Generate("timeout", timeout));
        }

        public bool ResetLocalToAutomatic(Remote remote)
        {
            return Send(RequestPacketType.msg_remote_disable, remote != null ? remote.ID : "", BuCoProtocol.RemoteDisable.Generate("time", 0));
        }

        public bool ReconfigureRemote(Remote remote)
        {
            return Send(RequestPacketType.msg_remote_reconfigure, remote.ID, new RemoteFormat(false).Generate(remote));
        }

        #endregion

        #region Blocks

        /// <summary>
        /// Example: a SecurityBlock on a Building group takes PCBuildingLockPriority, on any other
        /// target PCSecurityLockPriority. A plain block on a Comfort group takes
        /// PCLocalComfortPriority. Every value is read from the running configuration, which may be
        /// downloaded here.
        /// </summary>
        private int Priority(ClientBlockType type, IModelObject target)
        {
            BuCo run = RunningConfig;
            Group group = target as Group;
            switch (type)
            {
                case ClientBlockType.SecurityBlock:
                    return group != null && group.Type == GroupType.Building ? run.PCBuildingLockPriority : run.PCSecurityLockPriority;
                case ClientBlockType.WizardBlock:
                    return run.WizardControlPriority;
                default:
                    // An actuator or a null target takes the local actuator priority, and so do
                    // group types not listed below.
                    if (group == null)
                        return run.PCLocalActuatorPriority;
                    switch (group.Type)
                    {
                        case GroupType.Security: return run.PCLocalSecurityPriority;
                        case GroupType.Facade:
                        case GroupType.Building: return run.PCLocalFacadePriority;
                        case GroupType.Comfort: return run.PCLocalComfortPriority;
                        default: return run.PCLocalActuatorPriority;
                    }
            }
        }

        private bool SendBlock(string source, BlockType blockType, int priority, int position, int angle)
        {
            // ID and Owner are both ClientOwner, matching the block_id that SendUnBlock resets.
            var block = new Block { ID = ClientOwner, Priority = priority, Position = position, Angle = angle, Type = blockType, Source = source, Owner = ClientOwner };
            return Send(RequestPacketType.msg_block, source, new BlockFormat().Generate(block));
        }

        private bool SendUnBlock(string source, int priority)
        {
            // Unblocking gets the priority from Priority again, so it matches the priority Block
            // sent when the same type and target are given and the running configuration's
            // priorities have not changed.
            return Send(RequestPacketType.msg_block_reset, source, BuCoProtocol.BlockReset.Generate("block_id", ClientOwner, "priority", priority));
        }

        public bool Block(Actuator actuator, ClientBlockType type, int position, int angle)
        {
            return SendBlock(actuator.ID, BlockType.Actuator, Priority(type, actuator), position, angle);
        }

        public bool Block(Group group, ClientBlockType type, int position = -2, int angle = -2)
        {
            return SendBlock(group.ID, BlockType.Group, Priority(type, group), position, angle);
        }

        public bool BlockActuators(ClientBlockType type, int pos, int angle, params string[] ids)
        {
            // Priority(type, null) gives the local actuator priority for plain blocks and the
            // security lock priority for security blocks.
            int priority = Priority(type, null);
            bool ok = true;
            foreach (var id in ids)
                ok &= SendBlock(id, BlockType.Actuator, priority, pos, angle);
            return ok;
        }

        /// <summary>
        /// With a callback the blocks go out on the thread pool and the callback gets the result.
        /// </summary>
        public bool Block(ClientBlockType type, int pos, int angle, IEnumerable<IModelObject> objects, Action<bool> resultCallback = null)
        {
            // The targets are copied before any work is queued, so later changes to objects do not
            // reach a background run. Objects that are neither actuators nor groups are skipped
            // and leave the result unchanged.
            var targets = objects.ToList();
            Func<bool> work = () =>
            {
                bool ok = true;
                foreach (var o in targets)
                {
                    if (o is Actuator)
                        ok &= Block((Actuator)o, type, pos, angle);
                    else if (o is Group)
                        ok &= Block((Group)o, type, pos, angle);
                }
                return ok;
            };
            return RunWithCallback(work, resultCallback);
        }

        private bool RunWithCallback(Func<bool> work, Action<bool> resultCallback)
        {
            if (resultCallback == null)
                return work();
            // With a callback the method returns true at once. The real result reaches only the
            // callback, on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(_ => resultCallback(work()));
            return true;
        }

        public bool Block(BuCoSystemFunction func)
        {
            // A system function is named by its enum name as the block source, the same string
            // IsBlocked compares against.
            return SendBlock(func.ToString(), BlockType.System, RunningConfig.PCLocalControlBasePriority, -2, -2);
        }

        public bool UnBlock(Actuator actuator, ClientBlockType type)
        {
            return SendUnBlock(actuator.ID, Priority(type, actuator));
        }

        public bool UnBlock(Group group, ClientBlockType type)
        {
            return SendUnBlock(group.ID, Priority(type, group));
        }

        public bool UnBlock(BuCoSystemFunction func)
        {
            return SendUnBlock(func.ToString(), RunningConfig.PCLocalControlBasePriority);
        }

        public bool UnBlock(Building building)
        {
            return SendUnBlock(building.ID, RunningConfig.PCBuildingLockPriority);
        }

        public bool UnBlock(ClientBlockType type, params string[] ids)
        {
            int priority = Priority(type, null);
            bool ok = true;
            foreach (var id in ids)
                ok &= SendUnBlock(id, priority);
            return ok;
        }

        public bool UnBlock(ClientBlockType type, IEnumerable<IModelObject> objects, Action<bool> resultCallback = null)
        {
            var targets = objects.ToList();
            Func<bool> work = () =>
            {
                bool ok = true;
                foreach (var o in targets)
                {
                    if (o is Actuator)
                        ok &= UnBlock((Actuator)o, type);
                    else if (o is Group)
                        ok &= UnBlock((Group)o, type);
                }
                return ok;
            };
            return RunWithCallback(work, resultCallback);
        }

        /// <summary>
        /// A null group resets the blocks of that priority on every device.
        /// </summary>
        public bool BlockReset(Group group, ClientBlockType type, bool singlePriority)
        {
            // The priority is worked out for the group. A null group takes the local actuator
            // priority, or for security blocks the security lock priority.
            return BlockReset(group, Priority(type, group), singlePriority);
        }

        public bool BlockReset(Group group, int priority, bool singlePriority)
        {
            // A null group goes out as an empty path.
            return Send(RequestPacketType.msg_block_reset, group != null ? group.ID : "", BuCoProtocol.BlockReset.Generate("priority", priority, "single", singlePriority));
        }

        public bool IsBlocked(BuCoSystemFunction func, out bool isBlocked)
        {
            isBlocked = false;
            var blocks = GetBlockList();
            if (blocks == null)
                return false;
            // Only system blocks whose source equals this function's name count.
            isBlocked = blocks.Any(b => b.Type == BlockType.System && b.Source == func.ToString());
            return true;
        }

        /// <summary>
        /// Null when the list could not be read.
        /// </summary>
        public IEnumerable<Block> GetBlockList()
        {
            var format = new BlockFormat();
            return ReadList(RequestPacketType.msg_block, "", l => format.Parse(l, new Block()));
        }

        public bool RemoveBlock(Block block)
        {
            // The block's own ID and priority are sent, so a block listed by GetBlockList is
            // addressed as the device reported it, not by ClientOwner.
            return Send(RequestPacketType.msg_block_reset, block.Source ?? "", BuCoProtocol.BlockReset.Generate("block_id", block.ID, "priority", block.Priority));
        }

        #endregion

        #region Files, packages, firmware

        public bool UploadFile(string name, Stream file)
        {
            return Upload(RequestPacketType.msg_file_upload, name, file);
        }

        public bool DownloadFile(string name, Stream file)
        {
            var data = Download(RequestPacketType.msg_file_download, name);
            if (data == null)
                return false;
            // The whole file is downloaded into memory before anything is written to file.
            file.Write(data, 0, data.Length);
            return true;
        }

        public bool ReadFileInfo(string name, out bool exists, out int version, out int size)
        {
            exists = false;
            version = -1;
            size = 0;
            string text = Text(RequestPacketType.msg_file_info, name);
            if (text == null)
                return false;
            var info = new FileInfoFormat().Parse(text, new DomainModel.FileInfo());
            // Error 0 means the file exists. The call itself succeeds whenever the device
            // answered.
            exists = info.Error == 0;
            version = info.Version;
            size = info.Size;
            return true;
        }

        public bool DeleteFile(string name)
        {
            return Send(RequestPacketType.msg_file_delete, name);
        }

        public bool RenameFile(string oldName, string newName)
        {
            // The old name is sent as the path and the new name as the payload.
            return Send(RequestPacketType.msg_file_rename, oldName, newName);
        }

        private IEnumerable<DomainModel.FileInfo> ReadDirectory(string directory)
        {
            return ReadList(RequestPacketType.msg_opkg_file_dir, directory, l => new FileInfoFormat().Parse(l, new DomainModel.FileInfo()));
        }

        public IEnumerable<DomainModel.FileInfo> GetPackageFilesInfo()
        {
            return ReadDirectory("");
        }

        public IEnumerable<DomainModel.FileInfo> CheckForDumpFiles()
        {
            // Unlike the other list reads, a failure gives an empty sequence, not null. Plain
            // files in the dump directory are relabelled as dumps on the returned objects
            // themselves.
            var files = ReadDirectory(BuCoProtocol.DumpDirectory);
            if (files == null)
                return Enumerable.Empty<DomainModel.FileInfo>();
            foreach (var f in files.Where(f => f.Type == DomainModel.FileInfo.FileInfoType.File))
                f.Type = DomainModel.FileInfo.FileInfoType.Dump;
            return files;
        }

        public Stream DownloadFileWithoutVersion(DomainModel.FileInfo file)
        {
            return PackageDownload(file.Name);
        }

        public bool DeleteFileEx(string name)
        {
            return Send(RequestPacketType.msg_opkg_file_delete, name);
        }

        public IEnumerable<PackageInfo> GetInstalledPackagesInfo()
        {
            var format = new PackageInfoFormat(false);
            return ReadList(RequestPacketType.msg_opkg_list_installed, "", l => format.Parse(l, new PackageInfo()));
        }

        public bool PackageUpload(string filename, Stream data)
        {
            return Upload(RequestPacketType.msg_opkg_upload, filename, data);
        }

        public bool FirmwareImageUpload(string filename, Stream data)
        {
            // Firmware images use the same upload message as packages.
            return Upload(RequestPacketType.msg_opkg_upload, filename, data);
        }

        public Stream PackageDownload(string filename)
        {
            var data = Download(RequestPacketType.msg_opkg_file_download, filename);
            return data != null ? new MemoryStream(data) : null;
        }

        public bool PackageInstall(string filename, bool verifyOnly)
        {
            // verifyOnly selects the install test message instead of the install.
            return Send(verifyOnly ? RequestPacketType.msg_opkg_install_test : RequestPacketType.msg_opkg_install, filename);
        }

        public bool PackageRemoveFile(string filename)
        {
            return Send(RequestPacketType.msg_opkg_file_delete, filename);
        }

        public string FirmwareGetInfo()
        {
            return Text(RequestPacketType.msg_firmware_info_get, "");
        }

        public bool FirmwareTriggerInstall()
        {
            return Send(RequestPacketType.msg_firmware_install, "");
        }

        /// <summary>
        /// Read from the firmware description the device reports (the same layout as the
        /// firmware.desc the client uploads). The client's updates are firmware of
        /// BuCoProtocol.FirmwareType, so a description of another type supports none; one that
        /// names no type is taken to be of it.
        /// </summary>
        public bool GetBucoVersion(out Version version, out string qualificationLevel, out bool supportsUpdates, out string platform)
        {
            version = null;
            qualificationLevel = null;
            supportsUpdates = false;
            platform = null;
            try
            {
                string xml = FirmwareGetInfo();
                if (String.IsNullOrWhiteSpace(xml))
                    return false;
                XElement firmware = XElement.Parse(xml);
                XElement v = firmware.Element("version");
                if (v == null)
                    return false;
                // All four version attributes are required. A missing or non-numeric one throws;
                // the exception is caught and the call returns false.
                version = new Version((int)v.Attribute("major"), (int)v.Attribute("minor"), (int)v.Attribute("release"), (int)v.Attribute("build"));
                qualificationLevel = (string)v.Attribute("qualificationlevel");
                // platform is the name of the first platform element anywhere under the root, or
                // null.
                platform = firmware.Descendants("platform").Select(p => (string)p.Attribute("name")).FirstOrDefault();
                string type = (string)firmware.Attribute("type");
                // The type compare ignores case.
                supportsUpdates = type == null || String.Equals(type, BuCoProtocol.FirmwareType, StringComparison.OrdinalIgnoreCase);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("GetBucoVersion()", ex);
                return false;
            }
        }

        #endregion

        #region Time, users, maintenance

        public bool GetTime(out DateTime utcTime, out DateTime localTime, out string timeZone, out string location)
        {
            utcTime = new DateTime();
            localTime = new DateTime();
            timeZone = null;
            location = null;
            string text = Text(RequestPacketType.msg_get_time, "");
            if (text == null)
                return false;
            var values = BuCoProtocol.Time.Parse(text);
            string utc, local;
            // utc and local are both required, while timezone and location are optional and stay
            // null when absent. A time that is not an unsigned integer makes uint.Parse throw to
            // the caller.
            if (!values.TryGetValue("utc", out utc) || !values.TryGetValue("local", out local))
                return false;
            // local is the device's wall clock, taken as it is
            utcTime = Timestamp.FromUnixTimestamp(uint.Parse(utc), true).ToUniversalTime();
            localTime = Timestamp.FromUnixTimestamp(uint.Parse(local), false);
            values.TryGetValue("timezone", out timeZone);
            values.TryGetValue("location", out location);
            return true;
        }

        public DateTime BuCoTime
        {
            get
            {
                DateTime utc, local;
                string tz, location;
                // DateTime.MinValue stands for a failed read.
                return GetTime(out utc, out local, out tz, out location) ? local : DateTime.MinValue;
            }
        }

        /// <summary>
        /// time is the UTC clock time, whatever its Kind.
        /// </summary>
        public bool SetTime(DateTime time, string region)
        {
            return Send(RequestPacketType.msg_set_time, "", BuCoProtocol.SetTime.Generate("time", time.ToUnixTimestamp(false), "timezone", region));
        }

        public bool AddAdminUser(string username, string password, UserLevel level)
        {
            // The level is sent as its integer value.
            return Send(RequestPacketType.msg_admin_user_add, username, BuCoProtocol.AddUser.Generate("user", username, "password", password, "user_level", (int)level));
        }

        /// <summary>
        /// A new password of the user logged in is the one the next connections log in with.
        /// </summary>
        public bool ChangeAdminUserPassword(string username, string password)
        {
            bool ok = Send(RequestPacketType.msg_set_password, username, BuCoProtocol.SetPassword.Generate("user", username, "password", password));
            // The name comparison is exact and case-sensitive, and the stored password changes
            // only after the device accepted the new one.
            if (ok && username == this.username)
                this.password = password;
            return ok;
        }

        public bool RemoveAdminUser(string username)
        {
            return Send(RequestPacketType.msg_admin_user_del, username);
        }

        public bool ListAdminUsers(out IEnumerable<AdminUser> users)
        {
            var format = new AdminUserFormat();
            users = ReadList(RequestPacketType.msg_admin_user_list, "", l => format.Parse(l, new AdminUser()));
            return users != null;
        }

        public bool SetMaintenanceMode(bool modeOn, BuCoMaintenanceExitAction exitAction, string message = null)
        {
            return Send(RequestPacketType.msg_set_maintanence_mode, "", BuCoProtocol.Maintenance.Generate("mode", modeOn, "exit_action", (int)exitAction, "message", message ?? ""));
        }

        public bool GetMaintenanceMode(ref bool modeOn, ref BuCoMaintenanceExitAction exitAction, ref string message)
        {
            string text = Text(RequestPacketType.msg_get_maintanence_mode, "");
            if (text == null)
                return false;
            var values = BuCoProtocol.Maintenance.Parse(text);
            string mode, action, msg;
            int a;
            if (!values.TryGetValue("mode", out mode))
                return false;
            // Only the text 1 turns the mode on.
            modeOn = mode == "1";
            // exitAction keeps the caller's value if the reply lacks it or it is not an integer. A
            // missing message becomes an empty string.
            if (values.TryGetValue("exit_action", out action) && int.TryParse(action, out a))
                exitAction = (BuCoMaintenanceExitAction)a;
            message = values.TryGetValue("message", out msg) ? msg : "";
            return true;
        }

        #endregion

        #region Logs

        public SensorLog ReadSensorLog(Sensor sensor, DateTime from, DateTime to, uint step = 0)
        {
            string text = Text(RequestPacketType.msg_sensor_log_read, sensor.ID, BuCoProtocol.SensorLogRead.Generate(
                "from_time", from.ToUnixTimestamp(true), "to_time", to.ToUnixTimestamp(true), "step", step));
            // An empty reply gives null, and so does a reply the parser throws on, after the error
            // is logged.
            if (String.IsNullOrEmpty(text))
                return null;
            try
            {
                return new SensorLogFormat().Parse(text, new SensorLog());
            }
            catch (Exception ex)
            {
                log.Error("ReadSensorLog()", ex);
                return null;
            }
        }

        public IEnumerable<SensorLogStatus> GetSensorLogInfo()
        {
            var format = new SensorLogStatusFormat();
            return ReadList(RequestPacketType.msg_sensor_log_info, "", l => format.Parse(l, new SensorLogStatus()));
        }

        public Log GetApplicationLog(DateTime from, DateTime to, ref ulong cookie)
        {
            return GetApplicationLog(from.ToUnixTimestamp(true), to.ToUnixTimestamp(true), ref cookie);
        }

        /// <summary>
        /// to = 0 reads up to now. The cookie is the device's log position; it stays the same when
        /// there are no new lines.
        /// </summary>
        public Log GetApplicationLog(uint from, uint to, ref ulong cookie)
        {
            // The cookie travels in the request's Offset. A call with cookie 0 that gets a reply
            // with Offset 5200 leaves cookie 5200 for the next call, which then continues from
            // there.
            var request = new RequestPacket(RequestPacketType.msg_log_read, "", BuCoProtocol.LogRead.Generate("from", from, "to", to)) { Offset = (int)cookie };
            var r = Request(request);
            if (!Ok(r))
                return null;
            // The cookie changes only on success; a failed read returns null and leaves it as it
            // was.
            cookie = (ulong)r.Offset;
            // Blank lines are dropped, and each kept line loses a trailing carriage return.
            var lines = r.PayloadAsString.Split(new[] { BuCoProtocol.LogLineSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => l.Trim().Length > 0)
                .Select(l => new LogLine(l.TrimEnd('\r')));
            // Building the Log reads RunningConfig, which downloads the configuration when it is
            // not cached.
            return new Log(lines.ToList(), RunningConfig);
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // The handler is copied first, so an unsubscribe on another thread between the check
            // and the call cannot leave it null.
            var pc = PropertyChanged;
            if (pc != null)
                pc(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
