namespace BuCoClient.AnimeoServiceReference {
    using System.Runtime.Serialization;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="VersionInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class VersionInfo {
        [DataMember()] public int Major { get; set; }
        [DataMember()] public int Minor { get; set; }
        [DataMember()] public int Build { get; set; }
        [DataMember()] public int Revision { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="BuCoInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class BuCoInfo {
        [DataMember()] public int ConfigType { get; set; }
        [DataMember()] public HardwareInfo[] Hardware { get; set; }
        [DataMember()] public bool HasInternetConnection { get; set; }
        [DataMember()] public string IOKey { get; set; }
        [DataMember()] public string IPV6 { get; set; }
        [DataMember()] public bool IsLANUsingDHCP { get; set; }
        [DataMember()] public string MACAddress { get; set; }
        [DataMember()] public int NumFloorPlans { get; set; }
        [DataMember()] public string Platform { get; set; }
        [DataMember()] public ProjectInfo Project { get; set; }
        [DataMember()] public SubCoInfo[] SubCos { get; set; }
        [DataMember()] public int Type { get; set; }
        [DataMember()] public string Version { get; set; }
        [DataMember()] public RemoteInfo[] WebRemotes { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ProjectInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class ProjectInfo {
        [DataMember()] public string ErrorEmail { get; set; }
        [DataMember()] public string InstallerCompany { get; set; }
        [DataMember()] public string InstallerContact { get; set; }
        [DataMember()] public string InstallerEmail { get; set; }
        [DataMember()] public string InstallerPhone { get; set; }
        [DataMember()] public string Location { get; set; }
        [DataMember()] public string Name { get; set; }
        [DataMember()] public string ServiceEmail { get; set; }
        [DataMember()] public string SystemConfiguredBy { get; set; }
        [DataMember()] public string TimeZone { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="HardwareInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class HardwareInfo {
        [DataMember()] public ActuatorInfo[] Actuators { get; set; }
        [DataMember()] public RemoteInfo[] Remotes { get; set; }
        [DataMember()] public SensorInfo[] Sensors { get; set; }
        [DataMember()] public int Type { get; set; }
        [DataMember()] public string Version { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ActuatorInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class ActuatorInfo {
        [DataMember()] public int EndProduct { get; set; }
        [DataMember()] public string ID { get; set; }
        [DataMember()] public bool IsExterior { get; set; }
        [DataMember()] public int MotorType { get; set; }
        [DataMember()] public int Type { get; set; }
        [DataMember()] public string Version { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SensorInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class SensorInfo {
        [DataMember()] public string ID { get; set; }
        [DataMember()] public int Type { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="RemoteInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class RemoteInfo {
        [DataMember()] public string ID { get; set; }
        [DataMember()] public int Type { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="SubCoInfo", Namespace="http://schemas.datacontract.org/2004/07/AnimeoService")]
    public partial class SubCoInfo {
        [DataMember()] public HardwareInfo[] Hardware { get; set; }
        [DataMember()] public string IPV6 { get; set; }
        [DataMember()] public string MACAddress { get; set; }
        [DataMember()] public string Platform { get; set; }
        [DataMember()] public int Type { get; set; }
        [DataMember()] public string Version { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AnimeoServiceClient : System.ServiceModel.ClientBase<IAnimeoService>, IAnimeoService {
        
        public AnimeoServiceClient() {
        }
        
        public VersionInfo CheckForBuCoClientUpdate(VersionInfo currentClientVersion) {
            return base.Channel.CheckForBuCoClientUpdate(currentClientVersion);
        }
        
        public VersionInfo CheckForBuCoFirmwareUpdate(string buCoID, VersionInfo currentBuCoVersion, bool normal, bool critical, bool security, bool test) {
            return base.Channel.CheckForBuCoFirmwareUpdate(buCoID, currentBuCoVersion, normal, critical, security, test);
        }
        
        public string GetBuCoClientDowloadURL(VersionInfo version) {
            return base.Channel.GetBuCoClientDowloadURL(version);
        }
        
        public string GetBuCoFirmwareDowloadURL(VersionInfo version) {
            return base.Channel.GetBuCoFirmwareDowloadURL(version);
        }
        
        public string GetBuCoClientChangeLog(VersionInfo fromVersion, VersionInfo toVersion) {
            return base.Channel.GetBuCoClientChangeLog(fromVersion, toVersion);
        }
        
        public string GetBuCoFirmwareChangeLog(VersionInfo fromVersion, VersionInfo toVersion) {
            return base.Channel.GetBuCoFirmwareChangeLog(fromVersion, toVersion);
        }
        
        public void UpdateBuCoHardwareInfo(string buCoID, BuCoInfo buCo) {
            base.Channel.UpdateBuCoHardwareInfo(buCoID, buCo);
        }
    }
}
