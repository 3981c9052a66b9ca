/*
 * Wraps XmlSerializer for string round-trips of model objects and checks whether XML text is well
 * formed. Serialize writes through Utf8StringWriter so the XML declaration names UTF-8.
 */
namespace DaltaRix
{
    using System;
    using System.Xml.Serialization;
    using DaltaRix.Models;
    using FENLEVEL.VC.Common;
    using System.IO;
    using System.Xml;
    /// <summary>
    /// Signature: Not in System, Class
    /// 
    /// Serialization Helper
    /// 
    /// Routines:
    /// 
    /// public T Deserialize<T>(string input) where T : class
    /// public string Serialize<T>(T ObjectToSerialize)
    /// public bool XmlIsValid(string xml, out Exception err, bool silent)
    /// </summary>
    public class XMLSerializer
    {
        public T Deserialize<T>(string input) where T : class
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;

            // Comments in the input are skipped, and any other content must match the XML mapping
            // of T or Deserialize throws InvalidOperationException.
            XmlReader reader = XmlReader.Create(new StringReader(input), settings);

            return (T)ser.Deserialize(reader);
        }

        public string Serialize<T>(T ObjectToSerialize)
        {
            // The runtime type is used rather than T, so a derived object passed as its base type
            // keeps its own members. A null argument throws here.
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(ObjectToSerialize.GetType());

            using (Utf8StringWriter textWriter = new Utf8StringWriter())
            {
                xmlSerializer.Serialize(textWriter, ObjectToSerialize);
                return textWriter.ToString();
            }
        }


        // Special Conversion to remove the
        // utf-16 issue with serializer settings.
        public class Utf8StringWriter : StringWriter
        {
            /// <summary>
            /// StringWriter reports UTF-16 by default, and XmlSerializer copies that into the
            /// declaration; returning UTF8 makes the declaration say utf-8.
            /// </summary>
            public override System.Text.Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }

        /// <summary>
        /// See if XML is valid
        /// </summary>
        /// <param name="xml">xml to test</param>
        /// <param name="err">return error context</param>
        /// <param name="silent">show the mesage boxes</param>
        /// <returns>valid</returns>
        public bool XmlIsValid(string xml, out Exception err, bool silent)
        {
            err = null;
            try
            {
                var doc = new XmlDocument();
                // With no resolver, loading fetches no external DTDs or entities, and only
                // well-formedness is checked, not any schema.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
            }
            catch( Exception e )
            {
                if( !silent )
                    Utility.ShowError(e.Message, "XML Validator");
                err = e;
                return false;
            }
            return true;
        }

    }

}
