using System.Windows.Forms;
using System.Drawing;

namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Contract between a collection and CollectionPropertyEditorControl.
	/// </summary>
	public interface ICollectionPropertyEditor
	{
        string FormText {get;}
        Icon FormIcon {get;}
        bool IsFormIcon {get;}
        object Copy();
        /// <summary>
        /// subezliv3e porovna stav a alokuje iv CollectionPropertyEditorControl
        /// </summary>
        bool ControlNewValue(object newValue);
        bool CanAddItem {get;}
        bool CanRemoveItem {get;}
        /// <summary>
        /// prida novu polozku
        /// </summary>
        /// <returns>Ak je nahodou nemozne pridat novu polozku, metoda vrati null</returns>
        object AddNewItem();
        /// <summary>
        /// Vymaze polozku
        /// </summary>
        void DeleteItem(object item);

        /// <summary>
        /// Matches the PropertyGrid.PropertyValueChanged handler signature, so it can be attached
        /// to that event directly.
        /// </summary>
        void PropertyValueChanged(object o, PropertyValueChangedEventArgs e);
	}
}
