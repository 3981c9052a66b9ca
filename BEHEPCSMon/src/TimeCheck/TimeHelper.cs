/*
 * Asks NTP servers for the current time over UDP. TimeServer resolves a host to its first IPv4
 * address and repeats a 48-byte client request until a reply arrives or the attempts run out, then
 * throws a WebException; the time check job uses it. NTPConnection sends one request to the host's
 * first resolved address of any family, with a 3-second timeout. Both pass the reply to
 * NtpResponse.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IndianHealthService.BMXNet;

namespace BEHEPCSMon.TimeCheck
{
    public class NTPConnection
    {
        private readonly string server;

        public NTPConnection(string server)
        {
            if (string.IsNullOrEmpty(server))
                throw new ArgumentException("Must be non-empty", nameof(server));
            this.server = server;
        }

        public DateTime GetUtc()
        {
            var ntpData = new byte[48];

            ntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

            // Any address family is used here, with a socket of the matching family; an empty
            // address list fails at index 0.
            var addresses = Dns.GetHostEntry(server).AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], TimeServer.NTP_PORT);
            var socket = new Socket(ipEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);

            socket.ReceiveTimeout = 3000;

            try
            {
                socket.Connect(ipEndPoint);
                socket.Send(ntpData);
                socket.Receive(ntpData);
            }
            finally
            {
                // Closed in finally, so a timeout or send failure still releases the socket before
                // the exception propagates.
                socket.Close();
            }


            // The NtpResponse converts implicitly to DateTime for the return value.
            return new NtpResponse(ntpData);
        }
    }

    public class TimeServer
    {
        public const int DefaultAttemptCount = 20;
        internal const int NTP_PORT = 123;
        private const int DefaultReceiveTimeoutMs = 5000;
        private IPAddress _address;

        public TimeServer(string url)
        {
            var addresses = Dns.GetHostEntry(url).AddressList;
            // Text that contains a dot is taken as an IPv4 address, since IPv6 text uses colons;
            // this matches the InterNetwork socket that QueryTime opens.
            _address = addresses.FirstOrDefault(x => x.ToString().Contains('.'));

            //my success ratio with ipv4 is significantly greater than its ipv6 counterpart probably not the best algorithm but I am not an IT guy
            if (_address == null)
            {
                throw new WebException($"The URL '{url}' does not resolve to any IPv4 addresses.");
            }
        }

        public TimeServer(IPAddress address)
        {
            _address = address;
        }

        public NtpResponse QueryTime(int attempts = DefaultAttemptCount)
        {
            int count = 0;
            // Each try uses a new socket and waits up to 5000 ms for the reply. Every exception is
            // swallowed, and the next try then starts.
            while (count <= attempts)
            {
                try
                {
                    byte[] ntpData = new byte[48];
                    ntpData[0] = 0x1B; // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

                    using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                    {
                        socket.ReceiveTimeout = DefaultReceiveTimeoutMs;
                        IPEndPoint ipEndPoint = new IPEndPoint(_address, NTP_PORT);
                        socket.Connect(ipEndPoint);
                        socket.Send(ntpData);
                        socket.Receive(ntpData);
                        socket.Close();
                        return new NtpResponse(ntpData);
                    }
                }
                catch (Exception)
                {
                    //mute error and retry
                }

                count++;
            }

            throw new WebException($"No response received from time server '{_address.ToString()}'. Attempts: {attempts}");
        }
    }
}
