// Stands in for the IDE (Visual Studio): its windows. Tool windows are real WinForms windows
// hosting the add-in's control (under Xvfb when headless); the Output window's panes write what
// they are given to standard output. The Toolbox window's object is the toolbox (Toolbox/DteToolBox.cs).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace VisualStudio
{
	public class DteWindows
	{
		readonly Dte dte;
		internal readonly ArrayList windows = new ArrayList();
		internal readonly DteWindow output;

		internal DteWindows(Dte dte)
		{
			this.dte = dte;
			output = new DteWindow(dte, "Output", Constants.vsWindowKindOutput, vsWindowType.vsWindowTypeOutput);
			output.content = ComProxy.Create(new DteOutputWindow(), typeof(OutputWindow));
			windows.Add(output);
			DteWindow toolbox = new DteWindow(dte, "Toolbox", Dte.vsWindowKindToolbox, vsWindowType.vsWindowTypeToolbox);
			toolbox.content = new DteToolBox(dte);
			windows.Add(toolbox);
			windows.Add(new DteWindow(dte, "Properties", Dte.vsWindowKindProperties, vsWindowType.vsWindowTypeProperties));
		}
		internal object Proxy { get { return ComProxy.Create(this, typeof(Windows2)); } }

		public int Count { get { return windows.Count; } }
		/// <summary>A window by its kind or caption, or by 1-based index.</summary>
		public Window Item(object index)
		{
			if (index is int)
				return ((DteWindow)windows[(int)index - 1]).Proxy;
			foreach (DteWindow window in windows)
				if (string.Equals(window.kind, (string)index, StringComparison.OrdinalIgnoreCase) || window.caption == (string)index)
					return window.Proxy;
			throw new ArgumentException("No window " + index + ".");
		}
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (DteWindow window in windows)
				list.Add(window.Proxy);
			return list.GetEnumerator();
		}
		/// <summary>Creates the control Class of Assembly and hosts it in a new tool window
		/// (hidden until shown).</summary>
		public Window CreateToolWindow2(AddIn Addin, string Assembly, string Class, string Caption, string GuidPosition, ref object ControlObject)
		{
			Assembly assembly = System.Reflection.Assembly.LoadFrom(Assembly);
			Control control = (Control)assembly.CreateInstance(Class, false);
			if (control == null)
				throw new ArgumentException("No class " + Class + " in " + Assembly + ".");
			DteWindow window = new DteWindow(dte, Caption, GuidPosition, vsWindowType.vsWindowTypeToolWindow);
			window.content = control;
			window.form = new Form();
			window.form.Text = Caption;
			control.Dock = DockStyle.Fill;
			window.form.Controls.Add(control);
			window.form.FormClosing += delegate(object sender, FormClosingEventArgs e)
			{
				if (e.CloseReason == CloseReason.UserClosing)
				{
					e.Cancel = true;
					window.form.Hide();
				}
			};
			windows.Add(window);
			ControlObject = control;
			return window.Proxy;
		}
		public DTE DTE { get { return dte; } }
		public DTE Parent { get { return dte; } }
	}

	public class DteWindow
	{
		readonly Dte dte;
		internal string caption, kind;
		internal vsWindowType type;
		internal object content;
		internal Form form;
		internal DteDocument document;
		bool visible;
		object proxy;

		internal DteWindow(Dte dte, string caption, string kind, vsWindowType type)
		{
			this.dte = dte;
			this.caption = caption;
			this.kind = kind;
			this.type = type;
		}
		internal Window Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(Window));
				return (Window)proxy;
			}
		}
		public string Caption { get { return caption; } set { caption = value; if (form != null) form.Text = value; } }
		public string ObjectKind { get { return kind; } }
		public string Kind { get { return type == vsWindowType.vsWindowTypeDocument ? "Document" : "Tool"; } }
		public vsWindowType Type { get { return type; } }
		public object Object { get { return content; } }
		public Document Document { get { return document == null ? null : document.Proxy; } }
		public DTE DTE { get { return dte; } }
		public bool Visible
		{
			get { return form != null ? form.Visible : visible; }
			set
			{
				visible = value;
				if (form != null)
				{
					if (value)
						form.Show();
					else
						form.Hide();
				}
				if (value)
					dte.activeWindow = this;
			}
		}
		public void Activate()
		{
			Visible = true;
		}
		/// <summary>
		/// SaveChanges is ignored here, unlike Visual Studio, which uses it to decide whether to
		/// save a document window's changes before closing.
		/// </summary>
		public void Close(vsSaveChanges SaveChanges)
		{
			if (form != null)
				form.Dispose();
			form = null;
			visible = false;
			dte.CloseWindow(this);
		}
	}

	public class DteOutputWindow
	{
		readonly ArrayList panes = new ArrayList();
		DteOutputWindowPane active;

		public OutputWindowPanes OutputWindowPanes { get { return (OutputWindowPanes)ComProxy.Create(new DteOutputWindowPanes(this), typeof(OutputWindowPanes)); } }
		public OutputWindowPane ActivePane { get { return active == null ? null : active.Proxy; } }

		internal DteOutputWindowPane Add(string name)
		{
			DteOutputWindowPane pane = new DteOutputWindowPane(this, name);
			panes.Add(pane);
			active = pane;
			return pane;
		}
		internal ArrayList Panes { get { return panes; } }
		internal void Activate(DteOutputWindowPane pane)
		{
			active = pane;
		}
	}

	public class DteOutputWindowPanes
	{
		readonly DteOutputWindow owner;
		internal DteOutputWindowPanes(DteOutputWindow owner)
		{
			this.owner = owner;
		}
		public int Count { get { return owner.Panes.Count; } }
		public OutputWindowPane Add(string Name)
		{
			return owner.Add(Name).Proxy;
		}
		public OutputWindowPane Item(object index)
		{
			if (index is int)
				return ((DteOutputWindowPane)owner.Panes[(int)index - 1]).Proxy;
			foreach (DteOutputWindowPane pane in owner.Panes)
				if (pane.name == (string)index)
					return pane.Proxy;
			throw new ArgumentException("No output pane " + index + ".");
		}
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (DteOutputWindowPane pane in owner.Panes)
				list.Add(pane.Proxy);
			return list.GetEnumerator();
		}
	}

	/// <summary>A pane of the Output window: what it is given goes to standard output.</summary>
	public class DteOutputWindowPane
	{
		readonly DteOutputWindow owner;
		internal readonly string name;
		internal DteOutputWindowPane(DteOutputWindow owner, string name)
		{
			this.owner = owner;
			this.name = name;
		}
		internal OutputWindowPane Proxy { get { return (OutputWindowPane)ComProxy.Create(this, typeof(OutputWindowPane)); } }
		public string Name { get { return name; } }
		public void OutputString(string Text)
		{
			Console.Out.Write(Text);
			Console.Out.Flush();
		}
		/// <summary>
		/// Clear does nothing here, unlike Visual Studio, which empties the pane's text; what was
		/// already written to standard output stays there.
		/// </summary>
		public void Clear()
		{
		}
		public void Activate()
		{
			owner.Activate(this);
		}
	}
}
