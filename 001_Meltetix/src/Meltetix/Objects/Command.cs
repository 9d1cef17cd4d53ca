/*
 * Models one XML-serializable command. OperationType selects the action, and depending on it
 * Items, Users, Records, Documents, Val or Error carry the payload. Each payload constructor sets
 * only its own field plus the type. GetErrorType maps a command type to an Error.ErrorType.
 * DocumentTypeStr writes the document type into XML only for the two document commands that use
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;
using BarcObjectModel;

namespace Meltetix.Objects
{
	/// <summary>
	/// Команда ПТС
	/// </summary>
	[ComVisible(false)]
    public class Command : ICloneable
	{
		/// <summary>
		/// Тип команды
		/// </summary>
		public enum CommandType
		{
			None,
			AddItems,
			AddUsers,
			GetAllRecords,
			GetCountRecords,
			DeleteAllUsers,
			DeleteAllItems,
			DeviceSetup,
			UpdateItems,
			GetCountDocuments,
			GetDocumentsList,
			GetAllDocuments,
			GetDocuments,
			GetFullDocuments,
			DeleteAllDocuments,
			DeleteDocuments,
			AddDocuments,
			UpdateDocuments
		}


		private CommandType operationType;
		private int order;
		private int mode;
		private Error error;
		private Items items;
		private int val;
		private Records records;
		private IDocuments documents;
		/// <summary>
		/// Starts as Ordered, so GetCountDocuments and DeleteAllDocuments commands write Ordered
		/// unless the type is changed.
		/// </summary>
		private DocumentType documentType = DocumentType.Ordered;
		private Users users;

		public Command()
		{
		}

		public Command(CommandType operationType)
		{
			OperationType = operationType;
		}

		public Command(CommandType operationType, Items items)
		{
			Items = items;
			OperationType = operationType;
		}

		public Command(CommandType operationType, Users users)
		{
			Users = users;
			OperationType = operationType;
		}

		public Command(CommandType operationType, Records records)
		{
			Records = records;
			OperationType = operationType;
		}

		/// <summary>
		/// The count is stored in Val, which is serialized as the Value element.
		/// </summary>
		public Command(CommandType operationType, int count)
		{
			Val = count;
			OperationType = operationType;
		}

		/// <summary>
		/// Builds a fresh Error from the given type; no payload field is set.
		/// </summary>
		public Command(CommandType operationType, Error.ErrorType errorType)
		{
			error = new Error(errorType);
			OperationType = operationType;
		}

		/// <summary>
		/// Тип команды
		/// </summary>
		[XmlAttribute("Operation")]
		public CommandType OperationType
		{
			get { return operationType; }
			set { operationType = value; }
		}

		/// <summary>
		/// Порядковый номер команды
		/// </summary>
		[XmlAttribute()]
		public int Order
		{
			get { return order; }
			set { order = value; }
		}

		public int Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		/// <summary>
		/// Ошибка прочтения | записи | Совершения действия 
		/// </summary>
		public Error Error
		{
			get { return error; }
			set { error = value; }
		}

		/// <summary>
		/// Обновление номенклатуры
		/// </summary>
		public Items Items
		{
			get { return items; }
			set { items = value; }
		}

		/// <summary>
		/// Значение (кол-во записей)
		/// </summary>
		[XmlElement("Value", IsNullable = false)]
		public int Val
		{
			get { return val; }
			set { val = value; }
		}

		/// <summary>
		/// Список записей
		/// </summary>
		public Records Records
		{
			get { return records; }
			set { records = value; }
		}

		/// <summary>
		/// Список документов
		/// </summary>
		public Documents Documents
		{
			// Documents are held as IDocuments. The setter converts the list to DocumentsI, and
			// the getter converts it back to a Documents on every read.
			get { return Documents.ConvertFromModel(documents); }
			set { documents = Documents.ConvertToModel(value); }
		}

		/// <summary>
		/// Hidden from XML; DocumentTypeStr carries this value instead.
		/// </summary>
		[XmlIgnore]
		public DocumentType DocumentType
		{
			get { return this.documentType; }
			set { this.documentType = value; }
		}

		[XmlElement("DocumentType")]
		public string DocumentTypeStr
		{
			// Gives a name only for GetCountDocuments or DeleteAllDocuments with a non-Default
			// type, and null otherwise, so XmlSerializer omits the element. For example,
			// GetCountDocuments with Ordered writes "Ordered", while AddDocuments writes nothing.
			get { return ((OperationType == CommandType.GetCountDocuments || OperationType == CommandType.DeleteAllDocuments) && this.documentType != DocumentType.Default) ? this.documentType.ToString() : null; }
			// Enum.Parse throws on null or on a name that is not a DocumentType member.
			set {    if (Enum.Parse(typeof(DocumentType), value) != null) this.documentType = (DocumentType)Enum.Parse(typeof(DocumentType), value); }
		}

		/// <summary>
		/// Список пользователей
		/// </summary>
		public Users Users
		{
			get { return users; }
			set { users = value; }
		}



		internal static Error.ErrorType GetErrorType(CommandType commandType)
		{
			// Only the first seven command types have their own mapping; for example,
			// GetCountDocuments or DeviceSetup falls to the default branch and yields Undefined.
			switch (commandType)
			{
				case CommandType.None: return Error.ErrorType.None;
				case CommandType.AddItems: return Error.ErrorType.NoSendItems;
				case CommandType.AddUsers: return Error.ErrorType.NoSendUser;
				case CommandType.GetAllRecords: return Error.ErrorType.NoReadRecord;
				case CommandType.GetCountRecords: return Error.ErrorType.GetCountRecords;
				case CommandType.DeleteAllUsers: return Error.ErrorType.NoDeleteUsers;
				case CommandType.DeleteAllItems: return Error.ErrorType.NoDeleteItems;
				default: return Error.ErrorType.Undefined;
			}
		}

		public object Clone()
		{
			// Shallow MemberwiseClone copy handed to ObjectCreator.CreateDeepClone.
			return ObjectCreator.CreateDeepClone(MemberwiseClone());
		}
	}
}
