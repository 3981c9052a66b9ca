/*
 * Lists test XML documents from a folder whose path is stored under HKCU\Software\CirDebug, value
 * DocumentLocation. Both the getter and the setter create that key if it is missing. The path is
 * cached in _debugDocPath and refreshed from the registry when the cached folder does not exist.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;

namespace CDACommon.Debug {
    public static class DocumentDebug {
        private const string RegKeyName = "CirDebug", RegValueName = "DocumentLocation";
        private static string _debugDocPath;

        public static List<DebugDocument> GetDebugDocuments() {
            List<DebugDocument> ret = new List<DebugDocument>();
            
            // A missing folder or a null path gives an empty list rather than an error.
            if (Directory.Exists(DebugDocPath)) {
                foreach (string file in Directory.GetFiles(DebugDocPath, @"*.xml")) {
                    ret.Add(new DebugDocument(file));
                }
            }

            return ret;
        }

        private static string DebugDocPath {
            get {
                // Re-reads the registry whenever the cached path is null or no longer exists.
                if (!Directory.Exists(_debugDocPath)){
                    _debugDocPath = GetDocumentStoragePath();
                }

                return _debugDocPath;
            }
        }

        /// <summary>
        /// Writes the value and also updates the cache, so later reads skip the registry.
        /// </summary>
        public static void SetDocumentStoragePath(string path) {
            using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(@"Software", RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                RegistryKey cirKey = softwareKey.OpenSubKey(RegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                
                if (cirKey == null) {
                    cirKey = softwareKey.CreateSubKey(RegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                cirKey.SetValue(RegValueName, path);
                cirKey.Close();

                _debugDocPath = path;
            }
        }

        /// <summary>
        /// Returns null when the value is absent; opening the path creates the CirDebug key as a
        /// side effect.
        /// </summary>
        public static string GetDocumentStoragePath() {
            using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(@"Software", RegistryKeyPermissionCheck.ReadWriteSubTree)) {
                RegistryKey cirKey = softwareKey.OpenSubKey(RegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (cirKey == null) {
                    cirKey = softwareKey.CreateSubKey(RegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                object pathValue = cirKey.GetValue(RegValueName);
                cirKey.Close();

                return pathValue?.ToString();
            }
        }
    }

    public class DebugDocument {
        public string FileName { get; set; }
        public string Content { get; set; }

        public DebugDocument() {
            
        }

        /// <summary>
        /// Reads the whole file into Content; FileName drops the directory and the extension.
        /// </summary>
        public DebugDocument(string filePath) {
            FileName = Path.GetFileNameWithoutExtension(filePath);
            Content = File.ReadAllText(filePath);
        }
    }
}
