using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CL8000L
{
    /// <summary>
    /// Convert an input string to a record
    /// </summary>
    [ComVisible(false)] /* needed */
    public class Record
    {
        public Record(string record)
        {
            ConvertToRecord(record);
        }
        /// <summary>
        /// convert record string to special record variables
        /// </summary>
        /// <param name="@record">record string</param>
        public void ConvertToRecord(string @record)
        {
            // A record is code (13, or 64 if over 30 chars), quantity 6, user id 1, then the
            // timestamp as MMddHHmm.
            int codeLength = @record.Length > 30 ? 64 : 13;
            code = @record.Substring(0, codeLength).Trim();
            string qtyStr = @record.Substring(codeLength,6).Replace(CL8000LCommunicator.CL8000DecSepar, CL8000LCommunicator.BarcDecSepar).Trim();
            if (qtyStr == "") qtyStr = "0";
            quantity = Decimal.Parse(qtyStr);
            userId = @record.Substring(codeLength+6, 1).Trim();
            IFormatProvider ifpro = new CultureInfo("sk-SK");
            // The timestamp has no year: it is read in the leap year 2000, so 29 February parses,
            // and moved to this year, or to the year before when this year would put it more than
            // a day ahead of now or has no 29 February.
            DateTime stamp = DateTime.ParseExact("2000" + @record.Substring(codeLength + 7, 8), "yyyyMMddHHmm", ifpro);
            dateTime = stamp.AddYears(DateTime.Now.Year - 2000);
            if (dateTime > DateTime.Now.AddDays(1) || dateTime.Day != stamp.Day) dateTime = stamp.AddYears(DateTime.Now.Year - 2001);
        }

        string code;
        decimal quantity;
        // 1 char
        string userId;

        DateTime dateTime;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        public decimal Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        public DateTime DateTime
        {
            get { return dateTime; }
            set { dateTime = value; }
        }
    }
}
