using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>Where new code goes next to the context element.</summary>
	public enum InsertCode
	{
		BeforeContext,
		AfterContext
	}

	public class TargetPickerOptions
	{
		bool _UseFullBlock;

		/// <summary>Targets are whole members (their blocks), not lines inside them.</summary>
		public bool UseFullBlock { get { return _UseFullBlock; } set { _UseFullBlock = value; } }
	}

	/// <summary>A place for new code: before or after a member.</summary>
	public class TargetPickerLocation
	{
		readonly LanguageElement _Element;
		readonly TargetPickerOptions _Options;
		readonly InsertCode _Insert;
		bool _RestOfLine;

		public TargetPickerLocation(LanguageElement element) : this(element, null, InsertCode.BeforeContext)
		{
		}
		public TargetPickerLocation(LanguageElement element, TargetPickerOptions options) : this(element, options, InsertCode.AfterContext)
		{
		}
		public TargetPickerLocation(LanguageElement element, TargetPickerOptions options, InsertCode insert)
		{
			_Element = element;
			_Options = options;
			_Insert = insert;
		}
		public LanguageElement Element { get { return _Element; } }
		public InsertCode Insert { get { return _Insert; } }
		public TargetPickerOptions Options { get { return _Options; } }
		SourcePoint Point
		{
			get
			{
				if (_Element == null)
					return SourcePoint.Empty;
				return _Insert == InsertCode.AfterContext ? _Element.Range.End : _Element.Range.Start;
			}
		}
		/// <summary>Where the code goes: the place before or after the element, or the start of the block of a
		/// target type with no members.</summary>
		public SourcePoint SourcePoint
		{
			get
			{
				Class cls = _Element as Class;
				return cls != null && cls.NodeCount == 0 ? cls.BlockCodeRange.Start : Point;
			}
		}
		/// <summary>An edit point of the document where the code goes (after the member's end, or at its start).</summary>
		public EnvDTE.EditPoint DropTargetEditPoint(TextDocument document)
		{
			SourcePoint point = Point;
			EnvDTE.EditPoint edit = document.Document.StartPoint.CreateEditPoint();
			edit.MoveToLineAndOffset(point.Line, point.Offset);
			string line = document.GetLine(point.Line) ?? String.Empty;
			_RestOfLine = _Insert == InsertCode.AfterContext && point.Offset <= line.Length && line.Substring(point.Offset - 1).Trim().Length > 0;
			return edit;
		}
		/// <summary>The code with the line breaks that set it apart from the member by a blank line.</summary>
		public string AdjustExpansion(string code)
		{
			if (_Insert == InsertCode.BeforeContext)
				return code + "\r\n\r\n";
			return "\r\n\r\n" + code + (_RestOfLine ? "\r\n" : "");
		}
	}

	public class TargetSelectedEventArgs : EventArgs
	{
		readonly TargetPickerLocation _Location;

		public TargetSelectedEventArgs(TargetPickerLocation location)
		{
			_Location = location;
		}
		public TargetPickerLocation Location { get { return _Location; } }
	}
	public delegate void TargetSelectedEventHandler(object sender, TargetSelectedEventArgs ea);

	/// <summary>
	/// Picks where new code goes among the members of the context's type: a small window over the
	/// editor shows the line the code would follow (or precede) and takes the keys. Up and Down
	/// move the target to the previous or next place between members, Enter stores the place as
	/// the insertion point and raises TargetSelected, Esc cancels.
	/// </summary>
	public class TargetPicker : Component, ISupportInitialize
	{
		readonly TargetPickerOptions _Options = new TargetPickerOptions();
		BigHint _BigHint;
		bool _IsModalMode, _ShowHint;
		ShortcutsHint _ShortcutsHint;
		TextView _View;
		ArrayList _Targets;
		int _Index;
		bool _StoresInsertionPoint;
		TargetWindow _Window;

		public TargetPicker(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public TargetPickerOptions Options { get { return _Options; } }
		public BigHint BigHint { get { return _BigHint; } set { _BigHint = value; } }
		public bool IsModalMode { get { return _IsModalMode; } set { _IsModalMode = value; } }
		public bool ShowHint { get { return _ShowHint; } set { _ShowHint = value; } }
		public ShortcutsHint ShortcutsHint { get { return _ShortcutsHint; } set { _ShortcutsHint = value; } }
		public bool IsActive { get { return _Window != null; } }
		internal TextView View { get { return _View; } }
		internal TargetPickerLocation Target { get { return (TargetPickerLocation)_Targets[_Index]; } }

		public event TargetSelectedEventHandler TargetSelected;
		public event EventHandler Canceled;

		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
		/// <summary>Opens the picker in the view with the target next to the context member.</summary>
		public void Start(TextView view, LanguageElement context, InsertCode insert)
		{
			Stop();
			_View = view;
			_Targets = new ArrayList();
			_Index = 0;
			_StoresInsertionPoint = true;
			LanguageElement parent = context == null ? null : context.Parent;
			if (parent != null)
				foreach (object node in parent.Nodes)
				{
					LanguageElement member = node as LanguageElement;
					if (!(member is Member || member is TypeDeclaration))
						continue;
					if (_Targets.Count == 0)
						_Targets.Add(new TargetPickerLocation(member, _Options, InsertCode.BeforeContext));
					if (member == context)
						_Index = insert == InsertCode.AfterContext ? _Targets.Count : _Targets.Count - 1;
					_Targets.Add(new TargetPickerLocation(member, _Options, InsertCode.AfterContext));
				}
			if (_Targets.Count == 0)
				_Targets.Add(new TargetPickerLocation(context, _Options, insert));
			if (_ShowHint && _ShortcutsHint != null)
				_ShortcutsHint.Show();
			_Window = new TargetWindow(this);
			_Window.Show();
		}
		/// <summary>Opens the picker on the element itself: Up and Down step among its siblings, the code goes
		/// before the target.</summary>
		public void Start(TextView view, LanguageElement element)
		{
			Stop();
			_View = view;
			_Targets = new ArrayList();
			_Index = 0;
			_StoresInsertionPoint = false;
			LanguageElement parent = element.Parent;
			if (parent != null)
				foreach (object node in parent.Nodes)
				{
					LanguageElement sibling = node as LanguageElement;
					if (sibling == null)
						continue;
					if (sibling == element)
						_Index = _Targets.Count;
					_Targets.Add(new TargetPickerLocation(sibling));
				}
			if (_Targets.Count == 0)
				_Targets.Add(new TargetPickerLocation(element));
			_Window = new TargetWindow(this);
			_Window.Show();
		}
		public void Cancel()
		{
			Stop();
			if (Canceled != null)
				Canceled(this, EventArgs.Empty);
		}
		public void Stop()
		{
			TargetWindow window = _Window;
			_Window = null;
			if (window != null)
			{
				window.Close();
				window.Dispose();
			}
			if (_ShortcutsHint != null && SolriNex.Core.SolriNex.Hints.Shown == _ShortcutsHint)
				SolriNex.Core.SolriNex.Hints.HideShortcutsHint();
		}
		/// <summary>A key the window got; false when it is not one of the picker's.</summary>
		internal bool ProcessKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
					_Index = Math.Max(0, Math.Min(_Targets.Count - 1, _Index + (keyData == Keys.Up ? -1 : 1)));
					_Window.Invalidate();
					return true;
				case Keys.Enter:
					TargetPickerLocation location = Target;
					TextDocument document = _View.TextDocument;
					Stop();
					if (_StoresInsertionPoint)
						SolriNex.Core.SolriNex.Refactoring.StoreInsertionPoint(location.DropTargetEditPoint(document));
					if (TargetSelected != null)
						TargetSelected(this, new TargetSelectedEventArgs(location));
					return true;
				case Keys.Escape:
					Cancel();
					return true;
			}
			return false;
		}
	}

	/// <summary>The picker's window: the line the target follows (or precedes), a bar marking the place.</summary>
	internal class TargetWindow : Form
	{
		const int Inset = 12;
		readonly TargetPicker _Picker;
		readonly Font _Font = new Font(FontFamily.GenericMonospace, 9f);

		public TargetWindow(TargetPicker picker)
		{
			_Picker = picker;
			Text = "Target";
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = picker.IsModalMode;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			ClientSize = new Size(80 * CellWidth + 2 * Inset, 3 * LineHeight);
		}
		int CellWidth { get { return _Picker.View == null ? 7 : _Picker.View.SpaceWidth; } }
		int LineHeight { get { return _Picker.View == null ? 15 : _Picker.View.LineHeight; } }
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (_Picker.ProcessKey(keyData))
				return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TargetPickerLocation target = _Picker.Target;
			if (_Picker.View == null || target.Element == null)
				return;
			SourceRange range = target.Element.Range;
			int line = target.Insert == InsertCode.AfterContext ? range.End.Line : range.Start.Line;
			string text = (_Picker.View.TextDocument.GetLine(line) ?? String.Empty).Replace('\t', ' ');
			int y = target.Insert == InsertCode.AfterContext ? LineHeight / 2 : LineHeight * 3 / 2;
			e.Graphics.DrawString(text, _Font, SystemBrushes.InfoText, Inset, y);
			int bar = target.Insert == InsertCode.AfterContext ? y + LineHeight + 2 : y - 3;
			e.Graphics.FillRectangle(Brushes.Navy, Inset, bar, ClientSize.Width - 2 * Inset, 2);
		}
	}

	/// <summary>A hint shown big over the editor while an interactive step waits (where to drop code).</summary>
	public class BigHint : Component, ISupportInitialize
	{
		Color _Color;
		bool _DisableOnDismiss, _IsSingleton, _ResetDisplayCountOnStartup;
		string _Feature, _OptionsPath, _Text, _Title, _UserGuidePage;

		public BigHint(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public Color Color { get { return _Color; } set { _Color = value; } }
		public bool DisableOnDismiss { get { return _DisableOnDismiss; } set { _DisableOnDismiss = value; } }
		public bool IsSingleton { get { return _IsSingleton; } set { _IsSingleton = value; } }
		public bool ResetDisplayCountOnStartup { get { return _ResetDisplayCountOnStartup; } set { _ResetDisplayCountOnStartup = value; } }
		public string Feature { get { return _Feature; } set { _Feature = value; } }
		public string OptionsPath { get { return _OptionsPath; } set { _OptionsPath = value; } }
		public string Text { get { return _Text; } set { _Text = value; } }
		public string Title { get { return _Title; } set { _Title = value; } }
		public string UserGuidePage { get { return _UserGuidePage; } set { _UserGuidePage = value; } }
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
	}

	/// <summary>A short hint naming the action just taken.</summary>
	public class ActionHint : Component, ISupportInitialize
	{
		Color _Color;
		bool _ResetDisplayCountOnStartup;
		string _Feature, _OptionsPath, _Text;

		public ActionHint()
		{
		}
		public ActionHint(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public Color Color { get { return _Color; } set { _Color = value; } }
		public bool ResetDisplayCountOnStartup { get { return _ResetDisplayCountOnStartup; } set { _ResetDisplayCountOnStartup = value; } }
		public string Feature { get { return _Feature; } set { _Feature = value; } }
		public string OptionsPath { get { return _OptionsPath; } set { _OptionsPath = value; } }
		public string Text { get { return _Text; } set { _Text = value; } }
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
	}
}
