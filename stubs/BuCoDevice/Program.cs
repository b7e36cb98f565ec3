// Stand-in for the BuCo building controller device (the device is not rebuilt). It listens on
// 127.0.0.1 on the port given on the command line and answers BuCoSocket's frames from the state
// kept in DeviceState. Start: mono BuCoDevice.exe <port>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZalnoTo;

namespace BuCoDevice
{
    public static class Program
    {
        private const int HeaderSize = 24;

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: BuCoDevice <port>");
                return 1;
            }

            var device = new Device(new DeviceState());
            // This stub accepts connections only on the loopback address, so only clients on the
            // same machine can reach it, unlike a networked controller that clients on other
            // machines connect to.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("BuCoDevice listening on 127.0.0.1:" + port);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var thread = new Thread(() => Serve(device, client)) { IsBackground = true };
                thread.Start();
            }
        }

        /// <summary>
        /// One thread per connection; the login level is the only state kept per connection.
        /// </summary>
        private static void Serve(Device device, TcpClient client)
        {
            var session = new Session();
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    while (true)
                    {
                        byte[] header = ReadExactly(stream, HeaderSize);
                        if (header == null)
                            break;

                        int length = ReadInt(header, 4);
                        var type = (RequestPacketType)ReadInt(header, 8);
                        int offset = ReadInt(header, 20);

                        string path;
                        byte[] payload;
                        if (!ReadBody(stream, length, out path, out payload))
                            break;

                        Reply reply;
                        try
                        {
                            reply = device.Handle(session, type, path, payload, offset);
                        }
                        catch (Exception ex)
                        {
                            reply = Reply.Error(ex.Message);
                        }

                        try
                        {
                            byte[] frame = BuildReply(reply.Ok ? (int)type : (int)RequestPacketType.msg_error, reply);
                            stream.Write(frame, 0, frame.Length);
                        }
                        catch (IOException)
                        {
                            // clients sending asynchronously close before the reply
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The Length field counts the bytes of the path (with its NUL) and of the payload.
        /// </summary>
        private static bool ReadBody(Stream stream, int length, out string path, out byte[] payload)
        {
            path = "";
            payload = new byte[0];
            if (length <= 0)
                return length == 0;

            byte[] bytes = ReadExactly(stream, length);
            if (bytes == null)
                return false;

            int nul = Array.IndexOf(bytes, (byte)0);
            if (nul < 0)
                return false;
            path = Encoding.UTF8.GetString(bytes, 0, nul);
            payload = new byte[length - nul - 1];
            Buffer.BlockCopy(bytes, nul + 1, payload, 0, payload.Length);
            return true;
        }

        /// <summary>
        /// Header and payload go out in one write; the payload always gets one trailing NUL, which
        /// the client strips.
        /// </summary>
        private static byte[] BuildReply(int ret, Reply reply)
        {
            byte[] data = reply.Payload ?? new byte[0];
            byte[] frame = new byte[HeaderSize + data.Length + 1];
            WriteInt(Device.ProtocolVersion, frame, 0);
            WriteInt(data.Length + 1, frame, 4);
            WriteInt(ret, frame, 8);
            WriteInt(0, frame, 12);
            WriteInt(data.Length, frame, 16);
            WriteInt(reply.Offset, frame, 20);
            Buffer.BlockCopy(data, 0, frame, HeaderSize, data.Length);
            return frame;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        private static int ReadInt(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        private static void WriteInt(int value, byte[] bytes, int offset)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }
    }

    public class Session
    {
        public string User;
        public int Level = -1;
        public bool LoggedIn { get { return User != null; } }
    }

    public class Reply
    {
        public bool Ok;
        public byte[] Payload;
        public int Offset;

        public static Reply Done() { return new Reply { Ok = true }; }
        public static Reply Text(string text) { return new Reply { Ok = true, Payload = Encoding.UTF8.GetBytes(text ?? "") }; }
        public static Reply Bytes(byte[] data) { return new Reply { Ok = true, Payload = data }; }
        public static Reply Error(string message) { return new Reply { Ok = false, Payload = Encoding.UTF8.GetBytes(message ?? "") }; }
        public static Reply If(bool ok, string message) { return ok ? Done() : Error(message); }
    }
}
