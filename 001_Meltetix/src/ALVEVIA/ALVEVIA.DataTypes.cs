/*
 * Converts between fixed-width text records and objects for users and items, and maps those
 * objects and several collections onto the BarcObjectModel interfaces. User and Item write their
 * records with GetString and read them back with the static Parse methods, which throw an
 * ArgumentException for text of the wrong length. The ConvertToModel methods build model objects
 * through an IObjectCreator. The collection classes call the element type's ConvertToModel for
 * each entry in list order and return null for a null list. Settings and RS232 hold the port
 * settings and user profiles as expandable objects, with the port number stored as an XML
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BarcObjectModel;
using Ixneren.Tools.ComponentModel.Design;
using Ixneren.Tools.Text;
using System.Windows.Forms;
using System.Web;
using System.ServiceModel;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ALVEVIA
{
    [ComVisible(false)]
    public class User
    {
        public User(string userId, string userName, string userPin)
        {
            this.userId = userId;
            this.UserName = userName;
            this.UserPin = userPin;
        }
        /// <summary>
        /// Fills the new instance from a 21-character record; an empty or "0" record leaves all
        /// fields null.
        /// </summary>
        public User(string text)
        {
            Parse(text, this);
        }
        public User() { }

        private string userId;
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }
        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        private string userPin;
        public string UserPin
        {
            // Trims on every read; reading while the PIN is null throws.
            get { return userPin.Trim(); }
            set { userPin = value; }
        }
        /// <summary>
        /// Each part is padded and then cut to widths 1, 16 and 4, so a 20-character name keeps
        /// only its first 16 characters and a PIN "12" becomes "12" plus two spaces. A null id
        /// throws at PadLeft.
        /// </summary>
        public string GetString()
        {
            string user = "";
            user += 
userId.PadLeft(1).Substring(0, 1) +
Text.ConvertNationalToBasic(UserName).PadRight(16).Substring(0, 16) +
                UserPin.PadRight(4).Substring(0, 4);
            return user;
        }
        /// <summary>
        /// Null text throws at Trim rather than returning null.
        /// </summary>
        public static User Parse(string user)
        {
            // An empty or "0" record means no user.
            if (user == "" | user.Trim() == "0") return null;
            User u = new User();
            Parse(user, u);
            return u;
        }
        public static void Parse(string user, User u)
        {
            // Assigning null to u only changes the local parameter, so an empty or "0" record
            // leaves the caller's object unchanged; User.Parse(string) returns null for it.
            if (user == "" | user.Trim() == "0")
                u = null;
            else
            {
                // Any other text must be exactly 21 characters; the fields are read at offsets 0,
                // 1 and 17 and trimmed, so their padding is not kept.
                if (user.Length != 21) throw new ArgumentException("Paremeter na konverziu užívateľa nemá správnu dĺžku.\n Parameter: " + user);
                string uId = user[0].ToString().Trim();
                string uName = user.Substring(1, 16).Trim();
                string uPin = user.Substring(17, 4).Trim();
                u.userId = uId;
                u.userName = uName;
                u.userPin = uPin;
            }

        }
        /// <summary>
        /// Copies only a non-blank id and name, trimmed, into the model user; the PIN is not
        /// transferred, and a null user gives null.
        /// </summary>
        public static IUser ConvertToModel(User user, IObjectCreator oc)
        {
            if (user == null) return null;
            IUser u = oc.CreateUser();
            if (user.userId != null && user.userId.Trim().Length > 0) u.UserCode = user.userId.Trim();
            if (user.userName != null && user.userName.Trim().Length > 0) u.Name = user.userName.Trim();
            return u;
        }

    }
    [ComVisible(false)]
    class Settings : ExpandableObject
    {
        private RS232 con;
        public RS232 Connection
        {
            get { return con; }
            set { con = value; }
        }

        private List<UserProfil> userProfiles = new List<UserProfil>();
        public List<UserProfil> UserProfiles
        {
            get { return userProfiles; }
            set { userProfiles = value; }
        }
    }
    [ComVisible(false)]
    class RS232 : ExpandableObject
    {
        private int port;
        [XmlAttribute]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Speed has no setter, so every instance reports 115200.
        /// </summary>
        private int speed = 115200;
        [XmlAttribute]
        [ReadOnly(true)]
        public int Speed
        {
            get
            {
                return speed;
            }
        }
    }
    [ComVisible(false)]
    public class ItemsCollection : List<Item> { }
    [ComVisible(false)]
    public class Item
    {
        /// <summary>
        /// BarCode goes through the normalizing setter, and every other value is stored before Send
        /// is computed from them at the end; later property changes do not update Send.
        /// </summary>
        public Item(string barCode, decimal quantity, decimal price, string name, string infoText, char attribut)
        {
            this.attribute = attribut;
            this.BarCode = barCode;
            this.quantity = quantity;
            this.price = price;
            this.name = name;
            this.infoText = infoText;
            Send = GetString();
        }
        public Item() { }

        public Item(string text)
        {
            Parse(text, this);
        }

        private string barCode = "";
        /// <summary>
        /// The setter stores the code right-aligned by NormalizeCode, so reads return the padded
        /// form, not the value assigned. Parse writes the field directly and keeps the trimmed code
        /// instead.
        /// </summary>
        public string BarCode
        {
            get { return string.IsNullOrEmpty(barCode) ? "" : barCode; }
            set
            {
                barCode = value;
                barCode = NormalizeCode(barCode);
            }
        }
        private string infoText = "";
        public string InfoText
        {
            get { return string.IsNullOrEmpty(infoText) ? "" : infoText; }
            set { infoText = value; }
        }
        private string name = "";
        public string Name
        {
            get { return string.IsNullOrEmpty(name) ? "" : name; }
            set { name = value; }
        }
        private Decimal price = 0M;
        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }
        /// <summary>
        /// Right-aligns a code with leading spaces to 13 characters, or to 64 when it is longer
        /// than 13; null or empty becomes 13 spaces. A code of 8 characters gets 5 leading spaces
        /// and one of 20 gets 44. A code over 64 characters is still over 64 after padding, and
        /// that throws.
        /// </summary>
        public static string NormalizeCode(string code)
        {
            if (string.IsNullOrEmpty(code)) code = "";
            if (code.Length > 13)
                code = code.PadLeft(64, ' ');
            else
                code = code.PadLeft(13, ' ');
            if (code.Length > 64) throw new ArgumentException("Kód má nesprávnu dĺžku. Jeho dĺžka nesmie byť väčšia ako 64." + "Kód (" + code.Length + "): " + code);
            return code;
        }
        /// <summary>
        /// Produces the layout Parse reads. Each number is turned into text, BarcDecSepar is
        /// replaced by CL8000DecSepar, and every field is padded and then cut to its width. Cutting
        /// keeps the leftmost characters, so a seven-character quantity text loses its last
        /// character and long names are truncated. Line breaks in the name and info text become
        /// spaces before trimming, so the record stays on one line.
        /// </summary>
        public string GetString()
        {
            bool myStr = true;

            string item = "";
            if (myStr)
            {
                item +=
                BarCode +
                quantity.ToString().Replace(ALVEVIACommunicator.BarcDecSepar, ALVEVIACommunicator.CL8000DecSepar).
                    PadLeft(6, ' ').Substring(0, 6) +
                price.ToString().Replace(ALVEVIACommunicator.BarcDecSepar, ALVEVIACommunicator.CL8000DecSepar).PadLeft(7, ' ').Substring(0, 7)
                +
                Text.ConvertNationalToBasic(name).Replace("\n\r", " ").Replace("\n", " ")
                    .Replace("\r", " ").Trim().PadRight(32, ' ').Substring(0, 32)
                +
                Text.ConvertNationalToBasic(infoText).Replace("\n\r", " ").Replace("\n", " ")
                    .Replace("\r", " ").Trim().PadRight(32, ' ').Substring(0, 32)
                +
                attribute.ToString();
            }
            else
                item +=
                BarCode.Substring(0, 13) +
                ((int)(quantity * 1000)).ToString().PadLeft(9, ' ')
                +
                ((int)(price * 1000)).ToString().PadLeft(10, ' ')
                +
                name.Replace("\n\r", " ").Replace("\n", " ")
                    .Replace("\r", " ").Trim().PadRight(32, ' ').Substring(0, 32)
                +
                infoText.Replace("\n\r", " ").Replace("\n", " ")
                    .Replace("\r", " ").Trim().PadRight(32, ' ').Substring(0, 32)
                +
                attribute.ToString();
            return item;
        }
        private string send;
        /// <summary>
        /// Holds the record computed by the full constructor; the other constructors leave it null.
        /// </summary>
        public string Send
        {
            get { return send; }
            set { send = value; }
        }
        /// <summary>
        /// Returns null for empty or "0" text; otherwise returns a new item filled by Parse(string,
        /// Item).
        /// </summary>
        public static Item Parse(string text)
        {
            // An empty or "0" record means no item.
            if (text == "" | text.Trim() == "0") return null;
            Item item = new Item();
            Parse(text, item);
            return item;
        }
        public static void Parse(string text, Item item)
        {
            // Setting item to null only affects the local parameter. An empty or "0" text leaves
            // the item with its defaults (Item.Parse(string) returns null for it), and null text
            // throws at Trim.
            if (text == "" | text.Trim() == "0")
                item = null;
            else
            {
                // Text longer than 100 characters is taken to carry the 64-character code and must
                // then be exactly 142 characters; otherwise it must be exactly 91. With the
                // 13-character code, the fields start at 13, 19, 26, 58 and 90.
                int itemLen = text.Length > 100 ? 64 : 13;
                if (text.Length != ((itemLen == 64) ? 64 + 6 + 7 + 32 + 32 + 1 : 13 + 6 + 7 + 32 + 32 + 1)) throw new ArgumentException("Paremeter na konverziu položky nemá správnu dĺžku. \n Parameter: " + text);
                item.barCode = text.Substring(0, itemLen).Trim();
                string quantity = text.Substring(itemLen, 6).Trim();
                string price = text.Substring((6 + itemLen), 7).Trim();
                string name = text.Substring((13 + itemLen), 32).Trim();
                string infoText = text.Substring((45 + itemLen), 32).Trim();
                char attribute = text.Substring((77 + itemLen), 1).ToString()[0];
                // Blank numeric fields count as zero. Spaces are removed and the separator is
                // swapped back before decimal.Parse, which uses the current culture and throws on
                // any other text.
                if (quantity == "") quantity = "0";
                if (price == "") price = "0";
                item.quantity = decimal.Parse(quantity.Replace(" ", "").Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar));
                item.price = decimal.Parse(price.Replace(" ", "").Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar));
                item.name = name;
                item.infoText = infoText;
                item.attribute = attribute;
            }
        }
        private decimal quantity;
        public decimal Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        /// <summary>
        /// Defaults to '1'; ConvertToModel turns a digit attribute into the model status.
        /// </summary>
        private char attribute = '1';
        public char Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }

        /// <summary>
        /// Puts the single bar code into a new bar-code collection and copies the name, price,
        /// quantity and info text. A digit attribute becomes the status number, so '1' maps to 1,
        /// and a non-digit such as 'X' maps to 2.
        /// </summary>
        public static IItem ConvertToModel(Item item, IObjectCreator oc)
        {
            if (item == null) return null;
            IItem i = oc.CreateItem();
            i.BarCodesObject = oc.CreateBarCodes();
            IBarCode bc = oc.CreateBarCode(item.BarCode);
            i.BarCodesObject.Add(bc);
            i.Name = item.Name;
            i.Price = item.Price;
            i.Quantity = item.Quantity;
            i.Text = item.InfoText;
            var statusNo = 0;
            if (!int.TryParse(item.attribute.ToString(), out statusNo))
                statusNo = 2;
            i.Status = (Status)statusNo;
            return i;
        }
    }
    [ComVisible(false)]
    public class SerialNos : List<SN>
    {
        public static ISerialNumbers ConvertToModel(SerialNos sns, IObjectCreator oc)
        {
            if (sns == null) return null;
            ISerialNumbers bomSNs = oc.CreateSerialNumbers();
            foreach (var item in sns)
            {
                bomSNs.Add(SN.ConvertToModel(item, oc));
            }
            return bomSNs;
        }
    }
    [ComVisible(false)]
    public class Records : List<Record>
    {
        public static IRecords ConvertToModel(Records recs, IObjectCreator oc)
        {
            if (recs == null) return null;
            IRecords bomRecords = oc.CreateRecords();
            foreach (var item in recs)
            {
                bomRecords.Add(Record.ConvertToModel(item, oc));
            }
            return bomRecords;
        }
    }
    [XmlRoot("Documents")]
    [ComVisible(false)]
    public class Documents : List<Document>
    {
        /// <summary>
        /// Sets the progress value to the 1-based position before converting each document, so
        /// after three documents it reads 3. Progress must not be null unless the list is empty.
        /// </summary>
        public static IDocuments ConvertToModel(Documents docs, IObjectCreator oc, IProgessBar progress)
        {
            if (docs == null) return null;
            IDocuments bomDocuments = oc.CreateDocumets();
            var i = 0;
            foreach (var item in docs)
            {
                progress.ProgressValue = ++i;
                bomDocuments.Add(Document.ConvertToModel(item, oc));
            }
            return bomDocuments;
        }
    }
}
