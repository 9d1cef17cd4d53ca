/*
 * Holds one CL8000L item and converts it to and from fixed-width text: a code of 13 or 64
 * characters left-padded with spaces, then quantity in 6, price in 7, name in 32, info text in 32
 * and one attribute character, 91 or 142 characters in all. The value constructor stores the text
 * in Send, and the string constructor and Parse read that layout back.
 */
using Ixneren.Tools.Text;
using System;
using System.Runtime.InteropServices;
using BarcObjectModel;

namespace CL8000L
{
    [ComVisible(false)] /* needed */
    public class Item
    {
        /// <summary>
        /// Send is built once here from the fields. Later property changes do not update it, and a
        /// null name or infoText makes GetString throw.
        /// </summary>
        public Item(string code, decimal quantity, decimal price, string name, string infoText, char attribut)
        {
            attribute = attribut;
            Code = code;
            this.quantity = quantity;
            this.price = price;
            this.name = name;
            this.infoText = infoText;
            Send = GetString();
        }
        /// <summary>
        /// Used by Parse, which fills the fields directly.
        /// </summary>
        public Item() { }

        /// <summary>
        /// Create from a sent string 
        /// </summary>
        /// <param name="text"></param>
        public Item(string text)
        {
            Parse(text, this);
        }

        string send;

        string code = "";
        public string Code
        {
            get { return string.IsNullOrEmpty(code) ? "" : code; }
            set
            {
                code = value;
                code = NormalizeCode(code);
            }
        }

        string infoText = "";
        public string InfoText
        {
            get { return string.IsNullOrEmpty(infoText) ? "" : infoText; }
            set { infoText = value; }
        }

        string name = "";
        public string Name
        {
            get { return string.IsNullOrEmpty(name) ? "" : name; }
            set { name = value; }
        }
        decimal price = 0;
        public decimal Price
        {
            get { return price; }
            set
            { price = value; }
        }

        /// <summary>
        /// Ked je kod kratsi ako 13 znakov doleva sa doplnia medzery
        /// </summary>
        /// <param name="code"></param>
        /// <returns>upraveny kod</returns>
        public static string NormalizeCode(string code)
        {
            // Example: "12345" becomes eight spaces plus "12345" (13 characters), a 20-character
            // code is padded to 64, and a null code becomes 13 spaces. Codes over 64 characters
            // stay too long after padding and throw.
            if (String.IsNullOrEmpty(code))
                code = "";
            if (code.Length > 13)
                code = code.PadLeft(64, ' ');
            else
                code = code.PadLeft(13, ' ');
            if (code.Length > 64)
                throw new ArgumentException("Kód má nesprávnu dĺžku. Jeho dĺžka nesmie byť väčšia ako 64." +
                    "Kód (" + code.Length + "): " + code);
            return code;
        }
        /// <summary>
        /// Convert all variable of the item
        /// based on the transfer length
        /// </summary>
        /// <returns>Converted item as a string</returns>
        public string GetString()
        {
            // Reads the fields directly, not the properties, so name and infoText must not be
            // null.
            return Code + //13-64 
                            quantity.ToString().Replace(CL8000LCommunicator.BarcDecSepar, CL8000LCommunicator.CL8000DecSepar).PadLeft(6).Substring(0, 6) + // 6-6
                            price.ToString().Replace(CL8000LCommunicator.BarcDecSepar, CL8000LCommunicator.CL8000DecSepar).PadLeft(7).Substring(0, 7) + //7-7
                            name.PadRight(32).Substring(0, 32) + //32-32
                            infoText.PadRight(32).Substring(0, 32) + //32-32
                            attribute  /* 1-1 */;
        }

        public string Send
        {
            get { return send; }
            set { send = value; }
        }

        public static Item Parse(string text)
        {
            // An empty string or "0" means no item.
            if (text == "" || text.Trim() == "0") return null;
            Item newItem = new Item();
            Parse(text, newItem);
            return newItem;
        }

        public static void Parse(string text, Item item)
        {
            if (text == "" || text.Trim() == "0")
            {
                item = null;
            }
            else
            {
                // Text over 100 characters is taken as the 64-character code layout and must be
                // exactly 142 long; otherwise it must be exactly 91.
                int codeLength = text.Length > 100 ? 64 : 13;
                if (text.Length != (codeLength == 64 ? 142 : 91))
                    throw new ArgumentException("Paremeter na konverziu položky nemá správnu dĺžku. \n Parameter: " + text);

                item.code = text.Substring(0, codeLength).Trim();
                string quantity = text.Substring(codeLength, 6).Trim();
                string price = text.Substring(6 + codeLength, 7).Trim();
                string name = text.Substring(13 + codeLength, 32).Trim();
                string info = text.Substring(45 + codeLength, 32).Trim();
                char st = text.Substring(77 + codeLength, 1)[0];

                // Blank fields parse as 0. The separator swap below reverses the one done in
                // GetString before Decimal.Parse.
                if (quantity == "")
                    quantity = "0";
                if (price == "")
                    price = "0";

                item.quantity = Decimal.Parse(quantity
                    .Replace(" ", "")
                    .Replace(CL8000LCommunicator.CL8000DecSepar, CL8000LCommunicator.BarcDecSepar));
                item.price = Decimal.Parse(price
                    .Replace(" ", "")
                    .Replace(CL8000LCommunicator.CL8000DecSepar, CL8000LCommunicator.BarcDecSepar));
                item.name = name;
                item.infoText = info;
                item.attribute = st;
            }

        }

        decimal quantity = 0;

        public decimal Quantity
        {
            set { quantity = value; }
            get { return quantity; }
        }
        char attribute = '1';

        public char Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }
    }
}
