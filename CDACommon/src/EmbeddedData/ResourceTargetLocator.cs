/*
 * The folder resources are unpacked into: CDACommon under the user's temp folder, created on
 * demand, returned with a trailing separator.
 */
using System.IO;

namespace CDACommon.EmbeddedData {
    public static class ResourceTargetLocator {
        public static string GetResourceTargetDir() {
            string dir = Path.Combine(Path.GetTempPath(), "CDACommon");
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }
    }
}
