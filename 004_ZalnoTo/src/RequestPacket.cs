/*
 * Holds one outgoing request: a type, a path and a byte payload, with Version, Return and Offset
 * left settable. Every constructor funnels through Initialize, so all requests start with the same
 * defaults.
 */
using System;
using System.Text;

namespace ZalnoTo
{
    public class RequestPacket
    {
        public RequestPacket()
        {
            // The parameterless form builds a no-op request with an empty path and an empty
            // payload.
            Initialize(RequestPacketType.msg_nop, "", new byte[0]);
        }

        public RequestPacket(RequestPacketType type, string path)
        {
            Initialize(type, path, new byte[0]);
        }

        public RequestPacket(RequestPacketType type, string path, byte[] payload)
        {
            Initialize(type, path, payload);
        }

        public RequestPacket(RequestPacketType type, string path, string payload)
        {
            Initialize(type, path, Encoding.UTF8.GetBytes(payload));
        }

        private void Initialize(RequestPacketType type, string path, byte[] payload)
        {
            Type = type;

            // A null path is replaced with a one-character string holding a NUL, so Path is not
            // null right after construction.
            Path = path != null ? path : ("\x00");

            Payload = payload;

            Flags = 7;
        }

        public int Version { get; set; }
        public RequestPacketType Type { get; set; }
        public string Path { get; set; }
        public byte[] Payload { get; set; }
        public string PayloadAsString { get { return Encoding.UTF8.GetString(Payload, 0, Payload.Length); } }
        public int Return { get; set; }
        public int Flags { get; set; }
        public int Offset { get; set; }
    }
}
