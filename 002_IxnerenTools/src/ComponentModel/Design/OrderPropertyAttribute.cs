using System;

namespace Ixneren.Tools.ComponentModel.Design
{
    /// <summary>
    /// Poradie property pri zobrazení.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OrderPropertyAttribute : Attribute
    {
        public OrderPropertyAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
