/*
 * Example host for CDACommon: given a C-CDA file (and optionally its class and version, default
 * CCDA 2.1), builds the document view model with the real renderer and prints its sections, saves a
 * reordered preference with the first section hidden and renders again, then validates locally
 * and through the online validator named by ReferenceValidatorAPI in CdaExample.exe.config, and
 * prints both reports. The last rendering is kept as CdaExample.html in the current folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CDACommon.Document;
using CDACommon.Filing.Utilities;
using CDACommon.Service.SectionPreference;
using CDACommon.Validation;

namespace CdaExample
{
    class FileDocument : ICdaDocument
    {
        public string Class { get; set; }
        public string DocumentVersion { get; set; }
        public string Source { get; set; }
        public string SourceXml { get; set; }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: CdaExample.exe document.xml [class [version]]");
                return 1;
            }
            var doc = new FileDocument
            {
                Source = Path.GetFileNameWithoutExtension(args[0]),
                SourceXml = File.ReadAllText(args[0]),
                Class = args.Length > 1 ? args[1] : "CCDA",
                DocumentVersion = args.Length > 2 ? args[2] : "2.1"
            };

            var flat = new FlatCcda(doc);
            PrintSections("Sections", flat);

            // Last section first, first section hidden; saved, then loaded into the view model.
            var prefs = flat.Preferences;
            prefs.Sections.Single(p => p.SectionID == flat.Sections.Last().SectionID).OrderIndex = -1;
            prefs.Sections.Single(p => p.SectionID == flat.Sections.First().SectionID).IsVisible = false;
            SectionPreferencePersistence.SavePreferences(prefs);
            flat.RecalculateState(SectionPreferencePersistence.GetPreferences());
            PrintSections("After saving a reordered preference", flat);

            File.Copy(flat.RenderedDocument.FilePath, "CdaExample.html", true);
            Console.WriteLine("HTML: " + Path.GetFullPath("CdaExample.html"));

            // Put the default order back for the next run.
            flat.RecalculateState(new UserSectionPreferences());
            SectionPreferencePersistence.SavePreferences(flat.Preferences);
            XmlRendererBase.CleanUpTempDocuments();

            Print("Local validation", Validate((context, done) => DocumentValidator.QueueValidation(doc, context, done)));
            Print("Online validation", Validate((context, done) => DocumentValidator.ApiValidate(doc, context, done)));
            return 0;
        }

        static void PrintSections(string title, FlatCcda flat)
        {
            Console.WriteLine(title + ":");
            foreach (var s in flat.Sections)
                Console.WriteLine("  {0}. {1} [{2}]{3}", s.OrderIndex, s.SectionTitle, s.SectionID, s.IsVisible ? "" : " (hidden)");
        }

        static ValidationReport Validate(Action<SynchronizationContext, Action<ValidationReport>> start)
        {
            ValidationReport report = null;
            var done = new ManualResetEvent(false);
            start(new SynchronizationContext(), r => { report = r; done.Set(); });
            done.WaitOne();
            return report;
        }

        static void Print(string title, ValidationReport report)
        {
            Console.WriteLine("{0} of {1} ({2} {3}): {4}", title, report.DocumentName, report.DocumentType, report.DocumentVersion,
                report.IsValidationSkipped ? "skipped" : report.HasErrors ? "errors" : report.HasWarnings ? "warnings only" : "valid");
            foreach (var item in report.ValidationFailures)
                Console.WriteLine("  {0,-7} {1}: {2}\n          at {3}", item.ResultLevel, item.ID, item.RuleText, item.Location);
        }
    }
}
