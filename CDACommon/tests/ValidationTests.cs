/* Local schematron validation, online validation through the validator stand-in, reports built from lists, and which documents can be validated. */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CDACommon.Debug;
using CDACommon.Document;
using CDACommon.Validation;
using Xunit;

namespace CDACommon.Tests
{
    /// <summary>
    /// Tests for DocumentValidator, ValidationReport and DocumentDebug. Findings are compared by ID
    /// within each result level, and validation hands its report to a callback rather than
    /// returning it.
    /// </summary>
    public class ValidationTests
    {
        /// <summary>
        /// Turns callback-based validation into a blocking call. The caller gets a fresh
        /// SynchronizationContext and a callback that stores the report and sets the event; waiting
        /// at most 60 seconds makes a lost callback fail the assertion instead of hanging the test.
        /// </summary>
        private static ValidationReport Run(Action<SynchronizationContext, Action<ValidationReport>> start)
        {
            ValidationReport report = null;
            var done = new ManualResetEvent(false);
            // The callback may run on another thread, so the event is what tells this thread that
            // report has been assigned.
            start(new SynchronizationContext(), r => { report = r; done.Set(); });
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
            return report;
        }

        /// <summary>
        /// Sorting makes the comparison independent of the order findings arrive in, so every
        /// expected array in the InlineData is written already sorted.
        /// </summary>
        private static string[] Ids(ValidationReport report, ValidationResultLevel level) =>
            report.ValidationFailures.Where(x => x.ResultLevel == level).Select(x => x.ID).OrderBy(x => x).ToArray();

        [Theory]
        [InlineData("ccd.xml", new string[0], new string[0])]
        [InlineData("broken.xml", new[] { "a-ccda-author", "a-ccda-section-text" }, new[] { "a-ccda-custodian", "a-ccda-section-template", "a-ccda-title" })]
        public void LocalValidationSplitsErrorsFromWarnings(string file, string[] errors, string[] warnings)
        {
            var doc = Doc.Load(file);
            var report = Run((context, done) => DocumentValidator.QueueValidation(doc, context, done));

            Assert.False(report.IsValidationSkipped);
            Assert.Equal(errors, Ids(report, ValidationResultLevel.Error));
            Assert.Equal(warnings, Ids(report, ValidationResultLevel.Warning));
            // HasErrors must be true exactly when at least one Error-level finding exists; both
            // rows check this, one with two errors and one with none.
            Assert.Equal(errors.Length > 0, report.HasErrors);
            if (errors.Length > 0)
            {
                // The finding points back into the document.
                var missingText = report.ValidationFailures.First(x => x.ID == "a-ccda-section-text");
                Assert.Contains("<title>Allergies</title>", missingText.ActualDocumentXml);
                Assert.Equal("/ClinicalDocument/component/structuredBody/component[1]/section", missingText.Location);
            }
        }

        [Theory]
        [InlineData("ccda21.xml", new string[0], new string[0])]
        [InlineData("broken.xml", new[] { "SHALL contain at least one author", "SHALL contain exactly one custodian", "Section SHALL contain exactly one text" },
            new[] { "SHOULD contain a title", "Section SHOULD contain a templateId" })]
        public void ApiValidationReadsTheValidatorsAnswer(string file, string[] errors, string[] warnings)
        {
            var server = new CcdaValidator.Server();
            server.Start(0);
            // The program reads the validator's address from its appSettings key ReferenceValidatorAPI,
            // so the validation runs in a domain whose config file names the stand-in.
            var config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key=\"ReferenceValidatorAPI\" value=\"" + server.Address + "\"/></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("api", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.SetData("file", file);
                // DoCallBack takes a static method with no arguments, so the file name goes in
                // through SetData and the answer comes back through GetData as string arrays.
                domain.DoCallBack(ApiValidateInDomain);
                var result = (string[][])domain.GetData("result");

                // Here the IDs are the validator's message texts rather than rule IDs, and the
                // expected lists are sorted to match Ids.
                Assert.Equal(errors.OrderBy(x => x), result[0]);
                Assert.Equal(warnings.OrderBy(x => x), result[1]);
                // Row 2 holds the skipped flag, HasErrors and the XML of the first finding whose
                // ID contains "text"; the flags are compared as bool.ToString text, "False" or
                // "True".
                Assert.Equal(new[] { "False", (errors.Length > 0).ToString() }, result[2].Take(2));
                if (file == "broken.xml")
                    Assert.Contains("<title>Allergies</title>", result[2][2]);
            }
            finally
            {
                AppDomain.Unload(domain);
                server.Stop();
                File.Delete(config);
            }
        }

        private static void ApiValidateInDomain()
        {
            var doc = Doc.Load((string)AppDomain.CurrentDomain.GetData("file"));
            var report = Run((context, done) => DocumentValidator.ApiValidate(doc, context, done));
            // The three rows are read back by index in the test: errors, warnings, then flags and
            // finding XML.
            AppDomain.CurrentDomain.SetData("result", new[]
            {
                Ids(report, ValidationResultLevel.Error),
                Ids(report, ValidationResultLevel.Warning),
                new[] { report.IsValidationSkipped.ToString(), report.HasErrors.ToString(),
                    report.ValidationFailures.FirstOrDefault(x => x.ID.Contains("text"))?.ActualDocumentXml }
            });
        }

        [Theory]
        [InlineData(new[] { "bad" }, new[] { "meh", "meh" }, true)]
        [InlineData(new string[0], new[] { "meh" }, false)]
        public void ReportFromLists(string[] errors, string[] warnings, bool hasErrors)
        {
            // For the first row, one error and two identical warnings give three findings;
            // duplicates are counted, not merged.
            var report = new ValidationReport(Doc.Load("ccda21.xml"), errors.ToList(), warnings.ToList());
            Assert.Equal(hasErrors, report.HasErrors);
            Assert.Equal(errors.Length + warnings.Length, report.ValidationFailures.Count);
            // ExpandWarnings must be true only with warnings and no errors; the second row, with
            // zero errors and one warning, expects true.
            Assert.Equal(warnings.Length > 0 && !hasErrors, report.ExpandWarnings);
        }

        [Fact]
        public void UnvalidatableDocumentGetsSkippedReportAtOnce()
        {
            var doc = Doc.Load("ccda21.xml", "CCDA", "2.0");
            ValidationReport report = null;
            // The report is read with no wait, so this expects the callback to have run before
            // QueueValidation returns for a document CanValidate rejects.
            DocumentValidator.QueueValidation(doc, new SynchronizationContext(), r => report = r);
            Assert.True(report.IsValidationSkipped);
            Assert.False(report.HasErrors);
            Assert.Empty(report.ValidationFailures);
        }

        [Theory]
        [InlineData("CCDA", "2.1", true)]
        [InlineData("CCDA", "1.1", true)]
        [InlineData("CCDA", "2.0", false)]
        [InlineData("CCD", "2.0", true)]
        [InlineData("CDA", "2.1", false)]
        public void CanValidate(string docClass, string version, bool expected)
        {
            // The version check depends on the class: CCDA 2.0 is rejected but CCD 2.0 is
            // accepted, and CDA is rejected even at 2.1.
            Assert.Equal(expected, DocumentValidator.CanValidate(new Doc { Class = docClass, DocumentVersion = version }));
        }

        [Fact]
        public void DebugDocumentsComeFromTheStoredFolder()
        {
            var old = DocumentDebug.GetDocumentStoragePath();
            try
            {
                DocumentDebug.SetDocumentStoragePath(AppDomain.CurrentDomain.BaseDirectory);
                // FileName is expected without its extension, so ccda21.xml is listed as "ccda21".
                var docs = DocumentDebug.GetDebugDocuments().Select(d => d.FileName).ToList();
                Assert.Contains("ccda21", docs);
                Assert.Contains("broken", docs);
                Assert.StartsWith("<?xml", DocumentDebug.GetDebugDocuments().First(d => d.FileName == "ccd").Content);
            }
            finally
            {
                // A previous path of null is restored as an empty string.
                DocumentDebug.SetDocumentStoragePath(old ?? "");
            }
        }
    }
}
