/*
 * Holds the options for xls export: a native-format flag, a grid-line flag and a worksheet name.
 * The SheetName setter and Assign both store the name through ValidSheetName, so the stored name
 * is never null or empty, is at most 31 characters long and has none of the listed characters.
 * CloneOptions makes its copy through the private constructor, which passes the source to the base
 * class.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using Microsoft.Win32;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	[DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions")]
	public class XlsExportOptions : ExportOptionsBase {
		private static readonly string[] unvalideSymbols = new string[] { ":", "\\", "/", "?", "*", "[", "]" };
		private static readonly byte validLength = 31;
		private const string DefaultSheetName = "Sheet1";
		bool useNativeFormat = true, showGridLines = false;
		string sheetName = DefaultSheetName;
		/// <summary>
		/// Example: "Q1/Q2?" becomes "Q1Q2". A name made only of removed characters, such as ":",
		/// or a null name becomes "Sheet1".
		/// </summary>
		static string ValidSheetName(string sheetName) {
			string result = sheetName ?? string.Empty;
			foreach(string unvalideSymbol in unvalideSymbols)
				if(result.Contains(unvalideSymbol))
					result = result.Replace(unvalideSymbol, string.Empty);
			// The cut is made after the characters are removed, so only the cleaned text counts
			// toward the 31-character limit.
			if(result.Length > validLength)
				result = result.Substring(0, validLength);
			return string.IsNullOrEmpty(result) ? DefaultSheetName : result;
		}
		
		[
		DefaultValue(true),
		TypeConverter(typeof(BooleanTypeConverter)),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions,UseNativeFormat"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions.UseNativeFormat")
		]
		public bool UseNativeFormat {
			get { return useNativeFormat; }
			set { useNativeFormat = value; }
		}
		[
		DefaultValue(false),
		TypeConverter(typeof(BooleanTypeConverter)),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions,ShowGridLines"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions.ShowGridLines")
		]
		public bool ShowGridLines {
			get { return showGridLines; }
			set { showGridLines = value; }
		}
		[
		DefaultValue(DefaultSheetName),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions,SheetName"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.XlsExportOptions.SheetName"),
		Localizable(true)
		]
		public string SheetName {
			get { return sheetName; }
			set { sheetName = ValidSheetName(value); }
		}
		public XlsExportOptions() : this(true) { }
		/// <summary>
		/// Grid lines stay off and the sheet name stays "Sheet1" unless they are set later.
		/// </summary>
		public XlsExportOptions(bool useNativeFormat) {
			this.useNativeFormat = useNativeFormat;
		}
		public XlsExportOptions(bool useNativeFormat, bool showGridLines) {
			this.useNativeFormat = useNativeFormat;
			this.showGridLines = showGridLines;
		}
		XlsExportOptions(XlsExportOptions source) : base(source) {
		}
		protected internal override ExportOptionsBase CloneOptions() {
			return new XlsExportOptions(this);
		}
		public override void Assign(ExportOptionsBase source) {
			// The cast throws if the source is a different ExportOptionsBase type.
			XlsExportOptions src = (XlsExportOptions)source;
			this.useNativeFormat = src.UseNativeFormat;
			this.showGridLines = src.ShowGridLines;
			// The name is cleaned again here, so Assign keeps the same rules as the setter.
			this.sheetName = ValidSheetName(src.SheetName);
		}
	}
}
