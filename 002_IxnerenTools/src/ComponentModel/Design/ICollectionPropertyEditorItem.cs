/*
 * Lets an item hold a settable link to its hosting editor control.
 */
using System.Windows.Forms;

namespace Ixneren.Tools.ComponentModel.Design
{
	public interface ICollectionPropertyEditorItem
	{
		CollectionPropertyEditorControl CollectionPropertyEditor
		{
			get;set;
		}
	}
}
