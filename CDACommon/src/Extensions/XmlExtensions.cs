/*
 * Small helpers for XML nodes, strings and observable collections used by the document and
 * validation code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace CDACommon.Extensions {
    public static class XmlExtensions {
        /// <summary>
        /// The attribute's value, or null when the node or the attribute is missing.
        /// </summary>
        public static string Attr(this XmlNode node, string name) {
            return node?.Attributes?[name]?.Value;
        }

        /// <summary>
        /// The first child element with this qualified name (prefix:local as written), or null.
        /// </summary>
        public static XmlNode Child(this XmlNode node, string qualifiedName) {
            return node?.ChildNodes.Cast<XmlNode>().FirstOrDefault(x => x.NodeType == XmlNodeType.Element && x.Name == qualifiedName);
        }

        public static bool ContainsI(this string source, string value) {
            return source.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items) {
            foreach (T item in items) {
                collection.Add(item);
            }
        }
    }
}
