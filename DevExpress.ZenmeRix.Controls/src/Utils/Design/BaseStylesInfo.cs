/*
 * Lets a property grid edit ViewStyle properties through a shared style table. When a
 * BaseStylesInfo is expanded, its converter rewraps each ViewStyle-typed property descriptor so
 * that the descriptor's converter is a BaseStylesViewStyleConverter bound to that object's Styles.
 * That converter fills the dropdown with "(New)", the default entry and the sorted styles, and
 * maps a chosen name back to a style in the table. The wrapping descriptor passes every value it
 * sets through that converter before handing it to the source descriptor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	[TypeConverter(typeof(BaseStylesInfoConverter))]
	public class BaseStylesInfo {
		public virtual void SetStyle(string name, ViewStyle style) {}
		[Browsable(false)]
		public virtual ViewStyleHashtable Styles { get { return null; } }
	}

	public class BaseStylesInfoConverter : ExpandableObjectConverter {
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object _value, Attribute[] attributes) {
			PropertyDescriptorCollection pdc = base.GetProperties(context, _value, attributes);
			// With a property descriptor, the BaseStylesInfo is that property's value on the
			// owner; without one, it is the instance itself.
			object instance = context.Instance;
			if(context.PropertyDescriptor != null) instance = context.PropertyDescriptor.GetValue(context.Instance);
			return BaseStylesViewStylePropertyDescriptor.ConvertDescriptors(pdc, new BaseStylesViewStyleConverter((instance as BaseStylesInfo).Styles));
		}
	}

	public class BaseStylesViewStyleConverter : ExpandableObjectConverter {
		ViewStyleHashtable styles;
		public BaseStylesViewStyleConverter(ViewStyleHashtable styles) { this.styles = styles; }
		protected virtual void OnSetStyleDefaults(ViewStyle style) {}
		public virtual ViewStyleHashtable Styles { get { return styles; } }
		protected virtual string DefaultName { get { return "(Default)"; } }
		protected virtual bool AllowOnlyUserStyles { get { return false; } }
		const string NewName = "(New)";
		/// <summary>
		/// Result order example: styles "B" and "A" give ["(New)", "(Default)", A, B]; with
		/// AllowOnlyUserStyles only styles whose CanDelete is true are listed.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			if(context == null || context.Instance == null) return null;
			ArrayList list = new ArrayList();
			foreach(DictionaryEntry en in Styles) {
				ViewStyle style = en.Value as ViewStyle;
				if(!AllowOnlyUserStyles || style.CanDelete) list.Add(style);
			}   
			list.Sort(new StyleComparer());
			list.Insert(0, NewName);
			list.Insert(1, DefaultName);
			return new StandardValuesCollection(list);
		}
		/// <summary>
		/// Strings map to styles by name; null, and the default entry via null, resolve to the
		/// style keyed by the property's own name; a ViewStyle passes through unchanged.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			if(value is string) {
				string valueName = value.ToString();
				if(valueName == NewName) {
					// A new style is added to the table; its defaults are applied between
					// BeginUpdate and CancelUpdate, and the finally closes the update even if the
					// hook throws.
					ViewStyle style = Styles.Add();
					style.BeginUpdate();
					try {
						OnSetStyleDefaults(style);
					}
					finally {
						style.CancelUpdate();
					}
					return style;
				}
				// The default entry becomes null and falls through to the next block, so for a
				// property "Row" it yields Styles["Row"].
				if(valueName == DefaultName) value = null;
				else return Styles[valueName];
			}
			if(value == null) {
				if(context == null) return null;
				return Styles[context.PropertyDescriptor.Name];
			}
			if(value is ViewStyle) return value;
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type type) {
			// Shows null as the default entry, matching the dropdown text.
			if(type.Equals(typeof(string)) && val == null) return DefaultName;
			return base.ConvertTo(context, culture, val, type);
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }

		protected class StyleComparer : IComparer {
			/// <summary>
			/// Equal references, including two nulls, compare as 0; otherwise StyleName is compared
			/// with Comparer.Default, which uses the current culture.
			/// </summary>
			int IComparer.Compare(object a, object b) {
				ViewStyle va = a as ViewStyle, vb = b as ViewStyle;
				if(va == vb) return 0;
				return Comparer.Default.Compare(va.StyleName, vb.StyleName);
			}
		}
	}

	public class BaseStylesViewStylePropertyDescriptor : System.ComponentModel.PropertyDescriptor {
		PropertyDescriptor sourceDescriptor;
		BaseStylesViewStyleConverter converter;
		public BaseStylesViewStylePropertyDescriptor(PropertyDescriptor sourceDescriptor, BaseStylesViewStyleConverter converter):base(sourceDescriptor) {
			this.sourceDescriptor = sourceDescriptor;
			this.converter = converter;
		}
		public override TypeConverter Converter { get { return converter; } }
		/// <summary>
		/// Takes the values in the collection's enumeration order and wraps only those typed
		/// ViewStyle or a subclass of it; descriptors already wrapped are skipped, so a second pass
		/// does not wrap twice.
		/// </summary>
		public static PropertyDescriptorCollection ConvertDescriptors(IDictionary properties, BaseStylesViewStyleConverter converter) {
			PropertyDescriptor[] array = new PropertyDescriptor[properties.Count];
			int i = 0;
			foreach(PropertyDescriptor pd in properties.Values) array[i++] = pd;
			for(i = 0; i < array.Length; i ++) {
				if(! (array[i] is BaseStylesViewStylePropertyDescriptor)) {
					if(array[i].PropertyType.IsSubclassOf(typeof(ViewStyle)) || 
						array[i].PropertyType.Equals(typeof(ViewStyle))) array[i] = new BaseStylesViewStylePropertyDescriptor(array[i], converter);
				}
			}
			return new PropertyDescriptorCollection(array);
		}
		protected PropertyDescriptor SourceDescriptor { get { return sourceDescriptor; } }
		public override bool CanResetValue(object component) { return SourceDescriptor.CanResetValue(component); }
		public override object GetValue(object component) { return SourceDescriptor.GetValue(component); }
		public override void SetValue(object component, object val) {
			// ConvertFrom(val) passes no context, so the default entry ends up null here and is
			// replaced by Styles[Name].
			val = Converter.ConvertFrom(val);
			if(val == null) val = ((BaseStylesViewStyleConverter)Converter).Styles[Name];
			SourceDescriptor.SetValue(component, val);
		}
		public override bool IsReadOnly { get { return SourceDescriptor.IsReadOnly; } }
		public override string Name { get { return SourceDescriptor.Name; } }
		public override Type ComponentType { get { return SourceDescriptor.ComponentType; } }
		public override Type PropertyType { get { return SourceDescriptor.PropertyType; } }
		public override void ResetValue(object component) { SourceDescriptor.ResetValue(component); }
		/// <summary>
		/// A property holding the style named after itself, e.g. "Row" holding style "Row", is not
		/// written; null is never written.
		/// </summary>
		public override bool ShouldSerializeValue(object component) {
			ViewStyle style = GetValue(component) as ViewStyle;
			if(style == null) return false;
			return style.StyleName != Name;
		}
	} 
}
