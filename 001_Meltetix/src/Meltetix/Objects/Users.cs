using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;
using BarcObjectModel;

namespace Meltetix.Objects
{
    /// <summary>
    /// This adapter exposes Users through IUsers. Each IUser that comes in is converted to User
    /// before it is stored.
    /// </summary>
    [ComVisible(false)]
    public class UsersI : Users, IUsers, IList<IUser>
    {
        /// <summary>
        /// This wraps the base enumerator so each element is returned as IUser.
        /// </summary>
        private class InternalEnumerator : IEnumerator<IUser>
        {
            private IEnumerator<User> _Enumerator;

            public InternalEnumerator(IEnumerator<User> enumerator)
            {
                _Enumerator = enumerator;
            }

            #region IEnumerator<IUser> Members

            IUser IEnumerator<IUser>.Current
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

        #region IList<IUser> Members

        public int IndexOf(IUser item)
        {
            // The lookup uses the converted object, so a match depends on User equality.
            return base.IndexOf(Meltetix.Objects.User.ConvertFromModel(item));
        }

        public void Insert(int index, IUser item)
        {
            base.Insert(index, Meltetix.Objects.User.ConvertFromModel(item));
        }

        public new IUser this[int index]
        {
            get { return base[index]; }
            set { base[index] = Meltetix.Objects.User.ConvertFromModel(value); }
        }

        #endregion

        #region ICollection<IUser> Members

        public void Add(IUser item)
        {
            base.Add(Meltetix.Objects.User.ConvertFromModel(item));
        }

        public bool Contains(IUser item)
        {
            return base.Contains(Meltetix.Objects.User.ConvertFromModel(item));
        }

        public void CopyTo(IUser[] array, int arrayIndex)
        {
            throw new Exception("Not implement.");
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IUser item)
        {
            return base.Remove(Meltetix.Objects.User.ConvertFromModel(item));
        }

        #endregion

        #region IEnumerable<IUser> Members

        /// <summary>
        /// This hides the base enumerator so a foreach over UsersI yields IUser.
        /// </summary>
        public new IEnumerator<IUser> GetEnumerator()
        {
            return new InternalEnumerator(base.GetEnumerator());
        }

        #endregion
    }


    /// <summary>
    /// Zoznam užívateľov
    /// </summary>
    [ComVisible(false)]
    public class Users : List<User>, ICloneable
    {
        // Convertion from interface to object
        public static Users ConvertFromModel(IUsers list)
        {
            return ObjectCreator.ConvertCollection(list, typeof (Users)) as Users;
        }

        // Convertion from object to interface
        public static IUsers ConvertToModel(Users list)
        {
            return ObjectCreator.ConvertCollection(list, typeof (UsersI)) as IUsers;
        }

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
