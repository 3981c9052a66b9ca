/*
 * Turns the results of a document check into a bindable report of findings, built from one of
 * three inputs: the SVRL output of a local schematron run, the JSON reply of the online checker,
 * or plain lists of error and warning strings. Each finding becomes a ValidationItem marked Error
 * or Warning. For the SVRL and JSON inputs the item also gets the parsed source document and a
 * namespace manager, so it can be tied back to its place in the document. The grouped views are
 * built lazily from ValidationFailures on first read and then cached, so items must be loaded
 * before a view first asks for them. HasErrors is computed after loading in every path.
 */
using CDACommon.Document;
using CDACommon.Extensions;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml;

using System.Windows.Data;

namespace CDACommon.Validation
{
    /// <summary>
    /// Setters raise NotifyPropertyChanged so WPF bindings refresh when the report is filled in
    /// after it is bound.
    /// </summary>
    public class ValidationReport : ViewModelBase, IDisposable
    {
        private ObservableCollection<ValidationItem> _validationFailures = new ObservableCollection<ValidationItem>();
        private string _documentName;
        private string _documentType;
        private string _documentVersion;
        private ICollectionView _errorsGroupedByID;
        /// <summary>
        /// Null means no choice has been made yet; the first read of ExpandWarnings fills in a
        /// default.
        /// </summary>
        private bool? _expandWarnings;
        private bool _hasErrors;
        private bool _isFullyValid;
        private bool _isValidationSkipped;
        private ValidationItem _selectedItem;
        private ICollectionView _warningsGroupedByID;
        public string DocumentName
        {
            get { return _documentName; }
            set { _documentName = value; NotifyPropertyChanged("DocumentName"); }
        }
        public string DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; NotifyPropertyChanged("DocumentType"); }
        }
        public string DocumentVersion
        {
            get { return _documentVersion; }
            set { _documentVersion = value; NotifyPropertyChanged("DocumentVersion"); }
        }
        public ICollectionView ErrorsGroupedByID
        {
            get
            {
                if (this._errorsGroupedByID == null)
                {
                    // Groups only errors by rule ID, with a header taken from the group's first
                    // item, so two findings with ID "a" and rule text "b" show as one group "a -
                    // b" holding both. The view is created once and the same instance is returned
                    // on every later read.
                    this._errorsGroupedByID = CollectionViewSource.GetDefaultView((
                        from x
                            in this.ValidationFailures
                        where x.ResultLevel == ValidationResultLevel.Error
                        group x by x.ID
                           into x
                        select new
                        {
                            Type = string.Format("{0} - {1}",
                                x.First().ID, x.First().RuleText),
                            Items = x
                        }));
                }
                return this._errorsGroupedByID;
            }
        }
        public bool ExpandWarnings
        {
            get
            {
                if (!this._expandWarnings.HasValue)
                {
                    // Warnings start expanded only when there are warnings and no errors: 0 errors
                    // and 3 warnings gives true, while 1 error and 3 warnings gives false. The
                    // setter stores an explicit choice that replaces this default, and it raises
                    // no change notification.
                    this._expandWarnings = this.HasWarnings && !this.HasErrors;
                }
                return this._expandWarnings.Value;
            }
            set
            {
                this._expandWarnings = value;
            }
        }
        public bool HasErrors
        {
            get { return _hasErrors; }
            set { _hasErrors = value; NotifyPropertyChanged("HasErrors"); }
        }
        public bool HasWarnings
        {
            get
            {
                // Recomputed on every read and never notified, so bindings see changes only when
                // they read the value again.
                return (from x
                        in this.ValidationFailures
                        where x.ResultLevel == ValidationResultLevel.Warning
                        select x).Any<ValidationItem>();
            }
        }
        public bool IsFullyValid
        {
            get { return _isFullyValid; }
            set { _isFullyValid = value; NotifyPropertyChanged("IsFullyValid"); }
        }
        public bool IsValidationSkipped
        {
            get { return _isValidationSkipped; }
            set { _isValidationSkipped = value; NotifyPropertyChanged("IsValidationSkipped"); }
        }
        public ValidationItem SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; NotifyPropertyChanged("SelectedItem"); }
        }
        public ObservableCollection<ValidationItem> ValidationFailures
        {
            get { return _validationFailures; }
            set { _validationFailures = value; NotifyPropertyChanged("ValidationFailures"); }
        }
        public ICollectionView WarningsGroupedByID
        {
            get
            {
                if (this._warningsGroupedByID == null)
                {
                    this._warningsGroupedByID = CollectionViewSource.GetDefaultView((
                        from x
                            in this.ValidationFailures
                        where x.ResultLevel == ValidationResultLevel.Warning
                        group x by x.ID
                           into x
                        select new
                        {
                            Type = string.Format("{0} - {1}",
                                x.First().ID, x.First().RuleText),
                            Items = x
                        }));
                }
                return this._warningsGroupedByID;
            }
        }

        /// <summary>
        /// A null or skipped SchematronResult leaves the list empty and sets IsValidationSkipped,
        /// through LoadResults.
        /// </summary>
        public ValidationReport(ICdaDocument doc, SchematronResult result)
        {
            DocumentName = doc.Source;
            DocumentType = doc.Class;
            DocumentVersion = doc.DocumentVersion;

            LoadResults(doc, result);
        }



        /// <summary>
        /// Used by FromMdhtJson, which sets the document fields and fills the list itself.
        /// </summary>
        private ValidationReport()
        { }

        /// <summary>
        /// Each string serves as both the ID and the text of its finding, with an empty location
        /// and test, so ErrorsGroupedByID and WarningsGroupedByID group identical messages
        /// together.
        /// </summary>
        public ValidationReport(ICdaDocument doc, List<String> errors, List<String> warnings)
        {
            DocumentName = doc.Source;
            DocumentType = doc.Class;
            DocumentVersion = doc.DocumentVersion;

            ValidationFailures.AddRange(
                from x in errors
                select new ValidationItem(x, "", "", x, "", ValidationResultLevel.Error));

            ValidationFailures.AddRange(
                from x in warnings
                select new ValidationItem(x, "", "", x, "", ValidationResultLevel.Warning));

            HasErrors = ValidationFailures.Any(x => x.ResultLevel == ValidationResultLevel.Error);
        }

        /// <summary>
        /// Reads the JSON dynamically and expects a ccdaValidationResults array whose entries have
        /// type, description and xPath. The description becomes both the ID and the text of the
        /// finding.
        /// </summary>
        public static ValidationReport FromMdhtJson(ICdaDocument doc, string json)
        {
            var ret = new ValidationReport();

            ret.DocumentName = doc.Source;
            ret.DocumentType = doc.Class;
            ret.DocumentVersion = doc.DocumentVersion;

            dynamic results = JToken.Parse(json);

            // Each item receives this parsed copy of the source and the namespace manager together
            // with its xPath.
            var docxml = new FlatXml(doc.SourceXml);

            var ns = new XmlNamespaceManager(docxml.NameTable);
            ns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            foreach (var r in results.ccdaValidationResults)
            {
                string lvl = r.type.ToString();
                string id = r.description.ToString();
                string xpath = r.xPath.ToString();
                // Strips the leading prefix so "Consol X" is stored as ID "X".
                if (id.StartsWith("Consol "))
                    id = id.Substring("Consol ".Length);

                // The type is matched by substring and Error is tested first, so a type containing
                // both words counts as an error, and one containing neither is dropped.
                if (lvl.ContainsI("Error"))
                {
                    ret.ValidationFailures.Add(
                        new ValidationItem(id, xpath, "", id, ValidationResultLevel.Error, docxml, ns));
                }
                else if (lvl.ContainsI("Warning"))
                {
                    ret.ValidationFailures.Add(
                        new ValidationItem(id, xpath, "", id, ValidationResultLevel.Warning, docxml, ns));
                }
            }

            ret.HasErrors = ret.ValidationFailures.Any(x => x.ResultLevel == ValidationResultLevel.Error);

            return ret;
        }

        public static ValidationReport GetNonValidatableReport(ICdaDocument doc)
        {
            // The cast picks the SchematronResult constructor, because a bare null would also fit
            // the list overload. The null result already marks the report as skipped.
            return new ValidationReport(doc, (SchematronResult)null)
            {
                IsValidationSkipped = true
            };
        }

        private void LoadResults(ICdaDocument doc, SchematronResult result)
        {
            // Nothing is loaded in this case and HasErrors stays false.
            if (result == null || result.ValidationWasSkipped)
            {
                IsValidationSkipped = true;
                return;
            }
            XmlDocument svrlDoc = new XmlDocument();
            svrlDoc.LoadXml(result.SvrlDocument);
            XmlNamespaceManager svrlNs = new XmlNamespaceManager(svrlDoc.NameTable);
            // These prefixes must match the ones used in the XPath queries below.
            svrlNs.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");
            svrlNs.AddNamespace("cda", "urn:hl7-org:v3");

            XmlDocument cda = new XmlDocument();
            cda.LoadXml(doc.SourceXml);
            XmlNamespaceManager cdaNs = new XmlNamespaceManager(cda.NameTable);
            cdaNs.AddNamespace("cda", "urn:hl7-org:v3");
            cdaNs.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            // Each failed-assert becomes one finding. Its location attribute is an XPath into the
            // CDA document, resolved with the cda and xsi prefixes registered above.
            foreach (XmlNode node in svrlDoc.SelectNodes("/svrl:schematron-output/svrl:failed-assert", svrlNs))
            {
                var id = node.Attr("id");
                var location = node.Attr("location");
                var test = node.Attr("test");
                var text = node.Child("svrl:text").InnerText;

                // SVRL lists each failed-assert after the active-pattern it came from, so walking
                // back to the nearest one finds the pattern that owns the assert. The loop needs
                // such a sibling to exist before the failed-assert.
                XmlNode header = node.PreviousSibling;
                while (header != null && !header.LocalName.Equals("active-pattern"))
                {
                    header = header.PreviousSibling;
                }
                var patternId = header.Attr("id");

                // A pattern ID listed in the rule file's errors phase makes the finding an Error,
                // and every other pattern gives a Warning.
                var lvl = result.IsErrorID(patternId)
                    ? ValidationResultLevel.Error
                    : ValidationResultLevel.Warning;

                ValidationFailures.Add(new ValidationItem(id, location, test, text, lvl, cda, cdaNs));
            }


            HasErrors = ValidationFailures.Any(x => x.ResultLevel == ValidationResultLevel.Error);
        }

        #region IDisposable Implementation

        private List<IDisposable> ChildDisposables = new List<IDisposable>();

        /// <summary>
        /// Each child is disposed inside its own try so that one failure does not stop the rest.
        /// After the references are cleared the report no longer holds any findings.
        /// </summary>
        public void Dispose()
        {
            foreach (var disposable in ChildDisposables)
            {
                try { disposable.Dispose(); }
                catch { }
            }
            ChildDisposables = null;

            SelectedItem = null;
            ValidationFailures = null;
            _errorsGroupedByID = null;
            _warningsGroupedByID = null;
        }

        #endregion IDisposable Implementation
    }
}
