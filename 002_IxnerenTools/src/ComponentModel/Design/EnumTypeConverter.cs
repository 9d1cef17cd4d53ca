/*
 * Converts enum property values to and from the text of their DescriptionAttribute, using the
 * member name when a member has none. The list of standard values comes from the owning instance's
 * dynamic attribute manager when it supplies a ListBindableAttribute entry for the property, and
 * from the base enum converter otherwise. When BooleanTypeConverter.TurnOffCustomStandardValues is
 * set, raw enum values are listed instead of descriptions. ConvertFrom matches text against the
 * descriptions and falls back to the base parser.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;

namespace Ixneren.Tools.ComponentModel.Design
{
	public class EnumTypeConverter : EnumConverter
	{
		private object instance;

		private PropertyInfo prop;
		public EnumTypeConverter(PropertyInfo prop, object instance) : base(prop.PropertyType)
		{
			this.instance = instance;
			this.prop = prop;
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return base.GetStandardValuesSupported (context);
		}
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> vals = new List<string>();
			object result = null;
			// The interface is found by name, and the cast below relies on the instance really
			// implementing it.
			if(instance.GetType().GetInterface ("IDynamicAttributeManager") != null)
			{
				result = ((IDynamicAttributeManager)instance).DynamicAttributeManager.GetAttribute(DynamicAttributeType.ListBindableAttribute,prop);
			}
			if(result == null)
			{
				result = base.GetStandardValues (context);
				if(! BooleanTypeConverter.TurnOffCustomStandardValues)
				{
					foreach(object val in (StandardValuesCollection)result)
					{
						vals.Add (GetDescription((Enum)val));
					}
				}
				else
				{
					return result as StandardValuesCollection;
				}
			}
			else
			{
				// The manager's result must be a List<Enum>; any other type throws
				// InvalidCastException here.
				List<Enum> eres = (List<Enum>)result;
				base.GetStandardValues (context);//防止下拉列表为空所以要求base初始化
				if(BooleanTypeConverter.TurnOffCustomStandardValues)
				{
					return new StandardValuesCollection(eres);
				}
				foreach(object val in eres)
				{
					vals.Add (GetDescription((Enum)val));
				}
			}
			return new StandardValuesCollection(vals);
		}
		public Enum GetEnum(string description)
		{
			// Values is null until the base GetStandardValues has run, so it is filled on first
			// use here; text with no matching description gives null.
			foreach(Enum e in Values ?? base.GetStandardValues(null))
			{
				string s = GetDescription(e);
				if (s == description)
					return e;
			}
			return null;
		}
		public static string GetDescription(Enum value)
		{
			// A combined flags value or an undefined number such as 3 has no field of that name,
			// so fi is null and the ToString text "3" is returned.
			FieldInfo fi= value.GetType().GetField(value.ToString());
			DescriptionAttribute[] attrs= fi == null ? null :
				(DescriptionAttribute[])fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute),false);
			return attrs != null && attrs.Length > 0 ? attrs[0].Description : value.ToString();
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return base.GetStandardValuesExclusive (context);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			object result;
			// Values that are not enums, such as strings, pass through unchanged whatever
			// destinationType is asked for.
			if(value.GetType().IsSubclassOf (typeof(Enum)))
				result = GetDescription((Enum)value);
			else
				result = value;
			return result;
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = GetEnum (value.ToString ());
			if(result == null)
				result = base.ConvertFrom (context,culture,value);
			return result;
		}
	}
}
