/*
 * Writes a manifest resource of an assembly to a file of the same name in a folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace CDACommon.EmbeddedData {
    public static class ResourceExtractor {
        /// <summary>
        /// Finds the resource by its full name or by a name ending in "." + name; an existing file
        /// is kept unless overwrite is set.
        /// </summary>
        public static void ExtractResource(string name, string targetDir, Assembly assembly, bool overwrite) {
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x == name || x.EndsWith("." + name));
            if (resourceName == null) {
                throw new FileNotFoundException("Embedded resource not found: " + name);
            }

            string target = Path.Combine(targetDir, name);
            if (File.Exists(target) && !overwrite) {
                return;
            }

            Directory.CreateDirectory(targetDir);
            using (Stream source = assembly.GetManifestResourceStream(resourceName))
            using (FileStream file = File.Create(target)) {
                source.CopyTo(file);
            }
        }
    }
}
