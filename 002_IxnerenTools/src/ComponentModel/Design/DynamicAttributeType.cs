namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Hodnota udavajuca typ attributu prisluchajuceho k premennej v triede.
    /// Hodnota sa nastavuje v class DynamicAttributeManager, ktory meni hodnoty na zaklade hodnot z rozhrania implementujuceho rozhrania IDynamicAttributeManager
	/// </summary>
    public enum DynamicAttributeType
    {
        /// <summary>
        /// Members count up from 0 in declared order, so inserting or reordering one changes the
        /// number of every member after it.
        /// </summary>
        DisplayNameAttribute=0,
        DescriptionAttribute,
        ReadOnlyAttribute,
        BrowsableAttribute,
        CategoryAttribute,
        ListBindableAttribute,
        ListPropertyAttribute,
        BoolMethodAttribute,
        ContextMenuAttribute,
        DefaultValueAttribute,
        IgnoreDefaultValueAttribute,
    }
}
