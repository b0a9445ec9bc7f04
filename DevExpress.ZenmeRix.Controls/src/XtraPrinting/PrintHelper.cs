/*
 * Loads a printing assembly by reflection when the type is first used, then drives its types
 * through late-bound calls. On first need it creates one shared printing-system object. Each
 * print, preview or export call builds a new link object that wraps the caller's printable,
 * applies any stored page settings, binds the link to a printing system and creates the document.
 * Print and preview then call a method on that link, while exports call a method on the shared
 * printing system that the link was just bound to. The members are all resolved by name at run
 * time, so the names and argument lists here must match the loaded types.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Drawing.Printing;
using DevExpress.ZenmeRix.Controls.Data.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public class PrintHelper {
		/// <summary>
		/// Read only by CreatePS when the assembly is missing. Because exceptionIsThrown is never
		/// reset, at most one exception is raised per process, however often this is set back to
		/// true.
		/// </summary>
		public static bool ThrowExceptionIfPrintingNotAvailable {
			get { return throwExceptionIfPrintingNotAvailable; }
			set { throwExceptionIfPrintingNotAvailable = value; }
		}
		/// <summary>
		/// Fixed once by the static constructor and never recomputed, so it reflects only the first
		/// load attempt.
		/// </summary>
		public static bool IsPrintingAvailable { get { return isPrintingAvailable; } }
		/// <summary>
		/// One-way latch. After the first throw, later calls to CreatePS return quietly and callers
		/// get null links instead of exceptions.
		/// </summary>
		static bool exceptionIsThrown = false;
		static bool throwExceptionIfPrintingNotAvailable = false;
		
		static bool isPrintingAvailable = false;
		
		/// <summary>
		/// Null when loading failed. CreatePS checks it before any CreateInstance call on the
		/// shared path.
		/// </summary>
		static Assembly printingAssembly;

		/// <summary>
		/// Runs once, before the first use of any static member. Printing counts as available
		/// exactly when Helpers.LoadWithPartialName returns a non-null assembly for this name.
		/// </summary>
		static PrintHelper() {
			printingAssembly = Helpers.LoadWithPartialName("DevExpress.ZenmeRix.Controls.XtraPrinting.v6.3, Version=8.2.0.0");
			isPrintingAvailable = printingAssembly != null;
		}
		/// <summary>
		/// Lazily fills ps. The missing-assembly check comes first, so the throw option is honoured
		/// even when no instance exists yet. If CreateInstance returns null, ps stays null and the
		/// next call tries again.
		/// </summary>
		protected static void CreatePS() {
			if(printingAssembly == null) {
				// Throws only when the option is on and no earlier throw happened. In every other
				// missing-assembly case it returns with ps still null.
				if(ThrowExceptionIfPrintingNotAvailable && !exceptionIsThrown) {
					exceptionIsThrown = true;
					throw new Exception("DevExpress.ZenmeRix.Controls.XtraPrinting.v6.3 isn't found.");
				}
				return;
			}
			// Reuses the existing instance, so every print, preview and export through the
			// one-argument CreateLink shares a single printing system.
			if(ps != null)
				return;
			ps = printingAssembly.CreateInstance("DevExpress.ZenmeRix.Controls.XtraPrinting.PrintingSystem");
		}
		/// <summary>
		/// Shared by every caller of the one-argument CreateLink, by GetCurrentPS and by
		/// InvokePSMember.
		/// </summary>
		static object ps;
		/// <summary>
		/// Null means links keep their own default paper, orientation and margins. Only
		/// SetPageSettings changes it.
		/// </summary>
		static PageSettings pageSettings = null;

		/// <summary>
		/// Copies the stored settings onto a link through late-bound property setters, in order:
		/// PaperKind, an optional custom size, PaperName, Landscape, Margins. With nothing stored
		/// it returns before touching the link.
		/// </summary>
		protected static void ApplyPageSettings(object printableLink) {
			if(pageSettings == null) return;
			Type linkType = printableLink.GetType();
			linkType.InvokeMember("PaperKind", BindingFlags.Default | BindingFlags.SetProperty, null, printableLink, new object[] { pageSettings.PaperSize.Kind });
			// The custom size is set only for Custom paper with both dimensions nonzero. For
			// example, Custom 850 by 1100 passes Size(850, 1100), while Custom with width 0 leaves
			// the link's own custom size unchanged.
			if(pageSettings.PaperSize.Kind == PaperKind.Custom && pageSettings.PaperSize.Width != 0 && pageSettings.PaperSize.Height != 0)
				linkType.InvokeMember("CustomPaperSize", BindingFlags.Default | BindingFlags.SetProperty, null, printableLink, new object[] { new System.Drawing.Size(pageSettings.PaperSize.Width, pageSettings.PaperSize.Height) });
			linkType.InvokeMember("PaperName", BindingFlags.Default | BindingFlags.SetProperty, null, printableLink, new object[] { pageSettings.PaperSize.PaperName });
			linkType.InvokeMember("Landscape", BindingFlags.Default | BindingFlags.SetProperty, null, printableLink, new object[] { pageSettings.Landscape });
			linkType.InvokeMember("Margins", BindingFlags.Default | BindingFlags.SetProperty, null, printableLink, new object[] { pageSettings.Margins });
		}
		/// <summary>
		/// Makes sure the shared printing system exists, then builds against it. The result is null
		/// whenever CreatePS could not produce one.
		/// </summary>
		protected static object CreateLink(IPrintable printable) {
			CreatePS();
			return CreateLink(printable, ps);
		}
		/// <summary>
		/// Returns null when either argument is null or the link type cannot be instantiated. Page
		/// settings are applied before the printing system and component are assigned, and
		/// CreateDocument runs last, so the document is built with those settings and that content.
		/// </summary>
		protected static object CreateLink(IPrintable printable, object ps) {
			if(printable == null || ps == null)
				return null;
			object link = printingAssembly.CreateInstance("DevExpress.ZenmeRix.Controls.XtraPrinting.PrintableComponentLink");
			if(link == null)
				return null;
			ApplyPageSettings(link);
			Type linkType = link.GetType();
			linkType.InvokeMember("PrintingSystem", BindingFlags.Default | BindingFlags.SetProperty, null, link, new object[] { ps });
			linkType.InvokeMember("Component", BindingFlags.Default | BindingFlags.SetProperty, null, link, new object[] { printable });
			// Passing null as the argument array calls the parameterless CreateDocument.
			linkType.InvokeMember("CreateDocument", BindingFlags.Default | BindingFlags.InvokeMethod, null, link, null);
			return link;
		}
		/// <summary>
		/// Returns null when the printing system could not be created or does not implement
		/// IPrintingSystem.
		/// </summary>
		public static IPrintingSystem GetCurrentPS() {
			CreatePS();
			return ps as IPrintingSystem;
		}
		/// <summary>
		/// Sends a single empty string as the argument to the link's Print method. The new link is
		/// returned, or null if nothing was printed.
		/// </summary>
		public static object Print(IPrintable printable) { 
			return InvokePrintableLinkMember("Print", printable, new object[] { ""}); 
		}
		/// <summary>
		/// Every export overload forwards its arguments, in the same order, to the printing-system
		/// method of the same name. Reflection picks the target overload from the runtime argument
		/// types. The return value is the link, not any export result.
		/// </summary>
		public static object ExportToXls(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToXls", printable, new object[] { filePath }); 
		}
		/// <summary>
		/// Options are passed as the second argument, so the target needs a (path, options)
		/// overload that accepts this options type.
		/// </summary>
		public static object ExportToXls(IPrintable printable, string filePath, XlsExportOptions options) { 
			return InvokePSMember("ExportToXls", printable, new object[] { filePath, options }); 
		}
		/// <summary>
		/// Stream overloads write into the caller's stream. This code neither opens nor closes it.
		/// </summary>
		public static object ExportToXls(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToXls", printable, new object[] { stream }); 
		}
		public static object ExportToXls(IPrintable printable, Stream stream, XlsExportOptions options) { 
			return InvokePSMember("ExportToXls", printable, new object[] { stream, options }); 
		}
		/// <summary>
		/// Still forwarded unchanged, so the printing system must keep a matching (path, bool)
		/// overload, or the late-bound call fails at run time.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToXls(IPrintable, string, XlsExportOptions) method instead."), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never) ]
		public static object ExportToXls(IPrintable printable, string filePath, bool useNativeFormat) { 
			return InvokePSMember("ExportToXls", printable, new object[] { filePath, useNativeFormat }); }
		/// <summary>
		/// Same forwarding as the file version, with a stream as the first argument.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToXls(IPrintable, Stream, XlsExportOptions) method instead."), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never) ]
		public static object ExportToXls(IPrintable printable, Stream stream, bool useNativeFormat) { 
			return InvokePSMember("ExportToXls", printable, new object[] { stream, useNativeFormat }); }
		/// <summary>
		/// Image export follows the same path as the other exports.
		/// </summary>
		public static object ExportToImage(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToImage", printable, new object[] { filePath }); 
		}
		public static object ExportToImage(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToImage", printable, new object[] { stream }); 
		}
		public static object ExportToImage(IPrintable printable, string filePath, ImageExportOptions options) { 
			return InvokePSMember("ExportToImage", printable, new object[] { filePath, options }); 
		}
		public static object ExportToImage(IPrintable printable, Stream stream, ImageExportOptions options) { 
			return InvokePSMember("ExportToImage", printable, new object[] { stream, options }); 
		}
		public static object ExportToRtf(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToRtf", printable, new object[] { filePath }); }
		public static object ExportToRtf(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToRtf", printable, new object[] { stream }); 
		}
		public static object ExportToHtml(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { filePath }); 
		}
		public static object ExportToHtml(IPrintable printable, string filePath, HtmlExportOptions options) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { filePath, options }); 
		}
		public static object ExportToHtml(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { stream }); 
		}
		public static object ExportToHtml(IPrintable printable, Stream stream, HtmlExportOptions options) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { stream, options }); 
		}
		/// <summary>
		/// The charset string is passed as is, without conversion into HtmlExportOptions.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToHtml(IPrintable, string, HtmlExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToHtml(IPrintable printable, string filePath, string htmlCharSet) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { filePath, htmlCharSet } ); 
		}
		/// <summary>
		/// Four trailing values go through positionally, so their order must match the target
		/// overload.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToHtml(IPrintable, string, HtmlExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToHtml(IPrintable printable, string filePath, string htmlCharSet, string title, bool compressed) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { filePath, htmlCharSet, title, compressed } ); 
		}
		[ Obsolete("This method is now obsolete. You should use the ExportToHtml(IPrintable, Stream, HtmlExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToHtml(IPrintable printable, Stream stream, string htmlCharSet, string title, bool compressed) { 
			return InvokePSMember("ExportToHtml", printable, new object[] { stream, htmlCharSet, title, compressed }); 
		}
		public static object ExportToMht(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToMht", printable, new object[] { filePath }); }
		public static object ExportToMht(IPrintable printable, string filePath, MhtExportOptions options) { 
			return InvokePSMember("ExportToMht", printable, new object[] { filePath, options }); 
		}
		public static object ExportToMht(IPrintable printable, Stream stream, MhtExportOptions options) { 
			return InvokePSMember("ExportToMht", printable, new object[] { stream, options }); 
		}
		/// <summary>
		/// Forwards the charset string directly to the MHT export on the shared printing system.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToMht(IPrintable, string, MhtExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToMht(IPrintable printable, string filePath, string htmlCharSet) { 
			return InvokePSMember("ExportToMht", printable, new object[] { filePath, htmlCharSet } ); }
		[ Obsolete("This method is now obsolete. You should use the ExportToMht(IPrintable, string, MhtExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToMht(IPrintable printable, string filePath, string htmlCharSet, string title, bool compressed) { 
			return InvokePSMember("ExportToMht", printable, new object[] { filePath, htmlCharSet, title, compressed } ); 
		}
		[ Obsolete("This method is now obsolete. You should use the ExportToMht(IPrintable, Stream, MhtExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToMht(IPrintable printable, Stream stream, string htmlCharSet, string title, bool compressed) { 
			return InvokePSMember("ExportToMht", printable, new object[] { stream, htmlCharSet, title, compressed } ); 
		}
		/// <summary>
		/// PDF export covers the document that CreateLink just built into the shared printing
		/// system.
		/// </summary>
		public static object ExportToPdf(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToPdf", printable, new object[] { filePath } ); }
		public static object ExportToPdf(IPrintable printable, string filePath, PdfExportOptions options) { 
			return InvokePSMember("ExportToPdf", printable, new object[] { filePath, options }); 
		}
		public static object ExportToPdf(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToPdf", printable, new object[] { stream }); 
		}
		public static object ExportToPdf(IPrintable printable, Stream stream, PdfExportOptions options) { 
			return InvokePSMember("ExportToPdf", printable, new object[] { stream, options }); 
		}
		public static object ExportToText(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToText", printable, new object[] { filePath }); 
		}
		public static object ExportToText(IPrintable printable, string filePath, TextExportOptions options) { 
			return InvokePSMember("ExportToText", printable, new object[] { filePath, options }); 
		}
		public static object ExportToText(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToText", printable, new object[] { stream }); 
		}
		public static object ExportToText(IPrintable printable, Stream stream, TextExportOptions options) { 
			return InvokePSMember("ExportToText", printable, new object[] { stream, options }); 
		}
		/// <summary>
		/// The separator string is forwarded directly rather than wrapped in TextExportOptions.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToText(IPrintable, string, TextExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToText(IPrintable printable, string filePath, string separator) { 
			return InvokePSMember("ExportToText", printable, new object[] { filePath, separator } ); 
		}
		[ Obsolete("This method is now obsolete. You should use the ExportToText(IPrintable, string, TextExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToText(IPrintable printable, string filePath, string separator, bool quoteStringsWithSeparators) { 
			return InvokePSMember("ExportToText", printable, new object[] { filePath, separator, quoteStringsWithSeparators } ); 
		}
		/// <summary>
		/// Encoding is the last of four positional arguments.
		/// </summary>
		[ Obsolete("This method is now obsolete. You should use the ExportToText(IPrintable, string, TextExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToText(IPrintable printable, string filePath, string separator, bool quoteStringsWithSeparators, System.Text.Encoding encoding) { 
			return InvokePSMember("ExportToText", printable, new object[] { filePath, separator, quoteStringsWithSeparators, encoding } ); 
		}
		[ Obsolete("This method is now obsolete. You should use the ExportToText(IPrintable, Stream, TextExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToText(IPrintable printable, Stream stream, string separator) { 
			return InvokePSMember("ExportToText", printable, new object[] { stream, separator } ); 
		}
		[ Obsolete("This method is now obsolete. You should use the ExportToText(IPrintable, Stream, TextExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToText(IPrintable printable, Stream stream, string separator, bool quoteStringsWithSeparators) { 
			return InvokePSMember("ExportToText", printable, new object[] { stream, separator, quoteStringsWithSeparators } ); 
		}
		[ Obsolete("This method is now obsolete. You should use the ExportToText(IPrintable, Stream, TextExportOptions) method instead."), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public static object ExportToText(IPrintable printable, Stream stream, string separator, bool quoteStringsWithSeparators, System.Text.Encoding encoding) { 
			return InvokePSMember("ExportToText", printable, new object[] { stream, separator, quoteStringsWithSeparators, encoding } ); 
		}
		/// <summary>
		/// CSV overloads follow the same path as the text exports.
		/// </summary>
		public static object ExportToCsv(IPrintable printable, string filePath) { 
			return InvokePSMember("ExportToCsv", printable, new object[] { filePath }); 
		}
		public static object ExportToCsv(IPrintable printable, string filePath, CsvExportOptions options) { 
			return InvokePSMember("ExportToCsv", printable, new object[] { filePath, options }); 
		}
		public static object ExportToCsv(IPrintable printable, Stream stream) { 
			return InvokePSMember("ExportToCsv", printable, new object[] { stream }); 
		}
		public static object ExportToCsv(IPrintable printable, Stream stream, CsvExportOptions options) { 
			return InvokePSMember("ExportToCsv", printable, new object[] { stream, options }); 
		}
		/// <summary>
		/// Stores a clone, so later changes to the caller's object do not reach links built
		/// afterwards. Null clears the settings. Only links created after this call are affected.
		/// </summary>
		public static void SetPageSettings(PageSettings newPageSettings) {
			if(newPageSettings == null) {
				pageSettings = null;
				return;
			}
			pageSettings = (PageSettings)newPageSettings.Clone();
		}
		/// <summary>
		/// Builds a fresh link and document on every call, then invokes the named method on that
		/// link. A null return means no link was built and nothing was invoked.
		/// </summary>
		protected static object InvokePrintableLinkMember(string memberName, IPrintable printable, object[] args) {
			object link = CreateLink(printable);
			if(link != null) {
				Type type = link.GetType();
				type.InvokeMember(memberName, BindingFlags.Default | BindingFlags.InvokeMethod, null, link, args);
			}
			return link;
		}
		/// <summary>
		/// Invokes on the static ps, not on the link. This works because the one-argument
		/// CreateLink binds each new link to that same instance. When the link is null, no call is
		/// made.
		/// </summary>
		static object InvokePSMember(string memberName, IPrintable printable, object[] args) {
			object link = CreateLink(printable);
			if(link != null) {
				ps.GetType().InvokeMember(memberName, BindingFlags.Default | BindingFlags.InvokeMethod, null, ps, args);
			}
			return link;
		}
		public static object ShowPreview(IPrintable printable) {
			return ShowPreview(printable, false);
		}
		/// <summary>
		/// Takes the look and feel from the printable when it implements ISupportLookAndFeel.
		/// Otherwise null is passed through to the preview call.
		/// </summary>
		public static object ShowPreview(IPrintable printable, bool showRibbonPreview) {
			ZenmeRix.Controls.LookAndFeel.UserLookAndFeel userLookAndFeel = null;
			if(printable is ZenmeRix.Controls.LookAndFeel.ISupportLookAndFeel) userLookAndFeel = ((ZenmeRix.Controls.LookAndFeel.ISupportLookAndFeel)printable).LookAndFeel;
			return ShowPreview(printable, userLookAndFeel, showRibbonPreview);
		}
		public static object ShowPreview(IPrintable printable, ZenmeRix.Controls.LookAndFeel.UserLookAndFeel lookAndFeel) {
			return ShowPreview(printable, lookAndFeel, false);
		}
		public static object ShowPreview(IPrintable printable, ZenmeRix.Controls.LookAndFeel.UserLookAndFeel lookAndFeel, bool showRibbonPreview) {
			// The flag picks the method name. Either method receives the look-and-feel object,
			// possibly null, as its single argument.
			string methodName = (showRibbonPreview) ? "ShowRibbonPreview" : "ShowPreview";
			return InvokePrintableLinkMember(methodName, printable, new object[] { lookAndFeel });
		}
		/// <summary>
		/// Builds into the supplied printing system instead of the shared one, and discards the
		/// link. Nothing happens if either argument is null.
		/// </summary>
		public static void CreateDocument(IPrintable printable, IPrintingSystem ps) {
			CreateLink(printable, ps);
		}
	}
}
