// Stand-in for the update service (the maker's server, not rebuilt) that the client asks for new
// client and BuCo firmware versions and their download addresses, and tells about a BuCo's
// hardware. It serves the client's own IAnimeoService over basic HTTP on 127.0.0.1 (the
// client's App.config endpoint) and answers from versions.xml beside it; the hardware reports are
// written to hardware/<BuCo ID>.xml. Start: mono AnimeoService.exe [port] (default 8733)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using BuCoClient.AnimeoServiceReference;

namespace AnimeoService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class UpdateService : IAnimeoService
    {
        private readonly string folder;

        public UpdateService(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The entries of one element name in versions.xml (read on every call, so edits show at once).
        /// </summary>
        private IEnumerable<XElement> Entries(string name)
        {
            return XElement.Load(Path.Combine(folder, "versions.xml")).Elements(name);
        }

        private static Version VersionOf(XElement entry)
        {
            return new Version((string)entry.Attribute("version"));
        }

        private static Version VersionOf(VersionInfo info)
        {
            return new Version(info.Major, info.Minor, Math.Max(info.Build, 0), Math.Max(info.Revision, 0));
        }

        /// <summary>
        /// The newest entry above current, as a VersionInfo; 0.0.0.0 (the client's "no update") when none is.
        /// </summary>
        private static VersionInfo Newest(IEnumerable<XElement> entries, VersionInfo current)
        {
            var newest = entries.Select(VersionOf).Where(v => v > VersionOf(current)).OrderBy(v => v).LastOrDefault();
            return newest == null ? new VersionInfo() : new VersionInfo { Major = newest.Major, Minor = newest.Minor, Build = newest.Build, Revision = newest.Revision };
        }

        private string Url(string name, VersionInfo version)
        {
            var entry = Entries(name).FirstOrDefault(e => VersionOf(e) == VersionOf(version));
            return entry == null ? null : (string)entry.Attribute("url");
        }

        public VersionInfo CheckForBuCoClientUpdate(VersionInfo currentClientVersion)
        {
            return Newest(Entries("client"), currentClientVersion);
        }

        public VersionInfo CheckForBuCoFirmwareUpdate(string buCoID, VersionInfo currentBuCoVersion, bool normal, bool critical, bool security, bool test)
        {
            var kinds = new Dictionary<string, bool> { { "normal", normal }, { "critical", critical }, { "security", security }, { "test", test } };
            bool wanted;
            return Newest(Entries("firmware").Where(e => kinds.TryGetValue((string)e.Attribute("kind") ?? "normal", out wanted) && wanted), currentBuCoVersion);
        }

        public string GetBuCoClientDowloadURL(VersionInfo version)
        {
            return Url("client", version);
        }

        public string GetBuCoFirmwareDowloadURL(VersionInfo version)
        {
            return Url("firmware", version);
        }

        public string GetBuCoClientChangeLog(VersionInfo fromVersion, VersionInfo toVersion)
        {
            return null;
        }

        public string GetBuCoFirmwareChangeLog(VersionInfo fromVersion, VersionInfo toVersion)
        {
            return null;
        }

        public void UpdateBuCoHardwareInfo(string buCoID, BuCoInfo buCo)
        {
            string hardware = Path.Combine(folder, "hardware");
            Directory.CreateDirectory(hardware);
            string file = Path.Combine(hardware, string.Concat(buCoID.Split(Path.GetInvalidFileNameChars())) + ".xml");
            using (var writer = XmlWriter.Create(file, new XmlWriterSettings { Indent = true }))
                new DataContractSerializer(typeof(BuCoInfo)).WriteObject(writer, buCo);
            Console.WriteLine("Hardware of " + buCoID + " written to " + file);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8733;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: AnimeoService [port]");
                return 1;
            }

            var service = new UpdateService(AppDomain.CurrentDomain.BaseDirectory);
            var address = new Uri("http://127.0.0.1:" + port + "/AnimeoService");
            using (var host = new ServiceHost(service, address))
            {
                host.AddServiceEndpoint(typeof(IAnimeoService), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact }, "");
                host.Open();
                Console.WriteLine("AnimeoService listening on " + address);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
