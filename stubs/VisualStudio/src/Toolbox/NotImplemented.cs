// Stands in for the IDE (Visual Studio): the members of the tool window and toolbox interfaces
// that no program of this project calls. Each one throws NotImplementedException.
using System;

namespace VisualStudio
{
	public partial class DteToolBox
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		/// <summary>
		/// In Visual Studio, Parent gives the Toolbox window; this stub throws instead.
		/// </summary>
		public global::EnvDTE.Window Parent { get { throw new NotImplementedException(); } }
	}

	public partial class DteToolBoxTabs
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ToolBox Parent { get { throw new NotImplementedException(); } }
	}

	public partial class DteToolBoxTab
	{
		public global::EnvDTE.ToolBoxTabs Collection { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public bool ListView { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}

	public partial class DteToolBoxItems
	{
		public global::EnvDTE.ToolBoxTab Parent { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ToolBoxItem SelectedItem { get { throw new NotImplementedException(); } }
	}

	public partial class DteToolBoxItem
	{
		public global::EnvDTE.ToolBoxItems Collection { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public void Select() { throw new NotImplementedException(); }
	}

}
