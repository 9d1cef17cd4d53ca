/*
 * Records values of DynamicAttributeType kinds for each reflected property of a component, mainly
 * a snapshot of each property's current value taken as its default, and later compares the live
 * values against those snapshots. SetDefaultValueAttribute reads properties by reflection and
 * routes each value through the private SetAttribute, which keeps one PropertyAttributeValues
 * entry per PropertyInfo. AreAllPropertyEqualDefaultValue is only meaningful after a snapshot; it
 * uses IsAttribute and GetAttribute. Those let an IgnoreDefaultValueAttribute, whether stored here
 * or declared on the property, exclude a property from the check. Because xmlDoc is NonSerialized,
 * binary serialization keeps only values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

namespace Ixneren.Tools.ComponentModel.Design
{
	/// <summary>
	/// Trieda slúži na setovanie atribútov pre properties komponenty
	/// (napr. DefaultValue) a na kontrolu, či majú properties pôvodnú hodnotu.
	/// </summary>
	[Serializable]
	[Browsable(false)]
	public class DynamicAttributeManager
	{
		[NonSerialized]
		private XmlDocument xmlDoc = new XmlDocument();
		/// <summary>
		/// Holds one entry per PropertyInfo; lookups scan the list in order and compare
		/// PropertyInfo references with ==.
		/// </summary>
		private List<PropertyAttributeValues> values = new List<PropertyAttributeValues>();

		public DynamicAttributeManager()
		{
		}

		public void SetDefaultValueAttribute(object owner, PropertyGrid propertyGrid)
		{
			// Snapshots every public readable, non-indexed property of the owner's runtime type,
			// replacing any earlier snapshot for the same PropertyInfo.
			PropertyInfo[] pi = owner.GetType().GetProperties();
			foreach (PropertyInfo p in pi)
			{
				// An indexer or a write-only property has no single value to keep.
				if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
				object val = p.GetValue(owner, null);
				SetAttribute(DynamicAttributeType.DefaultValueAttribute, p, val);
			}
			// The grid is optional; passing null only skips the refresh.
			if (propertyGrid != null)
				propertyGrid.Refresh();
		}

		public void SetDefaultValueAttribute(string propName, object owner,
			PropertyGrid propertyGrid)
		{
			// GetProperty matches names with ordinal string equality, so the letter case must
			// match the property name exactly.
			PropertyInfo pi = GetProperty(owner, propName);
			object val = pi.GetValue(owner, null);
			SetAttribute(DynamicAttributeType.DefaultValueAttribute, owner, propName, val);
			if (propertyGrid != null)
				propertyGrid.Refresh();
		}

		public void SetAttribute(DynamicAttributeType attributeType, object owner, string propName, object value)
		{
			SetAttribute(attributeType, GetProperty(owner, propName), value);
		}

		/// <summary>
		/// Scans the public properties of the runtime type in order and returns the first one whose
		/// name matches, or null when none does.
		/// </summary>
		public static PropertyInfo GetProperty(object owner, string propertyName)
		{
			PropertyInfo[] pi = owner.GetType().GetProperties();
			foreach (PropertyInfo p in pi)
			{
				if (p.Name == propertyName)
					return p;
			}
			return null;
		}

		private void SetAttribute(DynamicAttributeType attributeType,
			PropertyInfo prop, object value)
		{
			try
			{
				// Updates the existing entry for prop when there is one, otherwise appends a new
				// entry, so repeated snapshots replace values rather than duplicate them.
				foreach (PropertyAttributeValues pav in values)
				{
					if (pav.Prop == prop)
					{
						pav.SetAttributeValue(attributeType, value);
						return;
					}
				}
				PropertyAttributeValues newpav = new PropertyAttributeValues(prop);
				newpav.SetAttributeValue(attributeType, value);
				values.Add(newpav);
			}
			finally
			{
			}
		}

		public object GetAttribute(DynamicAttributeType attributeType, PropertyInfo prop)
		{
			// Returns null both when prop has no entry and when its stored value is null;
			// IsAttribute tells these two cases apart.
			foreach (PropertyAttributeValues pav in values)
				if (pav.Prop == prop)
					return pav.GetValue(attributeType);
			return null;
		}

		private XmlNode GetNode(DynamicAttributeType attributeType, PropertyInfo prop)
		{
			XmlNodeList nodeList = xmlDoc.SelectNodes(GetXPath(attributeType, prop));
			if (nodeList.Count > 0)
			{
				return nodeList[0];
			}
			return null;
		}

		private string GetXPath(DynamicAttributeType attributeType, PropertyInfo prop)
		{
			// For a property Width reflected from type A.B and the default kind, this yields
			// //A.B-Width/DefaultValueAttribute, with the enum name added by string concatenation.
			return "//" + prop.ReflectedType.FullName + "-" + prop.Name + "/" + attributeType;
		}

		/// <summary>
		/// Vráti boolovskú hodnotu indikujúcu, či je atribút prítomný.
		/// </summary>
		public bool IsAttribute(DynamicAttributeType attributeType, PropertyInfo prop)
		{
			foreach (PropertyAttributeValues pav in values)
				if (pav.Prop == prop)
					return pav.IsAttributeValues(attributeType);
			return false;
		}

		#region Serialize Attributes

		[XmlIgnore]
		[Browsable(false)]
		private XmlDocument AttributeDocument
		{
			get { return xmlDoc; }
			set { xmlDoc = value; }
		}

		/// <summary>
		/// Metoda skontroluje či všetky propertiesy sú originálnej hodnoty.
		/// Vráti true/false.
		/// </summary>
		public bool AreAllPropertyEqualDefaultValue(object component)
		{
			string desc = "";
			return AreAllPropertyEqualDefaultValue(component, out desc);
		}

		/// <summary>
		/// Metoda skontroluje či všetky propertiesy sú originálnej hodnoty.
		/// Vráti true/false a description.
		/// </summary>
		public bool AreAllPropertyEqualDefaultValue(object component, out string description)
		{
			// Stops at the first mismatch and explains it in description; properties without an
			// active default snapshot are skipped.
			PropertyInfo[] pi = component.GetType().GetProperties();
			foreach (PropertyInfo p in pi)
			{
				if (IsAttribute(DynamicAttributeType.DefaultValueAttribute, p))
				{
					object val = p.GetValue(component, null);
					object defVal = GetAttribute(DynamicAttributeType.DefaultValueAttribute, p);
					// Comparison is by ToString text, so int 5 and string "5" count as equal, as
					// do distinct objects with the same text; two nulls also count as equal.
					if (val != null && defVal != null && val.ToString() != defVal.ToString())
					{
						description = "Property " + p.Name + " is '" +
							val.ToString() + "', but default value is '" + defVal.ToString() + "'.";
						return false;
					}
					if (val == null && defVal != null)
					{
						description = "Property " + p.Name + " is null, but default value is '" +
							defVal.ToString() + "'.";
						return false;
					}
					if (val != null && defVal == null)
					{
						description = "Property " + p.Name + " is '" + val.ToString() +
							"', but default value is null.";
						return false;
					}
				}
			}
			description = "";
			return true;
		}

		#endregion

		#region Private class PropertyAttributeValues

		[Serializable]
		private class PropertyAttributeValues
		{
			PropertyInfo prop;
			List<AttributeValues> values = new List<AttributeValues>();

			public PropertyAttributeValues(PropertyInfo prop)
			{
				this.prop = prop;
			}

			public PropertyInfo Prop
			{
				get { return prop; }
				set { prop = value; }
			}

			public void SetAttributeValue(DynamicAttributeType attributeType, object value)
			{
				object val = null;
				// ICloneable values are stored as their Clone result; other values are kept by
				// reference, so mutating such an object later also changes its snapshot.
				if (value is ICloneable)
					val = (value as ICloneable).Clone();
				else val = value;
				foreach (AttributeValues av in values)
					if (av.Type == attributeType)
					{
						av.Value = val;
						return;
					}
				values.Add(new AttributeValues(attributeType, val));
			}

			/// <summary>
			/// Ak je setovaný atribút, ku ktorému je prednastavená hodnota,
			/// vráti prednastavenú hodnotu.
			/// </summary>
			public object GetValue(DynamicAttributeType type)
			{
				// For the default kind, a property that is ignored reports null even when a value
				// was stored.
				if (type == DynamicAttributeType.DefaultValueAttribute &&
					!IsAttributeValues(type))
					return null;
				foreach (AttributeValues av in values)
					if (av.Type == type)
						return av.Value;
				return null;
			}

			public bool IsAttributeValues(DynamicAttributeType type)
			{
				// The default kind goes through IsDefaultValueAttribute, which applies the ignore
				// rules before looking for a stored value; other kinds only need an entry.
				if (type == DynamicAttributeType.DefaultValueAttribute)
					return IsDefaultValueAttribute();
				foreach (AttributeValues av in values)
					if (av.Type == type)
						return true;
				return false;
			}

			private bool IsDefaultValueAttribute()
			{
				// A stored ignore value is cast to bool and takes precedence. A stored false does
				// not cancel a declared IgnoreDefaultValue(true), because that check follows.
				// GetValue for the ignore kind never loops back here.
				if (IsAttributeValues(DynamicAttributeType.IgnoreDefaultValueAttribute) &&
					(bool)GetValue(DynamicAttributeType.IgnoreDefaultValueAttribute))
					return false;
				// Only the first declared IgnoreDefaultValueAttribute is read, and inherit is
				// false.
				object[] atts = prop.GetCustomAttributes(typeof(IgnoreDefaultValueAttribute), false);
				if (atts != null && atts.Length != 0 && atts is IgnoreDefaultValueAttribute[])
				{
					if ((atts as IgnoreDefaultValueAttribute[])[0].IgnoreDefaultValue)
						return false;
				}
				foreach (AttributeValues av in values)
					if (av.Type == DynamicAttributeType.DefaultValueAttribute)
						return true;
				return false;
			}

			[Serializable]
			private class AttributeValues
			{
				private DynamicAttributeType attributeType;
				private object val;

				public AttributeValues(DynamicAttributeType type, object value)
				{
					attributeType = type;
					val = value;
				}

				public DynamicAttributeType Type
				{
					get { return attributeType; }
					set { attributeType = value; }
				}

				public object Value
				{
					get { return val; }
					set { val = value; }
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Atribút indikuje, či sa pri property ignoruje jej pôvodná hodnota.
	/// 
	/// True znamená, že property sa nepovažuje za property s pôvodnou hodnotou
	/// a nekontroluje sa pri porovnaní s pôvodnými hodnotami.
	/// </summary>
	public class IgnoreDefaultValueAttribute : System.Attribute
	{
		/// <summary>
		/// False by default, so a bare IgnoreDefaultValue without an argument does not exclude the
		/// property.
		/// </summary>
		private bool ignoreDefaultValue = false;

		public IgnoreDefaultValueAttribute()
		{
		}

		public IgnoreDefaultValueAttribute(bool ignoreDefaultValue)
		{
			IgnoreDefaultValue = ignoreDefaultValue;
		}

		public bool IgnoreDefaultValue
		{
			get { return ignoreDefaultValue; }
			set { ignoreDefaultValue = value; }
		}
	}

}
