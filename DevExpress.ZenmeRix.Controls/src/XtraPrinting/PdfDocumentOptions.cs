using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils;
using System.ComponentModel;
using System.Reflection;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	/// <summary>
	/// A class that defines options which are embedded into an exported .pdf file and can be used by document viewers for displaying purposes.
	/// </summary>
	[
	TypeConverter(typeof(DevExpress.ZenmeRix.Controls.XtraPrinting.Native.LocalizableObjectConverter)),
	DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions")
	]
	public class PdfDocumentOptions : ICloneable {
		private const string productName = "Sample Vendor Ltd. XtraPrinting (tm)";
		public static readonly string Producer;
		static PdfDocumentOptions() {
			string version = typeof(PdfDocumentOptions).Assembly.GetName().Version.ToString();
			version = "v" + version.Remove(version.Length - 2, 2);
			Producer = productName + " " + version;
		}
		/// <summary>
		/// Every field starts empty rather than null, which matches the DefaultValue("")
		/// attributes, so the designer treats untouched options as defaults.
		/// </summary>
		string author = string.Empty, application = string.Empty, title = string.Empty, subject = string.Empty, keywords = string.Empty;
		/// <summary>
		/// Gets or sets the name of the person, who created the document.
		/// </summary>
		[
		DefaultValue(""),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions,Author"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions.Author"),
		Localizable(true)
		]
		public string Author {
			get { return author; }
			set { author = value; }
		}
		/// <summary>
		/// Gets or sets the name of the application that creates the document.
		/// </summary>
		[
		DefaultValue(""),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions,Application"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions.Application"),
		Localizable(true)
		]
		public string Application {
			get { return application; }
			set { application = value; }
		}
		/// <summary>
		/// Gets or sets the document title.
		/// </summary>
		[
		DefaultValue(""),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions,Title"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions.Title"),
		Localizable(true)
		]
		public string Title {
			get { return title; }
			set { title = value; }
		}
		/// <summary>
		/// Gets or sets the document subject.
		/// </summary>
		[
		DefaultValue(""),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions,Subject"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions.Subject"),
		Localizable(true)
		]
		public string Subject {
			get { return subject; }
			set { subject = value; }
		}
		/// <summary>
		/// Gets or sets a list of keywords for the document.
		/// </summary>
		[
		DefaultValue(""),
		DXDescription("DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions,Keywords"),
		DXDisplayName(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes", "DevExpress.ZenmeRix.Controls.XtraPrinting.PdfDocumentOptions.Keywords"),
		Localizable(true)
		]
		public string Keywords {
			get { return keywords; }
			set { keywords = value; }
		}
		/// <summary>
		/// Copies all five fields from the source, and a null source throws. Clone depends on this
		/// method, so a field added to the class must also be copied here or clones will lose it.
		/// </summary>
		public void Assign(PdfDocumentOptions documentOptions) {
			if(documentOptions == null) throw new ArgumentNullException("documentOptions");
			author = documentOptions.author;
			application = documentOptions.application;
			title = documentOptions.title;
			subject = documentOptions.subject;
			keywords = documentOptions.keywords;
		}
		#region ICloneable Members
		public object Clone() {
			PdfDocumentOptions options = new PdfDocumentOptions();
			options.Assign(this);
			return options;
		}
		#endregion
	}
}
