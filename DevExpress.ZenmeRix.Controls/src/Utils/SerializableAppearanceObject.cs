/*
 * An AppearanceObject with a parameterless constructor and a custom type converter attached for
 * conversion by designers and property grids.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.Utils {
    [TypeConverter(typeof(DevExpress.ZenmeRix.Controls.Utils.Design.UniversalTypeConverterEx))]
    public class SerializableAppearanceObject : AppearanceObject {
        public SerializableAppearanceObject() { }
    }
}
