using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using BarcObjectModel;

namespace Meltetix.Objects
{
    /// <summary>
    /// Užívateľ zariadenia
    /// </summary>
    [ComVisible(false)]
    public class User : IUser, ICloneable
    {
        private string userCode;
        private string name;
        private string password;
        private IError error;

        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        [XmlIgnore]
        public IError ErrorObject
        {
            get { return error; }
            set { error = value; }
        }

        public Error Error
        {
            get { return Error.ConvertFromModel(error); }
            set { error = value; }
        }

        // Convertion from interface to object
        public static User ConvertFromModel(IUser obj)
        {
            return ObjectCreator.ConvertObject(obj, typeof(User)) as User;
        }

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
