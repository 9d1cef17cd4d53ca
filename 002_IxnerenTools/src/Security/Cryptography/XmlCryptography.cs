/*
 * Signs XML documents with an enveloped XML-DSig signature and verifies such signatures, using RSA
 * keys given as XML key strings. The overloads form a chain: a file name or XML text is loaded
 * into an XmlDocument with whitespace preserved, a container name and XML key become an
 * RSACryptoServiceProvider, and the core SignXml and VerifyXml methods then work on the document
 * and key. Signing changes the passed document in place by appending a Signature element, so the
 * file overload saves the result to a separate output file. The static UserCSPContainer switch is
 * shared by every caller in the process.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Ixneren.Tools.Security.Cryptography {
	/// <summary>
	/// Nástroje pre kontrolu a signovanie Xml 
	/// </summary>
	public class XmlCryptography {
		/// <summary>
		/// Default key container name passed on by the overloads that take no container argument;
		/// it only takes effect when UserCSPContainer is true.
		/// </summary>
		const string CSPKeyContainerName = "ToolsContainer";

		#region Properties
		/// <summary>
		/// Static, so switching it affects signing and verifying everywhere in the process, not
		/// just for one caller.
		/// </summary>
		static bool useCSPContainer = false;

		public static bool UserCSPContainer {
			get { return useCSPContainer; }
			set { useCSPContainer = value; }
		}
		#endregion

		#region SignXML

		/// <summary>
		/// Signuje Xml pomocou privatneho key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="fileName">Vstupný XML súbor</param>
		/// <param name="signedFileName">Výstupný podpísaný XML súbor</param>
		/// <param name="privateXmlKey">Privatný kľúč</param>
		public static void SignXml(string fileName, string signedFileName, string privateXmlKey)
		{
			SignXml(fileName, signedFileName, CSPKeyContainerName, privateXmlKey);
		}

		/// <summary>
		/// Signuje Xml pomocou privatneho key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="fileName">Vstupný XML súbor</param>
		/// <param name="signedFileName">Výstupný podpísaný XML súbor</param>
		/// <param name="privateXmlKey">Privatný kľúč</param>
		/// <param name="cspContainerKeyName">Názov CSP kontajneru</param>
		public static void SignXml(string fileName, string signedFileName, string cspContainerKeyName, string privateXmlKey)
		{
			try {
				// Create a new XML document.
				XmlDocument doc = new XmlDocument();

				// Load the passed XML file using it's name.
				doc.PreserveWhitespace = true;
				// PreserveWhitespace keeps whitespace text nodes, which are part of the signed
				// content; dropping them would change the digest and make later verification fail.
				doc.Load(fileName);

				// Sign the XML document.
				SignXml(doc, cspContainerKeyName, privateXmlKey);

				// Save the document.
				doc.Save(signedFileName);
			}
			catch (Exception) {
				throw;
			}
		}

		/// <summary>
		/// Signuje Xml pomocou privatneho key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="xml">Vstupný XML text</param>
		/// <param name="privateXmlKey">Privatný kľúč</param>
		public string SignXml(string xml, string privateXmlKey)
		{
			// Unlike the other overloads this one is an instance method, so it needs an
			// XmlCryptography object; it signs with the default container name.
			try {
				// Create a new XML document.
				XmlDocument doc = new XmlDocument();

				// Load the passed XML text.
				doc.PreserveWhitespace = true;
				doc.LoadXml(xml);

				// Sign the XML document.
				SignXml(doc, privateXmlKey);

				// InnerXml serializes the whole document, now including the appended Signature
				// element.
				return doc.InnerXml;
			}
			catch (Exception) {
				throw;
			}
		}

		/// <summary>
		/// Signuje Xml pomocou privatneho key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="doc">Vstupný XML dokument</param>
		/// <param name="privateXmlKey">Privatný kľúč</param>
		public static void SignXml(XmlDocument doc, string privateXmlKey)
		{
			SignXml(doc, CSPKeyContainerName, privateXmlKey);
		}

		/// <summary>
		/// Signuje Xml pomocou privatneho key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="doc">Vstupný XML dokument</param>
		/// <param name="privateXmlKey">Privatný kľúč</param>
		/// <param name="cspContainerKeyName">Názov CSP kontajneru</param>
		public static void SignXml(XmlDocument doc, string cspContainerKeyName, string privateXmlKey)
		{
			//Vytvorenie noveho RSA key
			CspParameters CspParams = new CspParameters();
			CspParams.KeyContainerName = cspContainerKeyName;
			// With UserCSPContainer the provider is bound to the named container before the key is
			// imported; otherwise a temporary provider is used. It is disposed once SignXml(doc,
			// rsa) returns, so the key object is not usable after this call.
			using (RSACryptoServiceProvider rsa = UserCSPContainer ? new RSACryptoServiceProvider(CspParams) : new RSACryptoServiceProvider()) {
				//Vlozi vstupny key
				rsa.FromXmlString(privateXmlKey);

				SignXml(doc, rsa);
			}
		}

		/// <summary>
		/// Signuje Xml pomocou privatneho key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="doc">Vstupný XML dokument</param>
		/// <param name="key">Objekt RSA kľúča</param>
		public static void SignXml(XmlDocument doc, RSA key)
		{
			try {
				// Check arguments.
				if (doc == null)
					throw new ArgumentException("doc");
				if (key == null)
					throw new ArgumentException("key");

				// Create a SignedXml object.
				SignedXml signedXml = new SignedXml(doc);

				// Add the key to the SignedXml document.
				signedXml.SigningKey = key;

				// Create a reference to be signed.
				Reference reference = new Reference();
				// An empty Uri references the whole document, so the signature covers the document
				// element and everything inside it.
				reference.Uri = "";

				// Add an enveloped transformation to the reference.
				XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
				// The enveloped transform removes the Signature element itself before digesting,
				// so appending that element as the last child of the document element, as done
				// below, does not change the digest.
				reference.AddTransform(env);

				// Add the reference to the SignedXml object.
				signedXml.AddReference(reference);

				// Compute the signature.
				signedXml.ComputeSignature();

				// Get the XML representation of the signature and save
				// it to an XmlElement object.
				XmlElement xmlDigitalSignature = signedXml.GetXml();

				// Append the element to the XML document.
				doc.DocumentElement.AppendChild(doc.ImportNode(xmlDigitalSignature, true));
			}
			finally {
			}
		}
		#endregion

		/// <summary>
		/// Overí správnosť XML podľa public or private key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		public static bool VerifyXmlFile(string file, string publicOrPrivateKeyXml, bool throwEx)
		{
			return VerifyXml(file, CSPKeyContainerName, publicOrPrivateKeyXml, throwEx);
		}

		/// <summary>
		/// Overí správnosť XML podľa public or private key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		public static bool VerifyXml(string file, string cspContainerKeyName, string publicOrPrivateKeyXml, bool throwEx) {
			try {
				XmlDocument doc = new XmlDocument();

				// Load the passed XML file using it's name.
				doc.PreserveWhitespace = true;
				// Whitespace is preserved for the same reason as when signing: the digest covers
				// it.
				doc.Load(file);

				// Verify the signature of the signed XML.
				bool retVal = VerifyXml(doc, cspContainerKeyName, publicOrPrivateKeyXml, throwEx);
				return retVal;
			}
			catch (Exception) {
				throw;
			}
		}


		/// <summary>
		/// Overí správnosť XML podľa public or private key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="xml">Vstup je reťazec so Xml alebo cesta k XML súboru</param>
		public static bool VerifyXml(string xml, string publicOrPrivateKeyXml, bool throwEx) {
			try {
				// Input without the substring "version=" is first tried as a file path; an
				// existing file such as signed.xml is verified as a file, while text beginning
				// with an XML declaration skips this check. Any exception from the path test is
				// ignored, and the input is then parsed as XML text, as is a path that does not
				// exist.
				if(!String.IsNullOrEmpty(xml) && xml.IndexOf("version=") < 0) {
					FileInfo fi = new FileInfo(xml);
					if(fi.Exists)
						return VerifyXmlFile(xml, publicOrPrivateKeyXml, throwEx);
				}
			}
			catch (Exception) {
			}

			try {
				// Create a new XML document.
				XmlDocument doc = new XmlDocument();

				// Load the passed XML text.
				doc.PreserveWhitespace = true;
				// Reached for XML text and for any path that was not found; input that is neither
				// fails here with an XmlException.
				doc.LoadXml(xml);

				// Verify the signature of the signed XML.
				bool retVal = VerifyXml(doc, publicOrPrivateKeyXml, throwEx);
				return retVal;
			}
			catch (Exception) {
				throw;
			}
		}

		/// <summary>
		/// Overí správnosť XML podľa public or private key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		public static bool VerifyXml(XmlDocument doc, string publicOrPrivateKeyXml, bool throwEx)
		{
			return VerifyXml(doc, CSPKeyContainerName, publicOrPrivateKeyXml, throwEx);
		}

		/// <summary>
		/// Overí správnosť XML podľa public or private key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		/// <param name="cspContainerKeyName">Názov CSP kontajneru</param>
		public static bool VerifyXml(XmlDocument doc, string cspContainerKeyName, string publicOrPrivateKeyXml, bool throwEx)
		{
			//Vytvorenie noveho RSA key
			CspParameters CspParams = new CspParameters();
			CspParams.KeyContainerName = cspContainerKeyName;
			// The key XML may be public or private, because verification uses only its public
			// part; the provider is disposed once the core VerifyXml returns.
			using (RSACryptoServiceProvider rsa = UserCSPContainer ? new RSACryptoServiceProvider(CspParams) : new RSACryptoServiceProvider()) {
				//Vlozi vstupny key
				rsa.FromXmlString(publicOrPrivateKeyXml);

				return VerifyXml(doc, rsa, throwEx);
			}
		}

		/// <summary>
		/// Overí správnosť XML podľa public or private key (Základná metodá pomocou RSA)
		/// ! POZOR ! Je nutne aby v XML ostali medzery takže XmlDocument.PreserveWhitespace = true;
		/// </summary>
		public static bool VerifyXml(XmlDocument doc, RSA key, bool throwEx)
		{
			// throwEx only governs the two Signature-count checks; null arguments, a malformed
			// signature element or an unusable key still throw regardless.
			try {
				// Check arguments.
				if (doc == null)
					throw new ArgumentException("doc");
				if (key == null)
					throw new ArgumentException("key");

				// Create a new SignedXml object and pass it
				// the XML document class.
				SignedXml signedXml = new SignedXml(doc);

				// Find the "Signature" node and create a new
				// XmlNodeList object.
				XmlNodeList nodeList = doc.GetElementsByTagName("Signature");
				// Exactly one element named Signature must exist anywhere in the document; none or
				// several make the result false, or raise a CryptographicException when throwEx is
				// true.
				if (nodeList.Count <= 0) {
					if(throwEx)
						throw new CryptographicException("Xml nie je možné overiť - chýba tag pre overenie.");
					return false;
				}
				// CheckSignature below then validates the reference digest and the signature value
				// against key, and returns false on a mismatch.
				if (nodeList.Count >= 2) {
					if(throwEx)
						throw new CryptographicException("Xml nie je možné overiť - v dokumente je viac tagov pre overenie.");
					return false;
				}

				// Load the signature node.
				signedXml.LoadXml((XmlElement)(nodeList[0]));

				// Check the signature and return the result.
				return signedXml.CheckSignature(key);
			}
			finally {
			}
		}
	}
}
