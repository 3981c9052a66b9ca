/*
 * Loads bundled libraries from embedded resources when the runtime cannot find them on disk.
 * Attach hooks ResolveAssembly into AssemblyResolve once. Each request first reuses an already
 * loaded assembly with the same name and culture. If there is none, it looks up a resource name in
 * the static maps, inflates the resource if it is compressed, and loads it from bytes, adding
 * symbols when a matching entry exists. Names that fail are cached so that later requests for them
 * return at once.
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
        static object nullCacheLock = new object();
        /// <summary>
        /// Keys are full requested names that could not be resolved; access is guarded by
        /// nullCacheLock because resolve events can arrive on several threads.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Maps lowercase simple names, prefixed by culture for satellite assemblies, to manifest
        /// resource names, and is filled only by the static constructor.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Uses the same key scheme for symbol resources; nothing adds to it, so assemblies always
        /// load without symbols.
        /// </summary>
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        static AssemblyLoader()
        {
            assemblyNames.Add("microsoft.web.webview2.core", "costura.microsoft.web.webview2.core.dll.compressed");
            assemblyNames.Add("microsoft.web.webview2.wpf", "costura.microsoft.web.webview2.wpf.dll.compressed");
        }

        public static void Attach()
        {
            // The interlocked exchange makes Attach idempotent across threads: only the first
            // caller, which sees 0, subscribes the handler.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }

        static string CultureToString(CultureInfo culture)
        {
            if (culture == null) return "";
            return culture.Name;
        }

        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            foreach (var existing in AppDomain.CurrentDomain.GetAssemblies())
            {
                var existingName = existing.GetName();

                // Version and public key token are not compared, so any loaded assembly with the
                // same name and culture satisfies the request.
                if (string.Equals(existingName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) && 
                    string.Equals(CultureToString(existingName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return existing;
                }
            }

            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new Byte[81920];
            Int32 len;
            while ((len = source.Read(buffer, 0, buffer.Length)) != 0)
                destination.Write(buffer, 0, len);
        }

        static Stream LoadStream(string fullName)
        {
            var thisAssembly = Assembly.GetExecutingAssembly();
            // Resources ending in .compressed are Deflate streams; each is inflated fully into a
            // MemoryStream rewound to 0, so the caller gets a stream that is still usable after
            // the resource stream closes.
            if (fullName.EndsWith(".compressed"))
            {
                using(var input = thisAssembly.GetManifestResourceStream(fullName))
                {
                    using(var decompressStream = new DeflateStream(input, CompressionMode.Decompress))
                    {
                        var temp = new MemoryStream();
                        CopyTo(decompressStream, temp);
                        temp.Position = 0;
                        return temp;
                    }
                }
            }

            return thisAssembly.GetManifestResourceStream(fullName);
        }

        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }
            return null;
        }

        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // Builds the lookup key: "Microsoft.Web.WebView2.Core" becomes
            // "microsoft.web.webview2.core", and a request with culture "de" would become
            // "de.microsoft.web.webview2.core".
            var name = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !string.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                name = requestedAssemblyName.CultureInfo.Name + "." + name;
            }

            byte[] assemblyData;
            using (var stream = LoadStream(assemblyNames, name))
            {
                if (stream == null)
                {
                    // Null tells ResolveAssembly that this name is not embedded, so it falls
                    // through to the failure cache.
                    return null;
                }

                assemblyData = ReadStream(stream);
            }

            using (var stream = LoadStream(symbolNames, name))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
                    return Assembly.Load(assemblyData, symbolData);
                }
            }
            return Assembly.Load(assemblyData);
        }

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                // Returns early for names already known to fail, which avoids repeated scans and
                // resource lookups.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var name = new AssemblyName(e.Name);

            var existing = ReadExistingAssembly(name);
            if (existing != null)
            {
                return existing;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, name);
            if (assembly != null)
            {
                return assembly;
            }

            lock (nullCacheLock)
            {
                // Recorded before the retargetable fallback, so if Assembly.Load raises this event
                // again for the same name, the cache check returns null instead of recursing.
                nullCache[e.Name] = true;
            }

            if ((name.Flags & AssemblyNameFlags.Retargetable) != 0)
            {
                // Retargetable references are handed back to the normal loader by name.
                return Assembly.Load(name);
            }

            return null;
        }

        /// <summary>
        /// Holds 0 until Attach first runs and 1 afterwards, and changes only through
        /// Interlocked.Exchange.
        /// </summary>
        static int isAttached;
    }
}
