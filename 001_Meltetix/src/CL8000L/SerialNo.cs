/*
 * Parses a device serial number string: a barcode, one refund flag character, then the serial
 * number.
 */
using System;
using System.Runtime.InteropServices;

namespace CL8000L
{
    [ComVisible(false)] /* needed */
    public class SerialNo
    {
        private string serialNo;
        private string barCode;
        private bool refund;
        public string No
        {
            get { return serialNo; }
            set { serialNo = value; }
        }
        public string BarCode
        {
            get { return barCode; }
            set { barCode = value; }
        }
        public bool Refund
        {
            get { return refund; }
            set { refund = value; }
        }

        public SerialNo(string str)
        {
            Convert(str);
        }

        private void Convert(string text)
        {
            // Text over 80 characters uses a 64-character barcode. The next character is the
            // refund flag, where '0' means false and anything else true, and the trimmed rest is
            // the number. Example: a 13-character code, '1', "SN5" gives Refund true and No "SN5".
            int codeLength = text.Length > 80 ? 64 : 13;
            barCode = text.Substring(0, codeLength).Trim();
            refund = text[codeLength] == '0' ? false : true;
            serialNo = text.Substring(codeLength +1).Trim();
        }
    }
}
