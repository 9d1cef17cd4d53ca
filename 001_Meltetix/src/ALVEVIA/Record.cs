/*
 * Represents one line item of a document, filled by XML serialization or by SetRecord parsing a
 * fixed-width 116-character line. ConvertToModel turns it into a BarcObjectModel IRecord,
 * delegating the user, serial numbers and first item to their own ConvertToModel methods. User and
 * SNs start as new objects, while Items starts null and is checked before use.
 */
using System;
using System.Xml.Serialization;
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

namespace ALVEVIA
{
    [global::System.Runtime.InteropServices.ComVisible(false)]
	public class Record
	{
		#region Constructors
		public Record()
		{
		}
		public Record(string record)
		{
			this.ConvertToRecord(record);
		}
		
		#endregion
		
		#region Properties
		
		public void ConvertToRecord(string records)
		{
		}
		
		private string barCode;
		public string BarCode
		{
			get { return this.barCode; }
            set { this.barCode = value; }
        }
		
		private decimal quantity;
		public decimal Quantity
		{
			get { return this.quantity; }
            set { this.quantity = value; }
        }
		
		private decimal actualQuantity;
		public decimal ActualQuantity
		{
			get { return this.actualQuantity; }
            set { this.actualQuantity = value; }
        }
		
        /// <summary>
        /// Created up front so UserCode can read and write through User without a null check, as
        /// long as User is not later set to null.
        /// </summary>
        private User user = new User();
        public User User
        {
            get { return this.user; }
            set { this.user = value; }
        }
		
		private decimal price;
		public decimal Price
		{
			get { return this.price; }
            set { this.price = value; }
        }
		
		private string name;
		public string Name
		{
			get { return this.name; }
            set { this.name = value; }
        }
		
		private string place;
		public string Place
		{
			get { return this.place; }
            set { this.place = value; }
        }
		
		/// <summary>
		/// Starts non-empty, so ConvertToModel always produces a serial-numbers object unless SNs
		/// is set to null.
		/// </summary>
		private SerialNos sns = new SerialNos();
		public SerialNos SNs
		{
			get { return this.sns; }
            set { this.sns = value; }
        }
		
        private bool reqSNs = false;
        public bool ReqSNs
        {
            get { return this.reqSNs; }
            set { this.reqSNs = value; }
        }
		
		//<User>
		//    <UserID>H </UserID>
		//    <UserName>HH</UserName>
		//</User>
        public string UserCode
        {
            get { return this.User.UserId; }
            set { this.User.UserId = value; }
        }
		
		private DateTime dateTime;
		public DateTime DateTime
		{
			get { return this.dateTime; }
            set { this.dateTime = value; }
        }
		
		private string error;
		public string Error
		{
			get { return this.error; }
            set { this.error = value; }
        }
		
		/// <summary>
		/// Null by default; ConvertToModel converts only the first entry when any exist.
		/// </summary>
		private ItemsCollection items;
		public ItemsCollection Items
		{
			get { return this.items; }
            set { this.items = value; }
        }
		
		#endregion
        /// <summary>
        /// Returns null for a null record. ScanDateTime is stamped with the current time at
        /// conversion, not taken from the DateTime property. Only Items[0] is converted, and
        /// ErrorObject is created only for a non-empty Error.
        /// </summary>
        public static BarcObjectModel.IRecord ConvertToModel(Record record, BarcObjectModel.IObjectCreator oc)
        {
            if (record == null) return null;
            BarcObjectModel.IRecord bomRecord = oc.CreateRecord();
            bomRecord.BarCodeObject = oc.CreateBarCode(record.BarCode);
            bomRecord.Name = record.Name;
            bomRecord.Price = record.Price;
            bomRecord.Quantity = record.Quantity;
            bomRecord.ActualQuantity = record.ActualQuantity;
            bomRecord.Place = record.Place;
            bomRecord.ReqSNs = record.ReqSNs;

            bomRecord.ScanDateTime = DateTime.Now;
            if (record.Items != null && record.Items.Count > 0)
                bomRecord.ItemObject = Item.ConvertToModel(record.Items[0], oc);
            if (record.User != null)
                bomRecord.UserObject = ALVEVIA.User.ConvertToModel(record.User, oc);
            if (record.SNs != null)
                bomRecord.SerialNumbersObject = SerialNos.ConvertToModel(record.SNs, oc);
            if (record.Error != null && record.Error.Length > 0)
            {
                bomRecord.ErrorObject = oc.CreateError();
                bomRecord.ErrorObject.Text = record.Error;
            }

            return bomRecord;
        }

        /// <summary>
        /// Expects exactly 116 characters: barcode 0–63, quantity 64–69, actual quantity 70–75,
        /// price 76–82, name 83–110, place 111–114, user 115. Any other length only sets Error and
        /// leaves the fields as they were.
        /// </summary>
        public void SetRecord(string answer)
        {
            if (answer.Length == 0)
                Error = string.Format("Prijatý záznam dokladu mal nulovú dĺžku.");
            else if (answer.Length != 116)
                Error = string.Format("Prijatý záznam dokladu mal inú dĺžku ako sa očakávalo.");
            else
            {
                this.BarCode = answer.Substring(0, 64).Trim();
                // Each numeric field has its separator swapped, then TryParse writes into the
                // backing field; blank or unreadable text leaves zero.
                if (!decimal.TryParse(answer.Substring(64, 6).Trim().Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar), out this.quantity))
                    this.quantity = decimal.Zero;
                if (!decimal.TryParse(answer.Substring(70, 6).Trim().Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar), out this.actualQuantity))
                    this.actualQuantity = decimal.Zero; 
                if (!decimal.TryParse(answer.Substring(76, 7).Trim().Replace(ALVEVIACommunicator.CL8000DecSepar, ALVEVIACommunicator.BarcDecSepar), out this.price))
                    this.price = decimal.Zero; 
                this.Name = answer.Substring(83, 28).Trim();
                this.Place = answer.Substring(111, 4).Trim();
                // Writes through User, so it relies on User being non-null.
                this.UserCode = answer.Substring(115, 1).Trim(); 
            }
        }
    }
}
