using System;
using System.ComponentModel;

namespace Ixneren.Tools.ComponentModel.Design
{
    /// <summary>
    /// Základ pre nastavenia, ktoré sa v PropertyGrid rozbaľujú a ukladajú do XML.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ExpandableObject
    {
    }
}
