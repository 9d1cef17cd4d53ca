using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Ixneren.Tools.ComponentModel.Design {
    /// <summary>
    /// Interface pre triedy, ktore pouzivaju dynamicke attributy
    /// </summary>
    public interface IDynamicAttributeManager {
	/// <summary>
	/// Nastavuje aj vracia DynamicAttributeManager
	/// </summary>
	[Browsable(false)]
	[XmlIgnore]
	DynamicAttributeManager DynamicAttributeManager {
	    // TypeDescriptor and XmlSerializer read attributes from the implementing class, not from
	    // this interface, so implementers must repeat Browsable(false) and XmlIgnore.
	    get;
	    set;
	}
	/// <summary>
	/// Nastavuje aj vracia PropertyGrid
	/// </summary>
	[Browsable(false)]
	[XmlIgnore]
	PropertyGrid PropertyGrid {
	    get;
	    set;
	}
	/// <summary>
	/// Obnovuje zobrazene informacie tykajuce sa attributov
	/// </summary>
	void Refresh();
    }
}
