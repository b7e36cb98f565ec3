/*
 * Event data wrapping an application log line that only the constructor sets, plus an optional
 * Sensor and Function a sender can attach.
 */
using System;
using ZalnoTo.DomainModel;
using BuCoClient.Data;

namespace BuCoClient.Views.Interfaces
{
    public class LogLineEventArgs : EventArgs
    {
        public AppLogLine Line { get; private set; }

        public Sensor Sensor { get; set; }

        public Function Function { get; set; }

        public LogLineEventArgs(AppLogLine line) : base() { Line = line; }
    }
}
