/*
 * Holds one serial number string with a Negative flag and an error. Only SerialNo goes to XML, as
 * the element's text content. Error reads convert the stored IError through
 * Error.ConvertFromModel, while Error writes store the object directly.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using BarcObjectModel;

namespace Meltetix.Objects
{
    /// <summary>
    /// Серийный номер
    /// </summary>
    [ComVisible(false)]
    public class SerialNumber : ISerialNumber, ICloneable
    {
        private bool negative;
        private string serialNo;
        private IError error;

        public SerialNumber()
        {
        }
		/// <summary>
		/// Assigns through the SerialNo property rather than the field.
		/// </summary>
		public SerialNumber(string serialNo)
		{
			SerialNo = serialNo;
		}

        /// <summary>
        /// Значение недопустимости данного серийного номера
        /// </summary>
        [XmlIgnore]
        public bool Negative
        {
            get { return negative; }
            set { negative = value; }
        }

        /// <summary>
        /// Значение серийного номера
        /// </summary>
        [XmlText]
        public string SerialNo
        {
            get { return serialNo; }
            set { serialNo = value; }
        }

        [XmlIgnore]
        public IError ErrorObject
        {
            get { return error; }
            set { error = value; }
        }

        [XmlIgnore]
        public Error Error
        {
            // Converted from the shared error field on every read; both Error and ErrorObject are
            // left out of XML.
            get { return Error.ConvertFromModel(error); }
            set { error = value; }
        }

        // Convertion from interface to object
        public static SerialNumber ConvertFromModel(ISerialNumber obj)
        {
            // The as cast yields null if the conversion returns something other than a
            // SerialNumber.
            return ObjectCreator.ConvertObject(obj, typeof (SerialNumber)) as SerialNumber;
        }

        #region ICloneable Members

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }

        #endregion
    }
}
