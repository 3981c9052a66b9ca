/*
 * Supplies dependency assemblies packed into this assembly as manifest resources. Attach
 * subscribes ResolveAssembly to AppDomain.AssemblyResolve once. A request is resolved in this
 * order: the negative cache, an already loaded assembly with the same name and culture, then an
 * embedded resource. Embedded resources ending in .compressed are deflate-inflated, and their
 * symbols are loaded too when present. On a miss the name is cached as unresolvable, and a
 * retargetable name falls back to a normal Assembly.Load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{
    internal static class AssemblyLoader
    {
        private static object nullCacheLock = new object();

        /// <summary>
        /// Full names that were not found; checked first so repeat requests return null without
        /// scanning again.
        /// </summary>
        private static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Maps a lowercase name, culture-prefixed for satellites, to a resource name; filled by
        /// the static constructor.
        /// </summary>
        private static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();

        /// <summary>
        /// Keyed the same way as assemblyNames; a hit means symbols are loaded alongside the
        /// assembly.
        /// </summary>
        private static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// 0 or 1, switched atomically by Attach.
        /// </summary>
        private static int isAttached;

        private static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return string.Empty;
            }
            return culture.Name;
        }

        /// <summary>
        /// Ignores version and public key token; matches name and culture case-insensitively, with
        /// a null culture treated as empty so neutral matches neutral.
        /// </summary>
        private static Assembly ReadExistingAssembly(AssemblyName name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                AssemblyName loadedName = assembly.GetName();
                if (string.Equals(loadedName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(CultureToString(loadedName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }
            return null;
        }

        private static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[81920];
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Compressed resources are inflated into a MemoryStream and rewound to 0, which ReadStream
        /// needs because it reads Length bytes from the current position; other names are returned
        /// as they are, which is null if missing.
        /// </summary>
        private static Stream LoadStream(string fullName)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            if (fullName.EndsWith(".compressed"))
            {
                using (Stream str = executingAssembly.GetManifestResourceStream(fullName))
                using (DeflateStream source = new DeflateStream(str, CompressionMode.Decompress))
                {
                    MemoryStream memoryStream = new MemoryStream();
                    CopyTo(source, memoryStream);
                    memoryStream.Position = 0L;
                    return memoryStream;
                }
            }
            return executingAssembly.GetManifestResourceStream(fullName);
        }

        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string value;
            if (resourceNames.TryGetValue(name, out value))
            {
                return LoadStream(value);
            }
            return null;
        }

        private static byte[] ReadStream(Stream stream)
        {
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Builds the lookup key. Example: a request for Saxon9HE with neutral culture gives
        /// "saxon9he", which maps to "costura.saxon9he.dll.compressed"; a culture such as "de"
        /// gives "de.saxon9he".
        /// </summary>
        private static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            string resourceKey = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                resourceKey = requestedAssemblyName.CultureInfo.Name + "." + resourceKey;
            }
            byte[] rawAssembly;
            using (Stream stream = LoadStream(assemblyNames, resourceKey))
            {
                if (stream == null)
                {
                    return null;
                }
                rawAssembly = ReadStream(stream);
            }
            using (Stream symbolStream = LoadStream(symbolNames, resourceKey))
            {
                if (symbolStream != null)
                {
                    byte[] rawSymbolStore = ReadStream(symbolStream);
                    return Assembly.Load(rawAssembly, rawSymbolStore);
                }
            }
            return Assembly.Load(rawAssembly);
        }

        /// <summary>
        /// Only the cache checks take the lock; loading itself runs outside it.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }
            AssemblyName assemblyName = new AssemblyName(e.Name);
            Assembly existingAssembly = ReadExistingAssembly(assemblyName);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }
            existingAssembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, assemblyName);
            if (existingAssembly == null)
            {
                lock (nullCacheLock)
                {
                    // Records the miss so later requests for this name return null straight away.
                    nullCache[e.Name] = true;
                }
                // Retargetable names may still be loadable by the normal loader, so that is tried
                // after recording the miss.
                if ((assemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    existingAssembly = Assembly.Load(assemblyName);
                }
            }
            return existingAssembly;
        }

        static AssemblyLoader()
        {
            assemblyNames.Add("ikvm.openjdk.charsets", "costura.ikvm.openjdk.charsets.dll.compressed");
            assemblyNames.Add("ikvm.openjdk.core", "costura.ikvm.openjdk.core.dll.compressed");
            assemblyNames.Add("ikvm.openjdk.security", "costura.ikvm.openjdk.security.dll.compressed");
            assemblyNames.Add("ikvm.openjdk.text", "costura.ikvm.openjdk.text.dll.compressed");
            assemblyNames.Add("ikvm.openjdk.util", "costura.ikvm.openjdk.util.dll.compressed");
            assemblyNames.Add("ikvm.openjdk.xml.api", "costura.ikvm.openjdk.xml.api.dll.compressed");
            assemblyNames.Add("ikvm.runtime", "costura.ikvm.runtime.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("restsharp", "costura.restsharp.dll.compressed");
            assemblyNames.Add("saxon9he", "costura.saxon9he.dll.compressed");
            assemblyNames.Add("saxon9he-api", "costura.saxon9he-api.dll.compressed");
        }

        /// <summary>
        /// Interlocked.Exchange returns the old value, so only the first caller sees 0 and
        /// subscribes; later calls add no duplicate handler.
        /// </summary>
        public static void Attach()
        {
            if (Interlocked.Exchange(ref isAttached, 1) != 1)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
        }
    }
}
