using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Popis property, ktorý berie atribúty z DynamicAttributeManager inštancie (IDynamicAttributeManager),
	/// pre enum a bool používa EnumTypeConverter a BooleanTypeConverter a nesie ContextMenu pre PropertyGrid.
	/// </summary>
	public class DefaultPropertyDescriptor : PropertyDescriptor
	{
		private PropertyInfo prop;
		private object instance;

		public DefaultPropertyDescriptor(PropertyInfo prop, object instance)
			: base(prop.Name, GetAttributes(prop, instance))
		{
			this.prop = prop;
			this.instance = instance;
		}

		private static DynamicAttributeManager GetManager(object instance)
		{
			return (instance as IDynamicAttributeManager)?.DynamicAttributeManager;
		}

		private static Attribute[] GetAttributes(PropertyInfo prop, object instance)
		{
			List<Attribute> atts = new List<Attribute>((Attribute[])prop.GetCustomAttributes(typeof(Attribute), true));
			DynamicAttributeManager dam = GetManager(instance);
			if (dam == null)
				return atts.ToArray();
			object val;
			if ((val = dam.GetAttribute(DynamicAttributeType.DisplayNameAttribute, prop)) != null) atts.Add(new DisplayNameAttribute((string)val));
			if ((val = dam.GetAttribute(DynamicAttributeType.DescriptionAttribute, prop)) != null) atts.Add(new DescriptionAttribute((string)val));
			if ((val = dam.GetAttribute(DynamicAttributeType.CategoryAttribute, prop)) != null) atts.Add(new CategoryAttribute((string)val));
			if ((val = dam.GetAttribute(DynamicAttributeType.ReadOnlyAttribute, prop)) != null) atts.Add(new ReadOnlyAttribute((bool)val));
			if ((val = dam.GetAttribute(DynamicAttributeType.BrowsableAttribute, prop)) != null) atts.Add(new BrowsableAttribute((bool)val));
			if (dam.IsAttribute(DynamicAttributeType.DefaultValueAttribute, prop)) atts.Add(new DefaultValueAttribute(dam.GetAttribute(DynamicAttributeType.DefaultValueAttribute, prop)));
			return atts.ToArray();
		}

		/// <summary>
		/// Menu, ktoré PropertyGrid ukáže po kliknutí pravým tlačidlom na property.
		/// </summary>
		public ContextMenu ContextMenu
		{
			get { return GetManager(instance)?.GetAttribute(DynamicAttributeType.ContextMenuAttribute, prop) as ContextMenu; }
		}

		public override TypeConverter Converter
		{
			get
			{
				if (prop.PropertyType.IsEnum) return new EnumTypeConverter(prop, instance);
				if (prop.PropertyType == typeof(bool)) return new BooleanTypeConverter(prop, instance);
				return base.Converter;
			}
		}

		public override Type ComponentType => prop.DeclaringType;
		public override bool IsReadOnly => !prop.CanWrite || Attributes.Contains(ReadOnlyAttribute.Yes);
		public override Type PropertyType => prop.PropertyType;
		public override bool CanResetValue(object component) => Attributes[typeof(DefaultValueAttribute)] != null && !IsReadOnly;
		public override object GetValue(object component) => prop.GetValue(component, null);
		public override void ResetValue(object component) => SetValue(component, ((DefaultValueAttribute)Attributes[typeof(DefaultValueAttribute)]).Value);
		public override void SetValue(object component, object value)
		{
			prop.SetValue(component, value, null);
			OnValueChanged(component, EventArgs.Empty);
		}
		public override bool ShouldSerializeValue(object component)
		{
			DefaultValueAttribute def = (DefaultValueAttribute)Attributes[typeof(DefaultValueAttribute)];
			return def == null || !Equals(def.Value, GetValue(component));
		}
	}
}
