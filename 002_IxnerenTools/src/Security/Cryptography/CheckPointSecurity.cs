/*
 * Turns a string into hex text by XORing each character with a rolling byte key, and back again;
 * both directions must advance the key the same way.
 */
using System;
using System.Security.Cryptography;
using System.Globalization;

namespace Ixneren.Tools.Security.Cryptography
{
	public class CheckPointSecurity
	{
		#region Static fields and methods

		static char[] HexDigits = new char[16]
			{
				'0', '1', '2', '3', '4', '5', '6', '7',
				'8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
			};
		public static string DecryptCode(string code)
		{
			if (code == null)
				return null;
			string ret = "";
			string s = code.Trim();
			if (s.Length > 0)
			{
				int key = 0xff;
				key %= 256;
				// Two hex digits per character; an odd trailing digit is ignored.
				for (int i = 0; i < s.Length / 2; i++)
				{
					string c = s.Substring(i * 2, 2);
					int rnd = int.Parse(c, NumberStyles.HexNumber);
					Char x = (Char)(rnd ^ key);
					ret += x;
					// The key runs 0xFF, 0x10, 0x21, and so on, wrapping at 256.
					key = (key + 17) % (0xFF + 1);
				}
			}
			return ret;
		}

		public static string CryptCode(string cryptCode)
		{
			if (cryptCode == null)
				return null;
			string ret = "";
			string s = cryptCode;
			if (s.Length > 0)
			{
				int key = 0xff;
				key %= 256;
				for (int i = 0; i < s.Length; i++)
				{
					int x = (int)s[i];

					// For 'A' (0x41) with key 0xFF this gives 0xBE, written as "BE".
					int rnd = (int)x ^ key;

					ret += ConvertToHexString(rnd);

					key = (key + 17) % (0xFF + 1);
				}
			}
			return ret;
		}

		/// <summary>
		/// Expects a value from 0 to 255, giving exactly two digits.
		/// </summary>
		public static string ConvertToHexString(int i)
		{
			string ret;
			ret = HexDigits[i >> 4].ToString();
			ret += HexDigits[i & 15].ToString();
			return ret;
		}

		#endregion
	}
}
