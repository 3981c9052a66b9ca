/*
 * One row of a validation report. It holds the rule ID, test, rule text, level and a location
 * path. The displayed Location replaces every *[local-name()='x'] step with the bare name, while
 * the untouched path is kept privately for looking up the offending XML. With the node-taking
 * constructor, that lookup happens lazily: the first read of ActualDocumentXml runs the raw path
 * as XPath against the stored node, formats the matches as indented XML and caches the text.
 * Setters raise change notification through ViewModelCore.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using FENLEVEL.VC.Common.UI;

namespace CDACommon.Validation
{
    /// <summary>
    /// View model object used in display of a document validation report.
    /// </summary>
    public class ValidationItem : ViewModelCore
    {
        /// <summary>
        /// You should use the full ctor; this one is for designers.
        /// </summary>
        [Obsolete("Intended for Designer use only")]
        public ValidationItem()
        {
        }

        /// <summary>
        /// location must not be null, because Regex.Replace throws on null input.
        /// </summary>
        public ValidationItem(string id, string location, string testCode, string ruleText, string actualDocumentXml, ValidationResultLevel resultLevel)
        {
            ID = id;
            _rawLocation = location;
            Location = FormatDisplayLocation(location);
            TestCode = testCode;
            RuleText = ruleText;
            ActualDocumentXml = actualDocumentXml;
            ResultLevel = resultLevel;
        }

        /// <summary>
        /// Passes an empty string for the document XML, which is what makes the ActualDocumentXml
        /// getter perform the lookup later.
        /// </summary>
        public ValidationItem(string id, string location, string testCode, string ruleText, ValidationResultLevel resultLevel, XmlNode documentQuery, XmlNamespaceManager nsMan)
            : this(id, location, testCode, ruleText, string.Empty, resultLevel)
        {
            _documentQuery = documentQuery;
            _nsMan = nsMan;
        }

        private static Regex _locationFormatter = new Regex(@"\*\[local-name\(\)='([^']*)'(?: and namespace-uri\(\)='[^']*')?\]", RegexOptions.Compiled);

        private string _actualDocumentXml;

        private string _id;

        private string _location;

        /// <summary>
        /// This will be the original location, but will not be publicly visible. There is probably a way to strip
        /// this from the view model altogether, without hurting the functioning of the report at all. This is not
        /// critical though. It's important enough that validationItem objects can't have an empty RawLocation value
        /// that they're forced to define one. But we want it to remain completely private from here on out.
        /// Not even its getter may be exposed.
        /// </summary>
        private string _rawLocation;

        private ValidationResultLevel _resultLevel;

        private string _ruleText;

        private string _testCode;

        private XmlNode _documentQuery;

        private XmlNamespaceManager _nsMan;

        public string ActualDocumentXml
        {
            get
            {
                // The lookup happens at most once. The node is dropped afterwards, and an empty
                // result is replaced by "No value found", so the value never stays empty. Setting
                // the text to empty later does not trigger a new lookup.
                if (string.IsNullOrEmpty(_actualDocumentXml) && _documentQuery != null)
                {
                    // A lazy load stores the text directly and raises no change notification.
                    _actualDocumentXml = QueryForDocumentValue();
                    _documentQuery = null;
                }
                return _actualDocumentXml;
            }
            set
            {
                _actualDocumentXml = value;
                NotifyPropertyChanged("ActualDocumentXml");
            }
        }

        public string ID
        {
            get { return _id; }
            set
            {
                _id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                NotifyPropertyChanged("Location");
            }
        }

        public ValidationResultLevel ResultLevel
        {
            get { return _resultLevel; }
            set
            {
                _resultLevel = value;
                NotifyPropertyChanged("ResultLevel");
            }
        }

        public string RuleText
        {
            get { return _ruleText; }
            set
            {
                _ruleText = value;
                NotifyPropertyChanged("RuleText");
            }
        }

        public string TestCode
        {
            get { return _testCode; }
            set
            {
                _testCode = value;
                NotifyPropertyChanged("TestCode");
            }
        }

        /// <summary>
        ///     Location values use *[local-name()='name'] steps (the XSLT 1.0 skeleton adds " and
        ///     namespace-uri()='...'"), which make very long annoying location
        ///     values to read. For display, each such step is replaced by the plain element name.
        /// </summary>
        private static string FormatDisplayLocation(string location)
        {
            return _locationFormatter.Replace(location, "$1");
        }

        private string QueryForDocumentValue()
        {
            // The raw path is evaluated relative to the stored node. _nsMan resolves any namespace
            // prefixes the path uses.
            var nodes = _documentQuery.SelectNodes(_rawLocation, _nsMan);
            var result = NodeToFormattedXml(nodes);

            // No matching nodes leaves an empty string, so the placeholder text is returned
            // instead.
            if (string.IsNullOrEmpty(result))
                return "No value found";

            return result;
        }

        private string NodeToFormattedXml(XmlNodeList nodes)
        {
            var output = new System.Text.StringBuilder();
            foreach (XmlNode node in nodes)
            {
                // Each node's XML gets its own line ending, so the combined text keeps a trailing
                // newline.
                output.AppendLine(NodeToFormattedXml(node));
            }
            return output.ToString();
        }

        private string NodeToFormattedXml(XmlNode node)
        {
            using (var stream = new MemoryStream())
            using (var sr = new StreamReader(stream))
            {
                using (var xtw = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
                {
                    // Write output of this single node
                    xtw.Formatting = Formatting.Indented;
                    xtw.Indentation = 4;
                    node.WriteTo(xtw);
                    // The writer buffers output, so it must be flushed before the stream is
                    // rewound. Otherwise the reader would see little or nothing.
                    xtw.Flush();
                    stream.Flush();

                    // The stream is rewound so the reader starts from the first written byte
                    // rather than the end.
                    stream.Position = 0;

                    // Trim removes the whitespace left around the single node's indented text.
                    return sr.ReadToEnd().Trim();
                }
            }
        }
    }
}
