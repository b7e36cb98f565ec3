namespace BuCoClient.AnimeoServiceReference {
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AnimeoServiceReference.IAnimeoService")]
    public interface IAnimeoService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/CheckForBuCoClientUpdate", ReplyAction="http://tempuri.org/IAnimeoService/CheckForBuCoClientUpdateResponse")]
        VersionInfo CheckForBuCoClientUpdate(VersionInfo currentClientVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/CheckForBuCoFirmwareUpdate", ReplyAction="http://tempuri.org/IAnimeoService/CheckForBuCoFirmwareUpdateResponse")]
        VersionInfo CheckForBuCoFirmwareUpdate(string buCoID, VersionInfo currentBuCoVersion, bool normal, bool critical, bool security, bool test);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/GetBuCoClientDowloadURL", ReplyAction="http://tempuri.org/IAnimeoService/GetBuCoClientDowloadURLResponse")]
        string GetBuCoClientDowloadURL(VersionInfo version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/GetBuCoFirmwareDowloadURL", ReplyAction="http://tempuri.org/IAnimeoService/GetBuCoFirmwareDowloadURLResponse")]
        string GetBuCoFirmwareDowloadURL(VersionInfo version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/GetBuCoClientChangeLog", ReplyAction="http://tempuri.org/IAnimeoService/GetBuCoClientChangeLogResponse")]
        string GetBuCoClientChangeLog(VersionInfo fromVersion, VersionInfo toVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/GetBuCoFirmwareChangeLog", ReplyAction="http://tempuri.org/IAnimeoService/GetBuCoFirmwareChangeLogResponse")]
        string GetBuCoFirmwareChangeLog(VersionInfo fromVersion, VersionInfo toVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAnimeoService/UpdateBuCoHardwareInfo", ReplyAction="http://tempuri.org/IAnimeoService/UpdateBuCoHardwareInfoResponse")]
        void UpdateBuCoHardwareInfo(string buCoID, BuCoInfo buCo);
    }
}
