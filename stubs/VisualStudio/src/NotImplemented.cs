// Stands in for the IDE (Visual Studio): the members of the EnvDTE interfaces that no program of
// this project calls. Each one throws NotImplementedException.
using System;

namespace VisualStudio
{
	public partial class Dte
	{
		public string FileName { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Events Events { get { throw new NotImplementedException(); } }
		public global::EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }
		public global::EnvDTE.vsDisplay DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.Properties get_Properties(string Category, string Page) { throw new NotImplementedException(); }
		public global::EnvDTE.SelectedItems SelectedItems { get { throw new NotImplementedException(); } }
		public string CommandLineArguments { get { throw new NotImplementedException(); } }
		public bool get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
		/// <summary>
		/// In Visual Studio, DTE gives the top-level DTE object itself; this stub throws instead.
		/// </summary>
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public int LocaleID { get { throw new NotImplementedException(); } }
		public global::EnvDTE.WindowConfigurations WindowConfigurations { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
		public global::EnvDTE.StatusBar StatusBar { get { throw new NotImplementedException(); } }
		public bool UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.ObjectExtenders ObjectExtenders { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Find Find { get { throw new NotImplementedException(); } }
		public global::EnvDTE.vsIDEMode Mode { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ItemOperations ItemOperations { get { throw new NotImplementedException(); } }
		public global::EnvDTE.UndoContext UndoContext { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Macros Macros { get { throw new NotImplementedException(); } }
		public object ActiveSolutionProjects { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE MacrosIDE { get { throw new NotImplementedException(); } }
		public string RegistryRoot { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE Application { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ContextAttributes ContextAttributes { get { throw new NotImplementedException(); } }
		public global::EnvDTE.SourceControl SourceControl { get { throw new NotImplementedException(); } }
		public bool SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.Debugger Debugger { get { throw new NotImplementedException(); } }
		public string Edition { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Window OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
		public string SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
	}

	public partial class DteCommands
	{
		/// <summary>
		/// In Visual Studio, both DTE and Parent give the top-level DTE object; these throw here.
		/// </summary>
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		public int Count { get { throw new NotImplementedException(); } }
		public void Add(string Guid, int ID, ref object Control) { throw new NotImplementedException(); }
		public void Raise(string Guid, int ID, ref object CustomIn, ref object CustomOut) { throw new NotImplementedException(); }
		public object AddCommandBar(string Name, global::EnvDTE.vsCommandBarType Type, object CommandBarParent, int Position) { throw new NotImplementedException(); }
		public void RemoveCommandBar(object CommandBar) { throw new NotImplementedException(); }
	}

	public partial class DteCommand
	{
		public global::EnvDTE.Commands Collection { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public object Bindings { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string LocalizedName { get { throw new NotImplementedException(); } }
	}

	public partial class DteSolution
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE Parent { get { throw new NotImplementedException(); } }
		/// <summary>
		/// In Visual Studio, Count gives the number of projects in the solution; this stub throws
		/// instead.
		/// </summary>
		public int Count { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Properties Properties { get { throw new NotImplementedException(); } }
		public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string FullName { get { throw new NotImplementedException(); } }
		public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
		public global::EnvDTE.AddIns AddIns { get { throw new NotImplementedException(); } }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public global::EnvDTE.SolutionBuild SolutionBuild { get { throw new NotImplementedException(); } }
		public void SaveAs(string FileName) { throw new NotImplementedException(); }
		public void Remove(global::EnvDTE.Project proj) { throw new NotImplementedException(); }
		public string get_TemplatePath(string projectType) { throw new NotImplementedException(); }
		public object get_Extender(string extenderName) { throw new NotImplementedException(); }
		public string ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
		public global::EnvDTE.Project AddSolutionFolder(string Name) { throw new NotImplementedException(); }
		public string GetProjectItemTemplate(string TemplateName, string Language) { throw new NotImplementedException(); }
	}
}
