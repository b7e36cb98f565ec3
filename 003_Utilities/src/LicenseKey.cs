/*
 * Holds a service license that serializes to XML as a Service element, with a key that is an MD5
 * hash of the service name, expiration date and stored ID. Callers set those fields, then
 * GenerateKey stores the hash and notifies listeners. Validity is checked by rehashing the same
 * fields and comparing the result with Key. KeyString is computed from Key, so the two always
 * change together.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Utilities
{
    [XmlType("Service")]
    public class LicenseKey : INotifyPropertyChanged
    {
        private const string privateKey = "PRIVATE_KEY_PLACEHOLDER";

        [XmlIgnore]
        public byte[] Key { get; set; }

        DateTime expirationDate;

        [XmlAttribute("Name")]
        public string ServiceName { get; set; }

        [XmlAttribute]
        public DateTime ExpirationDate
        {
            get { return expirationDate; }
            // Unspecified dates are retagged as UTC with the same ticks, and other kinds are kept
            // as given.
            set { expirationDate = value.Kind == DateTimeKind.Unspecified ? new DateTime(value.Ticks, DateTimeKind.Utc) : value; }
        }

        string bucoid;
        [XmlIgnore]
        public string BuCoID
        {
            get { return bucoid; }
            // The stored value is what License.BuCoIDFromMAC returns, not the raw input.
            set { bucoid = License.BuCoIDFromMAC(value); }
        }

        [XmlAttribute("Key")]
        public string KeyString
        {
            get
            {
                if (Key != null)
                {
                    StringBuilder sb = new StringBuilder(Base32Url.ToBase32String(Key));
                    // Each insert lengthens the builder, so a dash lands after every four
                    // characters: "ABCDEFGHIJ" becomes "ABCD-EFGH-IJ".
                    for (int i = 0; i < sb.Length; i++)
                    {
                        if ((i + 1) % 5 == 0)
                            sb.Insert(i, '-');
                    }

                    return (sb.ToString());
                }

                return "-";
            }
            set
            {
                // The dashes and colons are removed before decoding, so the getter's output
                // round-trips.
                Key = Base32Url.FromBase32String(value.RemoveChars(new[] { '-', ':' }));
            }
        }

        [XmlIgnore]
        public bool IsKeyValid => Equals(GenerateKeyInt());

        [XmlIgnore]
        public bool IsValid => IsKeyValid && !IsExpired;

        [XmlIgnore]
        public bool IsExpired => ExpirationDate < DateTime.Today;

        public LicenseKey()
        {

        }

        public LicenseKey(string key)
        {
            KeyString = key;
        }

        public LicenseKey(byte[] key)
        {
            Key = key;
        }

        /// <summary>
        /// Key stays null until GenerateKey is called.
        /// </summary>
        public LicenseKey(string serviceName, DateTime expirationDate, String buCoID)
        {
            ServiceName = serviceName;
            ExpirationDate = expirationDate;
            BuCoID = buCoID;
        }

        private byte[] GenerateKeyInt()
        {
            // Invariant "d" gives MM/dd/yyyy, so "Svc", 31 Jan 2030 and a stored ID "X" hash
            // "Svc01/31/2030X".
            byte[] plainText = Encoding.UTF8.GetBytes(ServiceName + ExpirationDate.ToString("d", DateTimeFormatInfo.InvariantInfo) + BuCoID);

            MD5 md5 = MD5.Create();

            byte[] key = md5.ComputeHash(plainText);

            return key;
        }

        public byte[] GenerateKey()
        {
            Key = GenerateKeyInt();

            // Both names are raised because KeyString is derived from Key.
            Changed("Key");
            Changed("KeyString");

            return Key;
        }

        public override string ToString() => KeyString;

        public override bool Equals(object obj)
        {
            switch (obj)
            {
                case byte[] bytes:
                    return Equals(bytes);
                case string str:
                    // Compares the key bytes with the string's UTF-8 bytes, not with the dashed
                    // KeyString text.
                    return Equals(Encoding.UTF8.GetBytes(str));
                case LicenseKey key:
                    return key.Key != null && Equals(key.Key);

                default: return false;
            }
        }

        public override int GetHashCode() => base.GetHashCode();

        public bool Equals(byte[] bytes) => Key == null ? false : Key.SequenceEqual(bytes);

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(String property)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }
}
