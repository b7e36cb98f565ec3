/*
 * Speaks a binary request/response protocol over one TCP connection to a remote service. The
 * constructors only fix the endpoint, resolving a host name to an IPv4 address when needed.
 * Connect must run before any send or receive, since every I/O method works on the shared
 * Connection field. Requests go out as a 24-byte header of six big-endian integers, then a
 * NUL-terminated UTF-8 path, then a payload. Responses come back as a header of the same size plus
 * a body whose length the header gives. A failed read or a zero-byte send drops the connection,
 * which later calls see through Connected.
 */
using log4net;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Utilities;

namespace ZalnoTo
{
    public class BuCoSocket : IBuCoSocket, IPoolObject, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BuCoSocket));

        /// <summary>
        /// Both header sizes are six 4-byte integers; they must match the peer's layout or every
        /// later field is misread.
        /// </summary>
        private const int RequestPacketHeaderSize = 24;
        private const int ResponcePacketHeaderSize = 24;

        /// <summary>
        /// Null whenever there is no open connection: before Connect, after a failed Connect and
        /// after Disconnect.
        /// </summary>
        private Socket Connection;

        public string ErrorMsg { get; set; }

        public IPEndPoint EndPoint { get; set; }

        public bool Connected
        {
            get
            {
                return (Connection != null && Connection.Connected);
            }
        }

        public BuCoSocket(IPEndPoint endPoint)
        {
            Initialize(endPoint);
        }


        /// <summary>
        /// Accepts either a literal address or a host name; for a name each IPv4 address in the DNS
        /// answer overwrites the previous one, so the last one listed is used, and a failed lookup
        /// is swallowed.
        /// </summary>
        public BuCoSocket(string host, int port)
        {
            IPAddress ip = TryParseAsIP(host);

            if (ip == null)
            {
                try
                {
                    IPHostEntry result = Dns.GetHostEntry(host);
                    foreach (IPAddress address in result.AddressList)
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                            ip = address;
                }
                catch
                {
                }
            }

            Initialize(new IPEndPoint(ip, port));
        }

        private void Initialize(IPEndPoint endPoint)
        {
            EndPoint = endPoint;
        }

        /// <summary>
        /// Finalization also raises Disposing, via Dispose(false), unless Dispose() already
        /// suppressed it.
        /// </summary>
        ~BuCoSocket()
        {
            Dispose(false);
        }

        private IPAddress TryParseAsIP(string host)
        {
            IPAddress ip = null;
            if (IPAddress.TryParse(host, out ip))
                return ip;
            return null;
        }

        /// <summary>
        /// Builds the wire form: header, then the path with exactly one trailing NUL added if
        /// absent, then the payload. For path "a" and a 3-byte payload the path becomes 2 bytes,
        /// the body-length field at offset 4 is 5 and the array is 24 + 5 = 29 bytes.
        /// </summary>
        private byte[] BuildRequestPacketArray(RequestPacket packet)
        {
            string path = packet.Path;
            if (!path.EndsWith("\0"))
                path += "\0";

            byte[] bytes = new byte[RequestPacketHeaderSize + Encoding.UTF8.GetByteCount(path) + packet.Payload.Length];

            // Header order is version, body length, type, flags, a fixed value, offset; each takes
            // 4 bytes.
            WriteHeaderInt(packet.Version, bytes, 0);
            WriteHeaderInt(Encoding.UTF8.GetByteCount(path) + packet.Payload.Length, bytes, 4);
            WriteHeaderInt((int)packet.Type, bytes, 8);
            WriteHeaderInt(packet.Flags, bytes, 12);
            WriteHeaderInt(32768, bytes, 16);
            WriteHeaderInt(packet.Offset, bytes, 20);

            // The payload is placed after the byte count this call returns, so multi-byte UTF-8
            // characters in the path shift it correctly.
            int pathBytes = Encoding.UTF8.GetBytes(path, 0, path.Length, bytes, RequestPacketHeaderSize);
            if (packet.Payload != null && packet.Payload.Length > 0)
                Buffer.BlockCopy(packet.Payload, 0, bytes, RequestPacketHeaderSize + pathBytes, packet.Payload.Length);

            return bytes;
        }

        /// <summary>
        /// BitConverter follows host byte order, so the in-place reverse yields big-endian only on
        /// a little-endian host.
        /// </summary>
        private static void WriteHeaderInt(int value, byte[] bytes, int offset)
        {
            // header values are sent in network byte order
            BitConverter.GetBytes(value).CopyTo(bytes, offset);
            Array.Reverse(bytes, offset, 4);
        }

        /// <summary>
        /// Reads exactly one response. If the peer closes or any read throws, including a timeout
        /// from Connect's ReceiveTimeout, it disconnects and returns null; Valid only becomes true
        /// once header and body are both complete.
        /// </summary>
        private ResponsePacket ReceiveResponsePacket()
        {
            ResponsePacket packet = new ResponsePacket();

            packet.Valid = false;

            // get the headers
            try
            {
                byte[] bytes = new byte[ResponcePacketHeaderSize];

                // On a stream socket one Receive may deliver fewer than 24 bytes; zero or less
                // here means the peer closed before sending anything.
                var length = Connection.Receive(bytes, ResponcePacketHeaderSize, SocketFlags.None);
                if (length <= 0)
                {
                    Disconnect();
                    return null;
                }

                // A partial header is completed by further reads; a closed peer drops the socket.
                while (length < ResponcePacketHeaderSize)
                {
                    int more = Connection.Receive(bytes, length, ResponcePacketHeaderSize - length, SocketFlags.None);
                    if (more <= 0)
                    {
                        Disconnect();
                        return null;
                    }

                    length += more;
                }

                // Each field is reversed in place before conversion, mirroring WriteHeaderInt.
                Array.Reverse(bytes, 0, 4);
                packet.Version = BitConverter.ToInt32(bytes, 0);
                Array.Reverse(bytes, 4, 4);
                // Body length: a negative value marks a ping, zero means the response has no body.
                Int32 bytesExpected = BitConverter.ToInt32(bytes, 4);
                Array.Reverse(bytes, 8, 4);
                packet.Return = BitConverter.ToInt32(bytes, 8);
                Array.Reverse(bytes, 12, 4);
                packet.Flags = BitConverter.ToUInt32(bytes, 12);
                Array.Reverse(bytes, 16, 4);
                packet.Size = BitConverter.ToInt32(bytes, 16);
                Array.Reverse(bytes, 20, 4);
                packet.Offset = BitConverter.ToInt32(bytes, 20);

                // packet is a ping
                if (bytesExpected < 0)
                    packet.Type = ResponsePacket.PacketType.Ping;
                else
                    packet.Type = ResponsePacket.PacketType.Response;

                // try to get package data
                if (bytesExpected > 0)
                {
                    // the buffer grows with the data that actually arrives
                    byte[] chunk = new byte[Math.Min(bytesExpected, Math.Max(Connection.ReceiveBufferSize, 1))];
                    byte[] bytes2;

                    // Each read asks for at most the socket's receive buffer size (at least 1
                    // byte) and for no more than is still missing. Example: 20000 bytes expected
                    // with an 8192-byte buffer reads at most 8192, 8192 and 3616 bytes.
                    using (MemoryStream received = new MemoryStream())
                    {
                        while (received.Length < bytesExpected)
                        {
                            int toRead = (int)Math.Min(chunk.Length, bytesExpected - received.Length);
                            length = Connection.Receive(chunk, 0, toRead, SocketFlags.None);
                            if (length <= 0)
                            {
                                Disconnect();
                                return null;
                            }

                            received.Write(chunk, 0, length);
                        }

                        bytes2 = received.ToArray();
                    }

                    // One trailing NUL, if present, is stripped from the body; a body without one
                    // is kept whole.
                    if (bytes2[bytes2.Length - 1] == 0)
                    {
                        packet.Payload = new byte[bytes2.Length - 1];
                        Buffer.BlockCopy(bytes2, 0, packet.Payload, 0, bytes2.Length - 1);
                    }
                    else
                    {
                        packet.Payload = bytes2;
                    }
                }
                else
                {
                    // Pings and empty responses get an empty payload rather than null.
                    packet.Payload = new byte[0];
                }


                packet.Valid = true;
            }
            catch (Exception ex)
            {
                log.Error("ReceiveFrom()", ex);
                Disconnect();
                return null;
            }

            return packet;
        }

        #region IBuCoSocket Members

        /// <summary>
        /// Any existing connection is closed first, so calling Connect again replaces it. On
        /// failure Connection stays null and ErrorMsg holds the exception message.
        /// </summary>
        public void Connect()
        {
            Disconnect();

            try
            {
                // attach to remote service
                Connection = new Socket(EndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                Connection.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);
                // Receive calls block for at most 60 seconds before throwing, which
                // ReceiveResponsePacket turns into a disconnect.
                Connection.ReceiveTimeout = 60000;
                Connection.DontFragment = false;
                Connection.Connect(EndPoint);

                if (!Connection.Connected)
                    Connection = null;
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                log.Error("BuCoSocket()", ex);
                Connection = null;
            }
        }

        public void Disconnect()
        {
            // Only a connected socket is shut down and closed; otherwise the field is left as it
            // is.
            if (Connection != null && Connection.Connected)
            {
                Connection.Shutdown(SocketShutdown.Both);
                Connection.Close();
                Connection = null;
            }
        }

        #region request and response

        /// <summary>
        /// Returns true once Send reports bytes written. Zero bytes disconnects; an exception,
        /// including one from a null Connection before Connect, is logged into ErrorMsg and yields
        /// false.
        /// </summary>
        public bool SendPacket(RequestPacket packet)
        {
            try
            {
                if (Connection.Send(BuildRequestPacketArray(packet)) > 0)
                    return true;

                Disconnect();
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                log.Error("SendPacket()", ex);
            }

            return false;
        }

        /// <summary>
        /// The return value only says the send was started; the outcome arrives later through
        /// resultCallback, which may run on another thread and receives false only after the
        /// connection has been dropped.
        /// </summary>
        public bool SendPacketAsync(RequestPacket packet, Action<bool> resultCallback)
        {
            try
            {
                byte[] bytes = BuildRequestPacketArray(packet);
                Connection.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, delegate (IAsyncResult ar)
                {
                    bool sent = false;
                    try
                    {
                        sent = Connection.EndSend(ar) > 0;
                    }
                    catch (Exception ex)
                    {
                        ErrorMsg = ex.Message;
                        log.Error("SendPacket()", ex);
                    }

                    if (!sent)
                        Disconnect();

                    resultCallback(sent);

                }, null);
                return true;
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                log.Error("SendPacket()", ex);
            }

            return false;
        }

        /// <summary>
        /// Turns any exception that escapes ReceiveResponsePacket into null with ErrorMsg set.
        /// </summary>
        public ResponsePacket ReceivePacket()
        {
            try
            {
                return ReceiveResponsePacket();
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
                log.Error("ReceivePacket()", ex);
            }

            return null;
        }


        /// <summary>
        /// Discards pings until a real response arrives. Connected is checked before each read
        /// because a failed read disconnects, so the loop then ends with null instead of reading
        /// again.
        /// </summary>
        public ResponsePacket ReceivePacketFilterPings()
        {
            ResponsePacket responsePacket;
            do
            {
                if (!Connected)
                    return null;

                responsePacket = ReceivePacket();
            } while (responsePacket != null && responsePacket.Type == ResponsePacket.PacketType.Ping);

            return responsePacket;
        }

        #endregion

        #endregion

        #region IPoolObject Members

        /// <summary>
        /// Raised by Dispose(bool), from Dispose() or the finalizer, so a pool can react to this
        /// socket going away.
        /// </summary>
        public event PoolObjectDelegate Disposing;

        /// <summary>
        /// Only raises Disposing and does not touch the connection, so owners call Disconnect
        /// first, as SocketPool.Clear does.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (Disposing != null)
                Disposing(this);
        }

        #endregion

        #region System.IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            // Keeps the finalizer from raising Disposing a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
