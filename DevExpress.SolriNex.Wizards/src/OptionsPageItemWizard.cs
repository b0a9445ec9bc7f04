/*
 * Creates an options page class in the open project from the OptionsPage template: Execute adds
 * the needed assembly references, works out the class name, category and page name, fills the
 * template markers and opens the new item. The COM register and unregister functions add or remove
 * the wizard's entries for the C# and Basic project kinds.
 */
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using DevExpress.SolriNex.Wizards.Base;
using DevExpress.SolriNex.Wizards.Helpers;
using DevExpress.SolriNex.Diagnostics.Wizards;

namespace DevExpress.SolriNex.Wizards
{
	/// <summary>
	/// Adds an options page to a plug-in project. Custom parameters: [0] the category and [1] the
	/// page name (the project wizard's options page gives both); without them the page is named
	/// after the class and has no category.
	/// </summary>
	[Guid(Constants.CLSID_OptionsPageItemWizard),
	 ComVisible(true),
	 ProgId(Constants.PROGID_OptionsPageItemWizard)]
	public sealed class OptionsPageItemWizard : BaseProjectItemWizard
	{
		#region Register-Unregister Methods

		[ComRegisterFunction]
		public static void RegisterWizard(Type aType)
		{
			// Registration failures are logged rather than thrown, so the exception never leaves
			// the COM register function.
			try
			{
				Files.RegisterVSZFile(Constants.PROGID_VS2003, aType, false, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", Constants.guidZenmeRixPkg, Constants.CAPTION_OptionsPageWizard, 3, Constants.DESCRIPTION_OptionsPageWizard, Constants.ICON_OptionsPageWizard, 0, Constants.DEFAULTNAME_OptionsPageWizard, "CSharp");
				Files.RegisterVSZFile(Constants.PROGID_VS2003, aType, false, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", Constants.guidZenmeRixPkg, Constants.CAPTION_OptionsPageWizard, 3, Constants.DESCRIPTION_OptionsPageWizard, Constants.ICON_OptionsPageWizard, 0, Constants.DEFAULTNAME_OptionsPageWizard, "Basic");
			}
			catch (Exception ex)
			{
				Log.SendException("Error registering OptionsPageItemWizard", ex);
			}
		}

		[ComUnregisterFunction]
		public static void UnregisterWizard(Type aType)
		{
			// Unregistration has no try block, so a failure here reaches the caller.
			Files.UnregisterVSZFile(Constants.PROGID_VS2003, aType, false, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "CSharp");
			Files.UnregisterVSZFile(Constants.PROGID_VS2003, aType, false, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", "Basic");
		}
		#endregion

		protected override wizardResult Execute(object[] customParams)
		{
			Project vsProject = ProjectItems.ContainingProject;
			AddReference(vsProject, "DevExpress.SolriNex.Core.dll");
			AddReference(vsProject, "DevExpress.SolriNex.PlugInCore.dll");
			AddReference(vsProject, "EnvDTE.dll");
			AddReference(vsProject, "System.dll");
			AddReference(vsProject, "System.Drawing.dll");
			AddReference(vsProject, "System.Windows.Forms.dll");

			// The class name is the new item's name without extension, e.g. "MyPage.cs" gives
			// "MyPage".
			string className = System.IO.Path.GetFileNameWithoutExtension(NewItemName);
			// Without custom parameters the category is empty and the page name falls back to the
			// class name, so the example gives page name "MyPage"; a non-string parameter makes
			// the cast throw.
			string category = customParams != null && customParams.Length > 0 ? (string)customParams[0] : string.Empty;
			string pageName = customParams != null && customParams.Length > 1 ? (string)customParams[1] : null;
			if (pageName == null || pageName.Length == 0)
				pageName = className;

			string templateFile = System.IO.Path.Combine(TemplatePath, "OptionsPage" + CodeFileExtension);
			// The file name takes the project language's extension, whatever extension the user
			// typed.
			ProjectItem item = ProjectItems.AddFromTemplate(templateFile, System.IO.Path.ChangeExtension(NewItemName, CodeFileExtension));
			ReplaceArguments(item,
				new TemplateArgument("NAMESPACE", System.IO.Path.GetFileNameWithoutExtension(ProjectName)),
				new TemplateArgument("CLASSNAME", className),
				new TemplateArgument("CATEGORY", category),
				new TemplateArgument("PAGENAME", pageName));

			Window window = item.Open("{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
			window.Activate();
			return wizardResult.wizardResultSuccess;
		}
	}
}
