/*
 * Holds a password in its stored, already-transformed form, along with an optional transform
 * delegate and a flag saying whether changing it requires the old password. Verification runs the
 * plain text through the transform and compares the result with the stored string. When no
 * delegate is set, the SHA-1 routine below is used instead. The static overloads check against any
 * stored value without needing an instance. Password is assigned as given, never transformed, so
 * callers must supply an already transformed value.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security;

namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Struktura obsahujuca heslo
	/// </summary>
    public class PasswordValue
    {
        #region delegation

        /// <summary>
        /// Turns plain text into the stored form; it must be deterministic, because verification
        /// compares results by exact string equality.
        /// </summary>
        public delegate string CryptPasswordHandler(string password);

        #endregion

        #region object

        /// <summary>
        /// Heslo
        /// </summary>
        private string password="208512264222772174181102151942010236531331277169151";
        /// <summary>
        /// metoda sifrovania hesla pre ulozenie
        /// </summary>
        [NonSerialized]
        private CryptPasswordHandler cryptPassword;
        /// <summary>
        /// Ci pri zmene hesla sa vyzaduje aj stary heslo
        /// </summary>
        private bool requireOldPassword=true;

        #endregion
		
        #region constructors

        /// <summary>
        /// Constructors without a default password keep the stored value set by the field
        /// initializer.
        /// </summary>
        public PasswordValue()
        {
        }
        public PasswordValue(string defaultPassword)
        {
            password=defaultPassword;
        }
        public PasswordValue(string defaultPassword, bool requireOldPassword)
        {
            this.requireOldPassword=requireOldPassword;

            this.password=defaultPassword;
        }
        public PasswordValue(CryptPasswordHandler cryptPassword, bool requireOldPassword)
        {
            this.cryptPassword=cryptPassword;
            this.requireOldPassword=requireOldPassword;
        }
        public PasswordValue(CryptPasswordHandler cryptPassword)
        {
            this.cryptPassword=cryptPassword;
        }
        public PasswordValue(CryptPasswordHandler cryptPassword, string defaultPassword, bool requireOldPassword)
        {
            this.cryptPassword=cryptPassword;
            this.password=defaultPassword;
            this.requireOldPassword=requireOldPassword;
        }

        #endregion

        #region properties

        /// <summary>
        /// Heslo
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password=value; }
        }

        /// <summary>
        /// metoda sifrovania hesla pre ulozenie
        /// </summary>
        [Browsable(false), XmlIgnore()]
        public CryptPasswordHandler CryptPassword
        {
            // A null handler falls back to CryptPasswordSHA1, so this getter never returns null
            // even though the field can be null.
            get {return cryptPassword==null?new CryptPasswordHandler(CryptPasswordSHA1):cryptPassword; }
            set { cryptPassword=value; }
        }

        /// <summary>
        /// Ci pri zmene hesla sa vyzaduje aj stary heslo
        /// </summary>
        public bool RequireOldPassword
        {
            get { return requireOldPassword; }
            set { requireOldPassword=value; }
        }

        #endregion

        #region methods

        private static string CryptPasswordSHA1(string password)
        {
            string returnString="";

            #region vrati zasofrovane heslo

            byte[] array=new byte[password.Length];
            // A char up to U+00FF is one byte, as the stored hashes were made; one above it gives its
            // two bytes, high first.
            array=password.SelectMany(c => c > 255 ? new[] { (byte)(c >> 8), (byte)c } : new[] { (byte)c }).ToArray();

            SHA1Managed sha=new SHA1Managed();
            // Each hash byte becomes a char with the same code from 0 to 255.
            char[] sourceArray=Array.ConvertAll<byte,char>(sha.ComputeHash(array),new Converter<byte,char>(Convert.ToChar));

            // Codes are appended as decimal numbers with no separator, so bytes 7, 200, 13 give
            // "720013". The 20 SHA-1 bytes thus yield between 20 and 60 digits.
            foreach(char c in sourceArray)
                returnString+=((int)c).ToString();
            #endregion

            return returnString;
        }

        public bool VerifiPassword(string noCryptPassword)
        {
            // Goes through the CryptPassword property, so an instance without a handler verifies
            // with SHA-1.
            return VerifiPassword(noCryptPassword, this.password, CryptPassword);
        }
        public static bool VerifiPassword(string noCryptPassword, string rightCryptPassword)
        {
            // Always uses SHA-1, whatever handler an instance would have.
            return VerifiPassword(noCryptPassword, rightCryptPassword, new CryptPasswordHandler(PasswordValue.CryptPasswordSHA1));
        }
        public static bool VerifiPassword(string noCryptPassword, string rightCryptPassword, CryptPasswordHandler cryptPasswordMethod)
        {
            // cryptPasswordMethod must not be null; invoking a null delegate throws.
            string cryptPassword=cryptPasswordMethod(noCryptPassword);
            // Ordinal, case-sensitive comparison; a null stored value matches only if the handler
            // also returns null.
            if(cryptPassword==rightCryptPassword)
                return true;
            else
                return false;
        }

        #endregion
    }
}
