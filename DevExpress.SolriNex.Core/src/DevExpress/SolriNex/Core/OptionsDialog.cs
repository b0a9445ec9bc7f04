using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The options dialog: the registered options pages in a tree by category, each page read from
	/// its storage when first shown (PreparePage) and written back on OK (CommitChanges).
	/// </summary>
	public class OptionsDialog : Form
	{
		readonly TreeView _Tree = new TreeView();
		readonly Panel _PagePanel = new Panel();
		readonly Hashtable _Pages = new Hashtable();

		public OptionsDialog()
		{
			Text = "Options";
			Width = 700;
			Height = 480;
			_Tree.Dock = DockStyle.Left;
			_Tree.Width = 200;
			_Tree.AfterSelect += new TreeViewEventHandler(ehAfterSelect);
			_PagePanel.Dock = DockStyle.Fill;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Height = 34;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(_PagePanel);
			Controls.Add(_Tree);
			Controls.Add(buttons);
			foreach (Type type in SolriNex.Options.Pages)
			{
				string category = CallStatic(type, "GetCategory");
				string pageName = CallStatic(type, "GetPageName");
				TreeNode parent = _Tree.Nodes[category];
				if (parent == null)
					parent = _Tree.Nodes.Add(category, category);
				TreeNode node = parent.Nodes.Add(pageName, pageName);
				node.Tag = type;
			}
			_Tree.ExpandAll();
		}

		static string CallStatic(Type type, string method)
		{
			MethodInfo info = type.GetMethod(method, BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
			return info == null ? type.Name : (string)info.Invoke(null, null);
		}

		/// <summary>Selects the page by its name (or "Category\Page").</summary>
		public void SelectPage(string name)
		{
			foreach (TreeNode category in _Tree.Nodes)
				foreach (TreeNode page in category.Nodes)
					if (page.Text == name || category.Text + "\\" + page.Text == name)
					{
						_Tree.SelectedNode = page;
						return;
					}
		}

		/// <summary>While it is open the dialog shows the page that EventNexus.SetNewOptionPage names
		/// (the plug-in manager's "Go to OptionPage").</summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			EventNexus.SetNewOptionPage += ehSetNewOptionPage;
		}
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			EventNexus.SetNewOptionPage -= ehSetNewOptionPage;
			base.OnFormClosed(e);
		}
		void ehSetNewOptionPage(SetNewOptionPageEventArgs ea)
		{
			SelectPage(ea.PageName);
		}

		void ehAfterSelect(object sender, TreeViewEventArgs e)
		{
			Type type = e.Node.Tag as Type;
			if (type == null)
				return;
			OptionsPage page = _Pages[type] as OptionsPage;
			if (page == null)
			{
				page = (OptionsPage)Activator.CreateInstance(type);
				page.Dock = DockStyle.Fill;
				_Pages[type] = page;
				using (DecoupledStorage storage = SolriNex.Options.GetStorage(CallStatic(type, "GetCategory"), CallStatic(type, "GetPageName")))
					page.RaisePreparePage(storage);
			}
			_PagePanel.Controls.Clear();
			_PagePanel.Controls.Add(page);
		}

		/// <summary>Writes every page that was shown back to its storage.</summary>
		public void CommitPages()
		{
			foreach (DictionaryEntry entry in _Pages)
			{
				Type type = (Type)entry.Key;
				using (DecoupledStorage storage = SolriNex.Options.GetStorage(CallStatic(type, "GetCategory"), CallStatic(type, "GetPageName")))
					((OptionsPage)entry.Value).RaiseCommitChanges(storage);
			}
		}

		/// <summary>Shows the dialog (at the page named, if any); OK commits the pages and tells the
		/// listeners that the options changed.</summary>
		public static void Execute(string pageName)
		{
			using (OptionsDialog dialog = new OptionsDialog())
			{
				if (pageName != null && pageName.Length > 0)
					dialog.SelectPage(pageName);
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					dialog.CommitPages();
					EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(SolriNex.Options.Pages));
				}
			}
		}
	}
}
