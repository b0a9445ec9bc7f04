/*
 * Shows an options object in a property grid as an expandable node whose collapsed text is the
 * display name of the declared property type, in parentheses.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Data.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting.Native {
    public class LocalizableObjectConverter : ExpandableObjectConverter {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if(destinationType == typeof(string)) {
                // The text comes from the context's property descriptor and ignores the value, so
                // the context and its PropertyDescriptor must be non-null.
                return string.Format("({0})", DisplayTypeNameHelper.GetDisplayTypeName(context.PropertyDescriptor.PropertyType));
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
