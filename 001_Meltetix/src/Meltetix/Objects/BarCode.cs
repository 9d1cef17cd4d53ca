/*
 * Wraps barcode values for the BarcObjectModel interfaces. BarCode holds one code string and an
 * error, BarCodes is a plain List<BarCode>, and BarCodesI derives from it so the same list can be
 * handed out as IBarCodes. Every IBarCode that enters BarCodesI is first passed through
 * BarCode.ConvertFromModel. Reads and enumeration return the stored BarCode objects typed as
 * IBarCode. The static BarCodes converters move a whole list between the two collection types
 * through ObjectCreator.ConvertCollection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;
using BarcObjectModel;

namespace Meltetix.Objects
{
	#region Наборы штрих-кодов

    [ComVisible(false)]
    public class BarCodesI : BarCodes, IBarCodes, IList<IBarCode>
    {
        /// <summary>
        /// Adapts the list's BarCode enumerator to IEnumerator&lt;IBarCode&gt;; each element is
        /// returned unconverted, which works because BarCode implements IBarCode.
        /// </summary>
        private class InternalEnumerator : System.Collections.Generic.IEnumerator<IBarCode>
        {
            private System.Collections.Generic.IEnumerator<BarCode> _Enumerator;

            public InternalEnumerator(System.Collections.Generic.IEnumerator<BarCode> enumerator)
            {
                _Enumerator = enumerator;
            }

            #region IEnumerator<IBarCode> Members

            IBarCode System.Collections.Generic.IEnumerator<IBarCode>.Current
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

        #region IList<IBarCode> Members

        public int IndexOf(IBarCode item)
        {
            // BarCode does not override Equals, so the search compares references against the
            // object that ConvertFromModel returns.
            return base.IndexOf(BarCode.ConvertFromModel(item));
        }

        public void Insert(int index, IBarCode item)
        {
            base.Insert(index, BarCode.ConvertFromModel(item));
        }

        /// <summary>
        /// Hides the List&lt;BarCode&gt; indexer; code that holds this object as a
        /// List&lt;BarCode&gt; reaches the base indexer, and its setter does no conversion.
        /// </summary>
        public new IBarCode this[int index]
        {
            get { return base[index]; }
            set { base[index] = BarCode.ConvertFromModel(value); }
        }

        #endregion

        #region ICollection<IBarCode> Members

        public void Add(IBarCode item)
        {
            base.Add(BarCode.ConvertFromModel(item));
        }

        public bool Contains(IBarCode item)
        {
            return base.Contains(BarCode.ConvertFromModel(item));
        }

        public void CopyTo(IBarCode[] array, int arrayIndex)
        {
            throw new Exception("Not implement.");
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IBarCode item)
        {
            return base.Remove(BarCode.ConvertFromModel(item));
        }

        #endregion

        #region IEnumerable<IBarCode> Members

        /// <summary>
        /// Hides List.GetEnumerator, so a foreach over a BarCodesI variable yields IBarCode;
        /// through a List&lt;BarCode&gt; reference the base enumerator is used instead.
        /// </summary>
        public new IEnumerator<IBarCode> GetEnumerator()
        {
            return new InternalEnumerator(base.GetEnumerator());
        }

        #endregion
    }

    /// <summary>
    /// Набор Штрих Кода
    /// </summary>
    [ComVisible(false)]
    public class BarCodes : System.Collections.Generic.List<BarCode>, ICloneable
    {
        #region ICloneable Members

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion


        // Convertion from interface to object
        public static BarCodes ConvertFromModel(IBarCodes list)
        {
            // The as cast yields null when the converted object is not a BarCodes.
            return ObjectCreator.ConvertCollection(list, typeof (BarCodes)) as BarCodes;
        }

        // Convertion from object to interface
        public static IBarCodes ConvertToModel(BarCodes list)
        {
            // Targets BarCodesI rather than BarCodes so the result implements IBarCodes; the as
            // cast yields null otherwise.
            return ObjectCreator.ConvertCollection(list, typeof (BarCodesI)) as IBarCodes;
        }
    }

	#endregion


	/// <summary>
	/// Штрих Код
	/// </summary>
    [ComVisible(false)]
    public class BarCode : IBarCode, ICloneable
	{
		public BarCode()
		{}

		public BarCode(string barCode)
		{
			this.barCode = barCode;
		}

		/// <summary>
		/// Значение ШК
		/// </summary>
		[XmlText]
		public string Code
		{
			// XmlText writes the code as the element's text content, not as a child element.
			get { return barCode; }
			set { barCode = value; }
		}

		/// <summary>
		/// Excluded from XML; the same error field is also exposed as Error.
		/// </summary>
		[XmlIgnore]
		public IError ErrorObject
		{
			get { return error; }
			set { error = value; }
		}

		[XmlIgnore]
		public Error Error
		{
			// The getter converts the stored IError through Error.ConvertFromModel on every read,
			// while the setter stores the Error object itself, so both properties share one field.
			get { return Error.ConvertFromModel(error); }
			set { error = value; }
		}

		private string barCode;
		private IError error;

        // Convertion from interface to object
        public static BarCode ConvertFromModel(IBarCode obj)
        {
            return ObjectCreator.ConvertObject(obj, typeof (BarCode)) as BarCode;
        }

        #region ICloneable Members

        public object Clone()
        {
            // Passes a shallow MemberwiseClone copy to ObjectCreator.CreateDeepClone and returns
            // its result.
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion
    }

}
