using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Image = System.Drawing.Image;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public static class Units {
		public const float DocumentDpi = 300f;
		/// <summary>A resolution of 0 or less (Mono reports 0 for new bitmaps) counts as 96 dpi.</summary>
		public static int DocumentsToPixels(int value, float dpi) {
			if(dpi <= 0)
				dpi = 96f;
			return (int)Math.Round(value * dpi / DocumentDpi);
		}
		public static float DocumentsToPoints(int value) {
			return value * 72f / DocumentDpi;
		}
	}
	public static class HtmlStyleHelper {
		/// <summary>Escapes the text for HTML; runs of spaces and tabs keep their width.</summary>
		public static string PreprocessHtmlContentText(string text) {
			string result = HttpUtility.HtmlEncode(text ?? String.Empty);
			result = result.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;").Replace("  ", "&nbsp; ");
			if(result.StartsWith(" "))
				result = "&nbsp;" + result.Substring(1);
			return result;
		}
	}
	public static class HtmlParagraphStyleHelper {
		static string Pt(int documents) {
			return Units.DocumentsToPoints(documents).ToString(CultureInfo.InvariantCulture) + "pt";
		}
		/// <summary>Alignment, margins and first-line indent of the paragraph's style, in points.</summary>
		public static string GetHtmlParagraphStyle(Paragraph paragraph) {
			ParagraphStyle style = paragraph.ParagraphStyle;
			int indent = 0;
			if(style.FirstLineIndentType == ParagraphFirstLineIndent.Indented)
				indent = style.FirstLineIndent;
			else if(style.FirstLineIndentType == ParagraphFirstLineIndent.Hanging)
				indent = -style.FirstLineIndent;
			return String.Format("text-align:{0};margin:{1} {2} {3} {4};text-indent:{5}", style.Alignment.ToString().ToLowerInvariant(),
				Pt(style.SpacingBefore), Pt(style.RightIndent), Pt(style.SpacingAfter), Pt(style.LeftIndent), Pt(indent));
		}
	}
	public static class HtmlParagraphTabsHelper {
		/// <summary>The paragraph's tab stops as a tab-stops value ("36pt center 72pt"), or "" when it has none.</summary>
		public static string CreateTabStops(Paragraph paragraph) {
			TabFormattingInfo tabs = paragraph.GetTabs();
			StringBuilder result = new StringBuilder();
			for(int i = 0; i < tabs.Count; i++) {
				if(result.Length > 0)
					result.Append(' ');
				if(tabs[i].Alignment != TabAlignmentType.Left)
					result.Append(tabs[i].Alignment.ToString().ToLowerInvariant()).Append(' ');
				result.Append(Units.DocumentsToPoints(tabs[i].Position).ToString(CultureInfo.InvariantCulture)).Append("pt");
			}
			return result.ToString();
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web {
	public interface IScriptContainer {
		/// <summary>Returns the class name that stands for the given style text.</summary>
		string RegisterCssClass(string style);
	}
	/// <summary>Keeps one CSS class per distinct style text (cs0, cs1, ...) and writes them as a style sheet.</summary>
	public class ScriptContainer : IScriptContainer {
		Dictionary<string, string> classes = new Dictionary<string, string>();
		List<string> styles = new List<string>();
		public string RegisterCssClass(string style) {
			string name;
			if(!classes.TryGetValue(style, out name)) {
				name = "cs" + classes.Count.ToString(CultureInfo.InvariantCulture);
				classes.Add(style, name);
				styles.Add(style);
			}
			return name;
		}
		public string GetStyle(string className) {
			foreach(KeyValuePair<string, string> pair in classes)
				if(pair.Value == className)
					return pair.Key;
			return null;
		}
		public string GetStyleSheet() {
			StringBuilder result = new StringBuilder();
			foreach(string style in styles)
				result.AppendFormat(".{0} {{{1}}}\n", classes[style], style);
			return result.ToString();
		}
	}
	public static class HtmlHelper {
		/// <summary>The image as a data URL (PNG), or null for no image.</summary>
		public static string GetImageSource(Image image, bool inline) {
			if(image == null)
				return null;
			using(MemoryStream stream = new MemoryStream()) {
				image.Save(stream, ImageFormat.Png);
				return "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
			}
		}
	}
	public static class HtmlStyleRender {
		static string GetColor(Color color) {
			if(color.A == 0)
				return "transparent";
			return String.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}
		public static string GetHtmlStyle(Font font, Color foreColor, Color backColor) {
			string name = String.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
			return String.Format(CultureInfo.InvariantCulture, "font-family:{0};font-size:{1}pt;font-weight:{2};font-style:{3};color:{4};background-color:{5}",
				name, font.SizeInPoints, font.Bold ? "bold" : "normal", font.Italic ? "italic" : "normal", GetColor(foreColor), GetColor(backColor));
		}
	}
	/// <summary>A brick's HTML: a one-cell table of the brick's size; the content goes into ContentCell.</summary>
	public class HtmlPSControl : Table {
		TableCell contentCell = new TableCell();
		public HtmlPSControl() {
			TableRow row = new TableRow();
			row.Cells.Add(contentCell);
			Rows.Add(row);
			CellPadding = 0;
			CellSpacing = 0;
		}
		public TableCell ContentCell { get { return contentCell; } }
	}
}
