/*
 * Pool of protocol sockets whose Clear also disconnects and disposes every socket it tracks, idle
 * or lent out.
 */
using System;
using System.Linq;

namespace ZalnoTo
{
    public class SocketPool : Utilities.ObjectPool<IBuCoSocket>
    {
        public SocketPool(Utilities.PoolObjectConstructor<IBuCoSocket> objectConstructor, int maxObjects) : base(objectConstructor, maxObjects)
        {
        }

        public override void Clear()
        {
            lock (thisLock)
            {
                // Union merges idle and borrowed sockets and drops duplicates; borrowed entries
                // without an IBuCoSocket target yield null and are skipped below.
                var all = pool.Union(borrowed.Select(o => o.Target as IBuCoSocket)).ToList();

                base.Clear();

                foreach (var client in all)
                {
                    if (client == null)
                        continue;

                    client.Disconnect();
                    ((IDisposable)client).Dispose();
                }
            }
        }
    }
}
