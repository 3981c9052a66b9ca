/*
 * Loads and saves the service's settings as config.json in the application's base directory. The
 * settings hold a list of tenants, each with an address, port, namespace and two codes. The codes
 * pass through EncryptingJsonConverter, so they are encrypted on disk and plain in memory. Load
 * never returns null: a missing file is created empty, and an empty file yields empty settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Serialization;
using BEHEPCSMon.Common;

namespace BEHEPCSMon.Config
{
    public class AppSettingsService : IAppSettingsService
    {

        public AppSettings Load()
        {
            var currentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            var filePath = Path.Combine(currentDirectory, "config.json");

            // A missing file is created with zero bytes and default settings are returned. On the
            // next Load the empty file deserializes to null, and the null check below turns that
            // into empty settings as well.
            if (!File.Exists(filePath))
            {
                using (File.Create(filePath))
                {
                    return new AppSettings();
                }
            }

            using (StreamReader file = File.OpenText(filePath))
            {
                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    var appSettings = serializer.Deserialize<AppSettings>(reader);
                    return appSettings ?? new AppSettings();
                }
            }
        }

        public void Save(AppSettings settings)
        {
            var currentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            // CreateText replaces the whole file, so only what the object passed in holds is kept.
            using (StreamWriter file = File.CreateText(Path.Combine(currentDirectory, "config.json")))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, settings);
            }
        }
    }

    public class Tenant
    {
        public string Ip { get; set; }
        public int Port { get; set; }
        public string Namespace { get; set; }
        [JsonConverter(typeof(EncryptingJsonConverter))]
        public string AccessCode { get; set; }
        [JsonConverter(typeof(EncryptingJsonConverter))]
        public string VerifyCode { get; set; }
        
        public override string ToString()
        {
            // The two codes are left out, so logging a tenant prints only its address, port and
            // namespace.
            return $"{nameof(Ip)}: {Ip}, {nameof(Port)}: {Port}, {nameof(Namespace)}: {Namespace}";
        }

        protected bool Equals(Tenant other)
        {
            return string.Equals(Ip, other.Ip) && Port == other.Port && string.Equals(Namespace, other.Namespace) &&
                   string.Equals(AccessCode, other.AccessCode) && string.Equals(VerifyCode, other.VerifyCode);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so a subclass instance never equals a Tenant.
            if (obj.GetType() != GetType()) return false;
            return Equals((Tenant)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 mixing wrap on overflow instead of throwing. It
            // covers the same five fields that Equals compares, so equal tenants get equal hashes.
            unchecked
            {
                var hashCode = Ip != null ? Ip.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Port;
                hashCode = (hashCode * 397) ^ (Namespace != null ? Namespace.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AccessCode != null ? AccessCode.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (VerifyCode != null ? VerifyCode.GetHashCode() : 0);
                return hashCode;
            }
        }
    }

    public class AppSettings
    {
        public AppSettings()
        {
            Tenants = new List<Tenant>();
        }
        public List<Tenant> Tenants { get; set; }
    }
}
