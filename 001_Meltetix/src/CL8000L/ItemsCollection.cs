/*
 * A List of Item with no members beyond those List provides.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CL8000L
{
    [ComVisible(false)] /* needed */
    public class ItemsCollection : List<Item>
    {
        public ItemsCollection() : base() { }
    }
}
