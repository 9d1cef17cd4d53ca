/*
 * Holds one document header and its line records, filled either by XML serialization or by
 * SetDocument parsing a fixed-width 79-character text line. ConvertToModel then copies it into a
 * BarcObjectModel IDocument built through an IObjectCreator, and hands the records to
 * Records.ConvertToModel. SetDocument writes several backing fields directly as TryParse out
 * arguments, so those fields and their properties share the same state. A failed length check in
 * SetDocument only sets Error and leaves every other field as it was.
 */
using System;
using Ixneren.Tools.Xml;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

//1    P52      ZAX OSSTAV                        0.0             0.0                   TMP REC           T
//29   P82      RIADOCKO                          0.0             0.0                   TMP REC           T
//37   P88                                        0.0             0.0                   TMP REC           T
//55   P  9999  -----testXml-----                 0.0             0.0                   TMP REC           T
//124  P  7377  TEST                              0.0             0.0   55-123312345     H                 T
//144  P  1369  testBaleni                        0.0             0.0   56-123412345     H                 T
//148  P  1370  testBaleni5                       0.0             0.0   57-123412345     H                 T

//Documents
//Document
//Id	Records Count	Customer Code	Price	Actual Price	User	Status			Text

namespace ALVEVIA
{
    //<Records>
    //  <Record>
    //    <BarCode>5900369012408</BarCode>
    //    <Quantity></Quantity>
    //    <ActualQuantity>0</ActualQuantity>
    //    <Price>20.3900</Price>
    //    <User>
    //      <UserID>H </UserID>
    //      <UserName>HH</UserName>
    //    </User>
    //    <Name>Zabudované dvierka, 45 cm,</Name>
    //    <Place>    </Place>
    //    <SerialNos/>
    //    <Date>2016-01-16T13:42:55</Date>
    //    <Error>Míňanie/chyba</Error>
    //  </Record>
    //  <Record>
    //    <BarCode>9788080856235</BarCode>
    //    <Quantity></Quantity>
    //    <ActualQuantity>0</ActualQuantity>
    //    <Price>18.9000</Price>
    //    <User>
    //      <UserID>H </UserID>
    //      <UserName>HH</UserName>
    //    </User>
    //    <Name>Takmer medovníková káva, Kov…, Lilač zavýn,</Name>
    //    <Place>    </Place>
    //    <SerialNos/>
    //    <Date>2016-01-16T13:44:10</Date>
    //    <Error>Míňanie/chyba</Error>
    //  </Record>
    //</Records>

    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class Document
    {
        private string id;
        private int documentId = 0;
        private string text = "";
        /// <summary>
        /// Defaults to "P", which ConvertToModel maps to DocumentType.Input; any other value,
        /// including empty, becomes Issue.
        /// </summary>
        private string type = "P";
        private decimal price = decimal.Zero;
        private decimal actualPrice = decimal.Zero;
        private string customerCode = "";
        /// <summary>
        /// Starts null, so UserCode reads as null until a User is assigned or UserCode is set.
        /// </summary>
        private User user = null;
        private int recordsCount = 0;
        private int status = 0;
        /// <summary>
        /// Starts as an empty collection, so ConvertToModel's Records.Count check does not meet a
        /// null on a new document.
        /// </summary>
        private Records records = new Records();
        private string error = "";
        public Document()
        {
        }
        /// <summary>
        /// Status is taken from the changed argument. A fresh User is always built from userId and
        /// userName, so User is non-null after this constructor.
        /// </summary>
        public Document(string id, int documentId, string text, string type, decimal price, decimal actualPrice,
           string customerCode, string userId, string userName, int recordsCount, int changed, Records records)
        {
            this.Id = id;
            this.DocumentId = documentId;
            this.Text = text;
            this.Type = type;
            this.Price = price;
            this.ActualPrice = actualPrice;
            this.CustomerCode = customerCode;
            this.RecordsCount = recordsCount;
            this.Status = changed;
            User user = new User(userId, userName, "");
            this.User = user;
            this.Records = records;
        }
        //<Documents>
        //<Document Id ="P577252016      00002">
        //  <Counter />
        //       <RecordsCount> 1</RecordsCount>
        //        <Customer Code="" />
        //          <Price>62.00</Price>
        //          <ActualPrice>0.00</ActualPrice>
        //          <User UserID="H" UserName="LP-07" />
        //      </Document>
        //</Documents>
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        public int DocumentId
        {
            get { return this.documentId; }
            set { this.documentId = value; }
        }
        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }
        public string Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        /// <summary>
        /// Price itself is kept out of XML; PriceStr carries the value under the element name Price
        /// instead.
        /// </summary>
        [XmlIgnore]
        public decimal Price
        {
            get { return this.price; }
            set { this.price = value; }
        }
        [System.Xml.Serialization.XmlElement(ElementName="Price")] // serializuje a deserializuje
        public string PriceStr
        {
            // Formats with decimal.ToString() and so with the current culture's decimal separator.
            get { return this.Price.ToString(); }
            // Null, empty or whitespace-only text gives zero. Otherwise all spaces are removed and
            // CL8000DecSepar is swapped for BarcDecSepar before decimal.Parse, which throws on
            // text it cannot read; for example " 1 062 " becomes "1062" before parsing.
            set { if (!String.IsNullOrEmpty(value != null ? value.Trim() : value))
                    this.Price = decimal.Parse(value.Replace(" ", "").Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar));
                else
                    this.Price = decimal.Zero;
            }
        }
        public decimal ActualPrice
        {
            get { return this.actualPrice; }
            set { this.actualPrice = value; }
        }
        public string CustomerCode
        {
            get { return this.customerCode; }
            set { this.customerCode = value; }
        }
        public string UserCode
        {
            // Returns null rather than failing when no User is attached.
            get { return user != null ? this.user.UserId : null; }
            set { 
                // Creates a User on demand so SetDocument can store the one-character user code on
                // a document that had none.
                if (this.user == null) this.user = new User();
                this.user.UserId = value; 
            }
        }
        public User User
        {
            get { return user; }
            set { user = value; }
        }
        public int RecordsCount
        {
            get { return this.recordsCount; }
            set { this.recordsCount = value; }
        }
        public int Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public Records Records
        {
            get { return records; }
            set { records = value; }
        }
        public string Error { get => this.error; set { this.error = value; } }
        /// <summary>
        /// Returns null for a null document. Optional objects (customer, user, records, error) are
        /// created only when their source values are non-empty, so an empty CustomerCode leaves
        /// CustomerObject unset rather than holding an empty code.
        /// </summary>
        public static BarcObjectModel.IDocument ConvertToModel(Document document, BarcObjectModel.IObjectCreator oc)
        {
            if (document == null) return null;
            BarcObjectModel.IDocument bomDocument = oc.CreateDocumet();
            
            bomDocument.ActualPrice = document.ActualPrice;
            if (document.CustomerCode != null && document.CustomerCode.Length > 0)
            {
                bomDocument.CustomerObject = oc.CreateCustomer();
                bomDocument.CustomerObject.CustomerCode = document.CustomerCode;
            }
            bomDocument.DocumentId = document.DocumentId.ToString();
            // Issue is the default; only a Type of exactly "P" switches it to Input.
            bomDocument.DocumentType = BarcObjectModel.DocumentType.Issue;
            if (document.Type == "P")
                bomDocument.DocumentType = BarcObjectModel.DocumentType.Input;
            bomDocument.Id = document.Id;
            bomDocument.Price = document.Price;
            bomDocument.RecordsCount = document.RecordsCount;
            // The integer is cast straight to the enum, so status codes must match the enum's
            // numeric values.
            bomDocument.Status = (BarcObjectModel.Status)document.Status;
            if (document.Text != null && document.Text.Length > 0)
                bomDocument.Text = document.Text;
            if (document.User != null && document.User.UserId != null && document.User.UserId.Length > 0)
            {
                bomDocument.UserObject = oc.CreateUser();
                if (document.User.UserName.Length > 0) bomDocument.UserObject.Name = document.User.UserName.Trim();
                if (document.User.UserId.Length > 0) bomDocument.UserObject.UserCode = document.User.UserId;
            }
            // An empty or null Records leaves RecordsObject unset instead of producing an empty
            // model collection.
            if (document.Records != null && document.Records.Count > 0)
            {
                bomDocument.RecordsObject = ALVEVIA.Records.ConvertToModel(document.Records, oc);
            }
            // ErrorObject exists only when an error text was recorded, for example by a failed
            // SetDocument.
            if (document.Error != null && document.Error.Length > 0)
            {
                bomDocument.ErrorObject = oc.CreateError();
                bomDocument.ErrorObject.Text = document.Error;
            }

            return bomDocument;
        }

        //<Documents>
        //<Document Id ="P577252016      00002">
        //  <Counter />
        //       <RecordsCount> 1</RecordsCount>
        //        <Customer Code="" />
        //          <Price>62.00</Price>
        //          <ActualPrice>0.00</ActualPrice>
        //          <User UserID="H" UserName="LP-07" />
        //      </Document>
        //</Documents>
        //Potvrď 10000027ZAX SDOLEN                   0.0             0.0      R                20150819         T
        //                                                               C1                         0
        public void SetDocument(string answer)
        {
            // Expects exactly 79 characters: id 0–4, type 5, text 6–37, price 38–46, actual price
            // 47–55, customer 56–61, user 62, records count 63–67, Id 68–77, status 78. An empty
            // or wrong-length line only sets Error.
            if (answer.Length == 0)
                Error = string.Format("Prijatá hlavička dokladu mala nulovú dĺžku.");
            else if (answer.Length != 79)
                Error = string.Format("Prijatá hlavička dokladu mala inú dĺžku ako sa očakávalo.");
            else
            {
                // TryParse writes straight into the backing field; a blank or non-numeric id field
                // ends as 0.
                if (!int.TryParse(answer.Substring(0, 5).Trim(), out this.documentId))
                    this.documentId = 0;
                this.Type = answer.Substring(5, 1).Trim();
                this.Text = answer.Substring(6, 32).Trim();
                // The device decimal separator is replaced before TryParse, which then parses with
                // the current culture; unreadable price text gives zero.
                if (!decimal.TryParse(answer.Substring(38, 9).Trim().Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar), out this.price))
                    this.price = decimal.Zero;
                if (!decimal.TryParse(answer.Substring(47, 9).Trim().Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar), out this.actualPrice))
                    this.actualPrice = decimal.Zero;
                this.CustomerCode = answer.Substring(56, 6).Trim();
                // Goes through the UserCode setter, so a missing User is created here.
                this.UserCode = answer.Substring(62, 1).Trim();
                if (!int.TryParse(answer.Substring(63, 5).Trim(), out this.recordsCount))
                    this.recordsCount = 0;
                this.Id = answer.Substring(68, 10).Trim();
                // A blank or non-digit status character gives 2 rather than 0, unlike the numeric
                // fields above.
                if (!int.TryParse(answer.Substring(78, 1).Trim(), out this.status))
                    this.status = 2; 
            }
        }
    }
}
