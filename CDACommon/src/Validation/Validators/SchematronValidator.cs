/*
 * Checks a document locally against bundled schematron rules. On first use in the process it
 * unpacks a zip of rule sets and ISO skeleton XSLTs from the assembly into a resource directory.
 * It then picks a rule file by document class and version and compiles it to XSLT through a
 * three-stage pipeline. Running that XSLT on the document yields SVRL. It also reads the pattern
 * IDs of each rule file's errors phase, cached per instance, so ValidationReport can split the
 * findings into errors and warnings.
 */
using CDACommon.Document;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml;

using System.Linq;
using System.Text;

namespace CDACommon.Validation.Validators
{
    public class SchematronValidator
    {
        /// <summary>
        /// Shared by all instances, so extraction succeeds at most once per process. No lock guards
        /// this flag.
        /// </summary>
        private static bool _initialized = false;
        private static string _baseSchematronPath { get; set; }

        /// <summary>
        /// Maps a full rule file path to its errors-phase pattern IDs, so each file is parsed only
        /// once per validator instance.
        /// </summary>
        private Dictionary<string, List<string>> _schFileToErrorIDs = new Dictionary<string, List<string>>();
        public SchematronResult Validate(ICdaDocument doc)
        {
            ExtractSchematronFiles();

            string path = _baseSchematronPath;
            string rulePath;

            switch (doc.Class)
            {
                case "CCDA":
                    // The version's dots become 'r', so version "2.1" maps to "ccda\cda2r1.sch".
                    // That path is appended directly to the base directory.
                    rulePath = @"ccda\cda" + doc.DocumentVersion.Replace('.', 'r') + ".sch";
                    break;
                case "CCD":
                    rulePath = @"ccd\ccd.sch";
                    break;
                default:
                    throw new NotImplementedException("No validation support for document class '" + doc.Class + "'");
            }
            path += rulePath;

            MemoryStream cda = new MemoryStream(Encoding.UTF8.GetBytes(doc.SourceXml));

            return Validate(cda, path);
        }

        private SchematronResult Validate(Stream cdaDocument, string schematronPath)
        {
            if (!File.Exists(schematronPath))
            {
                throw new FileNotFoundException(
                    "Could not locate schematron file: '" + schematronPath + "'");
            }

            // The three pipeline stylesheets must sit in the same directory as the rule file.
            // resolverDir lets includes inside them resolve against that directory.
            string sourceDir = Path.GetDirectoryName(schematronPath) + @"\";

            string includeXsltPath = sourceDir + @"iso_dsdl_include.xsl";
            string expandXsltPath = sourceDir + @"iso_abstract_expand.xsl";
            string svrlXsltPath = sourceDir + @"iso_svrl_for_xslt1.xsl";

            var resolverDir = new Uri(sourceDir);

            using (var sourceSch = File.OpenRead(schematronPath))
            using (var includeXslt = File.OpenRead(includeXsltPath))
            using (var expandXslt = File.OpenRead(expandXsltPath))
            using (var svrlXslt = File.OpenRead(svrlXsltPath))
            {
                // The innermost transform runs first: it resolves includes, then expands abstract
                // patterns, then produces a stylesheet that writes SVRL. This order is needed
                // because each stage expects the output of the one before it.
                Stream sourceSchPrepped = XSLTransform.Transform(
                     XSLTransform.Transform(
                     XSLTransform.Transform(sourceSch, includeXslt, resolverDir), expandXslt, resolverDir), svrlXslt, resolverDir);

                // Applies the compiled stylesheet to the document, and the SVRL output is read as
                // text for ValidationReport.
                string cdaValidationResultSvrl = new StreamReader(XSLTransform.Transform(cdaDocument, sourceSchPrepped, resolverDir)).ReadToEnd();

                List<string> errorIDs = GetErrorIDs(schematronPath);

                return new SchematronResult(cdaValidationResultSvrl, errorIDs);
            }
        }

        private List<string> GetErrorIDs(string schematronPath)
        {
            List<string> errIDs;

            if (!_schFileToErrorIDs.TryGetValue(schematronPath, out errIDs))
            {
                XmlDocument sch = new XmlDocument();
                sch.Load(schematronPath);

                XmlNamespaceManager ns = new XmlNamespaceManager(sch.NameTable);
                ns.AddNamespace("sch", "http://purl.oclc.org/dsdl/schematron");

                // Collects the pattern attribute of every active element in the phase with id
                // "errors". If the file has no such phase the list is empty, and ValidationReport
                // then treats every finding as a warning.
                errIDs = sch.SelectNodes(@"/sch:schema/sch:phase[@id='errors']/sch:active", ns)
                    .Cast<XmlNode>()
                    .Select(x => x.Attributes.GetNamedItem("pattern").Value)
                    .ToList();

                _schFileToErrorIDs.Add(schematronPath, errIDs);
            }

            return errIDs;
        }

        private static void ExtractSchematronFiles()
        {
            if (_initialized)
                return;
            bool extracted = false;
            try
            {
                _baseSchematronPath = CDACommon.EmbeddedData.ResourceTargetLocator.GetResourceTargetDir();
                // The resource is first written into the base directory as a zip, which is then
                // opened and unpacked beside it.
                CDACommon.EmbeddedData.ResourceExtractor.ExtractResource("Resources.schematron.zip", _baseSchematronPath, Assembly.GetExecutingAssembly(), true);

                string schFile = _baseSchematronPath + "Resources.schematron.zip";

                if (!File.Exists(schFile))
                {
                    throw new FileNotFoundException("Cannot locate file containing schematron validation definitions: " + schFile);
                }

                using (var zip = ZipFile.OpenRead(schFile))
                {
                    ExtractWithOverwrite(zip, _baseSchematronPath);
                }
                extracted = true;
            }
            finally
            {
                // The flag becomes true only when extraction has finished, so after a failure (a
                // brief file lock or an IO error) the next call tries again.
                _initialized = extracted;
            }
        }

        private static void ExtractWithOverwrite(ZipArchive zip, string targetDir)
        {
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                // Entries with an empty Name are directories. They are skipped because each file's
                // parent directory is created on demand, and existing files are overwritten with
                // the bundled copies.
                if (entry.Name != "")
                {
                    string entryPath = Path.Combine(targetDir, entry.FullName).Replace('/', '\\');
                    string parentDir = Path.GetDirectoryName(entryPath);

                    if (!Directory.Exists(parentDir))
                    {
                        Directory.CreateDirectory(parentDir);
                    }

                    entry.ExtractToFile(entryPath, true);
                }
            }
        }
    }
}
