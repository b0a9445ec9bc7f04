// Stands in for the printing library's brick core (the library PrintHelper loads by name at run
// time, which is not part of this code): the members 021's rich text brick calls, with plain working
// behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.RtfExport.Native;

namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	/// <summary>A drawing surface in document units (300 per inch).</summary>
	public interface IGraphics {
		RectangleF ClipBounds { get; set; }
		void DrawString(string text, Font font, Color color, RectangleF bounds);
		void FillRectangle(Color color, RectangleF bounds);
		void DrawImage(Image image, RectangleF bounds);
	}
	/// <summary>
	/// IGraphics on a System.Drawing.Graphics, which it scales to document units with a world transform
	/// (Mono's libgdiplus does not measure text with PageUnit Document); fonts come in world units.
	/// </summary>
	public class GdiGraphics : IGraphics {
		Graphics graphics;
		public GdiGraphics(Graphics graphics) {
			this.graphics = graphics;
			graphics.PageUnit = GraphicsUnit.Pixel;
			graphics.ScaleTransform(graphics.DpiX / GraphicsDpi.Document, graphics.DpiY / GraphicsDpi.Document);
		}
		public RectangleF ClipBounds { get { return graphics.ClipBounds; } set { graphics.SetClip(value); } }
		public void DrawString(string text, Font font, Color color, RectangleF bounds) {
			using(SolidBrush brush = new SolidBrush(color))
				graphics.DrawString(text, font, brush, bounds.Location, StringFormat.GenericTypographic);
		}
		public void FillRectangle(Color color, RectangleF bounds) {
			using(SolidBrush brush = new SolidBrush(color))
				graphics.FillRectangle(brush, bounds);
		}
		public void DrawImage(Image image, RectangleF bounds) {
			graphics.DrawImage(image, bounds);
		}
	}
	public class BrickStyle {
		float borderWidth = 1;
		public float BorderWidth { get { return borderWidth; } set { borderWidth = value; } }
	}
	public enum BrickViewDataKind { CellRtfContent, PlainText }
	/// <summary>What a brick gives an exporter for one area: its style, bounds and content by kind.</summary>
	public class BrickViewData {
		BrickStyle style;
		RectangleF bounds;
		Hashtable data = new Hashtable();
		public BrickViewData(BrickStyle style, RectangleF bounds) {
			this.style = style;
			this.bounds = bounds;
		}
		public BrickStyle Style { get { return style; } }
		public RectangleF Bounds { get { return bounds; } }
		public object this[BrickViewDataKind kind] { get { return data[kind]; } set { data[kind] = value; } }
	}
	public class TextLayoutTable {
		List<object[]> rows = new List<object[]>();
		public void AddRow(int cellCount) { rows.Add(new object[cellCount]); }
		public int Count { get { return rows.Count; } }
		public object[] this[int index] { get { return rows[index]; } }
	}
	/// <summary>The font and color tables of an RTF document being written.</summary>
	public class RtfExportHelper : IRtfExportHelper {
		List<string> fonts = new List<string>();
		List<Color> colors = new List<Color>();
		public RtfExportHelper() {
			fonts.Add("Arial");
		}
		public IList<string> Fonts { get { return fonts; } }
		public IList<Color> Colors { get { return colors; } }
		public int DefaultFontIndex { get { return 0; } }
		public int GetFontNameIndex(string name) {
			int index = fonts.IndexOf(name);
			if(index < 0) {
				fonts.Add(name);
				index = fonts.Count - 1;
			}
			return index;
		}
		/// <summary>Index 0 is the automatic color; the table's colors are numbered from 1.</summary>
		public int GetColorIndex(Color color) {
			if(color.IsEmpty)
				return 0;
			color = BlendColor(color);
			int index = colors.FindIndex(delegate(Color c) { return c.ToArgb() == color.ToArgb(); });
			if(index < 0) {
				colors.Add(color);
				index = colors.Count - 1;
			}
			return index + 1;
		}
		/// <summary>RTF has no alpha: a translucent color is blended with white.</summary>
		public Color BlendColor(Color color) {
			if(color.A == 255)
				return color;
			int a = color.A;
			return Color.FromArgb((color.R * a + 255 * (255 - a)) / 255, (color.G * a + 255 * (255 - a)) / 255, (color.B * a + 255 * (255 - a)) / 255);
		}
	}
	/// <summary>A printed element of a given size that draws itself and gives its content to exporters.</summary>
	public class VisualBrick : IDisposable {
		BrickStyle style = new BrickStyle();
		RectangleF rect;
		public BrickStyle Style { get { return style; } set { style = value; } }
		public RectangleF Rect { get { return rect; } set { rect = value; } }
		public virtual void Dispose() { }
		public void Draw(IGraphics gr, RectangleF rect) {
			DrawInternal(gr, rect, rect, false);
		}
		protected virtual void DrawInternal(IGraphics gr, RectangleF rect, RectangleF parentRect, bool drawMarked) { }
		/// <summary>Where a page that would end at pageBottom ends instead, so the brick is not cut badly.</summary>
		public virtual float ValidatePageBottom(float pageBottom, RectangleF rect) {
			return pageBottom;
		}
		public BrickViewData[] GetRtfViewData(RectangleF rect, RtfExportHelper rtfExportHelper) {
			return GetRtfData(rect, rtfExportHelper);
		}
		public TextLayoutTable GetTextLayoutTable() {
			return GetTextLayout();
		}
		public Control CreateHtmlControl(IScriptContainer scriptContainer, Rectangle bounds, Rectangle clipBounds) {
			return GetHtmlControl(scriptContainer, bounds, clipBounds);
		}
		public BrickViewData[] GetXlsViewData(RectangleF rect, XlsExportOptions options, RtfExportHelper rtfExportHelper) {
			return GetXlsData(rect, options, rtfExportHelper);
		}
		protected virtual BrickViewData[] GetRtfData(RectangleF rect, RtfExportHelper rtfExportHelper) {
			return new BrickViewData[0];
		}
		protected virtual TextLayoutTable GetTextLayout() {
			return new TextLayoutTable();
		}
		protected virtual Control GetHtmlControl(IScriptContainer scriptContainer, Rectangle bounds, Rectangle clipBounds) {
			return CreateHtmlPSControl(scriptContainer, style, bounds.Size);
		}
		protected virtual BrickViewData[] GetXlsData(RectangleF rect, XlsExportOptions options, RtfExportHelper rtfExportHelper) {
			return new BrickViewData[0];
		}
		protected HtmlPSControl CreateHtmlPSControl(IScriptContainer scriptContainer, BrickStyle style, Size size) {
			HtmlPSControl control = new HtmlPSControl();
			control.CssClass = scriptContainer.RegisterCssClass(String.Format("border-width:{0}px;width:{1}px;height:{2}px",
				(int)style.BorderWidth, size.Width, size.Height));
			return control;
		}
	}
	/// <summary>The printed document: its bricks, in the order they were drawn.</summary>
	public class PrintingSystem {
		List<VisualBrick> bricks = new List<VisualBrick>();
		public IList<VisualBrick> Bricks { get { return bricks; } }
	}
	/// <summary>Puts bricks into a printing system one under the other.</summary>
	public class BrickGraphics {
		PrintingSystem printingSystem;
		float top;
		public BrickGraphics(PrintingSystem printingSystem) {
			this.printingSystem = printingSystem;
		}
		public void DrawBrick(VisualBrick brick) {
			brick.Rect = new RectangleF(new PointF(brick.Rect.Left, top), brick.Rect.Size);
			top = brick.Rect.Bottom;
			printingSystem.Bricks.Add(brick);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraPrintingLinks {
	using DevExpress.ZenmeRix.Controls.XtraPrinting;
	public interface IRichTextBoxLinkPrinter {
		void CreateBricks(System.Windows.Forms.RichTextBox richTextBox, PrintingSystem ps, BrickGraphics graph, SizeF formatSize);
	}
}
