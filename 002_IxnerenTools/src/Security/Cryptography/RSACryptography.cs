/*
 * Wraps RSACryptoServiceProvider for asymmetric text encryption with keys passed as the provider's
 * XML key strings: GeneratePrivateKey creates a key pair with its private parameters,
 * GeneratePublicKey reduces it to the public part, EncryptBytes accepts either, and DecryptBytes
 * needs the private one. Encrypt and Decrypt encode text with DefaultCodePage and carry the
 * ciphertext as Base64 or as a code-page string, per DataInOutBase64, delegating to the byte
 * methods. The Base64 text helpers are also reused by the AES class. Errors are traced and
 * rethrown through ThrowEx.
 */
using static Ixneren.Tools.TraceS;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;

namespace Ixneren.Tools.Security.Cryptography{
	/// <summary>
	/// Podpora RSA kriptovania (Asymetrické šifrovanie)
	/// 
	/// Postup: Vygeneruje sa kľúč (Metóda: GeneratePrivateKey) ten sa skopíruje a uloží na povodnom mieste v danej konfigurácii.
	/// Následne sa z daného kľúča vygeneruje verejný kľúč z Metódy GeneratePublicKey.
	/// Tento kľúča sa vloží alebo vygeneruje u odosielajúceho.
	/// 
	/// Metódy a vlastnosti je možné používať v protokole COM.
	/// </summary>
	public class RSACryptography : BaseEmbedded
	{
		/// <summary>
		/// Vygeneruje private key
		/// </summary>
		public string GeneratePrivateKey()
		{
			// A new provider creates a fresh random key pair; ToXmlString(true) exports it
			// together with the private parameters.
			var rsa = new RSACryptoServiceProvider();
			return rsa.ToXmlString(true);

		}

		/// <summary>
		/// Zo vstupneho kluca vrati verejny kluc
		/// </summary>
		public string GeneratePublicKey(string privateKey)
		{
			var rsa = new RSACryptoServiceProvider();
			rsa.FromXmlString(privateKey);
			// false exports only the modulus and exponent, which is all a sender needs for
			// EncryptBytes.
			return rsa.ToXmlString(false);
		}

		/// <summary>
		/// Zaisfruje string pomocou public key, ale moze aj pomocou private key
		/// </summary>
		public string Encrypt(string data, string privateOrPublicXmlKey)
		{
			try {
				if (String.IsNullOrEmpty(data))
					return null;

				// A failure inside EncryptBytes is traced there and, since ThrowEx rethrows it,
				// traced again by this method's catch.
				byte[] encryptData = EncryptBytes(System.Text.Encoding.GetEncoding(DefaultCodePage).GetBytes(data), privateOrPublicXmlKey);
				if(DataInOutBase64)
					return Convert.ToBase64String(encryptData);
				return System.Text.Encoding.GetEncoding(DefaultCodePage).GetString(encryptData);
			}
			catch (Exception ex) {
				ThrowEx(ex);
				return null;
			}
		}

		/// <summary>
		/// Zaisfruje string pomocou public key, ale moze aj pomocou private key
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)]
		public byte[] EncryptBytes(byte[] data, string privateOrPublicXmlKey)
		{
			try {
				CspParameters CspParams = new CspParameters();
				CspParams.KeyContainerName = CSPKeyContainerName;
				// With UserCSPContainer the provider is bound to the named key container before
				// the XML key is imported; otherwise a temporary provider is used, and either one
				// is disposed when the block ends.
				using (RSACryptoServiceProvider rsa = UserCSPContainer ? new RSACryptoServiceProvider(CspParams) : new RSACryptoServiceProvider()) {
					rsa.FromXmlString(privateOrPublicXmlKey);
					// false selects PKCS#1 v1.5 padding, which limits input to the modulus size
					// minus 11 bytes: a 2048-bit key accepts at most 245 bytes and returns 256
					// bytes, which is 344 Base64 characters.
					return rsa.Encrypt(data, false);
				}
			}
			catch (Exception ex) {
				ThrowEx(ex);
				// ThrowEx always throws, so this return is never reached and only satisfies the
				// compiler.
				return null;
			}
		}

		/// <summary>
		/// Rozsifruje string pomocou private key
		/// </summary>
		public string Decrypt(string data, string privateXmlKey)
		{
			try {
				// Empty input yields null here, while the AES Decrypt returns an empty string.
				if (String.IsNullOrEmpty(data))
					return null;
				byte[] b = new byte[0];
				if(DataInOutBase64)
					b = Convert.FromBase64String(data);
				else
					b = System.Text.Encoding.GetEncoding(DefaultCodePage).GetBytes(data);
				return System.Text.Encoding.GetEncoding(DefaultCodePage).GetString(DecryptBytes(b, privateXmlKey));
			}
			catch (Exception ex) {
				ThrowEx(ex);
				return null;
			}
		}

		/// <summary>
		/// Rozsifruje string pomocou private key
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)]
		public byte[] DecryptBytes(byte[] data, string privateXmlKey)
		{
			try {
				CspParameters CspParams = new CspParameters();
				CspParams.KeyContainerName = CSPKeyContainerName;
				using (RSACryptoServiceProvider rsa = UserCSPContainer ? new RSACryptoServiceProvider(CspParams) : new RSACryptoServiceProvider()) {
					rsa.FromXmlString(privateXmlKey);
					// Decryption needs the private parameters in the XML key, and the padding
					// choice must match the one used in EncryptBytes.
					return rsa.Decrypt(data, false);
				}
			}
			catch (Exception ex) {
				ThrowEx(ex);
				return null;
			}
		}

		/// <summary>
		/// Vrati Base64String
		/// </summary>
		public string StringToBase64(string data) {
			return StringToBase64(data, DefaultCodePage);
		}

		/// <summary>
		/// Vrati Base64String
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)]
		public string StringToBase64(string data, int codePage) {
			try {
				// A code page below 1 falls back to DefaultCodePage; with an ASCII-compatible code
				// page "abc" gives "YWJj".
				if(codePage < 1)
					codePage = DefaultCodePage;
				if(String.IsNullOrEmpty(data))
					return null;
				return Convert.ToBase64String(System.Text.Encoding.GetEncoding(codePage).GetBytes(data));
			}
			catch (Exception ex) {
				ThrowEx(ex);
				return null;
			}
		}

		/// <summary>
		/// Vrati Base64 string do pôvodneho string pomocou 
		/// </summary>
		public string StringFromBase64(string base64Data)
		{
			return StringFromBase64(base64Data, DefaultCodePage);
		}

		/// <summary>
		/// Vrati Base64 string do pôvodneho string pomocou 
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)]
		public string StringFromBase64(string base64Data, int codePage)
		{
			try {
				if(codePage < 1)
					codePage = DefaultCodePage;
				if(String.IsNullOrEmpty(base64Data))
					return null;
				return System.Text.Encoding.GetEncoding(codePage).GetString(Convert.FromBase64String(base64Data));
			}
			catch (Exception ex) {
				ThrowEx(ex);
				return null;
			}
		}

		#region Properties

		/// <summary>
		/// Container name used only when UserCSPContainer is true; nothing in the class changes it.
		/// </summary>
		private string CSPKeyContainerName = "RSACryptoContainer";
		private int defaultCodePage = 1250;
		private bool dataInOutBase64 = true;
		private bool useCSPContainer = false;

		public int DefaultCodePage {
			get { return defaultCodePage; }
			set { defaultCodePage = value; }
		}

		/// <summary>
		/// Data in ou base64 sú naformátované na base64 alebo s as strina s kódovaním <see cref="DefaultCodePage"/>
		/// </summary>
		public bool DataInOutBase64 {
			get { return dataInOutBase64; }
			set { dataInOutBase64 = value; }
		}

		public bool UserCSPContainer {
			get { return useCSPContainer; }
			set { useCSPContainer = value; }
		}
		#endregion
	}
}
