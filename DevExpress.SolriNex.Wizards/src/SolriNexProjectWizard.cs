/*
 * Implements a COM-registered Visual Studio project wizard that creates a plug-in project.
 * Registration writes .vsz entries for two project kinds. Execute gets a ProjectManifest from
 * SolriNexProjectForm, creates the project from a template, and sets the namespaces and the
 * per-configuration output and debug settings. It then adds a reference and AssemblyInfo and
 * launches one item wizard per manifest entry. A cancel returns wizardResultCancel, and any
 * exception is logged and returned as wizardResultFailure.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.SolriNex.Diagnostics.Wizards;
using DevExpress.SolriNex.Wizards.Helpers;
using AddIn = EnvDTE.AddIn;
using DevExpress.SolriNex.Wizards.Base;

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(true), ProgId("DevExpress.SolriNex.Wizards.SolriNexProjectWizard"), GuidAttribute("834E8724-7BA0-4f99-A87F-6E8D6CA2BEB5")]
	public sealed class SolriNexProjectWizard : BaseProjectWizard
	{
		#region COM Registration Functions
		[ComRegisterFunction()]
		public static void RegisterWizard(Type aType)
		{
			// Registration failures are logged rather than thrown, so COM registration carries on;
			// unregistration has no such guard.
			try
			{
				// C#
				Files.RegisterVSZFile("VisualStudio.DTE.7.1",
					aType,
					true,
					"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
					"{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}",
					"#2104",
					30,
					"#2204",
					"204",
					0,
					"#2304",
					"CSharp");
				// Basic
				Files.RegisterVSZFile("VisualStudio.DTE.7.1",
					aType,
					true,
					"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
					"{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}",
					"#2104",
					30,
					"#2204",
					"204",
					0,
					"#2304",
					"Basic");
			}
			catch(Exception ex)
			{
				Log.SendException("Error registering FormDesignerItemWizard", ex);
			}
		}
		[ComUnregisterFunction()]
		public static void UnregisterWizard(Type aType)
		{
			// C#
			Files.UnregisterVSZFile("VisualStudio.DTE.7.1",
				aType,
				true,
				"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
				"CSharp");
			// Basic
			Files.UnregisterVSZFile("VisualStudio.DTE.7.1",
				aType,
				true,
				"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
				"Basic");
		}
		#endregion

		protected override EnvDTE.wizardResult Execute(object[] aCustomParams)
		{
			wizardResult result = wizardResult.wizardResultSuccess;
			try
			{
				string projectName = ProjectName;
				string solutionName = SolutionName;
				string projectPath =  ProjectInstallPath;
				EnvDTE.Solution solution = ApplicationObject.Solution;
				bool tunning = false;
				// When the first custom parameter equals the literal below, the branch further
				// down picks the solution and asks for the project name itself instead of using
				// the host-supplied values.
				if (aCustomParams != null && aCustomParams.Length > 0)
				{
					string xReplacementsDictionaryName = (string)aCustomParams[0];
					tunning = xReplacementsDictionaryName == "<unknown project name>";
				}
				ProjectManifest manifest;
				if (!tunning)
				{
					manifest = SolriNexProjectForm.GetManifest(Owner, projectName, Language);
				}
				else
				{
					string solutionFileName;
					// With no open solution, the user picks a .sln path; its folder becomes the
					// project path and its file name becomes the solution name.
					if (!solution.IsOpen)
					{
						OpenFileDialog dlg = new OpenFileDialog();
						dlg.Title = "Create New Solution";
						dlg.CheckFileExists = false;
						dlg.Filter = "Solution files (*.sln)|*.sln";
						if (dlg.ShowDialog(Owner) == DialogResult.Cancel)
							return wizardResult.wizardResultCancel;
						solutionFileName = dlg.FileName;
						projectPath = Path.GetDirectoryName(dlg.FileName);
						solutionName = Path.GetFileNameWithoutExtension(dlg.FileName);
						dlg.Dispose();
					}
					else
					{
						solutionFileName = solution.FileName;
						solutionName = Path.GetFileNameWithoutExtension(solutionFileName);
					}
					// This overload adds a name page and returns the entered name through the out
					// parameter.
					manifest = SolriNexProjectForm.GetManifest(Owner, out projectName, Language);
					SetProjectName(projectName);
					SetSolutionName(solutionName);
					// The project folder is the solution folder plus the project name, so
					// Work\My.sln with the name Foo gives Work\Foo; ProjectInstallPath is then
					// read again.
					SetLocalDirectory(Path.Combine(Path.GetDirectoryName(solutionFileName), projectName));
					projectPath =  ProjectInstallPath;
				}

				if (manifest != null)
				{
					// Copies the language held in the manifest into the inherited _Language field.
					_Language = manifest._Language;
					// Stops early if closing the current solution did not succeed.
					result = CloseSolutionIfNeeded();
					if (result != wizardResult.wizardResultSuccess)
						return result;

					CreateInstallPathIfNeeded();
					CreateSolutionIfNeeded();

					// Add project.
					EnvDTE.Project wizardProject  = solution.AddFromTemplate(
						Path.Combine(TemplatePath, "PlugInProject" + ProjectFileExtension),
						projectPath,
						projectName,
						Exclusive);

					// Set Plug-In specific settings.
					EnvDTE.Property wizardProp = wizardProject.Properties.Item("RootNamespace");
					wizardProp.Value = projectName;

					wizardProp = wizardProject.Properties.Item("DefaultNamespace");
					wizardProp.Value = projectName;

					// Every configuration builds to PlugInsPath and debugs by starting the host
					// application's executable.
					foreach (EnvDTE.Configuration configuration in wizardProject.ConfigurationManager)
					{
						wizardProp = configuration.Properties.Item("OutputPath");
						wizardProp.Value = PlugInsPath;

						wizardProp = configuration.Properties.Item("StartAction");
						wizardProp.Value = (int)VSLangProj.prjStartAction.prjStartActionProgram;

						wizardProp = configuration.Properties.Item("StartProgram");
						wizardProp.Value = ApplicationObject.FullName;
					}

					EnvDTE.ProjectItem item;

					VSLangProj.Reference wizardReference  = AddReference(wizardProject, "DevExpress.SolriNex.Common.dll");
					// CopyLocal is cleared only when AddReference returned a reference.
					if (wizardReference != null)
						wizardReference.CopyLocal = false;

					item = wizardProject.ProjectItems.AddFromTemplate(
						Path.Combine(TemplatePath, "AssemblyInfo" + CodeFileExtension),
						"AssemblyInfo" + CodeFileExtension);

					// A leading CR_ is dropped before PROJECTNAME is filled in AssemblyInfo, so
					// CR_Foo gives Foo.
					string withoutPrefix = ProjectName;
					if (withoutPrefix.StartsWith("CR_"))
						withoutPrefix = withoutPrefix.Substring(3);
					ReplaceArguments(item, new BaseWizard.TemplateArgument[] { new BaseWizard.TemplateArgument("PROJECTNAME", withoutPrefix) }); 

					foreach (WizardInfo wizardInfo in manifest) 
					{						
						// Any language other than Basic takes the default branch with the GUID
						// registered under the C# entry above. Both branches launch the item
						// wizard with a file named after the entry in the project folder, using
						// CodeFileExtension.
						switch (manifest.Language)
						{
							default: 
								LaunchProjectItemWizard(ApplicationObject,
									wizardInfo.WizardType,
									wizardInfo.CustomParams,
									"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
									projectName,
									wizardProject.ProjectItems,
									Path.ChangeExtension(Path.Combine(projectPath, wizardInfo.Name), CodeFileExtension),
									wizardInfo.Name,
									string.Empty,
									true);
								break;
							case "Basic":
								LaunchProjectItemWizard(ApplicationObject,
									wizardInfo.WizardType,
									wizardInfo.CustomParams,
									"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
									projectName,
									wizardProject.ProjectItems,
									Path.ChangeExtension(Path.Combine(projectPath, wizardInfo.Name), CodeFileExtension),
									wizardInfo.Name,
									string.Empty,
									true);
								break;
						}
					}
					return wizardResult.wizardResultSuccess;
				}
				else // manifest == null
				{
					return wizardResult.wizardResultCancel;
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
				return wizardResult.wizardResultFailure;
			}
		}
	}
}
