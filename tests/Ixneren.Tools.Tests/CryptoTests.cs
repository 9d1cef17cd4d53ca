/*
 * Round-trips data through the library's AES, RSA, XML-signature and CheckPointSecurity helpers.
 * Keys travel as strings, so each test generates its own keys and passes them to every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Ixneren.Tools.Security.Cryptography;
using Xunit;

namespace Ixneren.Tools.Tests
{
    public class CryptoTests
    {
        const string Text = "Objednávka č. 17: 3 ks";

        [Fact]
        public void Aes_GeneratesKeyAndRoundTrips()
        {
            var aes = new AESCryptography();
            string key = aes.GenerateKey(), iv = aes.GenerateInitializeVector();
            // A 32-byte key and a 16-byte vector: an AES-256 key and one AES block.
            Assert.Equal(32, Convert.FromBase64String(key).Length);
            Assert.Equal(16, Convert.FromBase64String(iv).Length);
            string enc = aes.Encrypt(Text, key, iv);
            // A null vector gives different ciphertext, which shows the supplied vector is
            // actually used.
            Assert.NotEqual(enc, aes.Encrypt(Text, key, null));
            Assert.Equal(Text, aes.Decrypt(enc, key, iv));
            // Encrypting with an empty vector and decrypting with null returns the text, so both
            // stand for the same vector.
            Assert.Equal(Text, aes.Decrypt(aes.Encrypt(Text, key, ""), key, null));
            aes.DataInOutBase64 = false; // the data as code-page text; key and vector stay what Encrypt reads
            key = aes.GenerateKey(); iv = aes.GenerateInitializeVector();
            Assert.Equal(Text, aes.Decrypt(aes.Encrypt(Text, key, iv), key, iv));
        }

        [Fact]
        public void Rsa_GeneratesKeysEncryptsWithPublicDecryptsWithPrivate()
        {
            var rsa = new RSACryptography();
            string priv = rsa.GeneratePrivateKey(), pub = rsa.GeneratePublicKey(priv);
            // In the .NET RSA XML key format, <D> is the private exponent; the public key derived
            // from the private one leaves it out.
            Assert.Contains("<D>", priv);
            Assert.DoesNotContain("<D>", pub);
            Assert.Equal(Text, rsa.Decrypt(rsa.Encrypt(Text, pub), priv));
            Assert.Equal(Text, rsa.StringFromBase64(rsa.StringToBase64(Text)));
            // A public key cannot decrypt: the error goes to the caller.
            Assert.ThrowsAny<CryptographicException>(() => rsa.Decrypt(rsa.Encrypt(Text, pub), pub));
        }

        /// <summary>
        /// VerifyXml accepts either XML text or a file path. Changing qty from 3 to 4 breaks the
        /// signature. For a document with no signature, false as the third argument returns false,
        /// and true throws CryptographicException.
        /// </summary>
        [Fact]
        public void XmlSignature_VerifiesAndDetectsTampering()
        {
            var rsa = new RSACryptography();
            string priv = rsa.GeneratePrivateKey(), pub = rsa.GeneratePublicKey(priv);
            string signed = new XmlCryptography().SignXml("<?xml version=\"1.0\"?><doc><qty>3</qty></doc>", priv);
            Assert.True(XmlCryptography.VerifyXml(signed, pub, true));
            Assert.False(XmlCryptography.VerifyXml(signed.Replace("<qty>3<", "<qty>4<"), pub, true));

            string file = Path.Combine(Host.Temp, "in.xml"), signedFile = Path.Combine(Host.Temp, "signed.xml");
            File.WriteAllText(file, "<doc>\n  <a>1</a>\n</doc>");
            XmlCryptography.SignXml(file, signedFile, priv);
            Assert.True(XmlCryptography.VerifyXml(signedFile, pub, true));
            Assert.False(XmlCryptography.VerifyXml("<?xml version=\"1.0\"?><doc/>", pub, false));
            Assert.Throws<CryptographicException>(() => XmlCryptography.VerifyXml("<?xml version=\"1.0\"?><doc/>", pub, true));
        }

        [Fact]
        public void CheckPointSecurity_CryptsAndDecryptsCode()
        {
            // Two hex digits per input character, so "ADMIN-42" (8 characters) gives 16 digits.
            string c = CheckPointSecurity.CryptCode("ADMIN-42");
            Assert.Equal("BE", c.Substring(0, 2)); // 'A' ^ 0xFF
            Assert.Matches("^[0-9A-F]{16}$", c);
            // Surrounding spaces are trimmed before decoding.
            Assert.Equal("ADMIN-42", CheckPointSecurity.DecryptCode(" " + c + " "));
            // A null code gives null, and an empty string decrypts to an empty string.
            Assert.Null(CheckPointSecurity.CryptCode(null));
            Assert.Equal("", CheckPointSecurity.DecryptCode(""));
        }
    }
}
