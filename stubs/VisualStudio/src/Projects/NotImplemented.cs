// Stands in for the IDE (Visual Studio): the members of the project interfaces (EnvDTE, VSLangProj)
// that no program of this project calls. Each one throws NotImplementedException.
using System;

namespace VisualStudio
{
	public partial class DteProject
	{
		public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.Projects Collection { get { throw new NotImplementedException(); } }
		/// <summary>
		/// In Visual Studio, UniqueName gives a string that identifies the project within the
		/// solution; this stub throws instead.
		/// </summary>
		public string UniqueName { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.Globals Globals { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ProjectItem ParentProjectItem { get { throw new NotImplementedException(); } }
		public global::EnvDTE.CodeModel CodeModel { get { throw new NotImplementedException(); } }
		public void SaveAs(string NewFileName) { throw new NotImplementedException(); }
		public void Delete() { throw new NotImplementedException(); }
		public global::VSLangProj.BuildManager BuildManager { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ProjectItem WebReferencesFolder { get { throw new NotImplementedException(); } }
		public string TemplatePath { get { throw new NotImplementedException(); } }
		public bool WorkOffline { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::VSLangProj.Imports Imports { get { throw new NotImplementedException(); } }
		public global::VSLangProj.VSProjectEvents Events { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ProjectItem CreateWebReferencesFolder() { throw new NotImplementedException(); }
		public global::EnvDTE.ProjectItem AddWebReference(string bstrUrl) { throw new NotImplementedException(); }
		public void Refresh() { throw new NotImplementedException(); }
		public void CopyProject(string bstrDestFolder, string bstrDestUNCPath, global::VSLangProj.prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword) { throw new NotImplementedException(); }
		public void Exec(global::VSLangProj.prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut) { pVarOut = default(object); throw new NotImplementedException(); }
		public void GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile) { throw new NotImplementedException(); }
		public string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt) { throw new NotImplementedException(); }
	}

	public partial class DteProjectItems
	{
		public object Parent { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public string Kind { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ProjectItem AddFromDirectory(string Directory) { throw new NotImplementedException(); }
		public global::EnvDTE.ProjectItem AddFolder(string Name, string Kind) { throw new NotImplementedException(); }
		public global::EnvDTE.ProjectItem AddFromFileCopy(string FilePath) { throw new NotImplementedException(); }
	}

	public partial class DteProjectItem
	{
		public bool IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.ProjectItems Collection { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public bool get_IsOpen(string ViewKind) { throw new NotImplementedException(); }
		public object Object { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public bool Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.ConfigurationManager ConfigurationManager { get { throw new NotImplementedException(); } }
		public global::EnvDTE.FileCodeModel FileCodeModel { get { throw new NotImplementedException(); } }
		/// <summary>
		/// In Visual Studio, Document gives null when the item has no open document; this stub
		/// always throws, even then.
		/// </summary>
		public global::EnvDTE.Document Document { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Project SubProject { get { throw new NotImplementedException(); } }
		public bool SaveAs(string NewFileName) { throw new NotImplementedException(); }
		public void Remove() { throw new NotImplementedException(); }
		public void ExpandView() { throw new NotImplementedException(); }
		public void Save(string FileName) { throw new NotImplementedException(); }
		public void Delete() { throw new NotImplementedException(); }
	}

	public partial class DteDocumentWindow
	{
		public global::EnvDTE.Windows Collection { get { throw new NotImplementedException(); } }
		public bool Visible { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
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
		public string ObjectKind { get { throw new NotImplementedException(); } }
		public object Object { get { throw new NotImplementedException(); } }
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

	public partial class DteProperties
	{
		public object Application { get { throw new NotImplementedException(); } }
		public object Parent { get { throw new NotImplementedException(); } }
		/// <summary>
		/// In Visual Studio, Count and GetEnumerator give the number of properties and enumerate
		/// them; both throw here.
		/// </summary>
		public int Count { get { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::System.Collections.IEnumerator GetEnumerator() { throw new NotImplementedException(); }
	}

	public partial class DteProperty
	{
		public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) { throw new NotImplementedException(); }
		public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object value) { throw new NotImplementedException(); }
		public short NumIndices { get { throw new NotImplementedException(); } }
		public object Application { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Properties Parent { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Properties Collection { get { throw new NotImplementedException(); } }
		public object Object { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public void let_Value(object lppvReturn) { throw new NotImplementedException(); }
	}

	public partial class DteConfigurationManager
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public object Parent { get { throw new NotImplementedException(); } }
		public int Count { get { throw new NotImplementedException(); } }
		public object ConfigurationRowNames { get { throw new NotImplementedException(); } }
		public object PlatformNames { get { throw new NotImplementedException(); } }
		public object SupportedPlatforms { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Configuration ActiveConfiguration { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Configuration Item(object index, string Platform) { throw new NotImplementedException(); }
		public global::EnvDTE.Configurations ConfigurationRow(string Name) { throw new NotImplementedException(); }
		public global::EnvDTE.Configurations AddConfigurationRow(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
		public void DeleteConfigurationRow(string Name) { throw new NotImplementedException(); }
		public global::EnvDTE.Configurations Platform(string Name) { throw new NotImplementedException(); }
		public global::EnvDTE.Configurations AddPlatform(string NewName, string ExistingName, bool Propagate) { throw new NotImplementedException(); }
		public void DeletePlatform(string Name) { throw new NotImplementedException(); }
	}

	public partial class DteConfiguration
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::EnvDTE.ConfigurationManager Collection { get { throw new NotImplementedException(); } }
		public string PlatformName { get { throw new NotImplementedException(); } }
		public global::EnvDTE.vsConfigurationType Type { get { throw new NotImplementedException(); } }
		public object Owner { get { throw new NotImplementedException(); } }
		public bool IsBuildable { get { throw new NotImplementedException(); } }
		public bool IsRunable { get { throw new NotImplementedException(); } }
		public bool IsDeployable { get { throw new NotImplementedException(); } }
		public object Object { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public global::EnvDTE.OutputGroups OutputGroups { get { throw new NotImplementedException(); } }
	}

	public partial class DteReferences
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public object Parent { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Project ContainingProject { get { throw new NotImplementedException(); } }
		public global::VSLangProj.Reference Item(object index) { throw new NotImplementedException(); }
		public global::VSLangProj.Reference Find(string bstrIdentity) { throw new NotImplementedException(); }
		public global::VSLangProj.Reference AddActiveX(string bstrTypeLibGuid, int lMajorVer, int lMinorVer, int lLocaleId, string bstrWrapperTool) { throw new NotImplementedException(); }
		public global::VSLangProj.Reference AddProject(global::EnvDTE.Project pProject) { throw new NotImplementedException(); }
	}

	public partial class DteReference
	{
		public global::EnvDTE.DTE DTE { get { throw new NotImplementedException(); } }
		public global::VSLangProj.References Collection { get { throw new NotImplementedException(); } }
		public global::EnvDTE.Project ContainingProject { get { throw new NotImplementedException(); } }
		public object get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		public object ExtenderNames { get { throw new NotImplementedException(); } }
		public string ExtenderCATID { get { throw new NotImplementedException(); } }
		public void Remove() { throw new NotImplementedException(); }
	}

}
