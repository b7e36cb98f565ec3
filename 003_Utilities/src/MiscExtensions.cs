/*
 * Extension helpers for two jobs: pulling added or removed items out of collection-change event
 * args, and copying one stream into another in fixed-size blocks with an optional progress
 * callback. Added items come only from Add actions. Removed items come from Remove actions or, for
 * Reset, from a sequence the caller passes in. Replace throws. The item getters are iterators, so
 * their switch and any exception run on the first MoveNext, not at the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Utilities
{
    public static class MiscExtensions
    {
        public static IEnumerable<T> GetAdded<T>(this NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Replace:
                    throw new NotImplementedException(
                        "MiscExtensions.GetAdded doe not yet support Replace action."
                    );

                case NotifyCollectionChangedAction.Add:
                    foreach(T item in e.NewItems)
                        yield return item;
                    break;

                default:
                    // Move and Remove yield an empty sequence here.
                    yield break;
            }
        }

        public static IEnumerable<T> GetRemoved<T>(this NotifyCollectionChangedEventArgs e)
        {
            // Passing null makes a Reset action throw ArgumentException once enumeration starts.
            return e.GetRemoved<T>(null);
        }

        public static IEnumerable<T> GetRemoved<T>(this NotifyCollectionChangedEventArgs e, IEnumerable items)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Replace:
                    throw new NotImplementedException(
                        "MiscExtensions.GetAdded doe not yet support Replace action."
                    );

                case NotifyCollectionChangedAction.Remove:
                    foreach(T item in e.OldItems)
                        yield return item;
                    break;

                // Reset args carry no OldItems, so the caller must supply the collection's
                // previous contents.
                case NotifyCollectionChangedAction.Reset:
                    if (items == null)
                        throw new ArgumentException("Supply items to support this action");

                    foreach (T item in items)
                        yield return item;
                    break;

                default:
                    yield break;
            }
        }

        /// <summary>
        /// Writes streams using a standard template, using streaming, so works for infinite streams
        /// </summary>
        /// <param name="readStream"></param>
        /// <param name="writeStream"></param>
        public static void WriteStream(
            this Stream readStream,
            Stream writeStream,
            long totalLength,
            Action<int, int, long> progress
        ) {
            // The same 100000-byte buffer is reused for every block, so memory stays fixed however
            // long the source is.
            int blockSize = 100000;

            byte[] readBuffer = new byte[blockSize];
            // Read may return fewer bytes than requested; the loop ends only when it returns 0.
            int realSize = readStream.Read(readBuffer, 0, blockSize);

            int i = 0;
            while(realSize > 0) {
                i++;
                if(progress != null) {
                    // The callback gets the 1-based block number, this block's byte count and the
                    // unchanged totalLength; a 250000-byte source read in full blocks reports
                    // (1,100000), (2,100000), (3,50000).
                    progress(i, realSize, totalLength);
                }
                
                writeStream.Write(readBuffer, 0, realSize);
                
                realSize = readStream.Read(readBuffer, 0, blockSize);
            }
        }

        /// <summary>
        /// Writes streams using a standard template, using streaming, so works for infinite streams
        /// </summary>
        /// <param name="readStream"></param>
        /// <param name="writeStream"></param>
        public static void WriteStream(
            this Stream readStream,
            Stream writeStream
        ) {
            // The total length is 0 and there is no progress callback.
            readStream.WriteStream(writeStream, 0L, null);
        }
    }
}
