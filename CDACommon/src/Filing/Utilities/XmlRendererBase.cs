/*
 * Base of the XSLT renderers. Before the stylesheet runs, the document's body sections are
 * narrowed: with preferences, the visible ones in OrderIndex order (sections without a preference
 * keep their place after them); with a list, only the sections whose title is named. The HTML goes
 * to the output path, or to a temp file that CleanUpTempDocuments deletes later.
 */
using CDACommon.Extensions;
using CDACommon.Render;
using CDACommon.Service.SectionPreference;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace CDACommon.Filing.Utilities {
    public abstract class XmlRendererBase : IRenderDocument<string> {
        private static readonly List<string> _tempDocuments = new List<string>();

        protected abstract Stream OpenStylesheet();

        public RenderResult Render(string rawDocument, UserSectionPreferences preferences) {
            return Render(rawDocument, null, preferences);
        }

        public RenderResult Render(string rawDocument, IEnumerable<string> sections = null) {
            return Render(rawDocument, null, sections);
        }

        public RenderResult Render(string rawDocument, string outputPath, UserSectionPreferences preferences) {
            return Render(rawDocument, outputPath, components => components
                .Select(c => new { Component = c, Pref = preferences?.Sections.FirstOrDefault(p => p.SectionID == SectionDefinition.GetSectionID(c.Child("section"))) })
                .Where(x => x.Pref == null || x.Pref.IsVisible)
                .OrderBy(x => x.Pref?.OrderIndex ?? int.MaxValue)
                .Select(x => x.Component));
        }

        public RenderResult Render(string rawDocument, string outputPath, IEnumerable<string> sections = null) {
            return Render(rawDocument, outputPath, components => sections == null
                ? components
                : components.Where(c => sections.Contains(c.Child("section").Child("title")?.InnerText.Trim())));
        }

        private RenderResult Render(string rawDocument, string outputPath, Func<List<XmlNode>, IEnumerable<XmlNode>> chooseSections) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(rawDocument);

            XmlNode body = doc.DocumentElement.Child("component").Child("structuredBody");
            if (body != null) {
                List<XmlNode> components = body.ChildNodes.Cast<XmlNode>().Where(x => x.LocalName == "component" && x.Child("section") != null).ToList();
                List<XmlNode> chosen = chooseSections(components).ToList();
                foreach (XmlNode component in components) {
                    body.RemoveChild(component);
                }
                foreach (XmlNode component in chosen) {
                    body.AppendChild(component);
                }
            }

            if (outputPath == null) {
                outputPath = Path.Combine(Path.GetTempPath(), "cda_" + Guid.NewGuid().ToString("N") + ".html");
                lock (_tempDocuments) {
                    _tempDocuments.Add(outputPath);
                }
            }

            using (Stream input = new MemoryStream(Encoding.UTF8.GetBytes(doc.OuterXml)))
            using (Stream stylesheet = OpenStylesheet())
            using (Stream html = XSLTransform.Transform(input, stylesheet, null))
            using (FileStream file = File.Create(outputPath)) {
                html.CopyTo(file);
            }

            return new RenderResult(outputPath);
        }

        /// <summary>
        /// Deletes the temp files written for renders that were given no output path.
        /// </summary>
        public static void CleanUpTempDocuments() {
            lock (_tempDocuments) {
                foreach (string path in _tempDocuments) {
                    if (File.Exists(path)) {
                        File.Delete(path);
                    }
                }
                _tempDocuments.Clear();
            }
        }
    }
}
