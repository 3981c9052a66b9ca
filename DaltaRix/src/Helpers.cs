/*
 * Small helpers the COM class and its windows share: the patient's age text, indenting XML,
 * splitting text into lines for an RPC's list parameter, and reading the embedded stylesheets.
 */
namespace DaltaRix
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using FENLEVEL.VC.Common;

    public static class Helpers
    {
        /// <summary>
        /// Age at the session's host time, as DateFunctions words it ("42 years").
        /// </summary>
        public static string FormatAge(DateTime dob)
        {
            return DateFunctions.FormatAge(dob);
        }

        /// <summary>
        /// The same XML indented, one element a line, its declaration kept.
        /// </summary>
        public static string FormatXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            using (StringWriter text = new XMLSerializer.Utf8StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(text) { Formatting = Formatting.Indented })
                {
                    doc.Save(writer);
                }
                return text.ToString();
            }
        }

        public static string[] SplitStringToArray(string text)
        {
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        public static Stream StringToStream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Text of a manifest resource of this assembly (see Constants.Files).
        /// </summary>
        public static string GetEmbeddedFileContent(string resourceName)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
