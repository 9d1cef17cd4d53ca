/*
 * Static XML helpers for merging one document's top-level content into another, loading XSLT
 * stylesheets from files, and running transforms that return their output as a string. Every
 * transform overload ends in the one that takes an XmlDocument and a compiled transform. The
 * file-path overloads load the document or stylesheet first.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Ixneren.Tools.Xml
{
    public class XmlService
    {
        /// <summary>
        /// Reports a chosen encoding in place of StringWriter's UTF-16, and XML writers over it
        /// name that encoding in any declaration they write. The text itself is still held as a
        /// .NET string.
        /// </summary>
        private class EncodingStringWriter : StringWriter
        {
            private Encoding _enc;
            public EncodingStringWriter(Encoding newEncoding)
            {
                _enc = newEncoding;
            }

            public override Encoding Encoding
            {
                get { return _enc; }
            }
        }

        /// <summary>
        /// Imports a deep copy of each child of joinXml's root and appends it under firstXml's
        /// root. firstXml is changed in place and returned, while joinXml is left as it was.
        /// </summary>
        public static XmlDocument JoinXml(XmlDocument firstXml, XmlDocument joinXml)
        {
            foreach (XmlNode node in joinXml.DocumentElement.ChildNodes)
            {
                JoinXmlNode(firstXml, node);
            }
            return firstXml;
        }

        public static XmlDocument JoinXmlNode(XmlDocument xmlDoc, XmlNode node)
        {
            // ImportNode is needed because a node cannot be appended to a document other than the
            // one that owns it.
            XmlNode cloned = xmlDoc.ImportNode(node, true);
            xmlDoc.DocumentElement.AppendChild(cloned);
            return xmlDoc;
        }

        /// <summary>
        /// Closes both readers once the stylesheet is loaded.
        /// </summary>
        public static XslCompiledTransform GetXslCompiledTransform(string xslFilePath)
        {
            StreamReader sr;
            XmlReader r;
            XslCompiledTransform xslt = GetXslCompiledTransform(xslFilePath, out sr, out r);
            r.Close();
            sr.Close();
            return xslt;
        }

        /// <summary>
        /// The readers are returned open, and the caller must close them; the overload above closes
        /// them. A stylesheet that fails to load closes them before the error goes on.
        /// </summary>
        public static XslCompiledTransform GetXslCompiledTransform(string xslFilePath, out StreamReader sr, out XmlReader r)
        {
            // Debug information is off. The settings allow the document() function and embedded
            // script, and XmlUrlResolver resolves imports and includes.
            XslCompiledTransform xslt = new XslCompiledTransform(false /*enableDebug*/);
            sr = new StreamReader(xslFilePath);
            r = XmlReader.Create(sr);
            XsltSettings settings = new XsltSettings(true/*enableDocumentFunction*/, true/*enableScript*/);
            try
            {
                xslt.Load(r, settings, new XmlUrlResolver());
            }
            catch
            {
                r.Close();
                sr.Close();
                throw;
            }
            return xslt;
        }

        #region Transformacia XML pomocou XSL

        public static string XslTransformDocument(string xmlFilePath, string xslFilePath)
        {
            return XslTransformDocument(xmlFilePath, xslFilePath, null);
        }

        public static string XslTransformDocument(string xmlFilePath, string xslFilePath, XsltArgumentList args)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFilePath);
            return XslTransformDocument(doc, xslFilePath, args);
        }

        public static string XslTransformDocument(string xmlFilePath, XslCompiledTransform xsl)
        {
            return XslTransformDocument(xmlFilePath, xsl, null);
        }

        public static string XslTransformDocument(string xmlFilePath, XslCompiledTransform xsl, XsltArgumentList args)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFilePath);
            return XslTransformDocument(doc, xsl, args);
        }

        public static string XslTransformDocument(XmlDocument doc, string xslFilePath)
        {
            return XslTransformDocument(doc, xslFilePath, null);
        }

        /// <summary>
        /// The readers stay open during the transform and are closed in finally. Each close is
        /// guarded, so one failure does not block the other or hide the transform's result or
        /// exception.
        /// </summary>
        public static string XslTransformDocument(XmlDocument doc, string xslFilePath, XsltArgumentList args)
        {
            StreamReader sr;
            XmlReader r;
            XslCompiledTransform xsl = GetXslCompiledTransform(xslFilePath, out sr, out r);
            try
            {
                return XslTransformDocument(doc, xsl, args);
            }
            finally 
            {
                try{if(r!=null)r.Close();} catch(Exception){}
                try{if(sr!=null) sr.Close();}catch(Exception){}
            }
        }

        public static string XslTransformDocument(XmlDocument doc, XslCompiledTransform xsl)
        {
            return XslTransformDocument(doc, xsl, null);
        }

        /// <summary>
        /// Writes the transform output into an EncodingStringWriter set to UTF-8 and returns the
        /// accumulated text.
        /// </summary>
        public static string XslTransformDocument(XmlDocument doc, XslCompiledTransform xsl, XsltArgumentList args)
        {
            EncodingStringWriter sw = new EncodingStringWriter(Encoding.UTF8);
            xsl.Transform(doc, args, sw);
            return sw.GetStringBuilder().ToString();
        }

        #endregion
    }
}
