using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BarcObjectModel;
using Document = Meltetix.Objects.Document;
using Items = Meltetix.Objects.Items;

namespace Meltetix.Objects
{
	/// <summary>
	/// Документ
	/// </summary>
    [ComVisible(false)]
    public class Document : IDocument, ICloneable
	{

		decimal price = 0;
		private DocumentType documentType = DocumentType.Default;
		private IUser user;
		private IError error;
		private IRecords records;
		private string id;
		private string documentId;
		private string text;
		private decimal actualPrice = 0;
		private ICustomer customer;
		private Status status = Status.NotProcessed;
		private int recordsCount = 0;

		/// <summary>
		/// Цена
		/// </summary>
		public decimal Price
		{
			get { return this.price; }
			set { this.price = value; }
		}
		/// <summary>
		/// Пользователь выполнивший действия с документом
		/// </summary>
		[XmlIgnore]
		public IUser UserObject
		{
			get { return user; }
			set { user = value; }
		}

		/// <summary>
		/// Пользователь выполнивший действия с документом
		/// </summary>
        public User User
        {
            // Each read converts the stored IUser, so changes made to the returned User may not
            // reach this document.
            get { return User.ConvertFromModel(user); }
            // A User is itself an IUser, so it is stored directly without conversion.
            set { user = value; }
        }

		/// <summary>
		/// Ошибка выполнения чтения | записи
		/// </summary>
		[XmlIgnore]
		public IError ErrorObject
		{
			get { return error; }
			set { error = value; }
		}

		/// <summary>
		/// Ошибка выполнения чтения | записи
		/// </summary>
        public Error Error
        {
            // The error works the same way: it is stored as IError and converted to Error on each
            // read.
            get { return Error.ConvertFromModel(error); }
            set { error = value; }
        }

		/// <summary>
		/// Список записей
		/// </summary>
		[XmlIgnore]
		public IRecords RecordsObject
		{
			get { return records; }
			set { records = value; }
		}

		/// <summary>
		/// Список записей
		/// </summary>
        public Records Records
        {
            // A new Records list is built on every read, so items added to the returned list are
            // lost. Assign the list back through the setter instead.
            get { return Records.ConvertFromModel(records); }
            // The list is stored as RecordsI through the interface conversion.
            set { records = Records.ConvertToModel(value); }
        }

        public DocumentType DocumentType
		{
			get { return this.documentType; }
			set { this.documentType = value; }
		}

		/// <summary>
		/// Id документа (для записи)
		/// </summary>
        [XmlAttribute()]
        public string Id
        {
            // Id is written as an XML attribute, while DocumentId is written as an element, so the
            // two travel separately.
            get { return this.id; }
            set { this.id = value; }
        }

		/// <summary>
		/// Id документа (для чтения)
		/// </summary>
		public string DocumentId
		{
			get { return this.documentId; }
			set { this.documentId = value; }
		}
		/// <summary>
		/// Доп. инфо. документа
		/// </summary>
		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}
		/// <summary>
		/// Фактическая цена
		/// </summary>
		public decimal ActualPrice
		{
			get { return this.actualPrice; }
			set { this.actualPrice = value; }
		}

		/// <summary>
		/// Заказчик
		/// </summary>
		[XmlIgnore]
		public ICustomer CustomerObject
		{
			get { return this.customer; }
			set { this.customer = value; }
		}

		/// <summary>
		/// Заказчик
		/// </summary>
		public Customer Customer
		{
			// The customer is converted from ICustomer on each read. The XmlIgnore'd
			// CustomerObject gives the same field without conversion.
			get { return Customer.ConvertFromModel(this.customer); }
			set { this.customer = value; }
		}
		/// <summary>
		/// Статус документа(Обработан|Не обработан)
		/// </summary>
        [XmlAttribute()]
        public Status Status
        {
            get { return this.status; }
            set { this.status = value; }
        }
		/// <summary>
		/// Колличество записей в документов
		/// </summary>
		public int RecordsCount
		{
			get { return this.recordsCount; }
			set { this.recordsCount = value; }
		}

        // Convertion from interface to object
        public static Document ConvertFromModel(IDocument obj)
        {
            // This converts any IDocument into a Document so it can be serialized or placed in a
            // Documents list.
            return ObjectCreator.ConvertObject(obj, typeof (Document)) as Document;
        }

        #region ICloneable Members

        public object Clone()
        {
            // The deep clone means child lists and objects are not shared with the copy.
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion
    }
}
