/*
 * Opens a modal object editor dialog from a property grid, but only for writable properties that
 * have a live instance, and titles the dialog with the property's display name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Ixneren.Tools.ComponentModel.Design
{
	public class UIObjectPropertyEditor : UITypeEditor
	{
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
		 
			object ret=value;

			// Cloneable values are edited as a copy, so the original stays unchanged unless OK is
			// pressed.
			if(value is ICloneable)
				value=(value as ICloneable).Clone();

			ObjectPropertyEditor ope=new ObjectPropertyEditor(value);
			// Without a copy the dialog edits the original directly, so Cancel is offered only for
			// cloneable values.
			ope.CancelEnabled=(value is ICloneable);
			
			DescriptionAttribute mda_desc=(DescriptionAttribute)context.PropertyDescriptor.Attributes[typeof(DescriptionAttribute)];
			if(mda_desc!=null)
			{
			}
			//title in form
			DisplayNameAttribute mda_display=(DisplayNameAttribute)context.PropertyDescriptor.Attributes[typeof(DisplayNameAttribute)];
			if(mda_display!=null)
			{
				ope.Text=mda_display.DisplayName;
			}
				
			
			// On OK the dialog's Tag becomes the result; otherwise the value passed in is
			// returned.
			if(ope.ShowDialog()==DialogResult.OK)
				ret=ope.Tag;
			ope.Dispose();
			return ret; 
		}
	}
}
