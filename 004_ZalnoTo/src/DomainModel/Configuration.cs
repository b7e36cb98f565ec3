/*
 * Wraps a BuCo object as a bindable settings model that a configuration UI can read and edit. Most
 * properties are stored as text in the BuCo's key/value parameters through GetParameter and
 * SetParameter, and they fall back to defaults when no BuCo is set. Each setter writes its value
 * and then raises PropertyChanged under the property's own name. Replacing the BuCo raises a
 * notification for every dependent property and moves the subscription to its Remotes collection.
 * Save and Load write the BuCo as XML to a file and rebuild it from one. Connection state comes
 * from an IBuCoController, which may be absent.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using ZalnoTo.Formats;
using log4net;
using Utilities;

namespace ZalnoTo.DomainModel
{
    public class Configuration : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Every parameter-backed property reads and writes through this object; while it is null,
        /// getters return their defaults and setters store nothing.
        /// </summary>
        private BuCo buCo;
        /// <summary>
        /// When null, the configuration counts as not loaded. IsConnected, IsLocal and IsLoaded
        /// read this field directly, so they return false even though the Controller getter hands
        /// out a mock.
        /// </summary>
        private IBuCoController controller;

        /// <summary>
        /// Helper function to see if two configurations are the same.
        /// </summary>
        /// <param name="config1">configuration 1</param>
        /// <param name="config2">configuration 2</param>
        /// <returns>true if the configurations are the same.</returns>
        public static bool ConfigurationsEqual(Configuration config1, Configuration config2)
        {
            // Equality is decided by BuCoFormat's comparison of the two BuCo objects, not by
            // Configuration.Equals. Both arguments must be non-null, or reading BuCo throws.
            BuCoFormat format = new BuCoFormat(true);
            return format.Equals(config1.BuCo, config2.BuCo);
        }

        /// <summary>
        /// Gets an integer hash of the same revision number as the BuCo object.
        /// </summary>
        /// <param name="config">the configuration</param>
        /// <returns>an integer hash for the commit number or 0 if empty.</returns>
        public static int GetConfigurationHash(Configuration config)
        {
            // The null-conditional covers only a missing BuCo: for example, CommitNumber 42 gives
            // 42 and a null BuCo gives 0. A null config still throws.
            return config.BuCo?.CommitNumber ?? 0;
        }

        /// <summary>
        /// Shared by all instances; the finalizer uses it to log each collection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Configuration));

        public BuCo BuCo
        {
            get { return buCo; }
            // Every parameter-backed property derives from the BuCo, so a swap must announce all
            // of them. The Remotes handler comes off the old object before the field changes, so
            // the old object stops calling into this instance.
            set
            {
                if (buCo != value)
                {
                    if (buCo != null)
                        buCo.Remotes.CollectionChanged -= this.Remotes_CollectionChanged;
                    buCo = value;
                    // This assumes a non-null BuCo has a non-null Remotes collection. Without this
                    // subscription, HasRemotes and HasWebRemotes would not refresh when remotes
                    // are added or removed.
                    if (buCo != null)
                        this.buCo.Remotes.CollectionChanged += this.Remotes_CollectionChanged;
                    // Each string must match a property name exactly, or bound views of that
                    // property won't refresh. A property added later needs its name added to this
                    // list.
                    Changed("HasRemotes");
                    Changed("HasWebRemotes");
                    Changed("BuCo");
                    Changed("ConfigurationTool");
                    Changed("ConfigurationToolVersion");
                    Changed("Type");
                    Changed("Virgin");
                    Changed("State");
                    Changed("BuildingName");
                    Changed("Longitude");
                    Changed("Latitude");
                    Changed("TimeZone");
                    Changed("ErrorsEmail");
                    Changed("ServiceEmail");
                    Changed("Location");
                    Changed("DefaultRemoteTimeout");
                    Changed("SmtpHost");
                    Changed("SmtpPort");
                    Changed("SmtpAuthRequired");
                    Changed("SmtpUseSSL");
                    Changed("SmtpUser");
                    Changed("SmtpPassword");
                    Changed("SetOSBpolling");
                    Changed("IsMaster");
                    Changed("FromEmail");
                    Changed("SmtpAuthMethod");
                    Changed("InstallerCompany");
                    Changed("InstallerContact");
                    Changed("InstallerPhone");
                    Changed("InstallerEMail");
                    Changed("ConfiguredBy");
                    Changed("UseDHCP");
                    Changed("IPAddress");
                    Changed("SubnetMask");
                    Changed("DefaultGateway");
                    Changed("PrimaryDNS");
                    Changed("SecondaryDNS");
                    Changed("NtpServer");
                    Changed("UseAngle");
                    Changed("SmallAngleRange");
                }
            }
        }

        public IBuCoController Controller
        {
            get
            {
                // A missing controller yields a new mock on every read, so two reads never return
                // the same instance. Load relies on this to get a Monitor when nothing has been
                // connected.
                if (controller != null) return controller;
                else return new MockedBuCoController();
            }
            set
            {
                controller = value;
                Changed("Controller");
            }
        }

        public bool HasRemotes
        {
            get
            {
                // HasRemotes counts only remotes that are not emulated, while HasWebRemotes counts
                // only emulated ones. Both are false when there is no BuCo or no Remotes list.
                if (BuCo == null || BuCo.Remotes == null)
                    return false;
                else
                    return BuCo.Remotes.Any(r => !r.Emulated);
            }
        }

        public bool HasWebRemotes
        {
            get
            {
                if (BuCo == null || BuCo.Remotes == null)
                    return false;
                else
                    return BuCo.Remotes.Any(r => r.Emulated);
            }
        }

        public bool IsConnected
        {
            // Connected is true only for a real controller that reports a connection and is not
            // local; a local controller counts as loaded but not connected.
            get { return controller != null && controller.Connected && !controller.Local; }
        }

        public bool IsLocal
        {
            get { return controller != null && controller.Local; }
        }

        public bool IsLoaded
        {
            get { return controller != null; }
        }

        public string ConfigurationTool
        {
            get
            {
                return this.GetParameter("Configuration.Tool", "");
            }
            set
            {
                this.SetParameter("Configuration.Tool", value);
                Changed("ConfigurationTool");
                // Virgin depends on this value through State, so it is notified together with it.
                Changed("Virgin");
            }
        }

        public int ConfigurationToolVersion
        {
            get
            {
                // This throws a FormatException if the stored text is not an integer. It yields 0
                // when the key is absent or no BuCo is set.
                return Int32.Parse(this.GetParameter("Configuration.ToolVersion", "0"));
            }
            set
            {
                this.SetParameter("Configuration.ToolVersion", value.ToString());
                Changed("ConfigurationToolVersion");
            }
        }

        public ConfigurationType Type
        {
            get
            {
                // Enum.Parse needs the stored text to match a member name exactly, as ToString
                // writes it in the setter; an unknown name throws an ArgumentException.
                string t = this.GetParameter("Configuration.Type", ConfigurationType.FacadeBased.ToString());
                if (t != null)
                    return (ConfigurationType)Enum.Parse(typeof(ConfigurationType), t);
                return ConfigurationType.FacadeBased;
            }
            set
            {
                this.SetParameter("Configuration.Type", value.ToString());
                Changed("Type");
            }
        }

        /// <summary>
        /// Indicates whether the configuration is a new configuration or not.
        /// </summary>
        public bool Virgin
        {
            get { return State == ConfigurationState.Virgin; }
        }

        public ConfigurationState State
        {
            get
            {
                // ConfigurationTool already returns an empty string without a BuCo, so either
                // condition leads to Virgin. Any non-empty tool name makes the state
                // FullyConfigured.
                if (this.ConfigurationTool == "" || buCo == null)
                    return ConfigurationState.Virgin;
                else
                {
                    return ConfigurationState.FullyConfigured;
                }
            }
        }

        public string BuildingName
        {
            get
            {
                return this.GetParameter("BuildingName", "[No name]");
            }
            set
            {
                this.SetParameter("BuildingName", value);
                Changed("BuildingName");
            }
        }

        public float Longitude
        {
            get
            {
                float longitude;
                // The setter writes with the invariant culture, so the value round-trips whatever
                // the machine's locale: "12.5" reads back as 12.5f. A missing key gives the
                // default "0", which parses to 0. The fallback constant is returned only when
                // stored text fails to parse.
                if (float.TryParse(this.GetParameter("Longitude", "0"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out longitude))
                    return longitude;
                else
                    return 12.260849f;
            }
            set
            {
                this.SetParameter("Longitude", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                Changed("Longitude");
            }
        }

        public float Latitude
        {
            get
            {
                float latitude;
                // This works like Longitude: a missing key gives 0, and the fallback constant is
                // used only for unparseable text.
                if (float.TryParse(this.GetParameter("Latitude", "0"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out latitude))
                    return latitude;
                else
                    return 57.76227f;
            }
            set
            {
                this.SetParameter("Latitude", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                Changed("Latitude");
            }
        }

        public string TimeZone
        {
            get
            {
                return this.GetParameter("TimeZone", "");
            }
            set
            {
                this.SetParameter("TimeZone", value);
                Changed("TimeZone");
            }
        }

        public string ErrorsEmail
        {
            get
            {
                return this.GetParameter("ErrorsEmail", "");
            }
            set
            {
                this.SetParameter("ErrorsEmail", value);
                Changed("ErrorsEmail");
            }
        }

        public string ServiceEmail
        {
            get
            {
                return this.GetParameter("ServiceEmail", "");
            }
            set
            {
                this.SetParameter("ServiceEmail", value);
                Changed("ServiceEmail");
            }
        }

        public string FromEmail
        {
            get
            {
                return this.GetParameter("FromEmail", "");
            }
            set
            {
                this.SetParameter("FromEmail", value);
                Changed("FromEmail");
            }
        }

        public string Location
        {
            get
            {
                return this.GetParameter("Location", "");
            }
            set
            {
                this.SetParameter("Location", value);
                Changed("Location");
            }
        }

        public int DefaultRemoteTimeout
        {
            get
            {
                // Unlike the parameter-backed properties, this reads a typed member of the BuCo
                // directly, so it throws when no BuCo is set instead of returning a default.
                return this.BuCo.DefaultRemoteTimeout;
            }
            set
            {
                // The new timeout is stored in the model and then sent to the controller through
                // the field; passing null as the first argument to SetRemoteTimeout is how the
                // default is set.
                this.BuCo.DefaultRemoteTimeout = value;
                this.controller.SetRemoteTimeout(null, value);
                Changed("DefaultRemoteTimeout");
            }
        }

        public string SmtpHost
        {
            get
            {
                return this.GetParameter("SmtpHost", "");
            }
            set
            {
                this.SetParameter("SmtpHost", value);
                Changed("SmtpHost");
            }
        }

        public int SmtpPort
        {
            get
            {
                // This falls back to port 25 when no value is stored. It throws if the stored text
                // is not an integer.
                return Int32.Parse(this.GetParameter("SmtpPort", "25"));
            }
            set
            {
                this.SetParameter("SmtpPort", value.ToString());
                Changed("SmtpPort");
            }
        }

        public bool SmtpAuthRequired
        {
            get
            {
                // Boolean.Parse accepts "True" or "False" in any letter case, which matches what
                // bool.ToString writes in the setter. Any other stored text throws.
                return Boolean.Parse(this.GetParameter("SmtpAuthRequired", "False"));
            }
            set
            {
                this.SetParameter("SmtpAuthRequired", value.ToString());
                Changed("SmtpAuthRequired");
            }
        }

        public bool SmtpUseSSL
        {
            get
            {
                return Boolean.Parse(this.GetParameter("SmtpUseSSL", "False"));
            }
            set
            {
                this.SetParameter("SmtpUseSSL", value.ToString());
                Changed("SmtpUseSSL");
            }
        }

        public string SmtpUser
        {
            get
            {
                return this.GetParameter("SmtpUser", "");
            }
            set
            {
                this.SetParameter("SmtpUser", value);
                Changed("SmtpUser");
            }
        }

        public string SmtpPassword
        {
            get
            {
                return this.GetParameter("SmtpPassword", "");
            }
            set
            {
                this.SetParameter("SmtpPassword", value);
                Changed("SmtpPassword");
            }
        }

        public SMTPAuthMethod SmtpAuthMethod
        {
            get
            {
                // The enum is stored as its integer value, not its name, so a stored "1" reads
                // back as the member whose value is 1.
                return (SMTPAuthMethod)Int32.Parse(this.GetParameter("SmtpAuthMethod", "0"));
            }
            set
            {
                this.SetParameter("SmtpAuthMethod", ((int)value).ToString());
                Changed("SmtpAuthMethod");
            }
        }

        public string InstallerCompany
        {
            get
            {
                // The single-argument overload is used here, so this yields an empty string when
                // no BuCo is set. The stored key is lowercase and differs from the name used in
                // the change notification.
                return this.GetParameter("installerCompany");
            }
            set
            {
                this.SetParameter("installerCompany", value);
                Changed("InstallerCompany");
            }
        }

        public string InstallerContact
        {
            get
            {
                return this.GetParameter("installerContact");
            }
            set
            {
                this.SetParameter("installerContact", value);
                Changed("InstallerContact");
            }
        }

        public string InstallerPhone
        {
            get
            {
                return this.GetParameter("installerPhone");
            }
            set
            {
                this.SetParameter("installerPhone", value);
                Changed("InstallerPhone");
            }
        }

        public string InstallerEMail
        {
            get
            {
                return this.GetParameter("installerEMail");
            }
            set
            {
                this.SetParameter("installerEMail", value);
                Changed("InstallerEMail");
            }
        }

        public string ConfiguredBy
        {
            get
            {
                return this.GetParameter("configuredBy");
            }
            set
            {
                this.SetParameter("configuredBy", value);
                Changed("ConfiguredBy");
            }
        }

        public bool UseDHCP
        {
            get
            {
                // The default is True, so a configuration with no stored value reads as using
                // DHCP.
                return Boolean.Parse(this.GetParameter("UseDHCP", "True"));
            }
            set
            {
                this.SetParameter("UseDHCP", value.ToString());
                Changed("UseDHCP");
            }
        }

        public IPAddress IPAddress
        {
            get
            {
                IPAddress address;
                // An absent or malformed address reads as null, not as an exception. The setter
                // stores null as an empty string, which then reads back as null.
                if (IPAddress.TryParse(this.GetParameter("IPAddress"), out address))
                    return address;
                else
                    return null;
            }
            set
            {
                this.SetParameter("IPAddress", value != null ? value.ToString() : "");
                Changed("IPAddress");
            }
        }

        public IPAddress SubnetMask
        {
            get
            {
                IPAddress address;
                if (IPAddress.TryParse(this.GetParameter("SubnetMask"), out address))
                    return address;
                else
                    return null;
            }
            set
            {
                this.SetParameter("SubnetMask", value != null ? value.ToString() : "");
                Changed("SubnetMask");
            }
        }

        public IPAddress DefaultGateway
        {
            get
            {
                IPAddress address;
                if (IPAddress.TryParse(this.GetParameter("DefaultGateway"), out address))
                    return address;
                else
                    return null;
            }
            set
            {
                this.SetParameter("DefaultGateway", value != null ? value.ToString() : "");
                Changed("DefaultGateway");
            }
        }

        public IPAddress PrimaryDNS
        {
            get
            {
                IPAddress address;
                if (IPAddress.TryParse(this.GetParameter("PrimaryDNS"), out address))
                    return address;
                else
                    return null;
            }
            set
            {
                this.SetParameter("PrimaryDNS", value != null ? value.ToString() : "");
                Changed("PrimaryDNS");
            }
        }

        public IPAddress SecondaryDNS
        {
            get
            {
                IPAddress address;
                if (IPAddress.TryParse(this.GetParameter("SecondaryDNS"), out address))
                    return address;
                else
                    return null;
            }
            set
            {
                this.SetParameter("SecondaryDNS", value != null ? value.ToString() : "");
                Changed("SecondaryDNS");
            }
        }

        public IPAddress NtpServer
        {
            get
            {
                IPAddress address;
                if (IPAddress.TryParse(this.GetParameter("NtpServer"), out address))
                    return address;
                else
                    return null;
            }
            set
            {
                this.SetParameter("NtpServer", value != null ? value.ToString() : "");
                Changed("NtpServer");
            }
        }

        public bool UseAngle
        {
            get
            {
                return Boolean.Parse(this.GetParameter("UseAngle", "False"));
            }
            set
            {
                this.SetParameter("UseAngle", value.ToString());
                Changed("UseAngle");
            }
        }

        public bool SmallAngleRange
        {
            get
            {
                // The default is True here, unlike UseAngle, whose default is False.
                return Boolean.Parse(this.GetParameter("SmallAngleRange", "True"));
            }
            set
            {
                this.SetParameter("SmallAngleRange", value.ToString());
                Changed("SmallAngleRange");
            }
        }

        public bool SetOSBpolling
        {
            get
            {
                return Boolean.Parse(this.GetParameter("SetOSBpolling", "False"));
            }
            set
            {
                this.SetParameter("SetOSBpolling", value.ToString());
                Changed("SetOSBpolling");
            }
        }

        public bool IsMaster
        {
            get
            {
                // The default is True, so an unset configuration reads as master.
                return Boolean.Parse(this.GetParameter("IsMaster", "True"));
            }
            set
            {
                this.SetParameter("IsMaster", value.ToString());
                Changed("IsMaster");
            }
        }

        public Configuration(BuCo buCo, IBuCoController controller)
        {
            // The field is assigned directly, not through the BuCo property, so no Remotes
            // subscription is made and no notifications are raised here. The HasRemotes events
            // only start once BuCo is assigned through the property.
            this.buCo = buCo;
            this.controller = controller;
        }

        ~Configuration()
        {
            // BuildingName is read during finalization; with no BuCo it logs the default name.
            Dispose(false);
            log.Debug(string.Format("{0} ({1}) ({2}) Finalized", GetType().Name, BuildingName, GetHashCode()));
        }

        public void SetParameter(string key, string value)
        {
            // When no BuCo is set, the write is silently dropped, yet callers such as the property
            // setters still raise their change notification.
            if (this.buCo != null)
                this.buCo.SetParameter(key, value);
        }

        public string GetParameter(string key)
        {
            if (this.buCo != null)
                return this.buCo.GetParameter(key);
            else
                return "";
        }

        public string GetParameter(string key, string defaultValue)
        {
            // The default is passed on to the BuCo, so it applies both when the BuCo lacks the key
            // and when there is no BuCo at all.
            if (this.buCo != null)
                return this.buCo.GetParameter(key, defaultValue);
            else
                return defaultValue;
        }

        public void Save(string filename)
        {
            // CreateText creates the file or overwrites an existing one. A BuCo must be set,
            // because GenerateXML is called on the field without a null check.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
            StreamWriter writer = fileInfo.CreateText();
            writer.Write(this.buCo.GenerateXML());
            writer.Close();
        }

        public void Load(string filename)
        {
            // The whole file is read into one string before it is parsed.
            StreamReader reader = File.OpenText(filename);

            // The new BuCo is parsed first and then set through the BuCo property, which raises
            // notifications and moves the Remotes subscription. With no controller set, Monitor
            // comes from a fresh mock.
            BuCo loaded = new BuCo(this.Controller.Monitor);
            loaded.ParseXML(reader.ReadToEnd());
            this.BuCo = loaded;

            reader.Close();
        }

        private void Remotes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing remotes can change both derived flags, so both are raised on
            // every collection change.
            Changed("HasRemotes");
            Changed("HasWebRemotes");
        }

        public override bool Equals(Object obj)
        {
            // The cast yields null for a non-Configuration argument, which the typed overload
            // treats as not equal.
            return Equals(obj as Configuration);
        }

        public bool Equals(Configuration obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (ReferenceEquals(obj, null))
                return false;

            // Two configurations are equal when their BuCo objects compare equal; two
            // configurations with null BuCos are equal.
            return Object.Equals(buCo, obj.buCo);
        }

        public override int GetHashCode()
        {
            // Distinct BuCos can be equal, and a BuCo hashes by reference, so all configurations share one hash.
            return 0;
        }

        public override string ToString()
        {
            return "Name: " + BuildingName + " State: " + State + " Config: " + ConfigurationTool + " v" + ConfigurationToolVersion;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            // Copying the delegate to a local keeps it from becoming null if a handler
            // unsubscribes between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        public void Dispose()
        {
            // SuppressFinalize keeps the finalizer from running after an explicit dispose, so the
            // finalization log entry appears only for undisposed instances.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
        }
    }
}
