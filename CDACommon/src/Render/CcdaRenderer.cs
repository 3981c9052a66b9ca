/*
 * Renders C-CDA and CCD documents to HTML with the embedded plain CDA stylesheet.
 */
using CDACommon.Filing.Utilities;
using System.IO;

namespace CDACommon.Render {
    public class CcdaRenderer : XmlRendererBase {
        protected override Stream OpenStylesheet() {
            return typeof(CcdaRenderer).Assembly.GetManifestResourceStream("CDACommon.Render.Cda.xsl");
        }
    }
}
