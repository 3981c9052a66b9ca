/*
 * Picks the renderer for a document class and version.
 */
using CDACommon.Document;
using System;

namespace CDACommon.Render {
    public static class RendererFactory {
        /// <summary>
        /// Only CCDA and CCD have a renderer, and both get the same one whatever the version, e.g.
        /// ("CCD", "1.0") and ("CCDA", "2.1"). Any other class, null included, throws
        /// NotSupportedException, with the version appearing only in its message.
        /// </summary>
        public static IRenderDocument<string> GetRenderer(string docClass, string version) {
            switch (docClass) {
                case "CCDA":
                case "CCD":
                    return new CcdaRenderer();
                default:
                    throw new NotSupportedException("No renderer for document class '" + docClass + "' version '" + version + "'");
            }
        }

        public static IRenderDocument<string> GetRenderer(ICdaDocument document) {
            return GetRenderer(document.Class, document.DocumentVersion);
        }
    }
}
