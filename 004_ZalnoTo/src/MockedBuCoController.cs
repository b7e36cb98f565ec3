/*
 * Implements IBuCoController with no device behind it. Nearly every operation reports failure by
 * returning false, null, zero or -1; out arguments get empty values and ref arguments keep what
 * was passed in. The only stored state is the config mode string. The configuration, script and
 * floor-plan members are virtual, so LocalController can supply file-based behavior and inherit
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.IO;
using Format.Converters;
using Format;
using log4net;
using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.Xml.Linq;
using ZalnoTo.FormatHelpers;

namespace ZalnoTo
{
    public class MockedBuCoController : IBuCoController
    {
        /// <summary>
        /// Holds either null or a non-empty string, so ConfigMode only needs to test for null.
        /// </summary>
        private string configModeString;
        
        #region IBuCoController Members

        public int Port { get { return 0; } }

        /// <summary>
        /// Builds a new empty BuCo on every read, so changes made to the returned object are not
        /// seen by the next caller.
        /// </summary>
        public virtual BuCo RunningConfig
        {
            get { return new BuCo(null); }
        }

        /// <summary>
        /// Reports this machine's local clock, since there is no device clock to read.
        /// </summary>
        public DateTime BuCoTime
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Always false, as is CheckConnected.
        /// </summary>
        public bool Connected
        {
            get { return false; }
        }

        public virtual bool Local
        {
            get { return false; }
        }

        public string ConfigModeString
        {
            get
            {
                return configModeString;
            }
            set
            {
                // An empty string is stored as null. For example, setting it to an empty string
                // makes the getter return null and ConfigMode false.
                configModeString = !String.IsNullOrEmpty(value) ? value : null;
            }
        }

        public bool ConfigMode
        {
            get { return ConfigModeString != null; }
        }

        /// <summary>
        /// No commit number is available without a device, so null is returned.
        /// </summary>
        public int? CommitNumber
        {
            get { return null; }
        }

        /// <summary>
        /// The three protocol compatibility checks all report false, and ProtocolVersion reports
        /// -1.
        /// </summary>
        public bool IsProtocolTooOld
        {
            get { return false; }
        }

        public bool IsProtocolTooNew
        {
            get { return false; }
        }

        public bool DoesProtocolBreakCompatibility
        {
            get { return false; }
        }

        public int ProtocolVersion
        {
            get { return -1; }
        }

        /// <summary>
        /// Virtual so that LocalController can report the model version of its loaded file.
        /// </summary>
        public virtual int ModelVersion
        {
            get { return -1; }
        }

        /// <summary>
        /// No state monitor exists; callers receive null.
        /// </summary>
        public IBuCoStateMonitor Monitor
        {
            get { return null; }
        }

        /// <summary>
        /// A fixed level, returned regardless of any user.
        /// </summary>
        public UserLevel UserLevel
        {
            get { return UserLevel.Sydera; }
        }

        /// <summary>
        /// Nothing to invalidate, since RunningConfig here caches nothing.
        /// </summary>
        public void InvalidateRunningConfig()
        {
        }
        
        public bool CheckConnected()
        {
            return false;
        }

        /// <summary>
        /// The out stream is set to null before failure is reported, because the language requires
        /// every out argument to be assigned.
        /// </summary>
        public bool ReadConfig(ConfigDatabaseList list, ConfigDatabase db, out System.IO.Stream result)
        {
            result = null;
            return false;
        }

        /// <summary>
        /// The virtual configuration and script members below fail by default. LocalController
        /// overrides them to work on its file and staging copy.
        /// </summary>
        public virtual bool DownloadConfig(ref BuCo buCo, ConfigDatabase db)
        {
            return false;
        }

        public virtual bool UploadConfig(BuCo buCo, ConfigDatabase db, bool uploadConfigScript, bool clearFloorplans = true)
        {
            return false;
        }

        public virtual bool ClearConfig(ConfigDatabase db, bool clearFloorplans)
        {
            return false;
        }

        public bool ClearStoredData(ClearDataType type)
        {
            return false;
        }

        public bool MakeVirgin(bool uploadEmpty)
        {
            return false;
        }

        public void RestoreEverlastingParams(BuCo run, BuCo virgin)
        {
        }

        public virtual bool CommitConfig(ConfigDatabase db, bool includeFloorplans)
        {
            return false;
        }

        public virtual bool UploadScript(Script script)
        {
            return false;
        }

        public virtual bool DownloadScript(string name, out Script script)
        {
            script = null;
            return false;
        }

        public virtual bool CommitScripts()
        {
            return false;
        }

        /// <summary>
        /// SetParameter fails for every key, and GetParameter returns null for every key.
        /// </summary>
        public bool SetParameter(string key, string value)
        {
            return false;
        }

        public string GetParameter(string key)
        {
            return null;
        }

        #region IBuCoController Hardware commands Members

        /// <summary>
        /// Detection always fails in this class.
        /// </summary>
        public bool DetectHardware()
        {
            return false;
        }

        /// <summary>
        /// Reports zero hardware found.
        /// </summary>
        public int DiscoverHardware(Hardware hw)
        {
            return 0;
        }

        public bool FindActuator(string act, bool updateComissioning)
        {
            return false;
        }

        /// <summary>
        /// The out remote is null and the call fails, whatever the ID.
        /// </summary>
        public bool FindRemote(string remoteID, BuCo buCo, out Remote remote)
        {
            remote = null;
            return false;
        }

        /// <summary>
        /// Unlike the other hardware queries, this returns an object: a state that carries the
        /// actuator's ID with status unknown. A null actuator throws NullReferenceException when
        /// its ID is read.
        /// </summary>
        public ActuatorState GetActivateState(Actuator act)
        {
            return new ActuatorState(act.ID) { Status = ActuatorStatus.ActuatorUnknown };
        }

        public bool UpdateSensorState(BuCo buCo)
        {
            return false;
        }

        public bool UpdateHardwareState(BuCo buCo)
        {
            return false;
        }

        public bool UpdateActuatorsState(IBuCoStateMonitor monitor)
        {
            return false;
        }

        public bool UpdateActuatorsState(Actuator actuator)
        {
            return false;
        }

        public bool UpdateActuatorsState(Group group)
        {
            return false;
        }

        /// <summary>
        /// Reports failure through the callback once, with both counts set to 1, then returns null.
        /// progress must not be null, because invoking a null delegate throws.
        /// </summary>
        public BuCo Discover(BuCoControllerDiscoverEvent progress, string[] manualMotorIDs, IEnumerable<string> ignoreHardware)
        {
            progress(this, DiscoverProgress.DiscoverFailed, 1, 1);
            return null;
        }

        public void AbortDiscover()
        {
        }

        public string GenerateIOKey2w()
        {
            return null;
        }

        public bool SetEmulatedSensorValue(Sensor sensor, int value)
        {
            return false;
        }

        #endregion

        #region IBuCoController Management Members


        /// <summary>
        /// The stream is neither read nor written; the file members only report failure.
        /// </summary>
        public bool UploadFile(string name, Stream file)
        {
            return false;
        }

        public bool DownloadFile(string name, Stream file)
        {
            return false;
        }

        /// <summary>
        /// All out values are zeroed: the file is reported as absent, with version and size 0.
        /// </summary>
        public bool ReadFileInfo(string name, out bool exists, out int version, out int size)
        {
            exists = false;
            version = 0;
            size = 0;
            return false;
        }

        public bool DeleteFile(string name)
        {
            return false;
        }

        public bool RenameFile(string oldName, string newName)
        {
            return false;
        }

        /// <summary>
        /// Both times are DateTime.MinValue and both strings are null.
        /// </summary>
        public bool GetTime(out DateTime utcTime, out DateTime localTime, out string timeZone, out string location)
        {
            utcTime = new DateTime();
            localTime = new DateTime();
            timeZone = null;
            location = null;
            return false;
        }

        public bool SetTime(DateTime time, string region)
        {
            return false;
        }

        public bool GetRemoteEventList(out List<RemoteEvent> events)
        {
            events = null;
            return false;
        }

        /// <summary>
        /// Admin user management fails for every user name and level.
        /// </summary>
        public bool AddAdminUser(string username, string password, ZalnoTo.UserLevel level)
        {
            return false;
        }

        public bool ChangeAdminUserPassword(string username, string password)
        {
            return false;
        }

        public bool RemoveAdminUser(string username)
        {
            return false;
        }

        /// <summary>
        /// The out list is null, not empty, so a caller must check the return value before
        /// enumerating.
        /// </summary>
        public bool ListAdminUsers(out IEnumerable<AdminUser> users)
        {
            users = null;
            return false;
        }


        public bool MakeActuatorVirgin(Actuator actuator)
        {
            return false;
        }

        /// <summary>
        /// msg is left as it was passed in.
        /// </summary>
        public bool SetKeyTransferMode(bool state, ref string msg)
        {
            return false;
        }

        public bool RemoveIPIO(IPIO ipio)
        {
            return false;
        }

        public bool SetActuatorTurnDirection(Actuator actuator, bool direction)
        {
            return false;
        }

        #endregion

        #region IBuCoController Client Commands Members


        public bool Block(Actuator actuator, ClientBlockType type, int position, int angle)
        {
            return false;
        }

        public bool BlockActuators(ClientBlockType type, int pos, int angle, params string [] ids)
        {
            return false;
        }

        /// <summary>
        /// resultCallback is never invoked, both in this Block overload and in the matching UnBlock
        /// overload.
        /// </summary>
        public bool Block(ClientBlockType type, int pos, int angle, IEnumerable<IModelObject> objects, Action<bool> resultCallback = null)
        {
            return false;
        }

        public bool Block(Group group, ClientBlockType type, int position, int angle)
        {
            return false;
        }

        public bool UnBlock(Actuator actuator, ClientBlockType type)
        {
            return false;
        }
        
        public bool UnBlock(ClientBlockType type, params string[] ids)
        {
            return false;
        }

        public bool UnBlock(ClientBlockType type, IEnumerable<IModelObject> objects, Action<bool> resultCallback = null)
        {
            return false;
        }

        public bool UnBlock(Group group, ClientBlockType type)
        {
            return false;
        }

        public bool BlockReset(Group group, ClientBlockType type, bool singlePriority)
        {
            return false;
        }
        #endregion

        #region IBuCoController Remote Members

        /// <summary>
        /// Returns null rather than an empty sequence, as do the other list queries in this class.
        /// </summary>
        public IEnumerable<Block> GetBlockList()
        {
            return null;
        }

        public bool SetRemoteTimeout(Remote remote, int timeout)
        {
            return false;
        }

        public bool ResetLocalToAutomatic(Remote remote)
        {
            return false;
        }

        /// <summary>
        /// Both RemoteCommand overloads fail without sending anything.
        /// </summary>
        public bool RemoteCommand(Remote remote, RemoteEventType eventType, RemoteCommandButtonType button)
        {
            return false;
        }

        public bool RemoteCommand(Remote remote, int position, int angle)
        {
            return false;
        }

        public bool RemoveBlock(Block block)
        {
            return false;
        }

        #endregion

        #region IBuCoController Test actuator members

        /// <summary>
        /// Winking an actuator or a group fails without effect.
        /// </summary>
        public bool Wink(Actuator act)
        {
            return false;
        }

        #endregion

        #region IBuCoController Test group members

        public bool Wink(Group act)
        {
            return false;
        }

        #endregion
        #region IBuCoController Logging members

        /// <summary>
        /// No sensor log is read, for any range or step.
        /// </summary>
        public SensorLog ReadSensorLog(Sensor sensor, DateTime from, DateTime to, uint step)
        {
            return null;
        }

        /// <summary>
        /// cookie is left unchanged and no log is returned.
        /// </summary>
        public Log GetApplicationLog(DateTime from, DateTime to, ref UInt64 cookie)
        {
            return null;
        }
        #endregion

        #region IBuCoController Progtimer member

        public bool Block(BuCoSystemFunction func)
        {
            return false;
        }

        public bool UnBlock(BuCoSystemFunction func)
        {
            return false;
        }

        public bool UnBlock(Building building)
        {
            return false;
        }

        /// <summary>
        /// Both the out value and the result are false.
        /// </summary>
        public bool IsBlocked(BuCoSystemFunction func, out bool isBlocked)
        {
            isBlocked = false;
            return false;
        }
        #endregion

        #region IBuCoController Sensor Datalogger members

        public IEnumerable<SensorLogStatus> GetSensorLogInfo()
        {
            return null;
        }

        #endregion

        #region IBuCoController Package manager members

        public IEnumerable<PackageInfo> GetInstalledPackagesInfo()
        {
            return null;
        }

        /// <summary>
        /// Package and firmware uploads ignore the stream and fail.
        /// </summary>
        public bool PackageUpload(string filename, Stream data)
        {
            return false;
        }

        public bool FirmwareImageUpload(string filename, Stream data)
        {
            return false;
        }

        /// <summary>
        /// No stream is returned, so callers must check for null before reading.
        /// </summary>
        public Stream PackageDownload(string filename)
        {
            return null;
        }

        public bool PackageInstall(string filename, bool verifyOnly)
        {
            return false;
        }
        
        public bool PackageRemoveFile(string filename)
        {
            return false;
        }

        public IEnumerable<ZalnoTo.DomainModel.FileInfo> GetPackageFilesInfo()
        {
            return null;
        }
        #endregion

        #region IBuCoController System Status newtwork

        /// <summary>
        /// Maintenance mode cannot be set.
        /// </summary>
        public bool SetMaintenanceMode(bool modeOn, BuCoMaintenanceExitAction exitAction, string message)
        {
            return false;
        }

        /// <summary>
        /// The ref arguments keep the values the caller passed.
        /// </summary>
        public bool GetMaintenanceMode(ref bool modeOn, ref BuCoMaintenanceExitAction exitAction, ref string message)
        {
            return false;
        }

        #endregion

        #region IBuCoConntroller Floorplan member

        /// <summary>
        /// Virtual; LocalController reads the floor plans from its file instead.
        /// </summary>
        public virtual XElement DownloadFloorplans()
        {
            return null;
        }

        public bool UploadFloorplans(BuCo buCo)
        {
            return false;
        }

        #endregion

        #region IBuCoController Firmware Management Members

        public String FirmwareGetInfo()
        {
            return null;
        }

        public bool FirmwareTriggerInstall()
        {
            return false;
        }

        /// <summary>
        /// Every out value is set to null or false before failure is reported.
        /// </summary>
        public bool GetBucoVersion(out Version version, out String qualificationLevel, out bool supportsUpdates, out string platform)
        {
            version = null;
            qualificationLevel = null;
            supportsUpdates = false;
            platform = null;
            return false;
        }
                
        #endregion
        #endregion

        #region IDispose Members
        /// <summary>
        /// Nothing is held, so disposing does nothing.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property only when a handler is attached, because
        /// raising a null event throws.
        /// </summary>
        private void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
