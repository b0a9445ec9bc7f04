using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>Up is to the left (the prior item), Down to the right (the next one).</summary>
	public enum MoveDirection
	{
		Up,
		Down
	}
	public enum SelectorArrowType
	{
		DottedLine
	}
	/// <summary>Where the selector's window sits (Top: above the text), and where the selected item
	/// stands in its list (sp*: first, last, in between, or alone).</summary>
	public enum SelectorPosition
	{
		None,
		Top,
		spFirst,
		spLast,
		spIntermediate,
		spUnknown
	}

	public class SelectorMovedEventArgs : EventArgs
	{
		readonly MoveDirection _Direction;
		SourceRange _NewRange;
		SelectorPosition _SelectorPosition;

		public SelectorMovedEventArgs(MoveDirection direction, SourceRange range, SelectorPosition position)
		{
			_Direction = direction;
			_NewRange = range;
			_SelectorPosition = position;
		}
		public MoveDirection Direction { get { return _Direction; } }
		/// <summary>The range of the selected item after the step (set by the handler).</summary>
		public SourceRange NewRange { get { return _NewRange; } set { _NewRange = value; } }
		public SelectorPosition SelectorPosition { get { return _SelectorPosition; } set { _SelectorPosition = value; } }
	}
	public delegate void SelectorMovedEventHandler(object sender, SelectorMovedEventArgs ea);
	public delegate void ChangeRepresentorPrepareEventHandler(object sender, out IDocChangeElementCollection docChanges);

	/// <summary>Text to animate: it leaves the range and slides to the target point.</summary>
	public class AnimationDescription
	{
		readonly SourceRange _Range;
		readonly string _Text;
		readonly SourcePoint _TargetPoint;

		public AnimationDescription(SourceRange range, string text, SourcePoint targetPoint)
		{
			_Range = range;
			_Text = text;
			_TargetPoint = targetPoint;
		}
		internal SourceRange Range { get { return _Range; } }
		internal string Text { get { return _Text; } }
		internal SourcePoint TargetPoint { get { return _TargetPoint; } }
	}
	public class AnimationEventArgs : EventArgs
	{
		readonly MoveDirection _MoveDirection;
		TextView _TextView;
		AnimationDescription _SrcDescription, _DestDescription, _SrcCommaDescription, _DestCommaDescription;

		public AnimationEventArgs(MoveDirection direction)
		{
			_MoveDirection = direction;
		}
		public MoveDirection MoveDirection { get { return _MoveDirection; } }
		public TextView TextView { get { return _TextView; } set { _TextView = value; } }
		public AnimationDescription SrcDescription { get { return _SrcDescription; } set { _SrcDescription = value; } }
		public AnimationDescription DestDescription { get { return _DestDescription; } set { _DestDescription = value; } }
		public AnimationDescription SrcCommaDescription { get { return _SrcCommaDescription; } set { _SrcCommaDescription = value; } }
		public AnimationDescription DestCommaDescription { get { return _DestCommaDescription; } set { _DestCommaDescription = value; } }
	}
	public delegate void AnimationEventHandler(object sender, AnimationEventArgs ea);

	/// <summary>
	/// Picks and moves one item of a list in the text (a tag's attributes): a small window over the
	/// item's line frames the selected item and takes the keys. Left and Right ask to move it
	/// (BeforeMove; the owner then moves it with RefactorTargetMove: SelectorMoved for each step,
	/// then AfterMove), Tab selects the next item and Shift+Tab the previous one (SelectorChanged),
	/// Enter commits and Esc cancels.
	/// </summary>
	public class ReorderSelector : Component, ISupportInitialize
	{
		bool _IsModalMode;
		SelectorArrowType _SelectorArrowType;
		SelectorPosition _SelectorPosition = SelectorPosition.Top;
		bool _ShowArrows;
		SelectorWindow _Window;
		TextView _View;
		SourceRange _Range;
		SelectorPosition _ItemPosition;

		public ReorderSelector(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}

		public bool IsModalMode { get { return _IsModalMode; } set { _IsModalMode = value; } }
		public SelectorArrowType SelectorArrowType { get { return _SelectorArrowType; } set { _SelectorArrowType = value; } }
		public SelectorPosition SelectorPosition { get { return _SelectorPosition; } set { _SelectorPosition = value; } }
		public bool ShowArrows { get { return _ShowArrows; } set { _ShowArrows = value; } }
		public bool IsActive { get { return _Window != null; } }

		public event SelectorMovedEventHandler BeforeMove;
		public event SelectorMovedEventHandler SelectorChanged;
		public event SelectorMovedEventHandler SelectorMoved;
		public event EventHandler Canceled;
		public event EventHandler Commited;
		public event EventHandler AfterMove;

		internal TextView View { get { return _View; } }
		internal SourceRange Range { get { return _Range; } }
		internal SelectorPosition ItemPosition { get { return _ItemPosition; } }
		internal SelectorWindow Window { get { return _Window; } }

		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
		/// <summary>Opens the selector on the item (its range and place in the list) in the view.</summary>
		public void Start(TextView view, SourceRange range, SelectorPosition position)
		{
			Stop();
			_View = view;
			_Range = range;
			_ItemPosition = position;
			_Window = new SelectorWindow(this);
			_Window.Show();
		}
		public void Stop()
		{
			SelectorWindow window = _Window;
			_Window = null;
			if (window != null)
			{
				window.Close();
				window.Dispose();
			}
		}
		/// <summary>Moves the selected item the steps in the direction: SelectorMoved for each, then AfterMove.</summary>
		public void RefactorTargetMove(MoveDirection direction, int count)
		{
			for (int i = 0; i < count && IsActive; i++)
			{
				SelectorMovedEventArgs ea = new SelectorMovedEventArgs(direction, _Range, _ItemPosition);
				if (SelectorMoved != null)
					SelectorMoved(this, ea);
				Follow(ea);
			}
			if (IsActive && AfterMove != null)
				AfterMove(this, EventArgs.Empty);
		}
		void Follow(SelectorMovedEventArgs ea)
		{
			if (ea.NewRange != null && !ea.NewRange.IsEmpty)
				_Range = ea.NewRange;
			_ItemPosition = ea.SelectorPosition;
			if (_Window != null)
				_Window.Invalidate();
		}
		/// <summary>A key the window got; false when it is not one of the selector's.</summary>
		internal bool ProcessKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Left:
				case Keys.Right:
					if (BeforeMove != null)
						BeforeMove(this, new SelectorMovedEventArgs(keyData == Keys.Left ? MoveDirection.Up : MoveDirection.Down, _Range, _ItemPosition));
					return true;
				case Keys.Tab:
				case Keys.Tab | Keys.Shift:
					SelectorMovedEventArgs ea = new SelectorMovedEventArgs(keyData == Keys.Tab ? MoveDirection.Down : MoveDirection.Up, _Range, _ItemPosition);
					if (SelectorChanged != null)
						SelectorChanged(this, ea);
					Follow(ea);
					return true;
				case Keys.Enter:
					if (Commited != null)
						Commited(this, EventArgs.Empty);
					return true;
				case Keys.Escape:
					if (Canceled != null)
						Canceled(this, EventArgs.Empty);
					return true;
			}
			return false;
		}
	}

	/// <summary>The selector's window: the item's line of text, the selected item framed (arrows on
	/// the sides it can move to), and, while an animation runs, the moving texts.</summary>
	internal class SelectorWindow : Form
	{
		const int Inset = 12;
		readonly ReorderSelector _Selector;
		readonly Font _Font = new Font(FontFamily.GenericMonospace, 9f);
		AnimationDescription[] _Moving;
		double _Progress;

		public SelectorWindow(ReorderSelector selector)
		{
			_Selector = selector;
			Text = "Reorder";
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = selector.IsModalMode;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			DoubleBuffered = true;
			int length = Line.Length;
			ClientSize = new Size(Math.Min(length + 2, 160) * CellWidth + 2 * Inset, 2 * LineHeight);
			Rectangle place = selector.View == null ? Rectangle.Empty : selector.View.GetRectangleFromRange(selector.Range);
			Location = new Point(0, Math.Max(0, place.Top - (selector.SelectorPosition == SelectorPosition.Top ? Height : 0)));
		}
		int CellWidth { get { return _Selector.View == null ? 7 : _Selector.View.SpaceWidth; } }
		int LineHeight { get { return _Selector.View == null ? 15 : _Selector.View.LineHeight; } }
		string Line
		{
			get
			{
				SourceRange range = _Selector.Range;
				if (_Selector.View == null || range == null || range.IsEmpty)
					return String.Empty;
				return _Selector.View.TextDocument.GetLine(range.Start.Line).Replace('\t', ' ');
			}
		}
		int X(double column)
		{
			return Inset + (int)Math.Round((column - 1) * CellWidth);
		}
		/// <summary>Shows the texts moving (null: none), the part of the way done (0 to 1).</summary>
		internal void ShowMoving(AnimationDescription[] moving, double progress)
		{
			_Moving = moving;
			_Progress = progress;
			Invalidate();
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (_Selector.ProcessKey(keyData))
				return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			SourceRange range = _Selector.Range;
			string line = Line;
			int y = LineHeight / 2;
			for (int i = 0; i < line.Length; i++)
				if (!IsMoving(i + 1))
					g.DrawString(line[i].ToString(), _Font, SystemBrushes.InfoText, X(i + 1), y);
			if (_Moving != null)
			{
				foreach (AnimationDescription moving in _Moving)
				{
					double from = moving.Range.Start.Offset, to = moving.TargetPoint.Offset;
					double column = from + (to - from) * _Progress;
					for (int i = 0; i < moving.Text.Length; i++)
						g.DrawString(moving.Text[i].ToString(), _Font, Brushes.Blue, X(column + i), y - 2);
				}
				return;
			}
			if (range == null || range.IsEmpty)
				return;
			int left = X(range.Start.Offset) - 2, right = X(range.Start.Line == range.End.Line ? range.End.Offset : line.Length + 1) + 2;
			using (Pen pen = new Pen(Color.Navy))
			{
				if (_Selector.SelectorArrowType == SelectorArrowType.DottedLine)
					pen.DashStyle = DashStyle.Dot;
				g.DrawRectangle(pen, left, y - 2, right - left, LineHeight + 3);
			}
			if (!_Selector.ShowArrows)
				return;
			SelectorPosition position = _Selector.ItemPosition;
			int middle = y + LineHeight / 2;
			if (position == SelectorPosition.spLast || position == SelectorPosition.spIntermediate)
				g.FillPolygon(Brushes.Navy, new Point[] { new Point(left - 8, middle), new Point(left - 3, middle - 5), new Point(left - 3, middle + 5) });
			if (position == SelectorPosition.spFirst || position == SelectorPosition.spIntermediate)
				g.FillPolygon(Brushes.Navy, new Point[] { new Point(right + 8, middle), new Point(right + 3, middle - 5), new Point(right + 3, middle + 5) });
		}
		bool IsMoving(int column)
		{
			if (_Moving == null)
				return false;
			foreach (AnimationDescription moving in _Moving)
				if (moving.Range.Start.Line == _Selector.Range.Start.Line && column >= moving.Range.Start.Offset && column < moving.Range.End.Offset)
					return true;
			return false;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_Font.Dispose();
			base.Dispose(disposing);
		}
	}
}

namespace DevExpress.SolriNex.Common
{
	using DevExpress.SolriNex.PlugInCore;
	using HtmlElement = DevExpress.SolriNex.StructuralParser.HtmlElement;

	/// <summary>
	/// Animates an attribute's move in the selector's window: the handler of AnimationStarted tells
	/// what moves (the attribute and the one it swaps with, each sliding to where it will stand); when
	/// the texts have arrived the selector makes the move (RefactorTargetMove, one step). Stop ends
	/// the animation without the move.
	/// </summary>
	public class AttributeReorderAnimation
	{
		const int Frames = 6;
		readonly ReorderSelector _Selector;
		readonly Timer _Timer = new Timer();
		MoveDirection _Direction;
		AnimationDescription[] _Moving;
		int _Frame;

		public AttributeReorderAnimation(ReorderSelector selector)
		{
			_Selector = selector;
			_Timer.Interval = 15;
			_Timer.Tick += new EventHandler(Tick);
		}
		public event AnimationEventHandler AnimationStarted;
		public bool IsActive { get { return _Moving != null; } }
		public MoveDirection Direction { get { return _Direction; } }

		public void Animate(MoveDirection direction)
		{
			Stop();
			AnimationEventArgs ea = new AnimationEventArgs(direction);
			if (AnimationStarted != null)
				AnimationStarted(this, ea);
			// Nothing to swap with: the attribute stands at that end.
			if (ea.SrcDescription == null || ea.DestDescription == null)
				return;
			_Direction = direction;
			_Moving = new AnimationDescription[] { ea.SrcDescription, ea.DestDescription };
			_Frame = 0;
			_Timer.Start();
		}
		public void Stop()
		{
			_Timer.Stop();
			_Moving = null;
			if (_Selector.Window != null)
				_Selector.Window.ShowMoving(null, 0);
		}
		void Tick(object sender, EventArgs e)
		{
			if (!_Selector.IsActive)
			{
				Stop();
				return;
			}
			_Frame++;
			if (_Frame < Frames)
			{
				_Selector.Window.ShowMoving(_Moving, (double)_Frame / Frames);
				return;
			}
			Stop();
			_Selector.RefactorTargetMove(_Direction, 1);
		}
	}

	/// <summary>The element and the tag at the caret of the active document.</summary>
	public static class RefactorUtils
	{
		/// <summary>The attribute at the caret, else the innermost element there.</summary>
		public static LanguageElement GetActiveElement()
		{
			LanguageElement active = SolriNex.Core.SolriNex.Source.Active;
			for (LanguageElement element = active; element != null; element = element.Parent)
				if (element is HtmlAttribute)
					return element;
			return active;
		}
		public static bool CaretOnAttribute()
		{
			return GetActiveElement() is HtmlAttribute;
		}
		/// <summary>The tag the caret is in (or on one of its attributes).</summary>
		public static HtmlElement GetActiveTag()
		{
			for (LanguageElement element = SolriNex.Core.SolriNex.Source.Active; element != null; element = element.Parent)
				if (element is HtmlElement)
					return (HtmlElement)element;
			return null;
		}
	}

	/// <summary>The document changes a refactoring collects before it makes them.</summary>
	public class CodeReplacer
	{
		readonly ArrayList _Elements = new ArrayList();

		public void ClearChangeElements()
		{
			_Elements.Clear();
		}
		public void AddChangeElement(DocChangeElement element)
		{
			_Elements.Add(element);
		}
		/// <summary>The elements with a change that still changes the text.</summary>
		public IDocChangeElementCollection ValidDocChangeElements
		{
			get
			{
				DocChangeElementCollection result = new DocChangeElementCollection();
				foreach (DocChangeElement element in _Elements)
					foreach (SetTextChange change in element.Changes)
						if (element.TextDocument != null && element.TextDocument.GetText(change.Range) != change.Text)
						{
							result.Add(element);
							break;
						}
				return result;
			}
		}
	}
}
