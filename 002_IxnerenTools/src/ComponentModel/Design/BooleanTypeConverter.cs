/*
 * Shows bool property values as the two fixed strings trueStr and falseStr and reads those strings
 * back as bool, leaving every other case to BooleanConverter. Only ConvertTo, ConvertFrom and
 * GetStandardValues change behaviour; every other override passes straight to the base class. The
 * static TurnOffCustomStandardValues switch is shared by all instances and decides whether the
 * drop-down values come from the base converter or are the two display strings.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;

namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Own converter for property Boolean
	/// </summary>
	class BooleanTypeConverter : BooleanConverter
	{
		private object instance;
		private PropertyInfo prop;
		/// <summary>
		/// ConvertTo produces this text for true, and ConvertFrom matches it exactly,
		/// case-sensitive and untrimmed, so changing it changes both directions.
		/// </summary>
		private string trueStr = "Áno";
		private string falseStr = "Nie";
		/// <summary>
		/// Static, so flipping it affects every instance at once; while it is true,
		/// GetStandardValues returns the base converter's values unchanged.
		/// </summary>
		internal static bool TurnOffCustomStandardValues = true;

		public BooleanTypeConverter(PropertyInfo prop, object instance)
		{
			this.instance = instance;
			this.prop = prop;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return base.GetStandardValuesSupported(context);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StandardValuesCollection values = base.GetStandardValues(context);
			// With the switch off the list holds strings rather than bools, so a chosen entry
			// comes back through ConvertFrom, which maps the two strings to true and false.
			if (!TurnOffCustomStandardValues)
				values = new StandardValuesCollection(
					new string[] { trueStr, falseStr });
			return values;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return base.GetStandardValuesExclusive(context);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			object ret = base.ConvertTo(context, culture, value, destinationType);
			// A bool always becomes trueStr or falseStr whatever destinationType is asked for, for
			// example true gives trueStr; any other value is returned as given.
			if (value.GetType() == typeof(bool))
			{
				if ((bool)value == true)
					return trueStr;
				else if ((bool)value == false)
					return falseStr;
			}
			else return value;
			return ret;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A bool goes to the base converter. Otherwise the value's ToString is compared with
			// the two display strings, so trueStr gives true. Anything else, such as "True", falls
			// through to BooleanConverter's own parsing.
			if (value.GetType() == typeof(bool))
				return base.ConvertFrom(context, culture, value);
			else if (value.ToString() == trueStr)
				return true;
			else if (value.ToString() == falseStr)
				return false;
			else
				return base.ConvertFrom(context, culture, value);
		}

		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			return base.IsValid(context, value);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return base.CanConvertTo(context, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return base.CreateInstance(context, propertyValues);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return base.GetCreateInstanceSupported(context);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return base.GetProperties(context, value, attributes);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return base.GetPropertiesSupported(context);
		}
	}
}
