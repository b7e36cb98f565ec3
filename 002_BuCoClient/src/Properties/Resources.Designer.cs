namespace BuCoClient.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BuCoClient.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string strAbortTitle {
            get {
                return ResourceManager.GetString("strAbortTitle", resourceCulture);
            }
        }
        
        internal static string strActionLeavesMotorsWithoutCZ {
            get {
                return ResourceManager.GetString("strActionLeavesMotorsWithoutCZ", resourceCulture);
            }
        }
        
        internal static string strActionLeavesMotorsWithoutSZ {
            get {
                return ResourceManager.GetString("strActionLeavesMotorsWithoutSZ", resourceCulture);
            }
        }
        
        internal static string strActuatorError {
            get {
                return ResourceManager.GetString("strActuatorError", resourceCulture);
            }
        }
        
        internal static string strAddFunctionTitle {
            get {
                return ResourceManager.GetString("strAddFunctionTitle", resourceCulture);
            }
        }
        
        internal static string strAddMotorTargetZoneUnidentified {
            get {
                return ResourceManager.GetString("strAddMotorTargetZoneUnidentified", resourceCulture);
            }
        }
        
        internal static string strAddMotorTargetZoneUnidentifiedTitle {
            get {
                return ResourceManager.GetString("strAddMotorTargetZoneUnidentifiedTitle", resourceCulture);
            }
        }
        
        internal static string strAddRemoteFailed {
            get {
                return ResourceManager.GetString("strAddRemoteFailed", resourceCulture);
            }
        }
        
        internal static string strAddRemoteFailedTitle {
            get {
                return ResourceManager.GetString("strAddRemoteFailedTitle", resourceCulture);
            }
        }
        
        internal static string strAllMotorsAssignedToRemote {
            get {
                return ResourceManager.GetString("strAllMotorsAssignedToRemote", resourceCulture);
            }
        }
        
        internal static string strAsk2ContWithoutSubCo {
            get {
                return ResourceManager.GetString("strAsk2ContWithoutSubCo", resourceCulture);
            }
        }
        
        internal static string strAutoCadFilesFilter {
            get {
                return ResourceManager.GetString("strAutoCadFilesFilter", resourceCulture);
            }
        }
        
        internal static string strBtnFinish {
            get {
                return ResourceManager.GetString("strBtnFinish", resourceCulture);
            }
        }
        
        internal static string strBuCoErrorTitle {
            get {
                return ResourceManager.GetString("strBuCoErrorTitle", resourceCulture);
            }
        }
        
        internal static string strBuCoFirmwarePackageFilePattern {
            get {
                return ResourceManager.GetString("strBuCoFirmwarePackageFilePattern", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Commit {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Commit", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Done {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Done", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Download {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Download", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Failed {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Failed", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_NotStarted {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_NotStarted", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Reboot {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Reboot", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Upload {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Upload", resourceCulture);
            }
        }
        
        internal static string strBuCoUpdateState_Verify {
            get {
                return ResourceManager.GetString("strBuCoUpdateState_Verify", resourceCulture);
            }
        }
        
        internal static string strCacheDownloadFailed {
            get {
                return ResourceManager.GetString("strCacheDownloadFailed", resourceCulture);
            }
        }
        
        internal static string strConfirmChangeTurnDirection {
            get {
                return ResourceManager.GetString("strConfirmChangeTurnDirection", resourceCulture);
            }
        }
        
        internal static string strConfirmDeleteGroups {
            get {
                return ResourceManager.GetString("strConfirmDeleteGroups", resourceCulture);
            }
        }
        
        internal static string strConfirmDeleteMotor {
            get {
                return ResourceManager.GetString("strConfirmDeleteMotor", resourceCulture);
            }
        }
        
        internal static string strConfirmDeletePeriod {
            get {
                return ResourceManager.GetString("strConfirmDeletePeriod", resourceCulture);
            }
        }
        
        internal static string strConfirmDeletePosition {
            get {
                return ResourceManager.GetString("strConfirmDeletePosition", resourceCulture);
            }
        }
        
        internal static string strConfirmDeleteTitle {
            get {
                return ResourceManager.GetString("strConfirmDeleteTitle", resourceCulture);
            }
        }
        
        internal static string strConfirmEmptyPassword {
            get {
                return ResourceManager.GetString("strConfirmEmptyPassword", resourceCulture);
            }
        }
        
        internal static string strConfirmMaintenanceMode {
            get {
                return ResourceManager.GetString("strConfirmMaintenanceMode", resourceCulture);
            }
        }
        
        internal static string strConfirmMoveActuator2Group {
            get {
                return ResourceManager.GetString("strConfirmMoveActuator2Group", resourceCulture);
            }
        }
        
        internal static string strConfirmMoveAllActuators {
            get {
                return ResourceManager.GetString("strConfirmMoveAllActuators", resourceCulture);
            }
        }
        
        internal static string strConfirmMoveTitle {
            get {
                return ResourceManager.GetString("strConfirmMoveTitle", resourceCulture);
            }
        }
        
        internal static string strConfirmRemoveRemote {
            get {
                return ResourceManager.GetString("strConfirmRemoveRemote", resourceCulture);
            }
        }
        
        internal static string strConfirmRemoveRemoteTitle {
            get {
                return ResourceManager.GetString("strConfirmRemoveRemoteTitle", resourceCulture);
            }
        }
        
        internal static string strConnecting {
            get {
                return ResourceManager.GetString("strConnecting", resourceCulture);
            }
        }
        
        internal static string strContinueUpdateTitle {
            get {
                return ResourceManager.GetString("strContinueUpdateTitle", resourceCulture);
            }
        }
        
        internal static string strCopyFunction {
            get {
                return ResourceManager.GetString("strCopyFunction", resourceCulture);
            }
        }
        
        internal static string strCopyFunctionTitle {
            get {
                return ResourceManager.GetString("strCopyFunctionTitle", resourceCulture);
            }
        }
        
        internal static string strCrashDumpDownloadCompleted {
            get {
                return ResourceManager.GetString("strCrashDumpDownloadCompleted", resourceCulture);
            }
        }
        
        internal static string strCrashDumpDownloadFailed {
            get {
                return ResourceManager.GetString("strCrashDumpDownloadFailed", resourceCulture);
            }
        }
        
        internal static string strCZSpansSZones {
            get {
                return ResourceManager.GetString("strCZSpansSZones", resourceCulture);
            }
        }
        
        internal static string strDefaultComfortZoneName {
            get {
                return ResourceManager.GetString("strDefaultComfortZoneName", resourceCulture);
            }
        }
        
        internal static string strDefaultFacadeName {
            get {
                return ResourceManager.GetString("strDefaultFacadeName", resourceCulture);
            }
        }
        
        internal static string strDefaultPositionName {
            get {
                return ResourceManager.GetString("strDefaultPositionName", resourceCulture);
            }
        }
        
        internal static string strDefaultSecurityZoneName {
            get {
                return ResourceManager.GetString("strDefaultSecurityZoneName", resourceCulture);
            }
        }
        
        internal static string strDefaultSuntrackPositionName {
            get {
                return ResourceManager.GetString("strDefaultSuntrackPositionName", resourceCulture);
            }
        }
        
        internal static string strDefaultTimeperiodName {
            get {
                return ResourceManager.GetString("strDefaultTimeperiodName", resourceCulture);
            }
        }
        
        internal static string strDefaultWebRemoteName {
            get {
                return ResourceManager.GetString("strDefaultWebRemoteName", resourceCulture);
            }
        }
        
        internal static string strDeleteMotorTitle {
            get {
                return ResourceManager.GetString("strDeleteMotorTitle", resourceCulture);
            }
        }
        
        internal static string strDeleteZoneSelectTargetZone {
            get {
                return ResourceManager.GetString("strDeleteZoneSelectTargetZone", resourceCulture);
            }
        }
        
        internal static string strDeleteZoneSelectTargetZoneTitle {
            get {
                return ResourceManager.GetString("strDeleteZoneSelectTargetZoneTitle", resourceCulture);
            }
        }
        
        internal static string strDiscoverTitle {
            get {
                return ResourceManager.GetString("strDiscoverTitle", resourceCulture);
            }
        }
        
        internal static string strEmptyPasswordTitle {
            get {
                return ResourceManager.GetString("strEmptyPasswordTitle", resourceCulture);
            }
        }
        
        internal static string strEnterNameOfComfortZone {
            get {
                return ResourceManager.GetString("strEnterNameOfComfortZone", resourceCulture);
            }
        }
        
        internal static string strEnterNewTimePeriodName {
            get {
                return ResourceManager.GetString("strEnterNewTimePeriodName", resourceCulture);
            }
        }
        
        internal static string strEnterSecurityZoneName {
            get {
                return ResourceManager.GetString("strEnterSecurityZoneName", resourceCulture);
            }
        }
        
        internal static string strErrorPrepare4Commissioning {
            get {
                return ResourceManager.GetString("strErrorPrepare4Commissioning", resourceCulture);
            }
        }
        
        internal static string strErrorReportTitle {
            get {
                return ResourceManager.GetString("strErrorReportTitle", resourceCulture);
            }
        }
        
        internal static string strErrorsOnActuators {
            get {
                return ResourceManager.GetString("strErrorsOnActuators", resourceCulture);
            }
        }
        
        internal static string strErrorTitle {
            get {
                return ResourceManager.GetString("strErrorTitle", resourceCulture);
            }
        }
        
        internal static string strExactly2Motors2swap {
            get {
                return ResourceManager.GetString("strExactly2Motors2swap", resourceCulture);
            }
        }
        
        internal static string strFacadeAlreadyExists {
            get {
                return ResourceManager.GetString("strFacadeAlreadyExists", resourceCulture);
            }
        }
        
        internal static string strFailed2LoadLicenseFile {
            get {
                return ResourceManager.GetString("strFailed2LoadLicenseFile", resourceCulture);
            }
        }
        
        internal static string strFailedChangeTurndirection {
            get {
                return ResourceManager.GetString("strFailedChangeTurndirection", resourceCulture);
            }
        }
        
        internal static string strFailedToCommitDiscoveredMotors {
            get {
                return ResourceManager.GetString("strFailedToCommitDiscoveredMotors", resourceCulture);
            }
        }
        
        internal static string strFailedToLoadFunctionTemplates {
            get {
                return ResourceManager.GetString("strFailedToLoadFunctionTemplates", resourceCulture);
            }
        }
        
        internal static string strFailedToUploadConfig {
            get {
                return ResourceManager.GetString("strFailedToUploadConfig", resourceCulture);
            }
        }
        
        internal static string strFileDoesNotExist {
            get {
                return ResourceManager.GetString("strFileDoesNotExist", resourceCulture);
            }
        }
        
        internal static string strFileOpenFail {
            get {
                return ResourceManager.GetString("strFileOpenFail", resourceCulture);
            }
        }
        
        internal static string strFirmwareUpgradeInProgress {
            get {
                return ResourceManager.GetString("strFirmwareUpgradeInProgress", resourceCulture);
            }
        }
        
        internal static string strFloorAlreadyHasAFloorPlan {
            get {
                return ResourceManager.GetString("strFloorAlreadyHasAFloorPlan", resourceCulture);
            }
        }
        
        internal static string strFloorplanImportTitle {
            get {
                return ResourceManager.GetString("strFloorplanImportTitle", resourceCulture);
            }
        }
        
        internal static string strFunctionRestrictions {
            get {
                return ResourceManager.GetString("strFunctionRestrictions", resourceCulture);
            }
        }
        
        internal static string strFunctionsSettingsTitleWithChanges {
            get {
                return ResourceManager.GetString("strFunctionsSettingsTitleWithChanges", resourceCulture);
            }
        }
        
        internal static string strFunctionValidationErrorTitle {
            get {
                return ResourceManager.GetString("strFunctionValidationErrorTitle", resourceCulture);
            }
        }
        
        internal static string strInputNewPositionName {
            get {
                return ResourceManager.GetString("strInputNewPositionName", resourceCulture);
            }
        }
        
        internal static string strInputNewSuntrackPositionName {
            get {
                return ResourceManager.GetString("strInputNewSuntrackPositionName", resourceCulture);
            }
        }
        
        internal static string strInputPositionName {
            get {
                return ResourceManager.GetString("strInputPositionName", resourceCulture);
            }
        }
        
        internal static string strInputPositionNameTitle {
            get {
                return ResourceManager.GetString("strInputPositionNameTitle", resourceCulture);
            }
        }
        
        internal static string strInputSuntrackPositionName {
            get {
                return ResourceManager.GetString("strInputSuntrackPositionName", resourceCulture);
            }
        }
        
        internal static string strInputSuntrackPositionNameTitle {
            get {
                return ResourceManager.GetString("strInputSuntrackPositionNameTitle", resourceCulture);
            }
        }
        
        internal static string strInstallationAborted {
            get {
                return ResourceManager.GetString("strInstallationAborted", resourceCulture);
            }
        }
        
        internal static string strInvalidPassword {
            get {
                return ResourceManager.GetString("strInvalidPassword", resourceCulture);
            }
        }
        
        internal static string strInvalidPasswordSet {
            get {
                return ResourceManager.GetString("strInvalidPasswordSet", resourceCulture);
            }
        }
        
        internal static string strInvalidPasswordTitle {
            get {
                return ResourceManager.GetString("strInvalidPasswordTitle", resourceCulture);
            }
        }
        
        internal static string strInvalidUsername {
            get {
                return ResourceManager.GetString("strInvalidUsername", resourceCulture);
            }
        }
        
        internal static string strInvalidUsernameTitle {
            get {
                return ResourceManager.GetString("strInvalidUsernameTitle", resourceCulture);
            }
        }
        
        internal static string strLicenseErrorTitle {
            get {
                return ResourceManager.GetString("strLicenseErrorTitle", resourceCulture);
            }
        }
        
        internal static string strLicenseKeyIsNotCorrect {
            get {
                return ResourceManager.GetString("strLicenseKeyIsNotCorrect", resourceCulture);
            }
        }
        
        internal static string strLicenseNotValidForThisInstallation {
            get {
                return ResourceManager.GetString("strLicenseNotValidForThisInstallation", resourceCulture);
            }
        }
        
        internal static string strLoadPackageError {
            get {
                return ResourceManager.GetString("strLoadPackageError", resourceCulture);
            }
        }
        
        internal static string strLostConnection {
            get {
                return ResourceManager.GetString("strLostConnection", resourceCulture);
            }
        }
        
        internal static string strLostConnectionTitle {
            get {
                return ResourceManager.GetString("strLostConnectionTitle", resourceCulture);
            }
        }
        
        internal static string strLostSubCoConnection {
            get {
                return ResourceManager.GetString("strLostSubCoConnection", resourceCulture);
            }
        }
        
        internal static string strLostSubcoFormat {
            get {
                return ResourceManager.GetString("strLostSubcoFormat", resourceCulture);
            }
        }
        
        internal static string strMaintModeWarning {
            get {
                return ResourceManager.GetString("strMaintModeWarning", resourceCulture);
            }
        }
        
        internal static string strMaxTimerIntervals {
            get {
                return ResourceManager.GetString("strMaxTimerIntervals", resourceCulture);
            }
        }
        
        internal static string strMaxTimerIntervalsTitle {
            get {
                return ResourceManager.GetString("strMaxTimerIntervalsTitle", resourceCulture);
            }
        }
        
        internal static string strMotorAlreadyAssignedToRemote {
            get {
                return ResourceManager.GetString("strMotorAlreadyAssignedToRemote", resourceCulture);
            }
        }
        
        internal static string strMotorNameAlreadyExists {
            get {
                return ResourceManager.GetString("strMotorNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string strMsgOnlineReqExtendWizard {
            get {
                return ResourceManager.GetString("strMsgOnlineReqExtendWizard", resourceCulture);
            }
        }
        
        internal static string strMsgOnlineReqRemoteWizard {
            get {
                return ResourceManager.GetString("strMsgOnlineReqRemoteWizard", resourceCulture);
            }
        }
        
        internal static string strNameAlreadyExist {
            get {
                return ResourceManager.GetString("strNameAlreadyExist", resourceCulture);
            }
        }
        
        internal static string strNameCannotBeEmpty {
            get {
                return ResourceManager.GetString("strNameCannotBeEmpty", resourceCulture);
            }
        }
        
        internal static string strNameNewMotor {
            get {
                return ResourceManager.GetString("strNameNewMotor", resourceCulture);
            }
        }
        
        internal static string strNameNewMotorTitle {
            get {
                return ResourceManager.GetString("strNameNewMotorTitle", resourceCulture);
            }
        }
        
        internal static string strNewComfortZoneTitle {
            get {
                return ResourceManager.GetString("strNewComfortZoneTitle", resourceCulture);
            }
        }
        
        internal static string strNewSecurityZoneTitle {
            get {
                return ResourceManager.GetString("strNewSecurityZoneTitle", resourceCulture);
            }
        }
        
        internal static string strNewTimeperiodTitle {
            get {
                return ResourceManager.GetString("strNewTimeperiodTitle", resourceCulture);
            }
        }
        
        internal static string strNo {
            get {
                return ResourceManager.GetString("strNo", resourceCulture);
            }
        }
        
        internal static string strNoRoomForMotorOnHardware {
            get {
                return ResourceManager.GetString("strNoRoomForMotorOnHardware", resourceCulture);
            }
        }
        
        internal static string strNoSecurityZone {
            get {
                return ResourceManager.GetString("strNoSecurityZone", resourceCulture);
            }
        }
        
        internal static string strNoToAll {
            get {
                return ResourceManager.GetString("strNoToAll", resourceCulture);
            }
        }
        
        internal static string strNoWindowsSelected {
            get {
                return ResourceManager.GetString("strNoWindowsSelected", resourceCulture);
            }
        }
        
        internal static string strNoZoneSelected {
            get {
                return ResourceManager.GetString("strNoZoneSelected", resourceCulture);
            }
        }
        
        internal static string strOldPasswordWrong {
            get {
                return ResourceManager.GetString("strOldPasswordWrong", resourceCulture);
            }
        }
        
        internal static string strOneSubcoNotResponding {
            get {
                return ResourceManager.GetString("strOneSubcoNotResponding", resourceCulture);
            }
        }
        
        internal static string strPackageDownloadFail {
            get {
                return ResourceManager.GetString("strPackageDownloadFail", resourceCulture);
            }
        }
        
        internal static string strPackageDownloadFailTitle {
            get {
                return ResourceManager.GetString("strPackageDownloadFailTitle", resourceCulture);
            }
        }
        
        internal static string strPackageErrorTitle {
            get {
                return ResourceManager.GetString("strPackageErrorTitle", resourceCulture);
            }
        }
        
        internal static string strParameterErrorDeletesFunction {
            get {
                return ResourceManager.GetString("strParameterErrorDeletesFunction", resourceCulture);
            }
        }
        
        internal static string strParameterErrorDisablesFunction {
            get {
                return ResourceManager.GetString("strParameterErrorDisablesFunction", resourceCulture);
            }
        }
        
        internal static string strPasswordChangedSuccessfully {
            get {
                return ResourceManager.GetString("strPasswordChangedSuccessfully", resourceCulture);
            }
        }
        
        internal static string strPasswordChangedTitle {
            get {
                return ResourceManager.GetString("strPasswordChangedTitle", resourceCulture);
            }
        }
        
        internal static string strPasswordsDoesNotMatch {
            get {
                return ResourceManager.GetString("strPasswordsDoesNotMatch", resourceCulture);
            }
        }
        
        internal static string strPleaseWaitTitle {
            get {
                return ResourceManager.GetString("strPleaseWaitTitle", resourceCulture);
            }
        }
        
        internal static string strPrintError {
            get {
                return ResourceManager.GetString("strPrintError", resourceCulture);
            }
        }
        
        internal static string strPrintStateMinTitle {
            get {
                return ResourceManager.GetString("strPrintStateMinTitle", resourceCulture);
            }
        }
        
        internal static string strProjectReportTitle {
            get {
                return ResourceManager.GetString("strProjectReportTitle", resourceCulture);
            }
        }
        
        internal static string strRadioCoverageTitle {
            get {
                return ResourceManager.GetString("strRadioCoverageTitle", resourceCulture);
            }
        }
        
        internal static string strRedefineZoneSelectTargetZone {
            get {
                return ResourceManager.GetString("strRedefineZoneSelectTargetZone", resourceCulture);
            }
        }
        
        internal static string strRedefineZoneSelectTargetZoneTitle {
            get {
                return ResourceManager.GetString("strRedefineZoneSelectTargetZoneTitle", resourceCulture);
            }
        }
        
        internal static string strRemoteAssignmentTitle {
            get {
                return ResourceManager.GetString("strRemoteAssignmentTitle", resourceCulture);
            }
        }
        
        internal static string strRemoveEmptyZones {
            get {
                return ResourceManager.GetString("strRemoveEmptyZones", resourceCulture);
            }
        }
        
        internal static string strRemoveEmptyZonesTitle {
            get {
                return ResourceManager.GetString("strRemoveEmptyZonesTitle", resourceCulture);
            }
        }
        
        internal static string strRemoveFloorplanConfirm {
            get {
                return ResourceManager.GetString("strRemoveFloorplanConfirm", resourceCulture);
            }
        }
        
        internal static string strRemoveFloorPlanTitle {
            get {
                return ResourceManager.GetString("strRemoveFloorPlanTitle", resourceCulture);
            }
        }
        
        internal static string strRemoveZones {
            get {
                return ResourceManager.GetString("strRemoveZones", resourceCulture);
            }
        }
        
        internal static string strRemoveZonesTitle {
            get {
                return ResourceManager.GetString("strRemoveZonesTitle", resourceCulture);
            }
        }
        
        internal static string strRenameRemote {
            get {
                return ResourceManager.GetString("strRenameRemote", resourceCulture);
            }
        }
        
        internal static string strRenameRemoteTitle {
            get {
                return ResourceManager.GetString("strRenameRemoteTitle", resourceCulture);
            }
        }
        
        internal static string strRenameTimeperiod {
            get {
                return ResourceManager.GetString("strRenameTimeperiod", resourceCulture);
            }
        }
        
        internal static string strRenameTimeperiodTitle {
            get {
                return ResourceManager.GetString("strRenameTimeperiodTitle", resourceCulture);
            }
        }
        
        internal static string strRenameTitle {
            get {
                return ResourceManager.GetString("strRenameTitle", resourceCulture);
            }
        }
        
        internal static string strReplaceMotor {
            get {
                return ResourceManager.GetString("strReplaceMotor", resourceCulture);
            }
        }
        
        internal static string strReplaceMotorTitle {
            get {
                return ResourceManager.GetString("strReplaceMotorTitle", resourceCulture);
            }
        }
        
        internal static string strSecurityFunctionsBlockingActuators {
            get {
                return ResourceManager.GetString("strSecurityFunctionsBlockingActuators", resourceCulture);
            }
        }
        
        internal static string strSelectJust1Motor4Rename {
            get {
                return ResourceManager.GetString("strSelectJust1Motor4Rename", resourceCulture);
            }
        }
        
        internal static string strSelectJust1Motor4Replace {
            get {
                return ResourceManager.GetString("strSelectJust1Motor4Replace", resourceCulture);
            }
        }
        
        internal static string strSelectMin1Month {
            get {
                return ResourceManager.GetString("strSelectMin1Month", resourceCulture);
            }
        }
        
        internal static string strSelectMin1Weekday {
            get {
                return ResourceManager.GetString("strSelectMin1Weekday", resourceCulture);
            }
        }
        
        internal static string strSelectUpdatePackageTitle {
            get {
                return ResourceManager.GetString("strSelectUpdatePackageTitle", resourceCulture);
            }
        }
        
        internal static string strSetPasswordFailed {
            get {
                return ResourceManager.GetString("strSetPasswordFailed", resourceCulture);
            }
        }
        
        internal static string strSomeMotorsAssignedToRemote {
            get {
                return ResourceManager.GetString("strSomeMotorsAssignedToRemote", resourceCulture);
            }
        }
        
        internal static string strStatusConnectMessage {
            get {
                return ResourceManager.GetString("strStatusConnectMessage", resourceCulture);
            }
        }
        
        internal static string strStatusLocalMessage {
            get {
                return ResourceManager.GetString("strStatusLocalMessage", resourceCulture);
            }
        }
        
        internal static string strStatusVirginMessage {
            get {
                return ResourceManager.GetString("strStatusVirginMessage", resourceCulture);
            }
        }
        
        internal static string strSubCoConnectionError {
            get {
                return ResourceManager.GetString("strSubCoConnectionError", resourceCulture);
            }
        }
        
        internal static string strSubcosNotResponding {
            get {
                return ResourceManager.GetString("strSubcosNotResponding", resourceCulture);
            }
        }
        
        internal static string strThereAreCrashDumps {
            get {
                return ResourceManager.GetString("strThereAreCrashDumps", resourceCulture);
            }
        }
        
        internal static string strTurnDirectionTitle {
            get {
                return ResourceManager.GetString("strTurnDirectionTitle", resourceCulture);
            }
        }
        
        internal static string strUnassignMotors {
            get {
                return ResourceManager.GetString("strUnassignMotors", resourceCulture);
            }
        }
        
        internal static string strUnassignMotorsTitle {
            get {
                return ResourceManager.GetString("strUnassignMotorsTitle", resourceCulture);
            }
        }
        
        internal static string strUnexpectedErrorTitle {
            get {
                return ResourceManager.GetString("strUnexpectedErrorTitle", resourceCulture);
            }
        }
        
        internal static string strUnknownActuatorError {
            get {
                return ResourceManager.GetString("strUnknownActuatorError", resourceCulture);
            }
        }
        
        internal static string strUnknownSubCoError {
            get {
                return ResourceManager.GetString("strUnknownSubCoError", resourceCulture);
            }
        }
        
        internal static string strUsernameAlreadyExist {
            get {
                return ResourceManager.GetString("strUsernameAlreadyExist", resourceCulture);
            }
        }
        
        internal static string strWaitingForFirmwareUpgradeOnSubCo {
            get {
                return ResourceManager.GetString("strWaitingForFirmwareUpgradeOnSubCo", resourceCulture);
            }
        }
        
        internal static string strWaitingForSubCoToConnect {
            get {
                return ResourceManager.GetString("strWaitingForSubCoToConnect", resourceCulture);
            }
        }
        
        internal static string strWaitingForSubCoToReboot {
            get {
                return ResourceManager.GetString("strWaitingForSubCoToReboot", resourceCulture);
            }
        }
        
        internal static string strWaitingForSubCoToStartup {
            get {
                return ResourceManager.GetString("strWaitingForSubCoToStartup", resourceCulture);
            }
        }
        
        internal static string strWarningTitle {
            get {
                return ResourceManager.GetString("strWarningTitle", resourceCulture);
            }
        }
        
        internal static string strYes {
            get {
                return ResourceManager.GetString("strYes", resourceCulture);
            }
        }
        
        internal static string strYesToAll {
            get {
                return ResourceManager.GetString("strYesToAll", resourceCulture);
            }
        }
        
        internal static string strZoneAlreadyExists {
            get {
                return ResourceManager.GetString("strZoneAlreadyExists", resourceCulture);
            }
        }
    }
}
