using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using BarcObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Meltetix.Objects
{

    [ComVisible(false)]
    public class RecordsI : Records, IRecords, IList<IRecord>
    {

        private class InternalEnumerator : IEnumerator<IRecord>
        {
            private IEnumerator<Record> _Enumerator;

            public InternalEnumerator(IEnumerator<Record> enumerator)
            {
                _Enumerator = enumerator;
            }

            #region IEnumerator<IRecord> Members

            IRecord IEnumerator<IRecord>.Current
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

        #region IList<IRecord> Members

        public int IndexOf(IRecord item)
        {
            return base.IndexOf(Record.ConvertFromModel(item));
        }

        public void Insert(int index, IRecord item)
        {
            base.Insert(index, Record.ConvertFromModel(item));
        }

        public new IRecord this[int index]
        {
            get { return base[index]; }
            set { base[index] = Record.ConvertFromModel(value); }
        }

        #endregion

        #region ICollection<IRecord> Members

        public void Add(IRecord item)
        {
            base.Add(Record.ConvertFromModel(item));
        }

        public bool Contains(IRecord item)
        {
            return base.Contains(Record.ConvertFromModel(item));
        }

        public void CopyTo(IRecord[] array, int arrayIndex)
        {
            throw new Exception("Not implement.");
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IRecord item)
        {
            return base.Remove(Record.ConvertFromModel(item));
        }

        #endregion

        #region IEnumerable<IRecord> Members

        public new IEnumerator<IRecord> GetEnumerator()
        {
            return new InternalEnumerator(base.GetEnumerator());
        }

        #endregion
    }


    /// <summary>
    /// Список записей
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [GeneratedCode("xsd", "2.0.50727.42")]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    [XmlRoot("Records", Namespace = "http://wellarex.com/schemas/Barc/1.4/answerCommands.xsd", IsNullable = false)]
    [XmlInclude(typeof(User))]
    [XmlInclude(typeof(Error))]
    [XmlInclude(typeof(Item))]
    [ComVisible(false)]
    public class Records : List<Record>, ICloneable
    {

        #region ICloneable Members

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion

        // Convertion from interface to object
        public static Records ConvertFromModel(IRecords list)
        {
            return ObjectCreator.ConvertCollection(list, typeof (Records)) as Records;
        }

        // Convertion from object to interface
        public static IRecords ConvertToModel(Records list)
        {
            return ObjectCreator.ConvertCollection(list, typeof(RecordsI)) as IRecords;
        }
    }
}
