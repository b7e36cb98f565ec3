/*
 * Declares a pooled, disposable connection to an endpoint that sends request packets and receives
 * response packets, with a receive variant that filters out pings.
 */
using System;
using Utilities;
using System.Net;

namespace ZalnoTo
{
    public interface IBuCoSocket : IPoolObject, IDisposable
    {
        IPEndPoint EndPoint { get; set; }

        void Connect();
        void Disconnect();
        bool Connected { get; }

        string ErrorMsg { get; set; }

        ResponsePacket ReceivePacket();
        ResponsePacket ReceivePacketFilterPings();
        bool SendPacket(RequestPacket packet);
        void Dispose(bool disp);
    }
}
