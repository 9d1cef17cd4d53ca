/*
 * Serializes objects to XML text or an XmlDocument with XmlSerializer and reads them back from a
 * file or a string. Deserializing from a file also upgrades objects whose type implements
 * IXmlSerializationUpdate, stepping their Version up to RequestVersion. If any step reports a
 * change, the result is saved over the same file through Serialize.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace Ixneren.Tools.Xml.Serialization
{
    public class Serialization
    {
        public static XmlDocument Serialize(object o, Type type)
        {
            return Serialize(o, type, null);
        }

        /// <summary>
        /// Serializes to text first and then parses it back, so the document holds exactly what
        /// SerializeToStr produced.
        /// </summary>
        public static XmlDocument Serialize(object o, Type type, XmlSerializerNamespaces xmlNamespaces)
        {
            string stringXml = SerializeToStr(o, type, xmlNamespaces);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(stringXml);
            return doc;
        }

        public static string SerializeToStr(object o, Type type)
        {
            return SerializeToStr(o, type, null);
        }

        /// <summary>
        /// The xsi and xsd prefixes are added to the supplied namespaces object itself, or to a new
        /// one when null is passed. The text comes from a StringWriter, whose UTF-16 encoding is
        /// what XmlSerializer names in the declaration.
        /// </summary>
        public static string SerializeToStr(object o, Type type, XmlSerializerNamespaces xmlNamespaces)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            StringWriter w = new StringWriter();
            if (xmlNamespaces == null)
                xmlNamespaces = new XmlSerializerNamespaces();
            xmlNamespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            xmlNamespaces.Add("xsd", "http://www.w3.org/2001/XMLSchema");
            if (xmlNamespaces != null)
                serializer.Serialize(w, o, xmlNamespaces);
            return w.GetStringBuilder().ToString();
        }

        public static object Deserialize(string path, Type type)
        {
            FileInfo file = new FileInfo(path);
            // A missing file yields null rather than an exception.
            if (!file.Exists) return null;
            object deserialized;
            XmlSerializer deserializer = new XmlSerializer(type);
            deserializer.UnreferencedObject += new UnreferencedObjectEventHandler(deserializer_UnreferencedObject);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            // The file is opened once the serializer exists, so a type that cannot be serialized
            // leaves it closed.
            StreamReader reader = new StreamReader(path);
            XmlReader r = XmlReader.Create(reader, settings);
            // The finally closes both readers even when deserialization throws.
            try
            {
                deserialized = deserializer.Deserialize(r);
            }
            finally
            {
                r.Close();
                reader.Close();
            }
            // The interface is found by name, and the object is then cast to it for every step.
            if (type.GetInterface("IXmlSerializationUpdate") != null)
            {
                SerializationUpdateStatus retMainVal = SerializationUpdateStatus.NoChanges;
                // Example: Version 1.0 with RequestVersion 1.2 asks GetNewVersion(1.0) for the
                // next step, say 1.1, applies Update(1.1), stores 1.1, and repeats until the two
                // are equal. Both strings must parse as System.Version. A stored version above the
                // request, no next version, or a step past the request throws
                // SerializationUpdateException.
                while (true)
                {
                    if (new Version(((IXmlSerializationUpdate)deserialized).Version) > new Version(((IXmlSerializationUpdate)deserialized).RequestVersion))
                        throw new SerializationUpdateException(SerializationUpdateError.NewestVersion);
                    if (new Version(((IXmlSerializationUpdate)deserialized).Version) == new Version(((IXmlSerializationUpdate)deserialized).RequestVersion))
                    {
                        break;
                    }
                    Version newVersion = ((IXmlSerializationUpdate)deserialized).GetNewVersion(new Version(((IXmlSerializationUpdate)deserialized).Version));
                    if (newVersion == null)
                        throw new SerializationUpdateException(SerializationUpdateError.UnupdateVersion);
                    if (newVersion > new Version(((IXmlSerializationUpdate)deserialized).RequestVersion))
                        throw new SerializationUpdateException(SerializationUpdateError.NewestVersion);
                    SerializationUpdateStatus retVal = ((IXmlSerializationUpdate)deserialized).Update(newVersion);
                    if (retVal == SerializationUpdateStatus.Updated)
                    {
                        retMainVal = SerializationUpdateStatus.Updated;
                    }
                    ((IXmlSerializationUpdate)deserialized).Version = newVersion.ToString();
                }
                // Only an Updated status from some step rewrites the file. Steps that report no
                // change leave the file untouched, even though the Version in memory has moved.
                if (retMainVal == SerializationUpdateStatus.Updated)
                {
                    Serialize(deserialized, type).Save(path);
                }
            }
            return deserialized;
        }

        /// <summary>
        /// Attached in Deserialize; it takes no action for unreferenced objects.
        /// </summary>
        static void deserializer_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
        }

        /// <summary>
        /// Has no defaults or handling: a null or invalid string, or a failed deserialization,
        /// throws to the caller.
        /// </summary>
        public static object DeserializeFromString(string xml, Type type)
        {
            XmlSerializer deserializer = new XmlSerializer(type);
            XmlReader r = XmlReader.Create(new StringReader(xml));
            return deserializer.Deserialize(r);
        }

        public static object DeserializeFromString(string xml, Type type, bool throwEx, object defaultValue)
        {
            Exception ex = null;
            return DeserializeFromString(xml, type, throwEx, defaultValue, ref ex);
        }

        /// <summary>
        /// Null or empty xml and a null result both give defaultValue. Any exception is stored in
        /// ex, which is cleared at entry, and is then rethrown if throwEx is true or replaced by
        /// defaultValue otherwise.
        /// </summary>
        public static object DeserializeFromString(string xml, Type type, bool throwEx, object defaultValue, ref Exception ex)
        {
            try
            {
                ex = null;
                if (string.IsNullOrEmpty(xml)) return defaultValue;
                XmlSerializer deserializer = new XmlSerializer(type);
                XmlReader r = XmlReader.Create(new StringReader(xml));
                object res = deserializer.Deserialize(r);
                if (res == null) res = defaultValue;
                return res;
            }
            catch (Exception e)
            {
                ex = e;
                if (throwEx) throw e;
                return defaultValue;
            }
        }
    }
}
