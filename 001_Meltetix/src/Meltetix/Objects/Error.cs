using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BarcObjectModel;

namespace Meltetix.Objects
{
    /// <summary>
    /// Chyba vykonania úlohy alebo prvku
    /// </summary>
    [ComVisible(false)]
    public class Error : IError, ICloneable
    {
        public enum ErrorType
        {
            None,
            NoConnect,
            NoSendItems,
            NoSendUser,
            NoReadRecord,
            GetCountRecords,
            NoDeleteUsers,
            NoDeleteItems,
            Undefined
        }

        private ErrorType type = ErrorType.None;
        private int count;
        private string text;

        public Error()
        {
        }

        public Error(ErrorType type)
        {
            this.type = type;
        }

        public Error(ErrorType type, string text)
        {
            this.type = type;
            this.text = text;
        }

        [XmlAttribute()]
        public ErrorType Type
        {
            get { return type; }
            set { type = value; }
        }

        [XmlAttribute()]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        // Convertion from interface to object
        public static Error ConvertFromModel(IError obj)
        {
            return ObjectCreator.ConvertObject(obj, typeof(Error)) as Error;
        }

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
