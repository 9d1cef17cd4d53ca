/*
 * Adapts lists of Document to the IDocuments and IList<IDocument> interfaces. Documents is a plain
 * List<Document>. DocumentsI derives from it and converts each incoming IDocument with
 * Document.ConvertFromModel before storing it. Reads and enumeration hand back the stored Document
 * objects typed as IDocument. The static converters move whole lists between the two types through
 * ObjectCreator.ConvertCollection.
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
    public class DocumentsI : Documents, IDocuments, IList<IDocument>
    {
        /// <summary>
        /// Wraps the list's Document enumerator; elements are returned unconverted, typed as
        /// IDocument.
        /// </summary>
        private class InternalEnumerator : IEnumerator<IDocument>
        {
            private IEnumerator<Document> _Enumerator;

            public InternalEnumerator(IEnumerator<Document> enumerator)
            {
                _Enumerator = enumerator;
            }

            #region IEnumerator<IDocument> Members

            IDocument IEnumerator<IDocument>.Current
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

        #region IList<IDocument> Members

        public int IndexOf(IDocument item)
        {
            // Document does not override Equals, so IndexOf, Contains and Remove match by
            // reference against the converted object.
            return base.IndexOf(Document.ConvertFromModel(item));
        }

        public void Insert(int index, IDocument item)
        {
            base.Insert(index, Document.ConvertFromModel(item));
        }

        /// <summary>
        /// Hides the List&lt;Document&gt; indexer; through a base-typed reference the setter skips
        /// conversion.
        /// </summary>
        public new IDocument this[int index]
        {
            get { return base[index]; }
            set { base[index] = Document.ConvertFromModel(value); }
        }

        #endregion

        #region ICollection<IDocument> Members

        public void Add(IDocument item)
        {
            base.Add(Document.ConvertFromModel(item));
        }

        public bool Contains(IDocument item)
        {
            return base.Contains(Document.ConvertFromModel(item));
        }

        public void CopyTo(IDocument[] array, int arrayIndex)
        {
            throw new Exception("Not implement.");
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IDocument item)
        {
            return base.Remove(Document.ConvertFromModel(item));
        }

        #endregion

        #region IEnumerable<IDocument> Members

        /// <summary>
        /// Hides List.GetEnumerator so that iteration through a DocumentsI variable yields
        /// IDocument.
        /// </summary>
        public new IEnumerator<IDocument> GetEnumerator()
        {
            return new InternalEnumerator(base.GetEnumerator());
        }

        #endregion
    }


    /// <summary>
    /// Список документов
    /// </summary>
    [ComVisible(false)]
    public class Documents : List<Document>, ICloneable
    {
        public static Documents ConvertFromModel(IDocuments list)
        {
            return ObjectCreator.ConvertCollection(list, typeof(Documents)) as Documents;
        }

        public static IDocuments ConvertToModel(Documents list)
        {
            // Converts into DocumentsI so the result implements IDocuments; the as cast yields
            // null if the conversion returns another type.
            return ObjectCreator.ConvertCollection(list, typeof(DocumentsI)) as IDocuments;
        }

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
