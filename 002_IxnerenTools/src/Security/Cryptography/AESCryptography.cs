/*
 * Encrypts and decrypts text with the Rijndael (AES) symmetric cipher, using a Base64 key and IV
 * that callers produce once with GenerateKey and GenerateInitializeVector and then pass to every
 * Encrypt and Decrypt call. Each call builds a fresh cipher through CreateCrypto from the instance
 * settings, so both sides must share KeySize, Mode, Padding, DefaultCodePage and DataInOutBase64
 * for the round trip to work. Text becomes bytes through the DefaultCodePage encoding, and the
 * ciphertext is returned as Base64 or as a code-page string; errors are traced and rethrown
 * through ThrowEx.
 */
using static Ixneren.Tools.TraceS;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Ixneren.Tools.Security.Cryptography
{
	/// <summary>
	/// Podpora AES kriptovania (Symetrické šifrovanie)
	/// 
	/// Postup: Pri prvom použití sa vygeneruje Key a initialize vector, ktoré sa uložia napevno do konfigurácie a používajú pri každom šifrovaní.
	/// Preto nie je nutne aby sa tento kľúč niekam posielal.
	/// </summary>
	public class AESCryptography : BaseEmbedded
	{
		#region Properties

		/// <summary>
		/// Code page number handed to Encoding.GetEncoding for the plaintext and, when
		/// DataInOutBase64 is false, for the ciphertext as well.
		/// </summary>
		private int defaultCodePage = 1250;
		private bool dataInOutBase64 = true;
		/// <summary>
		/// Applied in CreateCrypto; for GenerateKey it fixes the key length, e.g. 256 bits gives 32
		/// bytes, 44 Base64 characters, while in Encrypt and Decrypt the assigned Key bytes set the
		/// actual size.
		/// </summary>
		private int keySize = 256;
		private CipherMode mode = CipherMode.CBC;
		private PaddingMode padding = PaddingMode.PKCS7;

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

		public int KeySize {
			get { return keySize; }
			set { keySize = value; }
		}

		public CipherMode Mode {
			get { return mode; }
			set { mode = value; }
		}

		public PaddingMode Padding {
			get { return padding; }
			set { padding = value; }
		}
		#endregion

		/// <summary>
		/// Every operation gets its own cipher object here, so changes to KeySize, Mode or Padding
		/// apply from the next call on.
		/// </summary>
		Rijndael CreateCrypto()
		{
			Rijndael rijndael = Rijndael.Create();
			rijndael.KeySize = KeySize;
			rijndael.Mode = Mode;
			rijndael.Padding = Padding;
			return rijndael;
		}

		/// <summary>
		/// Vygeneruje Key v base64, ako ho čítajú Encrypt a Decrypt
		/// </summary>
		public string GenerateKey()
		{
			Rijndael rijndael = CreateCrypto();
			rijndael.GenerateKey();
			return Convert.ToBase64String(rijndael.Key);
		}

		/// <summary>
		/// Vygeneruje IV v base64, ako ho čítajú Encrypt a Decrypt
		/// </summary>
		public string GenerateInitializeVector()
		{
			Rijndael rijndael = CreateCrypto();
			// With Rijndael's default 128-bit block the IV is 16 bytes, 24 Base64 characters, and
			// Encrypt and Decrypt expect that length back.
			rijndael.GenerateIV();
			return Convert.ToBase64String(rijndael.IV);
		}

		/// <summary>
		/// Zaisfruje string pomocou key and initializeVector
		/// </summary>
		/// <param name="initializeVectorBase64">Ak je 'null' alebo prázdne, použije sa nulový vektor</param>
		public string Encrypt(string data, string keyBase64, string initializeVectorBase64)
		{
			try {
				// Null or empty input returns null before the key is read, so a bad key goes
				// unnoticed for empty data.
				if (String.IsNullOrEmpty(data))
					return null;
				
				Rijndael rijndael = CreateCrypto();
				rijndael.Key = Convert.FromBase64String(keyBase64);
				// The fallback IV takes its length from the cipher's current IV, so it always
				// matches the block size.
				if(!String.IsNullOrEmpty(initializeVectorBase64))
					rijndael.IV = Convert.FromBase64String(initializeVectorBase64);
				else
					rijndael.IV = new byte[rijndael.IV.Length];

				ICryptoTransform transform = rijndael.CreateEncryptor();
				MemoryStream mstream = new MemoryStream();
				CryptoStream cstream = new CryptoStream(mstream, transform, CryptoStreamMode.Write);
				byte[] inputData = System.Text.Encoding.GetEncoding(DefaultCodePage).GetBytes(data);
				cstream.Write(inputData, 0, inputData.Length);

				// FlushFinalBlock pads and writes the last block; without it ToArray would miss
				// that block. With PKCS7 and 16-byte blocks, 5 input bytes give 16 output bytes
				// (24 Base64 characters) and 16 input bytes give 32, because a full padding block
				// is added.
				cstream.FlushFinalBlock();
				byte[] outputData = mstream.ToArray();

				string encryptedData = "";
				if(DataInOutBase64)
					encryptedData = Convert.ToBase64String(outputData);
				else
					encryptedData = System.Text.Encoding.GetEncoding(DefaultCodePage).GetString(outputData);

				mstream.Close();
				cstream.Close();

				return encryptedData;

			}
			catch (Exception ex) {
				ThrowEx(ex);
				return null;
			}
		}
		/// <summary>
		/// Rozsifruje string pomocou key and initializeVector
		/// </summary>
		/// <param name="initializeVectorBase64">Ak je 'null' alebo prázdne, použije sa nulový vektor</param>
		public string Decrypt(string data, string keyBase64, string initializeVectorBase64)
		{
			try {
				if (String.IsNullOrEmpty(data))
					return "";
				
				Rijndael rijndael = CreateCrypto();
				rijndael.Key = Convert.FromBase64String(keyBase64);
				if(!String.IsNullOrEmpty(initializeVectorBase64))
					rijndael.IV = Convert.FromBase64String(initializeVectorBase64);
				else
					rijndael.IV = new byte[rijndael.IV.Length];

				ICryptoTransform transform = rijndael.CreateDecryptor();
				MemoryStream mstream = new MemoryStream();
				CryptoStream cstream = new CryptoStream(mstream, transform, CryptoStreamMode.Write);
				
				byte[] inputData = new byte[0];
				if(DataInOutBase64)
					inputData = Convert.FromBase64String(data);
				else
					inputData = System.Text.Encoding.GetEncoding(DefaultCodePage).GetBytes(data);
				cstream.Write(inputData, 0, inputData.Length);

				// Padding is checked and removed here; a mismatch throws and is passed to ThrowEx.
				cstream.FlushFinalBlock();
				byte[] outputData = mstream.ToArray();

				string decryptedData = System.Text.Encoding.GetEncoding(DefaultCodePage).GetString(outputData);

				mstream.Close();
				cstream.Close();

				return decryptedData;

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
			// The code page is passed explicitly, so the helper instance's own settings only
			// matter when DefaultCodePage is below 1.
			return new Ixneren.Tools.Security.Cryptography.RSACryptography().StringToBase64(data, DefaultCodePage);
		}
		/// <summary>
		/// Vrati Base64 string do pôvodneho string pomocou 
		/// </summary>
		public string StringFromBase64(string base64Data)
		{
			return new Ixneren.Tools.Security.Cryptography.RSACryptography().StringFromBase64(base64Data, DefaultCodePage);
		}
	}
}
