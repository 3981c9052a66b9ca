/*
 * Reads an NTP reply's transmit timestamp as milliseconds since 1900 and converts that to a
 * DateTime. ReceivedAt records the local time at which the object was created.
 */
using System;

namespace BEHEPCSMon.TimeCheck
{
    public class NtpResponse
    {
        public NtpResponse(byte[] ntpResponse)
        {
            ReceivedAt = DateTime.Now;
            TotalMs = _parseResponse(ntpResponse);
        }

        public ulong TotalMs { get; }
        public DateTime ReceivedAt { get; }

        private ulong _parseResponse(byte[] response)
        {
            ulong intpart = (ulong)response[40] << 24 | (ulong)response[41] << 16 | (ulong)response[42] << 8 | response[43];
            ulong fractpart = (ulong)response[44] << 24 | (ulong)response[45] << 16 | (ulong)response[46] << 8 | response[47];
            // Bytes 40 to 43 hold whole seconds and bytes 44 to 47 a fraction of 2^32. A fraction
            // of 0x80000000 gives 500 ms, so 1 second plus that fraction is 1500.
            return intpart * 1000 + fractpart * 1000 / 0x100000000L;
        }

        public static implicit operator DateTime(NtpResponse me)
        {
            return new DateTime(1900, 1, 1, 0, 0, 0).AddMilliseconds((long)me.TotalMs);
        }
    }
}
