/*
 * Visual Studio item wizard, exposed to COM, that adds a standard plug-in source file to a
 * project. COM registration writes VSZ entries for two project types, one with the language
 * "CSharp" and one with "Basic", and unregistration removes both. Execute adds the needed assembly
 * references, creates the file from a template, fills in the namespace and class name, and opens
 * the new file.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Wizards.Base;
using DevExpress.SolriNex.Wizards.Helpers;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Wizards
{
	#region Type: StandardPlugInItemWizard
	[Guid("834E8724-7BA0-4f99-A87F-6E8D6CA2BEB1")]
	[ComVisible(true)]
	[ProgId("DevExpress.SolriNex.Wizards.StandardPlugInItemWizard")]
	public sealed class StandardPlugInItemWizard : BaseProjectItemWizard
	{
		#region Initialize
		/// <summary>
		/// Runs during COM registration. Any exception is logged and not rethrown, so a failure in
		/// the first call skips the second but does not fail registration.
		/// </summary>
		[ComRegisterFunction()]
		public static void RegisterWizard(Type aType)
		{
			try 
			{
				Files.RegisterVSZFile("VisualStudio.DTE.7.1", aType, false,
					"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
					"{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}",
					"#2101", // Display name for the Project template
					1,		 // Project pro>Item count
					"#2201", // Display name for the Item template
					"201",   // Image resource ID in satelite .dll
					0,       // OutOfTheBox flag (for Project templates only)
					"#2301", // Description
					"CSharp" // Language
					);
				Files.RegisterVSZFile("VisualStudio.DTE.7.1", aType, false,
					"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
					"{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}",
					"#2101", // Display name for the Project template
					1,		 // Project pro>Item count
					"#2201", // Display name for the Item template
					"201",   // Image resource ID in satelite .dll
					0,       // OutOfTheBox flag (for Project templates only)
					"#2301", // Description
					"Basic" // Language
					);
			}
			catch (Exception exception) 
			{
				DevExpress.SolriNex.Diagnostics.Wizards.Log.SendException("Error registering StandardPlugInItemWizard", exception);
			}
		}
		/// <summary>
		/// Removes the same two entries. There is no try/catch here, so an exception passes to the
		/// caller.
		/// </summary>
		[ComUnregisterFunction()]
		public static void UnregisterWizard(Type aType)
		{
			Files.UnregisterVSZFile("VisualStudio.DTE.7.1", aType, false,
				"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
				"CSharp");
			Files.UnregisterVSZFile("VisualStudio.DTE.7.1", aType, false,
				"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
				"Basic");
		}
		#endregion
		protected override wizardResult Execute(object[] aCustomParams)
		{
			// All references go to the project that contains the target item collection, before
			// the item is created.
			Project project = base.ProjectItems.ContainingProject;
			AddReference(project, "DevExpress.SolriNex.Core.dll");
			AddReference(project, "DevExpress.SolriNex.VSCore.dll");
			AddReference(project, "DevExpress.SolriNex.PlugInCore.dll");
			AddReference(project, "DevExpress.SolriNex.StructuralParser.dll");
			AddReference(project, "EnvDTE.dll");
			AddReference(project, "System.dll");
			AddReference(project, "System.Drawing.dll");
			AddReference(project, "System.Windows.Forms.dll");
			// The template and new file names both take CodeFileExtension, so each language gets
			// its own template. If that extension is ".cs", the template is StandardPlugIn.cs.
			string strTemplatePath = Path.Combine(this.TemplatePath, "StandardPlugIn" + CodeFileExtension);
			ProjectItem projectItem = base.ProjectItems.AddFromTemplate(strTemplatePath, Path.ChangeExtension(this.NewItemName, CodeFileExtension));
			// For a project named MyPlugIn.csproj and an item named Tool.cs, NAMESPACE becomes
			// "MyPlugIn" and CLASSNAME becomes "Tool".
			string fileNameNamespace = Path.GetFileNameWithoutExtension(this.ProjectName);
			string fileNameClassName = Path.GetFileNameWithoutExtension(this.NewItemName);
			ReplaceArguments(projectItem, new BaseWizard.TemplateArgument[] {
				new BaseWizard.TemplateArgument("NAMESPACE", fileNameNamespace),
				new BaseWizard.TemplateArgument("CLASSNAME", fileNameClassName)
			});
			// Opens the created item in the given view and activates the window, so the new file
			// is shown to the user.
			Window window = projectItem.Open("{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
			window.Activate();
			return wizardResult.wizardResultSuccess;
		}
	}
	#endregion
}
