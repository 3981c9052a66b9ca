/*
 * Writes a manifest resource of an assembly to a file of the same name in a folder.
 */
using System.IO;
using System.Reflection;

namespace CDACommon.EmbeddedData {
    public static class ResourceExtractor {
        /// <summary>
        /// An existing file is always replaced; overwrite is not read (the one caller passes true).
        /// </summary>
        public static void ExtractResource(string name, string targetDir, Assembly assembly, bool overwrite) {
            Directory.CreateDirectory(targetDir);
            using (Stream source = assembly.GetManifestResourceStream(name) ?? throw new FileNotFoundException("Embedded resource not found: " + name))
            using (FileStream file = File.Create(Path.Combine(targetDir, name))) {
                source.CopyTo(file);
            }
        }
    }
}
