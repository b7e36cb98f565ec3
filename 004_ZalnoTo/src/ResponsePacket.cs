/*
 * Holds one received packet: its type (a response or a ping), return code, flags, size, offset and
 * payload, plus a Valid marker that controls how ToString renders it.
 */
using System;
using System.Text;
using System.IO;

namespace ZalnoTo
{
    public class ResponsePacket
    {
        /// <summary>
        /// Types of packets
        /// </summary>
        public enum PacketType : int
        {
            Response = 0x00000000,
            Ping = 0x00000001
        }

        public ResponsePacket()
        {
        }

        public int Version { get; set; }
        public byte[] Payload { get; set; }
        public string PayloadAsString 
        { 
            get 
            {
                return Encoding.UTF8.GetString(Payload, 0, Payload.Length);
            }
        }
        public Stream PayloadAsStream
        {
            get 
            {
                // Wraps Payload in a new MemoryStream on every read, so each caller gets its own
                // read position.
                return new MemoryStream(Payload);
            }
        }
        public int Return { get; set; }
        public uint Flags { get; set; }
        public int Size { get; set; }
        public int Offset { get; set; }
        public PacketType Type { get; set; }


        public bool Valid { get; set; }

        public override string ToString()
        {
            // Payload.Length is only read when Valid is true, so an invalid packet prints without
            // touching Payload.
            if (Valid)
                return "Type: " + Type + " Return: " + Return + " Payload: " + Payload.Length + "B";
            else
                return "!Invalid Packet!";
        }
    }
}
