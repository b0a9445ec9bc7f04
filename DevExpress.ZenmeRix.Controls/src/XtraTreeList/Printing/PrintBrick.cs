/*
 * Printable bricks that render tree list parts (backgrounds, text with grid lines, tree indents,
 * expand buttons, node images and editor-painted cells) when the printing system calls
 * IBrick.Draw. IBrick.Draw wraps the supplied Graphics in a GraphicsCache for that one call and
 * dispatches to the virtual IBrick_Draw, which each subclass overrides. Cache is valid only during
 * that call, so all drawing helpers must run from inside IBrick_Draw. TextBrick, LineTextBrick and
 * BorderTextBrick layer background fill, text and border lines in that order through base calls.
 * The IBrick and IAccessible property members are no-ops.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Collections;
using System.Reflection;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Paint;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Printing{
	public class PrintBrick : IBrick, IAccessible {
		/// <summary>
		/// Set only while IBrick.Draw runs; null at all other times.
		/// </summary>
		GraphicsCache cache;
		AppearanceObject appearance;
		protected PrintBrick(AppearanceObject appearance) {
			this.appearance = appearance;
		}
	
		#region Draw
		/// <summary>
		/// The using block disposes the cache when drawing ends, even if a subclass throws.
		/// </summary>
		void IBrick.Draw(Graphics g, RectangleF rf) {
			using(cache = new GraphicsCache(g)) {
				IBrick_Draw(rf);
			}
			// Clears the disposed cache so Cache is not read after the draw.
			cache = null;
		}
		/// <summary>
		/// Base drawing fills only the background with the appearance. ButtonBrick and ImagesBrick
		/// pass a null appearance and override this without calling base, so the fill never runs
		/// for them.
		/// </summary>
		protected virtual void IBrick_Draw(RectangleF rf) {
			appearance.FillRectangle(Cache, SimpleConvert(rf));
		}
		protected virtual void DrawString(string text, RectangleF bounds) {
			// A negative Inflate shrinks every side: left and right move in by TreePainter.Two
			// plus TreePainter.One, top and bottom by TreePainter.One.
			bounds.Inflate(-TreePainter.Two-TreePainter.One, -TreePainter.One);
			Cache.Graphics.DrawString(text, Appearance.GetFont(), Appearance.GetForeBrush(Cache), 
				bounds, Appearance.GetStringFormat());
		}
		/// <summary>
		/// Rounds each component with no unit conversion; Convert.ToInt32 rounds ties to even, so
		/// 2.5 becomes 2 and 3.5 becomes 4.
		/// </summary>
		protected Rectangle SimpleConvert(RectangleF rf) {
			PointF loc = rf.Location;
			return new Rectangle(new Point(Convert.ToInt32(loc.X), Convert.ToInt32(rf.Location.Y)),
				new Size(Convert.ToInt32(rf.Size.Width), Convert.ToInt32(rf.Size.Height)));
		}
		/// <summary>
		/// Converts a length from document units to pixels, unlike SimpleConvert, which keeps the
		/// units as they are.
		/// </summary>
		protected int ConvertFloat(float doc) {
			return Convert.ToInt32(GraphicsUnitConverter.Convert(doc, GraphicsUnit.Document, GraphicsUnit.Pixel));
		}
		protected Rectangle ConvertRect(RectangleF r) {
            return new Rectangle(ConvertFloat(r.X), ConvertFloat(r.Y), ConvertFloat(r.Width), ConvertFloat(r.Height));
        }
		#endregion
		/// <summary>
		/// Brick properties and methods are not exposed: getters return null and setters ignore
		/// their input.
		/// </summary>
		Hashtable IBrick.GetProperties() {
			return null;
		}
		void IBrick.SetProperties(Hashtable table) {
		}
		void IBrick.SetProperties(object[,] properties) {
		}
		object IAccessible.GetProperty(string name) {
			return null;
		}
		void IAccessible.SetProperty(string name, object value) {
		}
		object IAccessible.InvokeMethod(string name, object[] args) {
			return null;
		}
		protected GraphicsCache Cache { get { return cache; } }
		public AppearanceObject Appearance { get { return appearance; } }
	}
	public class TextBrick : PrintBrick {
		string text;
		Brush borderBrush;
		/// <summary>
		/// A null border brush falls back to solid black.
		/// </summary>
		protected Brush BorderBrush { get { return borderBrush ?? Brushes.Black; } }
		public TextBrick(AppearanceObject appearance, string text, Brush borderBrush) : base(appearance) {
			this.text = text;
			this.borderBrush = borderBrush;
		}
		/// <summary>
		/// The background is filled first so the text is drawn on top of it.
		/// </summary>
		protected override void IBrick_Draw(RectangleF rf) {
			base.IBrick_Draw(rf);
			DrawString(text, rf);
		}
	}
	public class LineTextBrick : TextBrick {
		bool drawHorz, drawVert;
		public LineTextBrick(AppearanceObject appearance, bool drawHorz, bool drawVert, string text, Brush borderBrush) : base(appearance, text, borderBrush) {
			this.drawHorz = drawHorz;
			this.drawVert = drawVert;
		}
		protected override void IBrick_Draw(RectangleF rf) {
			base.IBrick_Draw(rf);
			DrawBorder(rf);
		}
		/// <summary>
		/// Lines are drawn after the text so they sit above it; each is TreePainter.One thick.
		/// </summary>
		protected virtual void DrawBorder(RectangleF r) {
			if(drawHorz) {
				Cache.Graphics.FillRectangle(BorderBrush,
					new RectangleF(r.Left, r.Top, r.Width, TreePainter.One));
				// The second horizontal line starts at r.Bottom, just below the rectangle, and the
				// second vertical line at r.Right, just to its right.
				Cache.Graphics.FillRectangle(BorderBrush,
					new RectangleF(r.Left, r.Bottom, r.Width, TreePainter.One));
			}
			if(drawVert) {
				Cache.Graphics.FillRectangle(BorderBrush,
					new RectangleF(r.Left, r.Top, TreePainter.One, r.Height));
				Cache.Graphics.FillRectangle(BorderBrush,
						new RectangleF(r.Right, r.Top, TreePainter.One, r.Height));
			}
		}
	}
	public class BorderTextBrick : LineTextBrick {
		internal BorderTextBrick(AppearanceObject appearance, string text, Brush borderBrush) : base(appearance, true, true, text, borderBrush) {
		}
	}
	public class TreeBrick : PrintBrick {
		internal ArrayList indents;
		TreePainter treePainter;
		Brush brush;
		/// <summary>
		/// False by default; when set, the indent area is first filled with the appearance
		/// background.
		/// </summary>
		internal bool FillIndent;
		public TreeBrick(TreePainter treePainter, ArrayList indents, AppearanceObject appearance, Brush brush) : base(appearance) {
			this.indents = indents;
			this.treePainter = treePainter;
			this.brush = brush;
			FillIndent = false;
		}
		protected override void IBrick_Draw(RectangleF rf) {
			if(FillIndent) base.IBrick_Draw(rf);
			// Gives each indent level an equal slot: a 60-wide rectangle with 3 indents yields
			// slots 20 wide.
			RectangleF r = rf; r.Width = rf.Width / indents.Count;
			treePainter.DrawIndents(Cache.Graphics, indents, r, brush);
		}		
    }
    public class ButtonBrick : PrintBrick {
		TreePainter treePainter;
		TreeListNode node;
		bool expanded;
		public ButtonBrick(TreePainter treePainter, TreeListNode node, bool printAll) : base(null) {
			this.treePainter = treePainter;
			this.node = node;
			// When all nodes are printed, every button is drawn expanded, whatever the node's
			// actual state.
			expanded = printAll || node.Expanded; 
		}
		protected override void IBrick_Draw(RectangleF rf) {
			treePainter.DrawButton(Cache, expanded, rf);
		}
		public TreeListNode Node { get { return node; } }
	}
    public class ImagesBrick : PrintBrick {
		Image select, state;
		Brush indentBrush;
		internal bool FillIndent;
		public ImagesBrick(Image select, Image state, Brush indentBrush) : base(null) {
			this.select = select;
			this.state = state;
			this.indentBrush = indentBrush;
			FillIndent = false;
		}
		/// <summary>
		/// With FillIndent set, the background is filled with indentBrush, not with an appearance,
		/// because this brick has none.
		/// </summary>
		protected override void IBrick_Draw(RectangleF rf) {
			if(FillIndent)
				Cache.Graphics.FillRectangle(indentBrush, rf);
			DrawImages(SimpleConvert(rf));
		}
		/// <summary>
		/// The select image goes at the left edge; the state image follows it, offset by the select
		/// image's width, or at the left edge when there is no select image.
		/// </summary>
		protected virtual void DrawImages(Rectangle r) {
			int x = 0;
			if(select != null) { 
				int alignY = Convert.ToInt32(GraphicsUnitConverter.Convert(select.Size.Height, GraphicsUnit.Pixel, 
					Cache.Graphics.PageUnit));
				// Centers the image vertically; with a height of 20 and an image 16 tall, y is top
				// plus 2, and odd remainders are truncated.
				int y = r.Location.Y + (r.Height - alignY)/2;
				Cache.Graphics.DrawImageUnscaled(select, r.Location.X, y);
				// Image sizes are in pixels, so they are converted to the graphics page unit
				// before use as offsets.
				x = Convert.ToInt32(GraphicsUnitConverter.Convert(select.Size.Width, GraphicsUnit.Pixel, 
					Cache.Graphics.PageUnit));
			}
			if(state != null) {
				int alignY = Convert.ToInt32(GraphicsUnitConverter.Convert(state.Size.Height, GraphicsUnit.Pixel, 
					Cache.Graphics.PageUnit));
				int y = r.Location.Y + (r.Height - alignY)/2;
				Cache.Graphics.DrawImageUnscaled(state, r.Location.X + x, y);
			}
		}
	}
	public class CellBrick : LineTextBrick {
		TreeListPrinter printer;
		/// <summary>
		/// One print paint instance is shared by every CellBrick.
		/// </summary>
		private static XPaint xp = new XPrintPaint();
		/// <summary>
		/// Must be assigned before a cell with editor view info is drawn, because DrawText calls
		/// it.
		/// </summary>
		internal BaseEditPainter pb = null;
		CellInfo cell;
		public CellBrick(CellInfo cell, TreeListOptionsPrint optionsPrint, TreeListPrinter printer, Brush borderBrush) : 
			base(cell.PaintAppearance, optionsPrint.PrintHorzLines, optionsPrint.PrintVertLines, string.Empty, borderBrush) {
			this.cell = cell;
			this.printer = printer;
			this.pb = null;
		}
		/// <summary>
		/// Does not call base, so there is no appearance fill or TextBrick text (the text is
		/// empty); the editor painter draws the content instead.
		/// </summary>
		protected override void IBrick_Draw(RectangleF rf) {
				// Text uses the rectangle converted to pixels, while the borders below use the raw
				// rectangle.
				Rectangle r = ConvertRect(rf);
				DrawText(r);
				DrawBorder(rf);
		}
		protected virtual void DrawText(Rectangle r) {
			// Cells without editor view info print only their borders.
			if(cell.EditorViewInfo == null) return;
			// The paint object, the printing flag and TreeList.PrintingCell are swapped only for
			// this cell; the finally block restores all three even if painting throws.
			XPaint oldpt = Cache.Paint;
			Cache.Paint = xp;
			this.printer.isPrinting = true;
			try {
				TreeList.PrintingCell = cell;
				cell.EditorViewInfo.PaintAppearance = cell.PaintAppearance;
				// Moves the left edge one unit right while keeping the right edge in place.
				r.Width--; r.X ++;
				cell.CalcViewInfo(Cache.Graphics, new Point(-1, -1), r);
				pb.Draw(new ControlGraphicsInfoArgs(cell.EditorViewInfo, this.Cache, r));
				FillCellIndent(Cache.Graphics, r, xp);
			}
			finally {
				this.printer.isPrinting = false;
				Cache.Paint = oldpt;
				TreeList.PrintingCell = null;
			}
		}
		TreeList TreeList { get { return cell.ColumnInfo.Column.TreeList; } }
		/// <summary>
		/// Fills the four strips between the brick rectangle and the cell value rectangle with the
		/// cell back color. For example, with the brick top at 0 and the value top at 3, the top
		/// strip is 3 high.
		/// </summary>
		protected void FillCellIndent(Graphics g, Rectangle br, XPaint pnt) {
			Rectangle cvRect = cell.CellValueRect;
			Rectangle r1 = new Rectangle(br.Left, br.Top, br.Width, cvRect.Top - br.Top);
			Brush backBrush = cell.PaintAppearance.GetBackBrush(Cache);
			pnt.FillRectangle(g, backBrush, r1);
			// The bottom and right strips start one unit inside the value rectangle, so they
			// overlap its edge by one.
			r1 = new Rectangle(br.Left, cvRect.Bottom - 1, br.Width, br.Bottom - cvRect.Bottom + 1);
			pnt.FillRectangle(g, backBrush, r1);
			r1 = new Rectangle(br.Left, cvRect.Top, cvRect.Left - br.Left, cvRect.Height);
			pnt.FillRectangle(g, backBrush, r1);
			r1 = new Rectangle(cvRect.Right - 1, cvRect.Top, br.Right - cvRect.Right + 1, cvRect.Height);
			pnt.FillRectangle(g, backBrush, r1);
		}
	}
}
