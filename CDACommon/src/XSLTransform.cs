/*
 * Runs an XSLT 1.0 stylesheet over a document with .NET's XslCompiledTransform. Includes, imports
 * and document() resolve against baseUri; the result comes back as a stream at position 0.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace CDACommon {
    public static class XSLTransform {
        public static Stream Transform(Stream input, Stream stylesheet, Uri baseUri) {
            XmlUrlResolver resolver = new XmlUrlResolver();
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = resolver };
            string baseUriText = baseUri?.AbsoluteUri;

            XslCompiledTransform xslt = new XslCompiledTransform();
            using (XmlReader sheet = XmlReader.Create(stylesheet, settings, baseUriText)) {
                xslt.Load(sheet, new XsltSettings(true, false), resolver);
            }

            MemoryStream output = new MemoryStream();
            using (XmlReader source = XmlReader.Create(input, settings, baseUriText))
            using (XmlWriter writer = XmlWriter.Create(output, xslt.OutputSettings)) {
                xslt.Transform(source, null, writer, resolver);
            }

            output.Position = 0;
            return output;
        }
    }
}
