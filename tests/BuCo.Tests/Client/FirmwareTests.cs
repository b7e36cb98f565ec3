using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BuCoClient;
using Xunit;

namespace BuCo.Tests.Client
{
    // Firmware packages built here in the layout BPK2File reads: "BPK2", count, then per partition
    // type, offset, size and CRC-32 (big-endian), then the partitions' bytes.
    public class FirmwareTests : IDisposable
    {
        /// <summary>
        /// Partition type tags as the table stores them. As the tests use them, FWV holds the
        /// version text and PBL the bootloader.
        /// </summary>
        private const uint FWV = 0x46575600, PBL = 0x50424C00, PRFS = 0x50524653;
        private readonly List<string> files = new List<string>();

        public void Dispose()
        {
            // xUnit makes one instance per test, so this deletes only the files that test wrote.
            foreach (var f in files)
                File.Delete(f);
        }

        private static void Put(List<byte> to, uint value)
        {
            // Big-endian, as BPK2File reads it: 0x01020304 is written as 01 02 03 04.
            to.AddRange(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        // change lets a test spoil the table before it is written: (index, type, offset, size, crc).
        private string Package(Action<uint[][]> change, params Tuple<uint, string>[] parts)
        {
            var table = new uint[parts.Length][];
            // Data starts after the 8-byte header and one 16-byte row per partition. With two
            // partitions the first data byte is at 40.
            uint offset = (uint)(8 + 16 * parts.Length);
            for (int i = 0; i < parts.Length; i++)
            {
                byte[] data = Encoding.ASCII.GetBytes(parts[i].Item2);
                // The table holds crc's result inverted, which is the same CRC-32 form that
                // firmware.desc shows.
                table[i] = new[] { parts[i].Item1, offset, (uint)data.Length, BPK2File.crc(new MemoryStream(data)) ^ 0xFFFFFFFF };
                offset += (uint)data.Length;
            }
            if (change != null)
                change(table);
            var bytes = new List<byte>(Encoding.ASCII.GetBytes("BPK2"));
            Put(bytes, (uint)parts.Length);
            foreach (var row in table)
                foreach (var v in row)
                    Put(bytes, v);
            foreach (var p in parts)
                bytes.AddRange(Encoding.ASCII.GetBytes(p.Item2));
            var file = Path.GetTempFileName();
            files.Add(file);
            File.WriteAllBytes(file, bytes.ToArray());
            return file;
        }

        private string Package(params Tuple<uint, string>[] parts)
        {
            return Package(null, parts);
        }

        private static Tuple<uint, string> Part(uint type, string data)
        {
            return Tuple.Create(type, data);
        }

        private static string ReadAll(Stream s)
        {
            // The reader is not disposed, so the image stream stays open until the test closes it.
            return new StreamReader(s).ReadToEnd();
        }

        [Fact]
        public void PackageVersionIsReadFromItsVersionPartition()
        {
            var file = Package(Part(PRFS, "rootfs"), Part(FWV, "1.2.3.4-release\0"));

            var firmware = Firmware.Load(file);

            Assert.Equal("1.2.3.4-release", firmware.Version.ToString());
            Assert.Equal("update.bpk2", firmware.Images.Single().Filename);
            // Closed so Dispose can delete the temporary package.
            firmware.Images[0].Stream.Dispose();
        }

        [Fact]
        public void MigrationAddsTheBootloaderPartitionAsKernelImageAndADescriptionWithTheirCrc32()
        {
            var file = Package(Part(FWV, "1.1.0.7-test"), Part(PBL, "123456789"), Part(PRFS, "after it"));
            var firmware = Firmware.Load(file);

            firmware.PrepareMigration(new Version(1, 0, 1, 440));

            Assert.Equal(new[] { "update.bpk2", "kernel.bin", "firmware.desc" }, firmware.Images.Select(i => i.Filename));
            Assert.Equal("123456789", ReadAll(firmware.Images[1].Stream));
            var desc = ReadAll(firmware.Images[2].Stream);
            // CRC-32 of "123456789" is cbf43926.
            Assert.Contains("<image type=\"kernel\" filename=\"kernel.bin\" crc=\"cbf43926\" />", desc);
            using (var whole = File.OpenRead(file))
                Assert.Contains("filename=\"update.bpk2\" crc=\"" + (BPK2File.crc(whole) ^ 0xFFFFFFFF).ToString("x8") + "\"", desc);
            firmware.Images[1].Stream.Dispose();
            firmware.Images[0].Stream.Dispose();
        }

        [Fact]
        public void OnlyControllersUpTo_1_0_1_440_GetMigrationImages()
        {
            var firmware = Firmware.Load(Package(Part(FWV, "1.1.0.7-test"), Part(PBL, "k")));

            firmware.PrepareMigration(new Version(1, 0, 1, 441));
            firmware.PrepareMigration(new Version(1, 1, 0, 0));

            Assert.Single(firmware.Images);
            firmware.Images[0].Stream.Dispose();
        }

        [Fact]
        public void DamagedPackagesAreRefused()
        {
            var good = new[] { Part(FWV, "1.2.3.4-release"), Part(PBL, "kernel") };
            var notAPackage = Path.GetTempFileName();
            files.Add(notAPackage);
            File.WriteAllText(notAPackage, "PK\u0003\u0004 a zip file");
            // A size past the end of the file and a single flipped CRC bit both fail validation. A
            // package without a version partition, or one whose text has no version number, fails
            // version parsing.
            var cases = new Dictionary<string, string>
            {
                { notAPackage, "Failed to validate update file" },
                { Package(t => t[1][2] = 1000, good), "Failed to validate update file" },
                { Package(t => t[1][3] ^= 1, good), "Failed to validate update file" },
                { Package(Part(PBL, "kernel")), "Failed to parse firmware version" },
                { Package(Part(FWV, "release")), "Failed to parse firmware version" },
            };

            foreach (var c in cases)
                Assert.Equal(c.Value, Assert.Throws<Exception>(() => Firmware.Load(c.Key)).Message);
        }

        [Fact]
        public void MigrationNeedsABootloaderPartition()
        {
            var firmware = Firmware.Load(Package(Part(FWV, "1.1.0.7-test"), Part(PRFS, "rootfs")));

            // The throw leaves the package image in place, and the test still closes it.
            var e = Assert.Throws<Exception>(() => firmware.PrepareMigration(new Version(1, 0, 1, 440)));

            Assert.Equal("Failed to find bootloader partition", e.Message);
            firmware.Images[0].Stream.Dispose();
        }
    }
}
