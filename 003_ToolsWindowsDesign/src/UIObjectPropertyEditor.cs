using System;
using System.ComponentModel;
using System.Drawing.Design;
using Ixneren.Tools.ComponentModel.Design;

namespace Tools.Windows.Design
{
	public class UIObjectPropertyEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
		{
			// Without an instance, or when the property is read-only, no editor button is shown.
			if( ( context != null ) && ( context.Instance != null ) && ( context.PropertyDescriptor.IsReadOnly == false ) )
				return UITypeEditorEditStyle.Modal;
			else
				return UITypeEditorEditStyle.None;
		}

		/// <summary>
		/// Edits a value using a designer dialog box.通过设计器对话框编辑值。
		/// </summary>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that can be used to gain additional context information.A <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see>，可用于获取附加信息。</param>
		/// <param name="provider">An <see cref="T:System.IServiceProvider"></see> that this editor can use to obtain services.此编辑器用于获取服务的 <see cref="T:System.IServiceProvider"></see>。</param>
		/// <param name="value">The object to edit.要编辑的对象。</param>
		/// <returns>
		/// The new value of the object. 对象的新值。If the value of the object has not changed, this should return the same object it was passed.如果对象的值没有改变，则应返回向它传递的对象。</returns>
		[RefreshProperties( RefreshProperties.All )]
		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			// Without a context, provider or instance, defer to the base editor.
			if( ( context == null ) || ( provider == null ) || ( context.Instance == null ) )
				return base.EditValue( provider, value );

			object resultValue = value;
			// Keep the original in resultValue and edit a clone instead, so a cancelled dialog
			// returns the untouched original.
			if( value is ICloneable ) value = ( value as ICloneable ).Clone( );

			ObjectPropertyEditor ope = new ObjectPropertyEditor( value );
			// Cancel is offered only when the object being edited is cloneable, because otherwise
			// the dialog changes the original directly and those changes cannot be undone.
			ope.CancelEnabled = value is ICloneable;
			DisplayNameAttribute displayNameAttribute = context.PropertyDescriptor.Attributes[ typeof( DisplayNameAttribute ) ] as DisplayNameAttribute;
			if( displayNameAttribute != null ) ope.Text = displayNameAttribute.DisplayName;
			// On OK the result is whatever the dialog left in Tag, not necessarily the object
			// passed in.
			if( ope.ShowDialog( ) == System.Windows.Forms.DialogResult.OK ) resultValue = ope.Tag;

			ope.Dispose( );
			return resultValue;
		}
	}
}
