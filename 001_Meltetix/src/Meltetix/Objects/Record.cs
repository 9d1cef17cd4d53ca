/*
 * Record holds one scanned entry, storing its barcode, user, serial numbers, error and item as
 * interface references and exposing each again through a concrete-typed property. The
 * interface-typed properties are marked XmlIgnore, so XML serialization uses only the concrete
 * ones, whose getters convert the stored reference with that type's ConvertFromModel. Quantities,
 * price, name, place and scan time are plain field-backed values.
 */
using BarcObjectModel;
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Meltetix.Objects
{
    /// <summary>
    /// These XmlInclude attributes let XmlSerializer recognise the User, Error and Item types when
    /// it serializes a Record.
    /// </summary>
    [XmlInclude(typeof(User))]
    [XmlInclude(typeof(Error))]
    [XmlInclude(typeof(Item))]
    [ComVisible(false)]
    public class Record : IRecord, ICloneable
    {
        private IBarCode barCode;
        private decimal totalQuantity;
        private decimal actualQuantity;
        private decimal price;
        private string name;
        private string place;
        private IUser user;
        private DateTime scanDateTime;
        private ISerialNumbers serialNumbers;
        private IError error;
        private IItem item;
        [XmlIgnore]
        public IBarCode BarCodeObject { get => barCode; set => barCode = value; }
        public BarCode BarCode
        {
            get { return BarCode.ConvertFromModel(barCode); }
            // The setter stores the given object itself in the interface field, and only the
            // getter converts.
            set { barCode = value; }
        }
        /// <summary>
        /// Quantity reads and writes the totalQuantity field, which is kept apart from
        /// ActualQuantity.
        /// </summary>
        public decimal Quantity { get => totalQuantity; set => totalQuantity = value; }
        public decimal ActualQuantity { get => actualQuantity; set => actualQuantity = value; }
        public decimal Price { get => price; set => price = value; }
        public string Name { get => name; set => name = value; }
        public string Place { get => place; set => place = value; }
        [XmlIgnore]
        public IUser UserObject { get => user; set => user = value; }
        public User User
        {
            get { return User.ConvertFromModel(user); }
            set { user = value; }
        }
        public DateTime ScanDateTime { get => scanDateTime; set => scanDateTime = value; }
        [XmlIgnore]
        public ISerialNumbers SerialNumbersObject { get => serialNumbers; set => serialNumbers = value; }
        private bool reqSNs = false; 
        public bool ReqSNs {
            get { return reqSNs; }
            set { reqSNs = value; }
        }
        public SerialNumbers SerialNumbers
        {
            get { return Objects.SerialNumbers.ConvertFromModel(serialNumbers); }
            // Unlike the other concrete-typed setters, this one passes the value through
            // ConvertToModel before storing it.
            set { serialNumbers = Objects.SerialNumbers.ConvertToModel(value); }
        }
        [XmlIgnore]
        public IError ErrorObject { get => error; set => error = value; }
        public Error Error
        {
            get { return Error.ConvertFromModel(error); }
            set { error = value; }
        }
        [XmlIgnore]
        public IItem ItemObject { get => item; set => item = value; }
        public Item Item
        {
            get { return Item.ConvertFromModel(item); }
            set { item = value; }
        }

        public static Record ConvertFromModel(IRecord obj)
        {
            // The as cast gives null, not an exception, when the converted object is not a Record.
            return ObjectCreator.ConvertObject(obj, typeof(Record)) as Record;
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy that still shares the interface references, and
            // that copy is passed to CreateDeepClone.
            return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
        }
    }
}
