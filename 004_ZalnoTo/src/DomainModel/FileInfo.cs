using System;
using Utilities;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A file or directory entry of the BuCo's file system, as its directory listing gives it.
    /// Error is 0 when the entry exists; Version is -1 for a file without a version.
    /// </summary>
    public class FileInfo
    {
        public enum FileInfoType
        {
            File,
            Directory,
            Dump
        }

        public FileInfoType Type { get; set; }
        public string Name { get; set; }
        public int Error { get; set; }
        public int Size { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// Unix time of the last change, as the BuCo sends it.
        /// </summary>
        public uint ModifiedTimestamp { get; set; }

        public DateTime ModifiedTime
        {
            get { return Timestamp.FromUnixTimestamp(ModifiedTimestamp, true); }
        }

        public FileInfo()
        {
            Version = -1;
        }
    }
}
