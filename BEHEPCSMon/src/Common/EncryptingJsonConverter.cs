/*
 * Encrypts string properties when settings are written to JSON and decrypts them when they are
 * read back, using Windows DPAPI with machine scope. WriteJson passes each non-empty string
 * through Encryption.EncryptString and stores the Base64 text. ReadJson passes non-empty text
 * through DecryptString. Because the scope is LocalMachine, a value written on one machine
 * decrypts only on that same machine.
 */
using System;
using Newtonsoft.Json;

namespace BEHEPCSMon.Common
{
    using System.Security.Cryptography;
    using System.Text;

    public class EncryptingJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var v = (string)value;

            // Null and empty both become JSON null, so an empty code reads back as null.
            if (string.IsNullOrEmpty(v))
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteValue(Encryption.EncryptString(v));
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var encrypted = reader.Value as string;

            if (string.IsNullOrEmpty(encrypted))
            {
                return reader.Value;
            }

            return Encryption.DecryptString(encrypted);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }
    }

    public class Encryption
    {
        private static readonly byte[] Entropy = Encoding.Unicode.GetBytes("ENTROPY_PLACEHOLDER");

        public static string EncryptString(string input)
        {
            var encryptedData = ProtectedData.Protect(
                Encoding.Unicode.GetBytes(input),
                Entropy,
                DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(encryptedData);
        }

        public static string DecryptString(string encryptedData)
        {

            try
            {
                var decryptedData = ProtectedData.Unprotect(
                    Convert.FromBase64String(encryptedData),
                    Entropy,
                    DataProtectionScope.LocalMachine);
                return Encoding.Unicode.GetString(decryptedData);
            }
            catch
            {
                // A failure, such as text that is not Base64 or data protected on another machine,
                // yields an empty string instead of an exception.
                return string.Empty;
            }
        }
    }
}
