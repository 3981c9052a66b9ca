/*
 * File system helpers: Shred overwrites a file with random bytes a number of times before deleting
 * it, CreatePublicReadWriteDirectory creates a directory that every user may read and write.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;

namespace FENLEVEL.VC.Common.Util
{
    public static class IoHelper
    {
        public static void Shred(string path, int passes)
        {
            using (var rng = new RNGCryptoServiceProvider())
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                var buffer = new byte[4096];
                var length = stream.Length;
                for (int pass = 0; pass < passes; pass++)
                {
                    stream.Position = 0;
                    for (long done = 0; done < length; done += buffer.Length)
                    {
                        rng.GetBytes(buffer);
                        stream.Write(buffer, 0, (int)Math.Min(buffer.Length, length - done));
                    }
                    stream.Flush(true);
                }
            }
            File.Delete(path);
        }

        /// <summary>
        /// On Windows, everyone gets modify rights, inherited by the files and folders below it;
        /// elsewhere the directory takes the process's default permissions.
        /// </summary>
        public static void CreatePublicReadWriteDirectory(string path)
        {
            var dir = Directory.CreateDirectory(path);
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;

            var security = dir.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.Modify,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow));
            dir.SetAccessControl(security);
        }
    }
}
