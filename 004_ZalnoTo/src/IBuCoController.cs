/*
 * Declares the operations a client performs on one controller: reading, writing, clearing and
 * committing configuration databases, discovering hardware, blocking and unblocking actuators,
 * groups and system functions, file and package transfer, time, admin users, sensor logs and
 * maintenance mode. Most calls report success as a bool and hand data back through out or ref
 * parameters. Connection state, protocol compatibility and the running configuration are exposed
 * as read-only properties, with change notification through INotifyPropertyChanged. The state
 * monitor is reached through the Monitor property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.ComponentModel;

namespace ZalnoTo
{
    public interface IBuCoController : IDisposable, INotifyPropertyChanged
    {
        //readonly properties
        int Port { get; }
        BuCo RunningConfig { get; }
        bool Connected { get; }
        bool Local { get; }

        //readwrite properties
        string ConfigModeString { get; set; }
        /// <summary>
        /// ConfigMode is read-only here, while ConfigModeString has a setter, so the interface only
        /// offers a way to change the mode through its text.
        /// </summary>
        bool ConfigMode { get; }

        int? CommitNumber { get; }

        DateTime BuCoTime { get; }

        bool IsProtocolTooOld { get; }
        bool IsProtocolTooNew { get; }
        bool DoesProtocolBreakCompatibility { get; }

        int ProtocolVersion { get; }
        int ModelVersion { get; }

        IBuCoStateMonitor Monitor { get; }
        UserLevel UserLevel { get; }

        void InvalidateRunningConfig();

        /// <summary>
        /// Pairs a ConfigDatabaseList table with a ConfigDatabase source; the data comes back
        /// through the out stream and success through the bool.
        /// </summary>
        bool ReadConfig(ConfigDatabaseList list, ConfigDatabase db, out Stream result);
        /// <summary>
        /// buCo is passed by ref, so an implementation may replace the caller's model object rather
        /// than only fill it in.
        /// </summary>
        bool DownloadConfig(ref BuCo buCo, ConfigDatabase db);
        /// <summary>
        /// clearFloorplans defaults to true here and in ClearConfig, while CommitConfig requires
        /// includeFloorplans to be given explicitly.
        /// </summary>
        bool UploadConfig(BuCo buCo, ConfigDatabase db, bool uploadConfigScript, bool clearFloorplans = true);
        bool ClearConfig(ConfigDatabase db, bool clearFloorplans = true);
        bool CommitConfig(ConfigDatabase db, bool includeFloorplans);

        bool SetParameter(string key, string value);
        string GetParameter(string key);

        bool ClearStoredData(ClearDataType type);
        bool MakeVirgin(bool uploadEmpty);

        void RestoreEverlastingParams(BuCo runningBuCo, BuCo virginBuCo);

        bool UploadScript(Script script);
        bool DownloadScript(string name, out Script script);
        bool CommitScripts();

        XElement DownloadFloorplans();
        bool UploadFloorplans(BuCo buCo);

        bool DetectHardware();
        int DiscoverHardware(Hardware hw);

        bool FindActuator(string act, bool updateComissioning);

        bool FindRemote(string remoteID, BuCo buCo, out Remote remote);

        bool UpdateSensorState(BuCo buCo);
        bool SetEmulatedSensorValue(Sensor sensor, int value);

        bool UpdateActuatorsState(IBuCoStateMonitor monitor);
        bool UpdateActuatorsState(Group group);

        bool UpdateHardwareState(BuCo buCo);

        bool GetRemoteEventList(out List<RemoteEvent> events);

        /// <summary>
        /// manualMotorIDs and ignoreHardware are optional and default to null. The progress
        /// callback receives DiscoverProgress stages, and AbortDiscover is the declared way to stop
        /// discovery.
        /// </summary>
        BuCo Discover(BuCoControllerDiscoverEvent progress, string[] manualMotorIDs = null, IEnumerable<string> ignoreHardware = null);
        void AbortDiscover();

        string GenerateIOKey2w();

        bool Wink(Actuator act);
        bool Wink(Group act);

        ActuatorState GetActivateState(Actuator act);

        bool Block(Actuator actuator, ClientBlockType type, int position, int angle);
        /// <summary>
        /// position and angle default to -2 in this overload only; the Actuator overload and the
        /// id-based overload require them.
        /// </summary>
        bool Block(Group group, ClientBlockType type, int position = -2, int angle = -2);
        bool BlockActuators(ClientBlockType type, int pos, int angle, params string[] ids);
        /// <summary>
        /// Takes any mix of IModelObject items, with an optional callback that receives a bool
        /// result; the UnBlock overload below mirrors it.
        /// </summary>
        bool Block(ClientBlockType type, int pos, int angle, IEnumerable<IModelObject> objects, Action<bool> resultCallback = null);

        bool Block(BuCoSystemFunction func);

        bool UnBlock(Actuator actuator, ClientBlockType type);
        bool UnBlock(Group group, ClientBlockType type);

        bool UnBlock(BuCoSystemFunction func);
        bool UnBlock(Building building);

        bool UnBlock(ClientBlockType type, params string[] ids);
        bool UnBlock(ClientBlockType type, IEnumerable<IModelObject> objects, Action<bool> resultCallback = null);

        //If singlePriority is true, and the command has multiple priorities, it will be reset with the lowest priority regardless of the one we specify.
        bool BlockReset(Group group, ClientBlockType type, bool singlePriority);

        /// <summary>
        /// The answer comes through out isBlocked, and the returned bool is a separate result.
        /// </summary>
        bool IsBlocked(BuCoSystemFunction func, out bool isBlocked);

        IEnumerable<Block> GetBlockList();
        bool RemoveBlock(Block block);

        bool UploadFile(string name, Stream file);
        bool DownloadFile(string name, Stream file);
        /// <summary>
        /// Three out values describe the file: whether it exists, its version and its size.
        /// </summary>
        bool ReadFileInfo(string name, out bool exists, out int version, out int size);
        bool DeleteFile(string name);
        bool RenameFile(string oldName, string newName);

        bool GetTime(out DateTime utcTime, out DateTime localTime, out string timeZone, out string location);
        bool SetTime(DateTime time, string region);

        //Login/Keypad
        bool AddAdminUser(string username, string password, UserLevel level);
        bool ChangeAdminUserPassword(string username, string password);
        bool RemoveAdminUser(string username);
        bool ListAdminUsers(out IEnumerable<AdminUser> users);

        bool MakeActuatorVirgin(Actuator actuator);

        bool SetKeyTransferMode(bool state, ref string msg);

        bool RemoveIPIO(IPIO oldIPIO);

        bool SetActuatorTurnDirection(Actuator actuator, bool direction);

        bool SetRemoteTimeout(Remote remote, int timeout);

        bool ResetLocalToAutomatic(Remote remote);

        bool RemoteCommand(Remote remote, RemoteEventType eventType, RemoteCommandButtonType button);
        bool RemoteCommand(Remote remote, int position, int angle);

        //Sensor Logs
        SensorLog ReadSensorLog(Sensor sensor, DateTime from, DateTime to, uint step = 0);
        IEnumerable<SensorLogStatus> GetSensorLogInfo();
        /// <summary>
        /// cookie is passed by ref, so the method can update the caller's value for use on a later
        /// call.
        /// </summary>
        Log GetApplicationLog(DateTime from, DateTime to, ref ulong cookie);

        //Firmware/Packages
        IEnumerable<PackageInfo> GetInstalledPackagesInfo();
        IEnumerable<DomainModel.FileInfo> GetPackageFilesInfo();
        bool PackageUpload(string filename, Stream data);
        bool FirmwareImageUpload(string filename, Stream data);
        Stream PackageDownload(string filename);
        bool PackageInstall(string filename, bool verifyOnly);
        bool PackageRemoveFile(string filename);
        bool GetBucoVersion(out Version version, out string qualificationLevel, out bool supportsUpdates, out string platform);
        string FirmwareGetInfo();
        bool FirmwareTriggerInstall();

        //Maintenance Mode
        bool SetMaintenanceMode(bool modeOn, BuCoMaintenanceExitAction exitAction, string message = null);
        /// <summary>
        /// All three outputs are ref, so callers must initialise them before the call, unlike the
        /// out parameters used elsewhere.
        /// </summary>
        bool GetMaintenanceMode(ref bool modeOn, ref BuCoMaintenanceExitAction exitAction, ref string message);

        bool CheckConnected();
    }
}
