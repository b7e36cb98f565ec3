using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BuCoClient
{
    /// <summary>
    /// Reader of a firmware package (.bpk). Layout, all numbers big-endian so that the tags read as
    /// their ASCII letters:
    ///   "BPK2", partition count (uint32),
    ///   per partition: type tag (uint32, BPK2PartitionType), offset and size in the file (uint32),
    ///   CRC-32 of the partition's bytes (uint32),
    ///   then the partitions' bytes. The version partition (FWV) holds "major.minor.build.revision-level".
    /// </summary>
    internal class BPK2File : IDisposable
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("BPK2");

        private string filename;
        private FileStream file;
        private List<BPK2Partition> partitions = new List<BPK2Partition>();

        public BPK2File(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Reads the partition table; false when the file is no package, a partition lies outside
        /// the file or its checksum does not match.
        /// </summary>
        public bool Load()
        {
            partitions.Clear();
            try
            {
                if (file == null)
                    file = new FileStream(filename, FileMode.Open, FileAccess.Read);
                file.Seek(0, SeekOrigin.Begin);

                byte[] magic = new byte[Magic.Length];
                if (file.Read(magic, 0, magic.Length) != magic.Length || Encoding.ASCII.GetString(magic) != "BPK2")
                    return false;

                uint count = ReadUInt32();
                var checksums = new List<uint>();
                for (uint i = 0; i < count; i++)
                {
                    var type = (BPK2PartitionType)ReadUInt32();
                    long offset = ReadUInt32();
                    long size = ReadUInt32();
                    checksums.Add(ReadUInt32());
                    if (offset + size > file.Length)
                        return false;
                    partitions.Add(new BPK2Partition(filename, type, offset, size));
                }

                for (int i = 0; i < partitions.Count; i++)
                {
                    using (Stream s = partitions[i].Stream)
                    {
                        if ((crc(s) ^ 0xFFFFFFFF) != checksums[i])
                            return false;
                    }
                }
                return true;
            }
            catch (IOException)
            {
                partitions.Clear();
                return false;
            }
        }

        private uint ReadUInt32()
        {
            byte[] b = new byte[4];
            if (file.Read(b, 0, 4) != 4)
                throw new EndOfStreamException();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }

        /// <summary>
        /// Reads the version partition; false when there is none or it holds no version.
        /// </summary>
        public bool GetVersion(out Version version, out string level)
        {
            version = null;
            level = null;
            using (Stream s = GetPartition(BPK2PartitionType.BPK_TYPE_FWV))
            {
                if (s == null)
                    return false;
                string text = new StreamReader(s, Encoding.ASCII).ReadToEnd().Trim('\0', ' ', '\r', '\n');
                int dash = text.IndexOf('-');
                level = dash < 0 ? "" : text.Substring(dash + 1);
                return Version.TryParse(dash < 0 ? text : text.Substring(0, dash), out version);
            }
        }

        /// <summary>
        /// A new stream over the first partition of the type, or null when the package has none.
        /// </summary>
        public Stream GetPartition(BPK2PartitionType type)
        {
            foreach (BPK2Partition p in partitions)
                if (p.Type == type)
                    return p.Stream;
            return null;
        }

        /// <summary>
        /// CRC-32 (polynomial 0xEDB88320, start 0xFFFFFFFF) of the rest of the stream, without the
        /// final inversion: callers XOR the result with 0xFFFFFFFF.
        /// </summary>
        public static uint crc(Stream s)
        {
            uint c = 0xFFFFFFFF;
            byte[] buffer = new byte[4096];
            int n;
            while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    c ^= buffer[i];
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? (c >> 1) ^ 0xEDB88320 : c >> 1;
                }
            }
            return c;
        }

        public void Dispose()
        {
            if (file != null)
                file.Dispose();
            file = null;
        }
    }
}
