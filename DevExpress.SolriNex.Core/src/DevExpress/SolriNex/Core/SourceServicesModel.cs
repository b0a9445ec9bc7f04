using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Core
{
	/// <summary>The source model service the project model and the resolver ask
	/// (ParserServices.SourceModelService): the model of the open solution, declarations through the
	/// registered resolver, per-solution storage and the projects' settings.</summary>
	public partial class SourceServices : ISourceModelService
	{
		SolutionElement _ActiveSolution;

		/// <summary>The model of the solution open in the IDE, loaded when first asked after it opens;
		/// an empty solution while none is open.</summary>
		public SolutionElement ActiveSolution
		{
			get
			{
				EnvDTE.DTE dte = Manager.DTE;
				EnvDTE.Solution solution = dte == null ? null : dte.Solution;
				string fileName = solution != null && solution.IsOpen ? solution.FileName : String.Empty;
				if (_ActiveSolution != null && String.Compare(_ActiveSolution.FilePath, fileName, StringComparison.OrdinalIgnoreCase) == 0)
					return _ActiveSolution;
				if (_ActiveSolution != null && !_ActiveSolution.IsEmpty)
					_ActiveSolution.CloseSolution();
				_ActiveSolution = new SolutionElement(fileName);
				if (fileName.Length > 0)
					_ActiveSolution.LoadSolution(solution);
				return _ActiveSolution;
			}
		}

		/// <summary>The declaration the registered resolver finds for element (an element of a parsed file
		/// through its symbol); with restore, a lite declaration is given as the full element it was converted from.</summary>
		public IElement GetDeclaration(IElement element)
		{
			return GetDeclaration(element, false);
		}
		public IElement GetDeclaration(IElement element, bool restore)
		{
			if (element == null || !ParserServices.HasSourceTreeResolver)
				return null;
			IElement declaration = ParserServices.SourceTreeResolver.FindFirstElementDeclaration(GetSymbol(element));
			if (!restore || declaration == null)
				return declaration;
			LanguageElement full = declaration.ToLanguageElement();
			return full != null ? full : declaration;
		}
		/// <summary>An element of a parsed file as its lite counterpart in its project's symbols, which are built
		/// when first asked, once the parser thread has read what they need; any other element as it is.</summary>
		internal IElement GetSymbol(IElement element)
		{
			ProjectElement project = element is LanguageElement ? element.Project as ProjectElement : null;
			if (project == null)
				return element;
			project.BuildProjectSymbols();
			project.SyncProjectSymbolsAfterWait();
			return LiteModelUtils.FindElementInSnapshotStructure(element) ?? element;
		}

		/// <summary>The type's base types and theirs, each once, nearest first.</summary>
		public ITypeElement[] GetAllBaseTypes(ITypeElement type)
		{
			ArrayList result = new ArrayList();
			if (type != null)
				AddBaseTypes(type, result);
			return (ITypeElement[])result.ToArray(typeof(ITypeElement));
		}
		static void AddBaseTypes(ITypeElement type, ArrayList result)
		{
			ITypeElement[] bases = type.GetBaseTypes();
			if (bases == null)
				return;
			foreach (ITypeElement baseType in bases)
				if (baseType != null && !result.Contains(baseType))
				{
					result.Add(baseType);
					AddBaseTypes(baseType, result);
				}
		}

		/// <summary>The options page of a solution or project: kept in the user's settings under a
		/// folder named by the hash of its file's path.</summary>
		public IDecoupledStorage GetStorage(object owner, string page)
		{
			return new DecoupledStorage(OwnerFolder(owner), page);
		}
		public IDecoupledStorage GetStorage(object owner, string category, string page)
		{
			return new DecoupledStorage(Path.Combine(OwnerFolder(owner), category), page);
		}
		static string OwnerFolder(object owner)
		{
			PathElement element = owner as PathElement;
			string path = element == null ? String.Empty : element.FilePath;
			return Path.Combine("Solutions", CacheUtils.GetHashedFileName(path ?? String.Empty));
		}

		// Nothing in the framework listens for the project caches' updates.
		public void OnBeforeCacheElementUpdate(string fileName)
		{
		}
		public void OnAfterCacheElementUpdate(string fileName)
		{
		}
		public void OnFarCacheChanged()
		{
		}
		public void OnFarCacheInSync()
		{
		}

		/// <summary>The active build configuration of the IDE's project with the element's file.</summary>
		public string GetProjectConfigurationName(ProjectElement project)
		{
			EnvDTE.Project ideProject = FindIdeProject(project);
			if (ideProject == null)
				return String.Empty;
			return ideProject.ConfigurationManager.ActiveConfiguration.ConfigurationName;
		}
		static EnvDTE.Project FindIdeProject(ProjectElement project)
		{
			EnvDTE.DTE dte = Manager.DTE;
			if (project == null || dte == null || dte.Solution == null)
				return null;
			foreach (EnvDTE.Project candidate in dte.Solution.Projects)
				if (String.Compare(candidate.FullName, project.FullName, StringComparison.OrdinalIgnoreCase) == 0)
					return candidate;
			return null;
		}

		/// <summary>The namespaces the web site's web.config imports for its pages
		/// (system.web/pages/namespaces/add).</summary>
		public StringCollection GetAspImportedNamespaces(ProjectElement project)
		{
			StringCollection result = new StringCollection();
			if (project == null || String.IsNullOrEmpty(project.FilePath))
				return result;
			string config = Path.Combine(project.FilePath, "web.config");
			if (!System.IO.File.Exists(config))
				return result;
			XmlDocument document = new XmlDocument();
			document.Load(config);
			foreach (XmlElement add in document.SelectNodes("/configuration/system.web/pages/namespaces/add"))
				result.Add(add.GetAttribute("namespace"));
			return result;
		}
	}
}
