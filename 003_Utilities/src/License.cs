/*
 * Holds a per-machine license as a set of service keys and converts it to and from XML. Each key
 * is stored once in Keys and found by its ServiceName, and the license's short machine id is
 * copied onto every key when loading from XML or file. The BuCoID setter normalizes any assigned
 * value, raises PropertyChanged, and ValidateBuCoID reuses the same normalization. Expiry and
 * validity checks are LINQ queries over Keys that delegate each test to the key itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using Utilities;

namespace Utilities
{
    [XmlRoot]
    public class License:
        System.ComponentModel.INotifyPropertyChanged,
        ICloneable
    {
        string bucoid;

        public License()
        {
            // Every constructor path goes through here, so Keys is never null on a new instance.
            Keys = new ObservableCollection<LicenseKey>();
        }

        public License(string buCoID) : this()
        {
            BuCoID = buCoID;
        }


        #region Keys

        [XmlArray("Services")]
        public Collection<LicenseKey> Keys { get; set; }

        [XmlIgnore]
        public LicenseKey this[string service]
        {
            // SingleOrDefault returns null when no key matches and throws
            // InvalidOperationException when two keys share a service name.
            get { return Keys.SingleOrDefault(key => key.ServiceName == service); }
        }

        #endregion

        #region XML Serialized properties

        /// <summary>
        ///  Contains only the last six digits of the computer's MAC address.
        /// </summary>
        [XmlAttribute]
        public string BuCoID
        {
            get
            {
                return bucoid;
            }
            set
            {
                // Assigning a full MAC stores only its normalized last six characters, and
                // deserialization passes the XML attribute through this setter too.
                bucoid = BuCoIDFromMAC(value);
                Changed("BuCoID");
            }
        }

        [XmlAttribute]
        public string Owner { get; set; }
        [XmlAttribute]
        public string Description { get; set; }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void Changed(string property)
        {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null invocation.
            var pce = PropertyChanged;
            if (pce != null)
                pce(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        #endregion

        #region iXML serialization/deserialization
        public override string ToString()
        {
            var writer = new StringWriter();
            var serializer = new XmlSerializer(typeof(License));

            serializer.Serialize(writer, this);
            return writer.ToString();
        }
        public static License FromXml(string xml)
        {
            // A null or empty string yields an empty license instead of a serializer error.
            if (string.IsNullOrEmpty(xml)) return new License();
            var reader = new StringReader(xml);
            var serializer = new XmlSerializer(typeof(License));
            var license = serializer.Deserialize(reader) as License;
            foreach (var key in license.Keys)
            {
                // Keys do not carry their own id in the XML, so each one receives the license's id
                // here.
                key.BuCoID = license.BuCoID;
            }

			return license;
        }
        public static License FromFile(string file)
        {
            if (!File.Exists(file)) throw new FileNotFoundException("Could not find file", file);
            License license;
            using (var reader = new StreamReader(file))
            {
                var serializer = new XmlSerializer(typeof(License));
                license = serializer.Deserialize(reader) as License;
            }
            foreach (var key in license.Keys)
            {
                key.BuCoID = license.BuCoID;
            }

			return license;
        }
        #endregion

        #region License functions
        public bool ExpiresAnySoon(TimeSpan span)
        {
            return ExpiresSoonKeys(span).Any();
        }

        public bool ExpiredAny()
        {
            return Keys.Where(key => key.IsExpired).Any();
        }

        public IEnumerable<LicenseKey> ExpiresSoonKeys(TimeSpan span)
        {
            // Already expired keys also match; with a 30-day span, any key dated before today plus
            // 30 days is returned.
            return Keys.Where(key => key.ExpirationDate < (DateTime.Today + span));
        }

        /// <summary>
        /// Checks if the service key exists and the key is valid
        /// </summary>
        public bool IsServiceLicenseValid(string Service)
        {
            return Keys.Any(key => key.ServiceName == Service && key.IsValid);            
        }

        public bool ValidateKeys()
        {
            return Keys.All(key => key.IsKeyValid);
        }

        /// <summary>
        /// Checks if the passed id generates the same id as our license
        /// </summary>
        public bool ValidateBuCoID(string id)
        {
            return this.BuCoID == BuCoIDFromMAC(id);
        }

        public void ReplaceKey(LicenseKey key)
        {
            for (int i = 0; i < Keys.Count; i++)
            {
                // Only the first key with the same service name is replaced, and an unmatched key
                // is appended.
                if (Keys[i].ServiceName == key.ServiceName)
                {
                    Keys[i] = key;
                    return;
                }
            }
            Keys.Add(key);
        }
        #endregion

        #region Additional LicenseKey management
        public void GenerateKeys()
        {
            foreach (var key in Keys) key.GenerateKey();
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The memberwise copy shares the event subscribers, and the new collection still holds
            // the same key objects, so editing a key affects both licenses.
            License l = (License)this.MemberwiseClone();
            l.Keys = new Collection<LicenseKey>();
            foreach (var k in this.Keys)
                l.Keys.Add(k);

            return l;
        }

        #endregion

        /// <summary>
        /// Null or empty input is returned unchanged.
        /// </summary>
        public static string BuCoIDFromMAC(string MacAddress)
        {
            if (!string.IsNullOrEmpty(MacAddress))
            {
                string sBuCoID = MacAddress.RemoveChars('-', ':', ' ');
                // If RemoveChars leaves "001A2B3C4D5e", this returns "3C4D5E"; input left with
                // fewer than six characters makes Substring throw ArgumentOutOfRangeException.
                return sBuCoID.Substring(sBuCoID.Length - 6).ToUpper();
            }
            return MacAddress;
        }
    }
}
