/*
 * Stand-in for the NIST time servers: an NTP responder on UDP 127.0.0.1 port 123, started with the
 * RPMS stand-in given the option --ntp (RpmsServer <port> <data file> --ntp), when the port can be
 * bound. Each client request gets a server reply (mode 4) carrying this machine's clock (UTC) in
 * its receive and transmit timestamps (bytes 32-47), as NTP timestamps: big-endian seconds since
 * 1900-01-01 and a 32-bit fraction.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RpmsServer
{
    public class NtpResponder : IDisposable
    {
        private static readonly DateTime Epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly UdpClient udp;

        /// <param name="address">A loopback address: 127.0.0.1 by default (tests use another, clear of a running stand-in).</param>
        public NtpResponder(string address = "127.0.0.1")
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Parse(address), 123));
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Starts the responder on 127.0.0.1:123 and says so; when the port can't be bound, says why.</summary>
        public static NtpResponder TryStart(TextWriter log)
        {
            try
            {
                var responder = new NtpResponder();
                log.WriteLine("NTP responder listening on UDP 127.0.0.1:123");
                return responder;
            }
            catch (SocketException e)
            {
                log.WriteLine($"NTP responder not started: {e.Message}");
                return null;
            }
        }

        public void Dispose() => udp.Close();

        private void Serve()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try { request = udp.Receive(ref from); }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset) { continue; }
                catch (Exception) { return; }   // closed, or the process is ending
                if (request.Length < 48)
                    continue;
                var reply = new byte[48];
                reply[0] = (byte)(request[0] & 0x38 | 4);   // LI 0, the client's version, mode 4 (server)
                reply[1] = 1;                                // stratum 1: a reference clock
                reply[2] = request[2];
                reply[3] = 0xEC;                             // precision about 1 microsecond
                reply[12] = (byte)'L'; reply[13] = (byte)'O'; reply[14] = (byte)'C'; reply[15] = (byte)'L';
                Array.Copy(request, 40, reply, 24, 8);       // originate = the client's transmit timestamp
                var now = DateTime.UtcNow;
                foreach (var at in new[] { 16, 32, 40 })     // reference, receive and transmit timestamps
                    WriteTimestamp(reply, at, now);
                try { udp.Send(reply, reply.Length, from); }
                catch (SocketException) { }
                catch (ObjectDisposedException) { return; }
            }
        }

        private static void WriteTimestamp(byte[] buffer, int at, DateTime utc)
        {
            var ticks = (ulong)(utc - Epoch).Ticks;
            var seconds = ticks / TimeSpan.TicksPerSecond;
            var fraction = (ticks % TimeSpan.TicksPerSecond << 32) / TimeSpan.TicksPerSecond;
            var value = seconds << 32 | fraction;
            for (int i = 7; i >= 0; i--, value >>= 8)
                buffer[at + i] = (byte)value;
        }
    }
}
