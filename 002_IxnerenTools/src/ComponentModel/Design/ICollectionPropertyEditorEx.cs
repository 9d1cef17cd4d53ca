/*
 * Extends the collection editor contract with an initialisation hook that receives the hosting
 * control, plus settable properties for that control and a display string.
 */
using System.Windows.Forms;

namespace Ixneren.Tools.ComponentModel.Design
{
	public interface ICollectionPropertyEditorEx : ICollectionPropertyEditor
	{
		#region inicializujúce metódy

		void OnInitForm(CollectionPropertyEditorControl form);

		#endregion

		#region properties

		CollectionPropertyEditorControl CollectionPropertyEditor
		{
			get;
			set;
		}

		string ExpandableString
		{
			get;set;
		}

		#endregion
	}
}
