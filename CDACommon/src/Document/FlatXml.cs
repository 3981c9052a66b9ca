/*
 * Loads XML with namespace processing turned off, then removes every default xmlns attribute, so
 * XPath such as /ClinicalDocument/component works without prefixes. The untouched input text is
 * kept in SourceXml for renderers.
 */
using System.IO;
using System.Xml;

namespace CDACommon.Document {
    public class FlatXml : XmlDocument {
        public string SourceXml {get; }
        
        public FlatXml(string xmlContent) {
            this.SourceXml = xmlContent;

            // This allows us to remove all namespaces in the XML document rendering the "path" to anything in the document as simple as "/author"...
            using (StringReader sr = new StringReader(xmlContent)) {
                // A null XmlResolver means no external resources such as DTDs are fetched while
                // loading.
                using (XmlTextReader rdr = new XmlTextReader(sr) { Namespaces = false, XmlResolver = null }) {
                    this.Load(rdr);
                    FlatXml.SuppressNamespace(this);
                }
            }
        }

        /// <summary>
        /// Walks the whole tree recursively; only the plain xmlns attribute is removed, while
        /// prefixed xmlns:x attributes stay.
        /// </summary>
        private static void SuppressNamespace(XmlNode node) {
            node.Attributes?.RemoveNamedItem(@"xmlns");

            foreach (XmlNode x in node.ChildNodes) {
                SuppressNamespace(x);
            }
        }
    }
}
