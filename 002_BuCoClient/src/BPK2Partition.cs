/*
 * Exposes one byte range of a file as its own read-only stream, so a region at a given offset and
 * size reads like a separate file. BPK2Partition records the file name, type, offset and size, and
 * its Stream property opens a private FileStream subclass over that range. The subclass reports
 * Size as its length, shifts every position by Offset and clamps every seek into the range. Reads
 * are cut short at the end of the range.
 */
using System;
using System.IO;


namespace BuCoClient
{
    class BPK2Partition
    {
        public BPK2PartitionType Type;
        public long Offset;
        public long Size;
        public string Filename;
        /// <summary>
        /// Only stores the values given; the file is not opened or checked until Stream is read.
        /// </summary>
        public BPK2Partition(string filename, BPK2PartitionType type, long offset, long size)
        {
            this.Filename = filename;
            this.Type = type;
            this.Offset = offset;
            this.Size = size;
        }
        public Stream Stream
        {
            // Each get opens a new read handle on the file, so every caller gets an independent
            // position and must dispose the stream it receives.
            get { return new BPK2PartitionStream(Filename, Offset, Size); }
        }
        private class BPK2PartitionStream : FileStream
        {
            private long Offset;
            private long Size;
            public BPK2PartitionStream(string filename, long offset, long size)
                : base(filename, FileMode.Open, FileAccess.Read)
            {

                this.Offset = offset;
                this.Size = size;
                // Moving the underlying file to the start of the partition makes the relative
                // Position start at 0.
                base.Seek(offset, SeekOrigin.Begin);

            }
            public override long Length
            {
                get
                {
                    // Reports the partition size, not the length of the whole file.
                    return Size;
                }
            }
            public override long Position
            {
                get
                {
                    // Converts the absolute file position into a position relative to the
                    // partition, e.g. absolute 130 with Offset 100 gives 30.
                    return base.Position - Offset;
                }
                set
                {
                    Seek(value, SeekOrigin.Begin);
                }
            }
            /// <summary>
            /// Converts the requested target into an absolute file offset, clamps it, moves there
            /// and returns the new relative position. For example, with Offset 100 and Size 50,
            /// Seek(-10, End) moves to absolute 140 and returns 40.
            /// </summary>
            public override long Seek(long offset, SeekOrigin origin)
            {
                long realoffset;
                switch (origin)
                {
                    case SeekOrigin.Begin:
                        realoffset = Offset + offset;
                        break;
                    case SeekOrigin.Current:
                        // Current is measured from the absolute file position, which already
                        // includes Offset.
                        realoffset = base.Position + offset;
                        break;
                    case SeekOrigin.End:
                        realoffset = Offset + Size + offset;
                        break;
                    default:
                        // An unknown origin leaves the position where it is.
                        realoffset = base.Position;
                        break;
                }
                // The target is clamped to absolute [Offset, Offset+Size], so a seek never
                // leaves the partition. With the example values the range is 100 to 150.
                if (realoffset < Offset)
                    realoffset = Offset;
                else if (realoffset > Offset + Size)
                    realoffset = Offset + Size;
                base.Seek(realoffset, SeekOrigin.Begin);
                return Position;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Shortens the read so it stops at the partition end: at Position 40 of Size 50, a
                // request for 20 bytes becomes 10.
                if (count + Position > Size)
                    count = (int)(Size - Position);
                return base.Read(buffer, offset, count);
            }
        }
    }
}
