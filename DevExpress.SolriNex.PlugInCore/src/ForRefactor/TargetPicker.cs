using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>Where the picked code goes: before the target element, or the start of the block of a
	/// target type with no members.</summary>
	public class TargetPickerLocation
	{
		readonly SourcePoint _SourcePoint;

		public TargetPickerLocation(LanguageElement element)
		{
			Class cls = element as Class;
			_SourcePoint = cls != null && cls.NodeCount == 0 ? cls.BlockCodeRange.Start : element.Range.Start;
		}
		public SourcePoint SourcePoint { get { return _SourcePoint; } }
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
	/// <summary>A hint text the target picker's window shows above the target.</summary>
	public class BigHint : Component
	{
		public string Text { get; set; }
	}

	/// <summary>
	/// Picks where code goes among an element and its siblings: a small window over the view names the
	/// target and takes the keys. Up and Down step to the previous and next sibling, Enter selects
	/// (TargetSelected) and Esc cancels (Canceled).
	/// </summary>
	public class TargetPicker : Component, ISupportInitialize
	{
		TargetWindow _Window;
		TextView _View;
		LanguageElement _Target;

		public TargetPicker(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}

		public BigHint BigHint { get; set; }
		public bool IsModalMode { get; set; }
		public ShortcutsHint ShortcutsHint { get; set; }
		public bool ShowHint { get; set; }
		public bool IsActive { get { return _Window != null; } }
		internal LanguageElement Target { get { return _Target; } }

		public event TargetSelectedEventHandler TargetSelected;
		public event EventHandler Canceled;

		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
		public void Start(TextView view, LanguageElement element)
		{
			Stop();
			_View = view;
			_Target = element;
			_Window = new TargetWindow(this);
			_Window.TopMost = IsModalMode;
			_Window.Show();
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
		}
		public void Cancel()
		{
			Stop();
			if (Canceled != null)
				Canceled(this, EventArgs.Empty);
		}
		internal bool ProcessKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
					LanguageElement next = keyData == Keys.Up ? Previous(_Target) : _Target.NextSibling;
					if (next != null)
						_Target = next;
					_Window.Invalidate();
					return true;
				case Keys.Enter:
					TargetPickerLocation location = new TargetPickerLocation(_Target);
					Stop();
					if (TargetSelected != null)
						TargetSelected(this, new TargetSelectedEventArgs(location));
					return true;
				case Keys.Escape:
					Cancel();
					return true;
			}
			return false;
		}
		static LanguageElement Previous(LanguageElement element)
		{
			LanguageElement parent = element.Parent;
			int index = parent == null ? -1 : parent.Nodes.IndexOf(element);
			return index > 0 ? parent.Nodes[index - 1] as LanguageElement : null;
		}
		internal string TargetLine
		{
			get
			{
				if (_View == null || _Target == null)
					return String.Empty;
				return _View.TextDocument.GetLine(_Target.Range.Start.Line).Trim();
			}
		}
	}

	/// <summary>The picker's window: the line of the target.</summary>
	internal class TargetWindow : Form
	{
		readonly TargetPicker _Picker;

		public TargetWindow(TargetPicker picker)
		{
			_Picker = picker;
			Text = "Target";
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = SystemColors.Info;
			ClientSize = new Size(400, 24);
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (_Picker.ProcessKey(keyData))
				return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			string hint = _Picker.BigHint == null ? null : _Picker.BigHint.Text;
			e.Graphics.DrawString((String.IsNullOrEmpty(hint) ? "" : hint + ": ") + "\u2192 " + _Picker.TargetLine, Font, SystemBrushes.InfoText, 4, 4);
		}
	}
}
