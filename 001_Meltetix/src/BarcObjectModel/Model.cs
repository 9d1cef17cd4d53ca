/*
 * Defines the device-neutral model that the program and its device drivers exchange: data
 * interfaces for items, users, records, serial numbers and documents, list interfaces for each,
 * and the IDatabank driver contract. A driver builds its results through the IObjectCreator it is
 * given, reports progress through the IProgessBar it is given, and hands read records to Backup
 * subscribers. CloseRequest is the flag a caller sets to ask a running driver to stop.
 */
using System;
using System.Collections.Generic;

namespace BarcObjectModel
{
    public enum DocumentType { None, Default, Input, Issue, Ordered }

    /// <summary>
    /// The numeric values are set explicitly, so converting a Status to or from a number does not
    /// depend on the order of the members.
    /// </summary>
    public enum Status { NotProcessed = 0, Processed = 1, Changed = 2 }

    public enum OperationType
    {
        ExportItems, DeleteItems, DeleteAllItems, ImportRecords, DeleteRecords, GetCountRecords,
        ExportUsers, DeleteUsers, DeleteAllUsers, GetCountDocuments, GetDocumentsList, GetAllDocuments,
        GetDocuments, GetFullDocuments, DeleteDocuments, DeleteAllDocuments, AddDocuments
    }

    /// <summary>
    /// Databank subscribes only when a backup file is configured, and each call overwrites that
    /// file with the records as XML.
    /// </summary>
    public delegate void BackupHandler(IRecords records);

    /// <summary>
    /// Databank counts an element as failed only when its error's Text is not null or empty, so an
    /// error object with no text is not counted as a failure.
    /// </summary>
    public interface IError { string Text { get; set; } }

    public interface ICustomer { string CustomerCode { get; set; } }

    public interface IBarCode { string Code { get; set; } }

    public interface IItem : ICloneable
    {
        string Id { get; set; }
        string Name { get; set; }
        decimal Quantity { get; set; }
        decimal Price { get; set; }
        string Text { get; set; }
        Status Status { get; set; }
        IBarCodes BarCodesObject { get; set; }
        IError ErrorObject { get; set; }
    }

    public interface IUser
    {
        string UserCode { get; set; }
        string Name { get; set; }
        string Password { get; set; }
        IError ErrorObject { get; set; }
    }

    public interface ISerialNumber : ICloneable
    {
        string SerialNo { get; set; }
        IError ErrorObject { get; set; }
    }

    /// <summary>
    /// UserObject and SerialNumbersObject may be null; Databank checks both for null before it
    /// counts their errors.
    /// </summary>
    public interface IRecord
    {
        IBarCode BarCodeObject { get; set; }
        decimal Quantity { get; set; }
        decimal ActualQuantity { get; set; }
        decimal Price { get; set; }
        string Name { get; set; }
        string Place { get; set; }
        bool ReqSNs { get; set; }
        DateTime ScanDateTime { get; set; }
        IUser UserObject { get; set; }
        IItem ItemObject { get; set; }
        ISerialNumbers SerialNumbersObject { get; set; }
        IError ErrorObject { get; set; }
    }

    public interface IDocument
    {
        string Id { get; set; }
        string DocumentId { get; set; }
        DocumentType DocumentType { get; set; }
        string Text { get; set; }
        decimal Price { get; set; }
        decimal ActualPrice { get; set; }
        int RecordsCount { get; set; }
        Status Status { get; set; }
        ICustomer CustomerObject { get; set; }
        IUser UserObject { get; set; }
        IRecords RecordsObject { get; set; }
        IError ErrorObject { get; set; }
    }

    /// <summary>
    /// These empty interfaces only give each list a named type, which IObjectCreator returns and
    /// IDatabank takes and returns.
    /// </summary>
    public interface IBarCodes : IList<IBarCode> { }
    public interface IItems : IList<IItem> { }
    public interface IUsers : IList<IUser> { }
    public interface IRecords : IList<IRecord> { }
    public interface ISerialNumbers : IList<ISerialNumber> { }
    public interface IDocuments : IList<IDocument> { }

    /// <summary>
    /// Databank's implementation checks the stop request on ProgressSet and on ProgressValue, but
    /// not on ProgressReset.
    /// </summary>
    public interface IProgessBar
    {
        void ProgressSet(int maximum, string text);
        int ProgressValue { set; }
        void ProgressReset();
    }

    /// <summary>
    /// The program supplies this to the driver, so the objects a driver returns are the program's
    /// own model classes.
    /// </summary>
    public interface IObjectCreator
    {
        IError CreateError();
        IError CreateError(Exception ex);
        ICustomer CreateCustomer();
        IBarCode CreateBarCode(string code);
        IBarCodes CreateBarCodes();
        IItem CreateItem();
        IItem CreateItem(string id, string code, string name, decimal quantity, decimal price, string text, Status status);
        IItems CreateItems();
        IUser CreateUser();
        IUser CreateUser(string userCode, string firstName, string lastName, string name, string password);
        IUsers CreateUsers();
        IRecord CreateRecord();
        IRecords CreateRecords();
        ISerialNumber CreateSerialNumber();
        ISerialNumbers CreateSerialNumbers();
        IDocument CreateDocumet();
        IDocuments CreateDocumets();
    }

    /// <summary>
    /// Databank calls Dispose in EndCommunication, after its last driver call.
    /// </summary>
    public interface IDatabank : IDisposable
    {
        string DeviceType { get; }
        IObjectCreator ObjectCreator { get; set; }
        IProgessBar ProgessBar { get; set; }
        /// <summary>
        /// Databank sets this to true when the progress window asks to stop; it never sets it back
        /// to false.
        /// </summary>
        bool CloseRequest { get; set; }
        event BackupHandler Backup;
        bool CanOperation(OperationType operationType);
        bool TestCommunication();
        /// <summary>
        /// Databank counts the errors of the returned items, not of the items it passed in.
        /// </summary>
        IItems ExportItems(IItems items, bool update);
        void DeleteAllItems();
        IRecords ImportRecords();
        int GetCountRecords();
        IUsers ExportUsers(IUsers users);
        void DeleteAllUsers();
        int GetCountDocuments(DocumentType documentType);
        IDocuments GetDocumentsList(DocumentType documentType);
        IDocuments GetAllDocuments(DocumentType documentType);
        IDocuments GetDocuments(IDocuments documents);
        IDocuments GetFullDocuments(IDocuments documents);
        void DeleteAllDocuments(DocumentType documentType);
        IDocuments DeleteDocuments(IDocuments documents);
        IDocuments AddDocuments(IDocuments documents, bool update);
    }
}
