/*
 * Tests appearance options, export options, style pickers and converters, image-collection
 * streaming, skin lookup and system-color mapping. Each test builds the objects directly, drives
 * them through public members or, for non-public members, reflection, and checks both the values
 * kept and the Changed events raised. The skin test expects the provider's skin name to be unknown
 * until BonusSkins.Register runs, so it depends on no earlier registration in the same process.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DevExpress.Skins;
using DevExpress.ZenmeRix.Controls.UserSkins;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using Xunit;

namespace ZenmeRix.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Owner counts OnAppearanceChanged calls so the test can see which changes reach the
        /// owning object.
        /// </summary>
        sealed class Owner : IAppearanceOwner
        {
            public int Calls;
            public void OnAppearanceChanged(AppearanceObject appearance) { Calls++; }
        }

        [Fact]
        public void AppearanceOptionsAndExportOptionsKeepAndAnnounceTheirValues()
        {
            AppearanceOptionsEx options = new AppearanceOptionsEx();
            ArrayList names = new ArrayList();
            // The handler records e.Name for every Changed event, so the list shows which sets
            // were announced and in what order.
            options.Changed += delegate(object s, BaseOptionChangedEventArgs e) { names.Add(e.Name); };
            options.UseFont = true;
            // Setting UseFont to the value it already holds raises no second event, which is why
            // the expected list has only one "UseFont".
            options.UseFont = true;
            options.HighPriority = true;
            Assert.Equal(new object[] { "UseFont", "HighPriority" }, names.ToArray());
            // Assert.Same checks that the event name is the very string held in
            // AppearanceObject.optUseFont, not just an equal string.
            Assert.Same(AppearanceObject.optUseFont, names[0]);

            AppearanceOptionsEx copy = new AppearanceOptionsEx();
            names.Clear();
            copy.Changed += delegate(object s, BaseOptionChangedEventArgs e) { names.Add(e.Name); };
            // Assign copies two set options but raises only one Changed event in all, as
            // Assert.Single shows.
            copy.Assign(options);
            Assert.Single(names);
            Assert.True(copy.UseFont && copy.HighPriority && !copy.UseBackColor);
            // Reset clears both options and adds exactly one more event, taking the count from one
            // to two.
            copy.Reset();
            Assert.Equal(2, names.Count);
            Assert.False(copy.UseFont || copy.HighPriority);

            Owner owner = new Owner();
            AppearanceObject parent = new AppearanceObject();
            AppearanceObjectEx appearance = new AppearanceObjectEx(owner, parent, "Row");
            appearance.BackColor = Color.Red;
            appearance.Options.HighPriority = true;
            // Two calls: one for BackColor and one for the option set through Options, so option
            // changes also reach the owner.
            Assert.Equal(2, owner.Calls);
            // The clone keeps the parent and the values but has no owner, so changing its
            // BackColor leaves the owner's count at two.
            AppearanceObjectEx clone = (AppearanceObjectEx)appearance.Clone();
            Assert.Same(parent, clone.ParentAppearance);
            Assert.Null(clone.Owner);
            Assert.Equal(Color.Red, clone.BackColor);
            Assert.True(clone.Options.UseBackColor && clone.Options.HighPriority);
            clone.BackColor = Color.Blue;
            Assert.Equal(2, owner.Calls);

            XlsExportOptions xls = new XlsExportOptions(false, true);
            // Setting SheetName drops '/', '[' and ']': "Q1/Q2 [draft]" becomes "Q1Q2 draft".
            xls.SheetName = "Q1/Q2 [draft]";
            Assert.Equal("Q1Q2 draft", xls.SheetName);
            // CloneOptions is non-public on ExportOptionsBase, so it is reached by reflection. The
            // copy keeps the sheet name and both constructor flags: UseNativeFormat false and
            // ShowGridLines true.
            MethodInfo cloneOptions = typeof(ExportOptionsBase).GetMethod("CloneOptions", BindingFlags.Instance | BindingFlags.NonPublic);
            XlsExportOptions xlsCopy = (XlsExportOptions)cloneOptions.Invoke(xls, null);
            Assert.Equal("Q1Q2 draft", xlsCopy.SheetName);
            Assert.False(xlsCopy.UseNativeFormat);
            Assert.True(xlsCopy.ShowGridLines);
            // Forty 'a' characters plus '*' lose the '*' and are then cut to 31 characters.
            xls.SheetName = new string('a', 40) + "*";
            Assert.Equal(new string('a', 31), xls.SheetName);
            // A name left empty after the brackets are stripped falls back to "Sheet1".
            xls.SheetName = "[]";
            Assert.Equal("Sheet1", xls.SheetName);

            PdfDocumentOptions pdf = new PdfDocumentOptions();
            pdf.Author = "Ann";
            pdf.Keywords = "k";
            PdfDocumentOptions pdfCopy = (PdfDocumentOptions)pdf.Clone();
            Assert.Equal("Ann", pdfCopy.Author);
            Assert.Equal("k", pdfCopy.Keywords);
            // Assign(null) throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => pdfCopy.Assign(null));
        }

        /// <summary>
        /// StyledComponent gives the converters an instance with a style table named "Grid" and a
        /// ViewStyle property named Row, which the context's PropertyDescriptor points at.
        /// </summary>
        public class StyledComponent
        {
            readonly ViewStyleHashtable styles = new ViewStyleHashtable("Grid");
            public ViewStyleHashtable Styles { get { return styles; } }
            public ViewStyle Row { get; set; }
        }

        /// <summary>
        /// Context hands the converters the instance and the property. The container and all
        /// services are null, and OnComponentChanging always allows the change.
        /// </summary>
        sealed class Context : ITypeDescriptorContext
        {
            public Context(object instance, PropertyDescriptor descriptor) { Instance = instance; PropertyDescriptor = descriptor; }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object GetService(Type serviceType) { return null; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
        }

        [Fact]
        public void StylePickersListTheComponentsStylesAndNewCreatesOne()
        {
            StyledComponent component = new StyledComponent();
            foreach (string name in new[] { "Row", "Footer", "Header", "EvenRow" })
                component.Styles.Add(new ViewStyle(name, "Grid", ""));
            // Only EvenRow and Footer are marked deletable, and the name converter lists just
            // these two.
            component.Styles["EvenRow"].CanDelete = true;
            component.Styles["Footer"].CanDelete = true;
            PropertyDescriptor row = TypeDescriptor.GetProperties(component)["Row"];
            Context context = new Context(component, row);

            ICollection names = new StyleNamesTypeConverter().GetStandardValues(context);
            // "(none)" comes first, then the deletable styles sorted by name, so EvenRow comes
            // before Footer even though it was added later.
            Assert.Equal(new object[] { "(none)", "EvenRow", "Footer" }, new ArrayList(names).ToArray());
            // The parent-name converter returns five entries for four styles, so it lists every
            // style regardless of CanDelete, plus one more entry.
            Assert.Equal(5, new ViewStyleParentNameConverter().GetStandardValues(context).Count);
            // Converting "(none)" back gives the empty string.
            Assert.Equal("", new StyleNamesTypeConverter().ConvertFrom(context, null, "(none)"));

            // This converter lists "(New)" and "(Default)", then all four styles sorted by name,
            // deletable or not.
            BaseStylesViewStyleConverter converter = new BaseStylesViewStyleConverter(component.Styles);
            ArrayList values = new ArrayList(converter.GetStandardValues(context));
            Assert.Equal("(New)", values[0]);
            Assert.Equal("(Default)", values[1]);
            Assert.Equal(new[] { "EvenRow", "Footer", "Header", "Row" }, new[] { values[2], values[3], values[4], values[5] }.Select(v => ((ViewStyle)v).StyleName));
            // For the Row property, "(Default)" converts to the style stored under "Row".
            Assert.Same(component.Styles["Row"], converter.ConvertFrom(context, null, "(Default)"));
            // "(New)" creates a deletable style, adds it to the component's own table under its
            // generated name, and returns that same instance.
            ViewStyle created = (ViewStyle)converter.ConvertFrom(context, null, "(New)");
            Assert.Same(created, component.Styles[created.StyleName]);
            Assert.True(created.CanDelete);
            Assert.Same(component.Styles, created.Collection);

            TypeConverter ex = TypeDescriptor.GetConverter(typeof(ViewStyleEx));
            ViewStyleEx style = (ViewStyleEx)component.Styles.Add();
            // The InstanceDescriptor for a fresh ViewStyleEx has 13 constructor arguments. Setting
            // Options raises this to 14 and setting Font to 15, so each non-default value adds an
            // argument.
            Assert.Equal(13, ((InstanceDescriptor)ex.ConvertTo(style, typeof(InstanceDescriptor))).Arguments.Count);
            style.Options = StyleOptions.StyleEnabled;
            InstanceDescriptor withOptions = (InstanceDescriptor)ex.ConvertTo(style, typeof(InstanceDescriptor));
            Assert.Equal(14, withOptions.Arguments.Count);
            Assert.Contains(StyleOptions.StyleEnabled, new ArrayList(withOptions.Arguments).ToArray());
            style.Font = new Font(FontFamily.GenericSerif, 12);
            Assert.Equal(15, ((InstanceDescriptor)ex.ConvertTo(style, typeof(InstanceDescriptor))).Arguments.Count);
            // Invoking the descriptor rebuilds a style with the same name and options.
            ViewStyleEx rebuilt = (ViewStyleEx)((InstanceDescriptor)ex.ConvertTo(style, typeof(InstanceDescriptor))).Invoke();
            Assert.Equal(style.StyleName, rebuilt.StyleName);
            Assert.Equal(StyleOptions.StyleEnabled, rebuilt.Options);
        }

        [Fact]
        public void ImageCollectionStreamerWritesImagesToBytesAndReadsThemBack()
        {
            ImageCollection images = new ImageCollection();
            images.ImageSize = new Size(4, 3);
            foreach (Color color in new[] { Color.Red, Color.Blue })
            {
                Bitmap bitmap = new Bitmap(4, 3);
                bitmap.SetPixel(1, 2, color);
                images.Images.Add(bitmap);
            }
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ImageCollectionStreamer));
            // The type converter turns the streamer into a byte array, and ConvertFrom rebuilds
            // the collection from it. The 4x3 image size, the image count, the order and the
            // marked pixel of each bitmap all survive the round trip.
            byte[] bytes = (byte[])converter.ConvertTo(new ImageCollectionStreamer(images), typeof(byte[]));
            ImageCollection back = ((ImageCollectionStreamer)converter.ConvertFrom(bytes)).Collection;
            Assert.Equal(new Size(4, 3), back.ImageSize);
            Assert.Equal(2, back.Images.Count);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)back.Images[0]).GetPixel(1, 2).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)back.Images[1]).GetPixel(1, 2).ToArgb());
        }

        /// <summary>
        /// Provider supplies only a skin name, which the skin lookups use as their key.
        /// </summary>
        sealed class Provider : ISkinProvider
        {
            public Provider(string name) { SkinName = name; }
            public string SkinName { get; private set; }
        }

        [Fact]
        public void BonusSkinsAreFoundByTheProvidersSkinNameAndColorsMapBothWays()
        {
            // Before registration, an unknown name resolves to the default skin.
            Assert.Equal(SkinManager.DefaultSkinName, CommonSkins.GetSkin(new Provider("Stardust")).Name);
            BonusSkins.Register();
            Skin common = CommonSkins.GetSkin(new Provider("Stardust"));
            Assert.Equal("Stardust", common.Name);
            Assert.Equal(SkinProductId.Common, common.ProductId);
            // Repeated lookups with the same name return the same Skin instance.
            Assert.Same(common, CommonSkins.GetSkin(new Provider("Stardust")));
            Skin bars = BarSkins.GetSkin(new Provider("Xmas 2008 Blue"));
            Assert.Equal("Xmas 2008 Blue", bars.Name);
            Assert.Equal(SkinProductId.Bars, bars.ProductId);
            Assert.Equal(SkinProductId.Tab, TabSkins.GetSkin(new Provider("Coffee")).ProductId);
            // Each product's lookup falls back to the default skin for an unregistered name.
            Assert.Equal(SkinManager.DefaultSkinName, DockingSkins.GetSkin(new Provider("No such skin")).Name);
            Assert.NotNull(common[CommonSkins.SkinButton].GetImage());

            // CommonColors maps its named entries to system colors, and an unknown name gives
            // Color.Empty.
            Assert.Equal(Color.FromKnownColor(KnownColor.ControlDark), CommonColors.GetSystemColor(CommonColors.DisabledControl));
            Assert.Equal(Color.Empty, CommonColors.GetSystemColor("Nothing"));
            Assert.Equal("Highlight", CommonColors.GetSystemColorName(KnownColor.Highlight));
            // A color that is not a system color maps to "Control" by default, or to null when the
            // second argument is false.
            Assert.Equal("Control", CommonColors.GetSystemColorName(KnownColor.Red));
            Assert.Null(CommonColors.GetSystemColorName(KnownColor.Red, false));
            // IsSystemColor is true for a SystemColors value and false for a color built from ARGB
            // components.
            Assert.True(CommonColors.IsSystemColor(SystemColors.Info));
            Assert.False(CommonColors.IsSystemColor(Color.FromArgb(1, 2, 3)));
        }
    }
}
