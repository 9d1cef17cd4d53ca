/*
 * Models goods. Item holds an id, name, quantity, price, text, status, barcodes and an error.
 * Items is a List<Item> that can look up an item by barcode, and ItemsI exposes the list as
 * IItems, converting each incoming IItem with Item.ConvertFromModel before storage. Item keeps its
 * barcodes as IBarCodes and converts them to and from BarCodes in the BarCodes property. That
 * property is the form written to XML and the one Items.GetItem reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;
using BarcObjectModel;

namespace Meltetix.Objects
{
    [ComVisible(false)]
    public class ItemsI : Items, IItems, IList<IItem>
    {
        /// <summary>
        /// Wraps the list's Item enumerator; elements are returned unconverted, typed as IItem.
        /// </summary>
        private class InternalEnumerator : IEnumerator<IItem>
        {
            private IEnumerator<Item> _Enumerator;

            public InternalEnumerator(IEnumerator<Item> enumerator)
            {
                _Enumerator = enumerator;
            }

            #region IEnumerator<IItem> Members

            IItem IEnumerator<IItem>.Current
            {
                get { return _Enumerator.Current; }
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return _Enumerator.Current; }
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return _Enumerator.MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                _Enumerator.Reset();
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
            }

            #endregion
        }

        #region IList<IItem> Members

        public int IndexOf(IItem item)
        {
            // Item does not override Equals, so IndexOf, Contains and Remove match by reference
            // against the converted object.
            return base.IndexOf(Meltetix.Objects.Item.ConvertFromModel(item));
        }

        public void Insert(int index, IItem item)
        {
            base.Insert(index, Meltetix.Objects.Item.ConvertFromModel(item));
        }

        /// <summary>
        /// Hides the List&lt;Item&gt; indexer; through a List&lt;Item&gt; reference the setter
        /// skips conversion.
        /// </summary>
        public new IItem this[int index]
        {
            get { return base[index]; }
            set { base[index] = Meltetix.Objects.Item.ConvertFromModel(value); }
        }

        #endregion

        #region ICollection<IItem> Members

        public void Add(IItem item)
        {
            base.Add(Meltetix.Objects.Item.ConvertFromModel(item));
        }

        public bool Contains(IItem item)
        {
            return base.Contains(Meltetix.Objects.Item.ConvertFromModel(item));
        }

        public void CopyTo(IItem[] array, int arrayIndex)
        {
            throw new Exception("Not implement.");
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IItem item)
        {
            return base.Remove(Meltetix.Objects.Item.ConvertFromModel(item));
        }

        #endregion

        #region IEnumerable<IItem> Members

        public new IEnumerator<IItem> GetEnumerator()
        {
            return new InternalEnumerator(base.GetEnumerator());
        }

        #endregion
    }


    /// <summary>
    /// Список товаров
    /// </summary>
    [ComVisible(false)]
    public class Items : List<Item>, ICloneable
    {
        /// <summary>
        /// Scans items in list order and returns the first whose barcodes match, or null if none
        /// do. Null items and items without barcodes are skipped, and a null barcode entry ends the
        /// scan of that item. A null or empty search matches only a null or empty code. Otherwise
        /// both sides are trimmed before comparing, so " 4601 " matches "4601".
        /// </summary>
        public IItem GetItem(string barCode)
        {
            foreach (Item i in this)
            {
                if (i == null || i.BarCodes == null)
                    continue;
                // Each read of i.BarCodes goes through BarCodes.ConvertFromModel.
                foreach (BarCode b in i.BarCodes)
                {
                    if (b == null)
                        break;
                    if (string.IsNullOrEmpty(barCode) && string.IsNullOrEmpty(b.Code))
                        return i;
                    if (!string.IsNullOrEmpty(barCode) && !string.IsNullOrEmpty(b.Code))
                        if (barCode.Trim() == b.Code.Trim())
                            return i;
                }
            }

            return null;
        }

        // Convertion from interface to object
        public static Items ConvertFromModel(IItems list)
        {
            return ObjectCreator.ConvertCollection(list, typeof (Items)) as Items;
        }

        // Convertion from object to interface
        public static IItems ConvertToModel(Items list)
        {
            // Targets ItemsI so the result implements IItems; the as cast yields null otherwise.
            return ObjectCreator.ConvertCollection(list, typeof (ItemsI)) as IItems;
        }

        #region ICloneable Members

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion
    }

    /// <summary>
    /// Товар
    /// </summary>
    [ComVisible(false)]
    public class Item : IItem, ICloneable
    {
        private string id;
        private string name;
        private decimal quantity;
        private decimal price;
        private string text;
        /// <summary>
        /// New items start as NotProcessed.
        /// </summary>
        private Status status = Status.NotProcessed;
        private IBarCodes barCodes;
        private IError error;

        /// <summary>
        /// Id is written as an XML attribute; the other simple properties become child elements.
        /// </summary>
        [XmlAttribute()]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public decimal Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public decimal Price
        {
            get { return price; }
            set { price = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public Status Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Excluded from XML; BarCodes below is the serialized form of the same field.
        /// </summary>
        [XmlIgnore]
        public IBarCodes BarCodesObject
        {
            get { return barCodes; }
            set { barCodes = value; }
        }

        /// <summary>
        /// The setter stores the result of BarCodes.ConvertToModel (a BarCodesI), and the getter
        /// converts it back to BarCodes on every read.
        /// </summary>
        public BarCodes BarCodes
        {
            get { return Objects.BarCodes.ConvertFromModel(barCodes); }
            set { barCodes = Objects.BarCodes.ConvertToModel(value); }
        }

        [XmlIgnore]
        public IError ErrorObject
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Not marked XmlIgnore, so an item's error is serialized. The getter converts the stored
        /// IError on each read, and the setter stores the Error itself.
        /// </summary>
        public Error Error
        {
            get { return Error.ConvertFromModel(error); }
            set { error = value; }
        }

        // Convertion from interface to object
        public static Item ConvertFromModel(IItem obj)
        {
            return ObjectCreator.ConvertObject(obj, typeof(Item)) as Item;
        }

        public object Clone()
        {
            // Shallow MemberwiseClone copy handed to ObjectCreator.CreateDeepClone.
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
