/*
 * Keeps static references to the add-in, its DTE and the IDE-layer managers, readable through the
 * properties, which give null before Initialize and after ShutDown. Initialize checks both
 * arguments, stores them, registers the language service, makes the C# parser active, creates and
 * starts the managers, and registers the source model and refactoring services last. ShutDown
 * undoes this in reverse order and clears every field.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.ZenmeRix.Projects;
using DevExpress.ZenmeRix.Solution;
using DevExpress.ZenmeRix.VCProjectInfo;
using DevExpress.ZenmeRix.WebProjectInfo;
using EnvDTE;

namespace DevExpress.SolriNex.VSCore
{
	/// <summary>
	/// Owns the managers of the IDE layer (menus, solution, projects, VC and web projects), created
	/// through their bases when the add-in connects and shut down when it disconnects.
	/// </summary>
	public sealed class Manager
	{
		static AddIn _AddIn;
		static DTE _DTE;
		static MenuManager _Menus;
		static SolutionManager _Solution;
		static ProjectManager _Projects;
		static VCProjectManager _VCProjects;
		static WebProjectManager _WebProjects;

		private Manager() { }

		public static AddIn AddIn { get { return _AddIn; } }
		public static DTE DTE { get { return _DTE; } }
		public static MenuManager Menus { get { return _Menus; } }
		public static SolutionManager Solution { get { return _Solution; } }
		public static ProjectManager Projects { get { return _Projects; } }
		public static VCProjectManager VCProjects { get { return _VCProjects; } }
		public static WebProjectManager WebProjects { get { return _WebProjects; } }

		/// <summary>Creates the managers for the IDE (the 7.0 layer serves every version here).</summary>
		public static void Initialize(AddIn addIn, DTE dte)
		{
			// Both checks run before any field is set, so a null argument leaves the earlier state
			// untouched.
			if (addIn == null)
				throw new ArgumentNullException("addIn");
			if (dte == null)
				throw new ArgumentNullException("dte");
			_AddIn = addIn;
			_DTE = dte;
			DevExpress.SolriNex.StructuralParser.ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
			// The parser that the static Parser.Parse calls run.
			DevExpress.SolriNex.StructuralParser.Parser.ActiveParser = DevExpress.SolriNex.StructuralParser.LanguageParsers.GetParserFromLanguageID("CSharp");
			// Menus, solution and VC projects are started; the project and web managers are only
			// created, and ShutDown merely drops them.
			_Menus = new MenuManager70();
			_Menus.Start(addIn, dte);
			_Solution = new SolutionManager70();
			_Solution.Start(dte);
			_Projects = new ProjectManager70();
			_VCProjects = new VCProjectManager70();
			_VCProjects.Start(dte);
			// Events are hooked after Start; ShutDown releases them with UnhookEvents.
			_VCProjects.HookEvents(new ProjectItemEventsListener());
			_WebProjects = new WebProjectManager70();
			DevExpress.SolriNex.StructuralParser.ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
			DevExpress.SolriNex.StructuralParser.ParserServices.RegisterRefactoringService(DevExpress.SolriNex.Core.SolriNex.Refactoring);
		}
		public static void ShutDown()
		{
			// Each null check lets ShutDown run even when Initialize never ran or stopped partway,
			// skipping managers not yet created.
			if (_VCProjects != null)
				_VCProjects.UnhookEvents();
			if (_Solution != null)
				_Solution.Stop();
			if (_Menus != null)
				_Menus.Stop();
			_WebProjects = null;
			_VCProjects = null;
			_Projects = null;
			_Solution = null;
			_Menus = null;
			_DTE = null;
			_AddIn = null;
		}
	}
}
