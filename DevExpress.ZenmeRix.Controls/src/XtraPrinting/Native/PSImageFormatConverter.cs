/*
 * Shows only the image formats that ImageExportOptions reports as supported, taken from the base
 * ImageFormatConverter's list, and upper-cases format names when they are converted to text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting.Native {
    public class PSImageFormatConverter : ImageFormatConverter {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            TypeConverter.StandardValuesCollection values = base.GetStandardValues(context);
            List<ImageFormat> result = new List<ImageFormat>();
            // Keeps the base list's order, so filtering out a format removes it from the property
            // grid's drop-down.
            foreach(ImageFormat format in values) {
                if(ImageExportOptions.GetImageFormatSupported(format)) {
                    result.Add(format);
                }
            }
            return new TypeConverter.StandardValuesCollection(result);
        }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if(destinationType == typeof(string)) {
                // Upper-cases with the supplied culture, so a base name such as Png is shown as
                // PNG.
                return base.ConvertTo(context, culture, value, destinationType).ToString().ToUpper(culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
