// Stands in for the IDE (Visual Studio): the members of the tool window and toolbox interfaces
// that no program of this project calls. Each one throws NotImplementedException.
using System;

namespace VisualStudio
{
	public partial class DteWindows
	{
		public int Count { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		public global::System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
		public global::EnvDTE.Window CreateToolWindow(global::EnvDTE.AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotImplementedException(); }
		public global::EnvDTE.Window CreateLinkedWindowFrame(global::EnvDTE.Window Window1, global::EnvDTE.Window Window2, global::EnvDTE.vsLinkedWindowType Link) { throw new NotImplementedException(); }
	}

	public partial class DteToolWindow
	{
		public global::EnvDTE.Windows Collection { get { throw new NotImplementedException(); } }
		public int Left { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Top { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Width { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Height { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.vsWindowState WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.vsWindowType Type { get { throw new NotImplementedException(); } }
		public global::EnvDTE.LinkedWindows LinkedWindows { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Window LinkedWindowFrame { get { throw new NotImplementedException(); } }
		public IntPtr HWnd { get { throw new NotImplementedException(); } }
		public string Kind { get { throw new NotImplementedException(); } }
		public object get_DocumentData(string bstrWhichData) { throw new NotImplementedException(); }
		public global::EnvDTE.ProjectItem ProjectItem { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Project Project { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Document Document { get { throw new NotImplementedException(); } }
		public object Selection { get { throw new NotImplementedException(); } }
		public bool Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public bool IsFloating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public bool AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
		public void SetFocus() { throw new NotImplementedException(); }
		public void SetKind(global::EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }
		public void Detach() { throw new NotImplementedException(); }
		public void Attach(IntPtr lWindowHandle) { throw new NotImplementedException(); }
		public void Close(global::EnvDTE.vsSaveChanges SaveChanges) { throw new NotImplementedException(); }
		public void SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }
		public void SetTabPicture(object Picture) { throw new NotImplementedException(); }
	}

	public partial class DteToolBox
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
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
