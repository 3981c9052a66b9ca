/*
 * Helpers for revocation checks: one downloads a CRL from a URL and parses it with BouncyCastle,
 * and the others turn a hex serial string into bytes and then into a non-negative BouncyCastle
 * BigInteger, which is compared with CRL entries.
 */
using System;
using System.IO;
using System.Net;
using Org.BouncyCastle.X509;

namespace BEHEPCSMon.Common
{
    public static class Extensions
    {
        public static X509Crl DownloadCrl(this string url)
        {
            try
            {
                using (var webClient = new WebClient())
                using (Stream stream = webClient.OpenRead(new Uri(url)))
                {
                    X509CrlParser parser = new X509CrlParser();
                    return parser.ReadCrl(stream);
                }
            }
            catch (Exception e)
            {
                // Every download or parse failure is rethrown as one exception that carries the
                // URL and keeps the cause as its inner exception.
                throw new Exception($"The crl distribution list {url} is not accessible", e);
            }
        }

        /// <summary>
        /// Serial numbers are positive, so "8F3C" is 36668 whatever its first bit.
        /// </summary>
        public static Org.BouncyCastle.Math.BigInteger GetBigInteger(this string hex)
        {
            return new Org.BouncyCastle.Math.BigInteger(1, hex.BytesFromHex());
        }

        public static byte[] BytesFromHex(this string hex)
        {
            try
            {
                // Spaces and hyphens are dropped first, so "8F 3C", "8F-3C" and "8F3C" all give
                // the bytes 0x8F, 0x3C, most significant first.
                hex = hex.Trim().Replace(" ", "").Replace("-", "");

                var length = hex.Length / 2;
                var bytes = new byte[length];
                for (var i = 0; i < hex.Length; i += 2)
                {
                    var s = hex.Substring(i, 2);
                    //convert our bytes back from their hexidecimal index and place them in
                    //their correct position in memory
                    bytes[i / 2] = Convert.ToByte(s, 16);
                }

                return bytes;
            }
            catch (FormatException)
            {
                // A non-hex pair such as "G1" makes Convert.ToByte throw, and it is reported with
                // this message.
                throw new FormatException("Input was not in the form of a hex string.");

            }
        }

    }
}
