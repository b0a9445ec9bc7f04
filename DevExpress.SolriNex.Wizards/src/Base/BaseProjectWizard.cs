using System;
using System.IO;
using EnvDTE;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Wizards.Base
{
	/// <summary>
	/// Base of the new-project wizards. The IDE's context parameters are: [0] the wizard kind,
	/// [1] the project name, [2] the project folder, [3] the installation folder, [4] whether the
	/// project goes into a new solution (exclusive), [5] the solution name, [6] silent.
	/// </summary>
	public abstract class BaseProjectWizard : BaseWizard
	{
		public const string vsWizardAddItem = "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}";

		private string _ProjectName;
		private string _SolutionName;
		private string _LocalDirectory;
		private bool _Exclusive;

		protected override void ReadContext()
		{
			_ProjectName = ContextParam(1) as string;
			_LocalDirectory = ContextParam(2) as string;
			_Exclusive = ContextParam(4) != null && Convert.ToBoolean(ContextParam(4));
			_SolutionName = ContextParam(5) as string;
		}

		#region Properties
		protected override string ProjectName
		{
			get { return _ProjectName; }
		}
		protected string SolutionName
		{
			get { return _SolutionName; }
		}
		/// <summary>The folder the project is created in.</summary>
		protected string ProjectInstallPath
		{
			get { return _LocalDirectory; }
		}
		protected string ProjectFileExtension
		{
			get { return Language == "Basic" ? ".vbproj" : ".csproj"; }
		}
		/// <summary>The add-in's plug-ins folder, where a plug-in project builds to.</summary>
		protected string PlugInsPath
		{
			get { return new ZenmeRixPaths().PlugInsPath; }
		}
		protected bool Exclusive
		{
			get { return _Exclusive; }
		}
		#endregion

		protected void SetProjectName(string name)
		{
			_ProjectName = name;
		}
		protected void SetSolutionName(string name)
		{
			_SolutionName = name;
		}
		protected void SetLocalDirectory(string directory)
		{
			_LocalDirectory = directory;
		}

		/// <summary>An exclusive project closes the open solution first.</summary>
		protected wizardResult CloseSolutionIfNeeded()
		{
			Solution solution = ApplicationObject.Solution;
			if (Exclusive && solution.IsOpen)
				solution.Close(false);
			return wizardResult.wizardResultSuccess;
		}
		protected void CreateInstallPathIfNeeded()
		{
			if (!Directory.Exists(ProjectInstallPath))
				Directory.CreateDirectory(ProjectInstallPath);
		}
		/// <summary>With no open solution, one named SolutionName is created in the project's folder.</summary>
		protected void CreateSolutionIfNeeded()
		{
			Solution solution = ApplicationObject.Solution;
			if (!solution.IsOpen)
				solution.Create(ProjectInstallPath, SolutionName);
		}

		/// <summary>
		/// Runs an item wizard silently or not on the new project, as the IDE would for Add New
		/// Item: it gets the item's folder and name in its context and the custom parameters as
		/// strings.
		/// </summary>
		protected void LaunchProjectItemWizard(DTE dte, Type wizardType, object[] customParams, string projectKind, string projectName, ProjectItems projectItems, string newItemPath, string itemName, string installationDirectory, bool silent)
		{
			IDTWizard wizard = (IDTWizard)Activator.CreateInstance(wizardType);
			object[] context = new object[] { vsWizardAddItem, projectName, projectItems, Path.GetDirectoryName(newItemPath), itemName, installationDirectory, silent };
			object[] custom = new object[customParams == null ? 0 : customParams.Length];
			for (int i = 0; i < custom.Length; i++)
				custom[i] = Convert.ToString(customParams[i]);
			wizardResult result = wizardResult.wizardResultFailure;
			wizard.Execute(dte, Owner == null ? IntPtr.Zero : Owner.Handle, ref context, ref custom, ref result);
		}
	}
}
