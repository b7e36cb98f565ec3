/*
 * Checks how licenses are parsed and how their keys are handled, using XML built by Xml. Each
 * license is for one BuCo identity and has two services sharing one key: VirtualRemote, which
 * expires on a chosen date, and Logging, which expired long ago. Every key used is one the check
 * refuses. The tests therefore cover reading, normalising identities and keys, looking up
 * services, reporting expiry and replacing keys, but never a license that passes.
 */
using System;
using System.IO;
using System.Linq;
using Utilities;
using Xunit;

namespace BuCo.Tests.Utilities
{
    // Only keys that are not valid are used: the check must refuse them.
    public class LicenseTests
    {
        /// <summary>
        /// Only letters, so every character is valid base32. The case test shows it decodes to 16
        /// bytes.
        /// </summary>
        private const string WrongKey = "ABCD-EFGH-IJKL-MNOP-QRST-UVWX-YA";

        /// <summary>
        /// The expiration date is written in sortable form with no time zone, and Logging always
        /// gets a date in the past.
        /// </summary>
        private static string Xml(string bucoId, DateTime expiration, string key = WrongKey)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-16\"?>\n" +
                "<License BuCoID=\"" + bucoId + "\" Owner=\"Owner\" Description=\"Test\">\n" +
                "  <Services>\n" +
                "    <Service Name=\"VirtualRemote\" ExpirationDate=\"" + expiration.ToString("yyyy-MM-ddTHH:mm:ss") + "\" Key=\"" + key + "\" />\n" +
                "    <Service Name=\"Logging\" ExpirationDate=\"2001-01-01T00:00:00\" Key=\"" + key + "\" />\n" +
                "  </Services>\n" +
                "</License>";
        }

        [Fact]
        public void LicenceIsReadFromXmlAndFromAFileAndItsKeysAreChecked()
        {
            var xml = Xml("00:11:22:aa:bb:cc", DateTime.Today.AddDays(10));
            var fromXml = License.FromXml(xml);
            var file = Path.GetTempFileName();
            try
            {
                // The file is written from ToString, so reading it back also checks that ToString
                // produces XML that FromFile accepts.
                File.WriteAllText(file, fromXml.ToString());
                var fromFile = License.FromFile(file);

                foreach (var license in new[] { fromXml, fromFile })
                {
                    // The identity keeps only its last three bytes, upper-case and without
                    // separators, so 00:11:22:aa:bb:cc becomes AABBCC. Every key carries the same
                    // value.
                    Assert.Equal("AABBCC", license.BuCoID);
                    Assert.Equal("Owner", license.Owner);
                    Assert.Equal(new[] { "VirtualRemote", "Logging" }, license.Keys.Select(k => k.ServiceName));
                    Assert.All(license.Keys, k => Assert.Equal("AABBCC", k.BuCoID));
                    Assert.Equal(WrongKey, license["VirtualRemote"].KeyString);
                    Assert.Equal(DateTime.Today.AddDays(10), license["VirtualRemote"].ExpirationDate);
                    // ValidateBuCoID compares the same last three bytes, so dashes and upper case
                    // still match.
                    Assert.True(license.ValidateBuCoID("00-11-22-AA-BB-CC"));

                    // The key does not belong to this service, BuCo and date.
                    Assert.False(license["VirtualRemote"].IsKeyValid);
                    Assert.False(license.IsServiceLicenseValid("VirtualRemote"));
                    Assert.False(license.ValidateKeys());
                }
            }
            finally
            {
                File.Delete(file);
            }
            // Once the file is deleted, FromFile throws instead of returning an empty license.
            Assert.Throws<FileNotFoundException>(() => License.FromFile(file));
        }

        [Fact]
        public void AKeyIsReadWhateverItsCaseAndSeparators()
        {
            // Lower case is upper-cased and colons are rewritten, so KeyString comes back in the
            // dash-grouped form of WrongKey.
            var license = License.FromXml(Xml("AABBCC", DateTime.Today, "abcd-EFGH:ijkl-MNOP:qrst-uvwx-ya"));
            Assert.Equal(WrongKey, license["Logging"].KeyString);
            // 26 base32 characters carry 130 bits, which give 16 full bytes.
            Assert.Equal(16, license["Logging"].Key.Length);
        }

        [Fact]
        public void AKeyWithACharacterOutsideBase32IsRefused()
        {
            // The digit 1 is not in the base32 alphabet of A to Z and 2 to 7.
            Assert.ThrowsAny<Exception>(() => License.FromXml(Xml("AABBCC", DateTime.Today, "ABCD-1BCD")));
        }

        [Fact]
        public void ALicenceOfAnotherBuCoIsRefused()
        {
            var license = License.FromXml(Xml("11-22-33-44-55-66", DateTime.Today.AddYears(1)));
            // Only the last three bytes count, so 44-55-66 matches an identity with a different
            // prefix.
            Assert.False(license.ValidateBuCoID("00:11:22:AA:BB:CC"));
            Assert.True(license.ValidateBuCoID("AA:BB:CC:44:55:66"));
        }

        [Fact]
        public void AMissingServiceIsRefused()
        {
            var license = License.FromXml(Xml("AABBCC", DateTime.Today.AddYears(1)));
            // The indexer returns null for an unknown service. A new License and one read from
            // empty XML have no keys at all.
            Assert.Null(license["Weather"]);
            Assert.False(license.IsServiceLicenseValid("Weather"));
            Assert.False(new License().IsServiceLicenseValid("VirtualRemote"));
            Assert.Empty(License.FromXml("").Keys);
        }

        [Fact]
        public void ExpiredAndSoonExpiringKeysAreReported()
        {
            var license = License.FromXml(Xml("AABBCC", DateTime.Today.AddDays(10)));

            // ExpiredAny is true as soon as a single key has expired, here Logging.
            Assert.True(license.ExpiredAny());
            Assert.True(license["Logging"].IsExpired);
            Assert.False(license["Logging"].IsValid);
            Assert.False(license["VirtualRemote"].IsExpired);

            // Expired keys count as expiring soon too.
            Assert.Equal(new[] { "VirtualRemote", "Logging" }, license.ExpiresSoonKeys(TimeSpan.FromDays(30)).Select(k => k.ServiceName));
            // Within 5 days only the expired Logging key counts, because VirtualRemote has 10 days
            // left.
            Assert.Equal(new[] { "Logging" }, license.ExpiresSoonKeys(TimeSpan.FromDays(5)).Select(k => k.ServiceName));
            Assert.True(license.ExpiresAnySoon(TimeSpan.FromDays(5)));

            var today = License.FromXml(Xml("AABBCC", DateTime.Today));
            // A key that expires today does not count as expired yet.
            Assert.False(today["VirtualRemote"].IsExpired);
        }

        [Fact]
        public void ReplacingAKeyKeepsItsPlaceAndANewServiceIsAdded()
        {
            var license = License.FromXml(Xml("AABBCC", DateTime.Today.AddDays(10)));
            // Replacing a known service keeps its position in the list, while an unknown service
            // is appended at the end.
            var replacement = new LicenseKey("AAAA-AAAA") { ServiceName = "VirtualRemote" };
            license.ReplaceKey(replacement);
            license.ReplaceKey(new LicenseKey("BBBB-BBBB") { ServiceName = "Weather" });

            Assert.Equal(new[] { "VirtualRemote", "Logging", "Weather" }, license.Keys.Select(k => k.ServiceName));
            Assert.Same(replacement, license["VirtualRemote"]);
            // The added key is in the list but still does not validate.
            Assert.False(license.IsServiceLicenseValid("Weather"));
        }
    }
}
