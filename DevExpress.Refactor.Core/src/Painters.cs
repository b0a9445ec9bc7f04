/*
 * Paints refactoring previews over a text view and declares the refactoring provider type.
 * StrikeThrough and InsertSymbol take the view's cell rectangle for their range or point and draw
 * on the Graphics they are given. They hold no drawing resources, because each pen or brush is
 * created and disposed within Paint. CodePreviewWindow collects the code to insert and tracks
 * whether its preview is up.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	public static class RefactorColors
	{
		/// <summary>
		/// Alpha 160 of 255 keeps the text under the marks partly visible.
		/// </summary>
		public static Color StrikeThrough = Color.FromArgb(160, Color.Red);
		public static Color InsertSymbol = Color.FromArgb(160, Color.Blue);
	}

	/// <summary>Draws a line through the range's text in the view.</summary>
	public class StrikeThrough : IDisposable
	{
		TextView _TextView;
		Color _FillColor = RefactorColors.StrikeThrough;
		SourceRange _Range;

		public TextView TextView { get { return _TextView; } set { _TextView = value; } }
		public Color FillColor { get { return _FillColor; } set { _FillColor = value; } }
		public SourceRange Range { get { return _Range; } set { _Range = value; } }
		public void Paint(Graphics graphics)
		{
			if (_TextView == null || _Range == null || graphics == null)
				return;
			// The line runs halfway down the rectangle with a 2-pixel pen; for a range over
			// several lines the view's rectangle is one cell wide, so the line is short.
			Rectangle bounds = _TextView.GetRectangleFromRange(_Range);
			using (Pen pen = new Pen(_FillColor, 2))
				graphics.DrawLine(pen, bounds.Left, bounds.Top + bounds.Height / 2, bounds.Right, bounds.Top + bounds.Height / 2);
		}
		public void Dispose()
		{
		}
	}

	/// <summary>Draws a caret-like mark where code will be inserted.</summary>
	public class InsertSymbol : IDisposable
	{
		TextView _TextView;
		Color _FillColor = RefactorColors.InsertSymbol;
		SourcePoint _Point;

		public TextView TextView { get { return _TextView; } set { _TextView = value; } }
		public Color FillColor { get { return _FillColor; } set { _FillColor = value; } }
		public SourcePoint Point { get { return _Point; } set { _Point = value; } }
		public void Paint(Graphics graphics)
		{
			if (_TextView == null || graphics == null)
				return;
			Rectangle bounds = _TextView.GetRectangleFromRange(new SourceRange(_Point));
			using (Brush brush = new SolidBrush(_FillColor))
				graphics.FillPolygon(brush, new Point[] { new Point(bounds.Left - 3, bounds.Bottom), new Point(bounds.Left + 3, bounds.Bottom), new Point(bounds.Left, bounds.Bottom - 4) });
		}
		public void Dispose()
		{
		}
	}

	/// <summary>A refactoring: a provider the Refactor command offers by its name.</summary>
	public class RefactoringProvider : ContentProvider
	{
		bool _EarlyExperience;

		public RefactoringProvider(System.ComponentModel.IContainer container) : base(container)
		{
		}
		public bool EarlyExperience { get { return _EarlyExperience; } set { _EarlyExperience = value; } }
	}
}

namespace DevExpress.SolriNex.UserControls
{
	using System.Text;

	/// <summary>The code a refactoring will insert, shown at the insertion point while its preview is up.</summary>
	public class CodePreviewWindow
	{
		TextView _View;
		SourcePoint _InsertionPoint;
		readonly StringBuilder _Code = new StringBuilder();
		bool _Visible;

		public CodePreviewWindow()
		{
		}
		public CodePreviewWindow(TextView view, SourcePoint insertionPoint)
		{
			_View = view;
			_InsertionPoint = insertionPoint;
		}
		public SourcePoint InsertionPoint { get { return _InsertionPoint; } set { _InsertionPoint = value; } }
		public string Code { get { return _Code.ToString(); } }
		public bool Visible { get { return _Visible; } }
		/// <summary>
		/// Code accumulates: each call appends to what earlier calls added, and nothing clears it.
		/// </summary>
		public void AddCode(string code)
		{
			_Code.Append(code);
		}
		/// <summary>
		/// Only a window built with a view invalidates the insertion point; the flag is set either
		/// way.
		/// </summary>
		public void ShowPreview()
		{
			_Visible = true;
			if (_View != null)
				_View.Invalidate(new SourceRange(_InsertionPoint));
		}
		/// <summary>
		/// Hiding only clears the flag; no region is invalidated.
		/// </summary>
		public void HidePreview()
		{
			_Visible = false;
		}
	}
}
