/*
 * Lets a property grid offer the style names from a ViewStyleHashtable as a drop-down list.
 * StyleNamesTypeConverter finds the hashtable from the edited object and lists its style names
 * sorted, with a (none) entry first. It also converts between that entry and an empty string in
 * both directions. ViewStyleParentNameConverter reuses all of this but lists every style, not only
 * the deletable ones.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Skins;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	/// <summary>
	/// This class is base for all the converters, which are used for the static properties listing in property editors.
	/// </summary>
	public class StyleNamesTypeConverter : StringConverter {
		private static string none = "(none)";
		/// <summary>
		/// A multi-selection arrives as an array, and only its first element is used; an empty
		/// array makes GetValue throw.
		/// </summary>
		protected object GetContextItem(object instance) {
			if(instance == null) return null;
			if(instance is Array) return (instance as Array).GetValue(0);
			return instance;
		}
		protected virtual bool ShowAllStyles { get { return false; } }
		/// <summary>
		/// Tries these in order: a ViewStyle gives its Collection, and a ViewStyleHashtable is used
		/// as it is. Otherwise it looks for a property named Styles whose declared type is exactly
		/// ViewStyleHashtable. A Styles property typed as a subclass does not match and yields
		/// null.
		/// </summary>
		protected virtual ViewStyleHashtable GetStyles(ITypeDescriptorContext context) {
			if(context == null) return null;
			object instance = GetContextItem(context.Instance);
			if(instance == null) return null;
			if(instance is ViewStyle) return (instance as ViewStyle).Collection;
			if(instance is ViewStyleHashtable) return instance as ViewStyleHashtable;
			PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(instance);
			if(descriptors == null) return null;
			PropertyDescriptor descriptor = descriptors["Styles"];
			if(descriptor == null) return null;
			if(descriptor.PropertyType.Equals(typeof(ViewStyleHashtable)))
				return descriptor.GetValue(instance) as ViewStyleHashtable;
			return null;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
		/// <summary>
		/// Returns null when no hashtable is found. Example: deletable styles B and A give the list
		/// (none), A, B.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			ViewStyleHashtable styles = GetStyles(context);
			if(styles == null) return null;
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			foreach(ViewStyle style in styles.Values) 
				if(ShowAllStyles || style.CanDelete) list.Add(style.StyleName);
			list.Sort();
			list.Insert(0, none);
			return new StandardValuesCollection(list);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			if(destinationType.Equals(typeof(string))) {
				if(value == null || value.ToString() == "") return none;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		/// <summary>
		/// Together with ConvertTo, this shows an empty stored name as (none) and turns a chosen
		/// (none) back into an empty string. A null value here returns the (none) text itself.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			if(value == null) return none;
			if(value is string) {
				string str = value.ToString();
				if(str == none) return "";
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
	/// <summary>
	/// This class is used for <see cref="DevExpress.ZenmeRix.Controls.Utils.ViewStyle"/> style names listing while naming it and viewing the current style name.
	/// </summary>
	public class ViewStyleParentNameConverter : StyleNamesTypeConverter {
		/// <summary>
		/// Includes styles whose CanDelete is false, which the base converter leaves out.
		/// </summary>
		protected override bool ShowAllStyles { get { return true; } }
	}
}
