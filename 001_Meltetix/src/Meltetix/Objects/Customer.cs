using System;
using System.Runtime.InteropServices;
using BarcObjectModel;

namespace Meltetix.Objects
{
    /// <summary>
    /// Zákazník dokladu
    /// </summary>
    [ComVisible(false)]
    public class Customer : ICustomer, ICloneable
    {
        private string customerCode;

        public string CustomerCode
        {
            get { return customerCode; }
            set { customerCode = value; }
        }

        // Convertion from interface to object
        public static Customer ConvertFromModel(ICustomer obj)
        {
            return ObjectCreator.ConvertObject(obj, typeof(Customer)) as Customer;
        }

        public object Clone()
        {
            return ObjectCreator.CreateDeepClone(MemberwiseClone());
        }
    }
}
