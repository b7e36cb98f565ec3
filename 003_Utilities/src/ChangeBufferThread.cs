using System;
using System.Threading;

namespace Utilities
{
    /// <summary>
    /// Buffers fast changes of a value on a background thread and hands the latest one to Action:
    /// once no change came for WaitTime, or the value has waited MinInterval, and never more often
    /// than every MinInterval. The thread ends after MaxInterval without changes; Change then
    /// returns false and the caller starts a new buffer.
    /// </summary>
    public class ChangeBufferThread<T>
    {
        public Action<T> Action { get; set; }
        public TimeSpan MinInterval { get; set; }
        public TimeSpan MaxInterval { get; set; }
        public TimeSpan WaitTime { get; set; }

        private readonly object sync = new object();
        private bool running;
        private bool pending;
        private T value;
        private DateTime lastChange;
        private DateTime firstPending;
        private DateTime lastAction = DateTime.MinValue;

        public void Start()
        {
            lock (sync)
            {
                if (running)
                    return;
                running = true;
                lastChange = DateTime.UtcNow;
            }
            var thread = new Thread(Run) { IsBackground = true, Name = "ChangeBufferThread" };
            thread.Start();
        }

        /// <summary>
        /// Stores the new value; false when the thread is not running.
        /// </summary>
        public bool Change(T newValue)
        {
            lock (sync)
            {
                if (!running)
                    return false;
                value = newValue;
                lastChange = DateTime.UtcNow;
                if (!pending)
                    firstPending = lastChange;
                pending = true;
                Monitor.Pulse(sync);
                return true;
            }
        }

        private void Run()
        {
            while (true)
            {
                T current;
                lock (sync)
                {
                    DateTime now = DateTime.UtcNow;
                    if (!pending)
                    {
                        TimeSpan idle = lastChange + MaxInterval - now;
                        if (idle <= TimeSpan.Zero)
                        {
                            running = false;
                            return;
                        }
                        Monitor.Wait(sync, idle);
                        continue;
                    }

                    DateTime quiet = lastChange + WaitTime;
                    DateTime overdue = firstPending + MinInterval;
                    DateTime due = quiet < overdue ? quiet : overdue;
                    if (lastAction + MinInterval > due)
                        due = lastAction + MinInterval;
                    if (now < due)
                    {
                        Monitor.Wait(sync, due - now);
                        continue;
                    }

                    current = value;
                    pending = false;
                    lastAction = now;
                }

                // Called outside the lock, so Change does not wait for the action.
                var action = Action;
                if (action != null)
                    action(current);
            }
        }
    }
}
