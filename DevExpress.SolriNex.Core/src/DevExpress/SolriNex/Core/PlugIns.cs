using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>A plug-in the loader creates when its assembly loads and finalizes on unload.</summary>
	public interface IPlugIn
	{
		void InitializePlugIn();
		void FinalizePlugIn();
	}

	/// <summary>A plug-in shown as a tool window; the loader registers its type with SolriNex.ToolWindows.</summary>
	public interface IToolWindowPlugIn : IPlugIn
	{
	}

	/// <summary>A pane the loader registers with SolriNex.ViewPane.</summary>
	public partial class ViewPaneBase : UserControl
	{
	}

	public class OptionsPageStorageEventArgs : EventArgs
	{
		DecoupledStorage _Storage;

		public OptionsPageStorageEventArgs(DecoupledStorage storage)
		{
			_Storage = storage;
		}
		public DecoupledStorage Storage { get { return _Storage; } }
	}

	/// <summary>A page of the options dialog. The loader registers a subclass that also declares public
	/// static GetCategory() and GetPageName().</summary>
	public partial class OptionsPage : UserControl
	{
		public delegate void PreparePageEventHandler(object sender, OptionsPageStorageEventArgs ea);
		public delegate void CommitChangesEventHandler(object sender, OptionsPageStorageEventArgs ea);

		public event PreparePageEventHandler PreparePage;
		public event CommitChangesEventHandler CommitChanges;

		public virtual string Category { get { return string.Empty; } }
		public virtual string PageName { get { return string.Empty; } }
		protected virtual void Initialize()
		{
		}
		/// <summary>Lets the page read its settings before it is shown.</summary>
		public void RaisePreparePage(DecoupledStorage storage)
		{
			if (PreparePage != null)
				PreparePage(this, new OptionsPageStorageEventArgs(storage));
		}
		/// <summary>Lets the page write its settings when the dialog is accepted.</summary>
		public void RaiseCommitChanges(DecoupledStorage storage)
		{
			if (CommitChanges != null)
				CommitChanges(this, new OptionsPageStorageEventArgs(storage));
		}
	}
}
