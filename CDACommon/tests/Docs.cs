/* Sample documents shipped with the tests, as the host hands them over (class, version, source, XML). */
using System;
using System.IO;
using CDACommon.Document;

namespace CDACommon.Tests
{
    public class Doc : ICdaDocument
    {
        public string Class { get; set; }
        public string DocumentVersion { get; set; }
        public string Source { get; set; }
        public string SourceXml { get; set; }

        /// <summary>
        /// Class and version come from the file name unless given: "ccd.xml" gives CCD 1.0, any
        /// other name, e.g. "ccda21.xml", gives CCDA 2.1. The file is read from the test output
        /// folder.
        /// </summary>
        public static Doc Load(string file, string docClass = null, string version = null)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            return new Doc
            {
                Class = docClass ?? (name == "ccd" ? "CCD" : "CCDA"),
                DocumentVersion = version ?? (name == "ccd" ? "1.0" : "2.1"),
                Source = name,
                SourceXml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file))
            };
        }
    }
}
