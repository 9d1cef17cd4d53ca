/*
 * Adapts lists of SerialNumber to ISerialNumbers and IList<ISerialNumber>. SerialNumbers is a
 * plain List<SerialNumber>. SerialNumbersI derives from it and converts each incoming
 * ISerialNumber with SerialNumber.ConvertFromModel before storing it. Reads and enumeration return
 * the stored objects typed as ISerialNumber. The static converters move whole lists between the
 * two types through ObjectCreator.ConvertCollection.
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
    public class SerialNumbersI : SerialNumbers, ISerialNumbers, IList<ISerialNumber>
    {
        /// <summary>
        /// Wraps the list's SerialNumber enumerator; elements are returned unconverted, typed as
        /// ISerialNumber.
        /// </summary>
        private class InternalEnumerator : IEnumerator<ISerialNumber>
        {
            private IEnumerator<SerialNumber> _Enumerator;

            public InternalEnumerator(IEnumerator<SerialNumber> enumerator)
            {
                _Enumerator = enumerator;
            }

            #region IEnumerator<ISerialNumber> Members

            ISerialNumber IEnumerator<ISerialNumber>.Current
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

        #region IList<ISerialNumber> Members

        public int IndexOf(ISerialNumber item)
        {
            // SerialNumber does not override Equals, so IndexOf, Contains and Remove match by
            // reference against the converted object.
            return base.IndexOf(SerialNumber.ConvertFromModel(item));
        }

        public void Insert(int index, ISerialNumber item)
        {
            base.Insert(index, SerialNumber.ConvertFromModel(item));
        }

        /// <summary>
        /// Hides the List&lt;SerialNumber&gt; indexer; through a base-typed reference the setter
        /// skips conversion.
        /// </summary>
        public new ISerialNumber this[int index]
        {
            get { return base[index]; }
            set { base[index] = SerialNumber.ConvertFromModel(value); }
        }

        #endregion

        #region ICollection<ISerialNumber> Members

        public void Add(ISerialNumber item)
        {
            base.Add(SerialNumber.ConvertFromModel(item));
        }

        public bool Contains(ISerialNumber item)
        {
            return base.Contains(SerialNumber.ConvertFromModel(item));
        }

        public void CopyTo(ISerialNumber[] array, int arrayIndex)
        {
            throw new Exception("Not implement.");
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(ISerialNumber item)
        {
            return base.Remove(SerialNumber.ConvertFromModel(item));
        }

        #endregion

        #region IEnumerable<ISerialNumber> Members

        /// <summary>
        /// Hides List.GetEnumerator so that iteration through a SerialNumbersI variable yields
        /// ISerialNumber.
        /// </summary>
        public new IEnumerator<ISerialNumber> GetEnumerator()
        {
            return new InternalEnumerator(base.GetEnumerator());
        }

        #endregion
    }

    /// <summary>
    /// Список серийных номеров
    /// </summary>
    [ComVisible(false)]
    public class SerialNumbers : List<SerialNumber>, ICloneable
    {
        #region ICloneable Members

        public object Clone()
        {
            // Shallow MemberwiseClone copy handed to ObjectCreator.CreateDeepClone.
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion


        // Convertion from interface to object
        public static SerialNumbers ConvertFromModel(ISerialNumbers list)
        {
            return ObjectCreator.ConvertCollection(list, typeof (SerialNumbers)) as SerialNumbers;
        }

        // Convertion from object to interface
        public static ISerialNumbers ConvertToModel(SerialNumbers list)
        {
            // Targets SerialNumbersI so the result implements ISerialNumbers; the as cast yields
            // null otherwise.
            return ObjectCreator.ConvertCollection(list, typeof (SerialNumbersI)) as ISerialNumbers;
        }
    }
}
