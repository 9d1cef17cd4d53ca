/*
 * Shows a modal password dialog for a writable PasswordValue property, but only when a grid
 * context, a service provider and an instance are present.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Ixneren.Tools.ComponentModel.Design
{
	public class UIPasswordEditor : UITypeEditor
	{
		public UIPasswordEditor()
		{
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if(context!=null && context.Instance!=null)
			{
				if(!context.PropertyDescriptor.IsReadOnly)
				{
					return UITypeEditorEditStyle.Modal;
				}
			}
			return UITypeEditorEditStyle.None;
		}

		[RefreshProperties(RefreshProperties.All)]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if(context==null || provider==null || context.Instance==null)
			{        
				return base.EditValue(provider, value);
			}
            
			// Any other value type throws instead of falling back to the base editor.
			if(!(value is PasswordValue))
				throw new Exception("Nesprávny typ objektu na editovanie hesla.");

			PasswordEditor editor=new PasswordEditor((PasswordValue)value);
			editor.ShowDialog();
			editor.Dispose();

			// The dialog result is ignored and the same instance is returned, so any edits show
			// only through that object.
			return value; 
		}
	}
}
