using System;
using System.Runtime.InteropServices;
using BarcObjectModel;
using Ixneren.Tools.Sys;

namespace Meltetix.Objects
{
    /// <summary>
    /// Vytvára objekty modelu pre ovládače zariadení a prevádza objekty a zoznamy medzi rozhraniami
    /// modelu a triedami programu.
    /// </summary>
    [ComVisible(false)]
    public class ObjectCreator : IObjectCreator
    {
        public IError CreateError()
        {
            return new Error(Error.ErrorType.Undefined) { Count = 1 };
        }

        public IError CreateError(Exception ex)
        {
            return new Error(Error.ErrorType.Undefined, ex.Message) { Count = 1 };
        }

        public ICustomer CreateCustomer()
        {
            return new Customer();
        }

        public IBarCode CreateBarCode(string code)
        {
            return new BarCode(code);
        }

        public IBarCodes CreateBarCodes()
        {
            return new BarCodesI();
        }

        public IItem CreateItem()
        {
            return new Item();
        }

        public IItem CreateItem(string id, string code, string name, decimal quantity, decimal price, string text, Status status)
        {
            IItem item = new Item() { Id = id, Name = name, Quantity = quantity, Price = price, Text = text, Status = status };
            item.BarCodesObject = CreateBarCodes();
            item.BarCodesObject.Add(CreateBarCode(code));
            return item;
        }

        public IItems CreateItems()
        {
            return new ItemsI();
        }

        public IUser CreateUser()
        {
            return new User();
        }

        public IUser CreateUser(string userCode, string firstName, string lastName, string name, string password)
        {
            return new User() { UserCode = userCode, Name = name, Password = password };
        }

        public IUsers CreateUsers()
        {
            return new UsersI();
        }

        public IRecord CreateRecord()
        {
            return new Record();
        }

        public IRecords CreateRecords()
        {
            return new RecordsI();
        }

        public ISerialNumber CreateSerialNumber()
        {
            return new SerialNumber();
        }

        public ISerialNumbers CreateSerialNumbers()
        {
            return new SerialNumbersI();
        }

        public IDocument CreateDocumet()
        {
            return new Document();
        }

        public IDocuments CreateDocumets()
        {
            return new DocumentsI();
        }

        public static object ConvertObject(object obj, Type type)
        {
            return CloningConverting.ConvertObject(obj, type);
        }

        /// <summary>
        /// Typ prvku sa berie z generického základu zoznamu (List&lt;T&gt;).
        /// </summary>
        public static object ConvertCollection(object list, Type collectionType)
        {
            Type t = collectionType;
            while (!(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))) t = t.BaseType;
            return CloningConverting.ConvertCollection(list, collectionType, t.GetGenericArguments()[0]);
        }

        public static object CreateDeepClone(object memberwiseClone)
        {
            return CloningConverting.CreateDeepClone(memberwiseClone);
        }
    }
}
