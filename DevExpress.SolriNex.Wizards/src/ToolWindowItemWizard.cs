/*
 * Builds a tool-window source file inside a Visual Studio project and registers the wizard that
 * does it. COM registration writes one wizard entry for the "CSharp" language folder and one for
 * "Basic", and COM unregistration removes both. Execute adds the needed assembly references and
 * works out the namespace, class name, a fresh GUID and a title. It then fills in the template,
 * keeps or strips the event section, and opens the new file.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.SolriNex.Wizards.Base;
using DevExpress.SolriNex.Wizards.Helpers;
using DevExpress.SolriNex.Diagnostics.Wizards;

namespace DevExpress.SolriNex.Wizards
{

	/// <summary>
	/// The COM class id and ProgId come from Constants, so changing those values changes the
	/// identity that registration writes.
	/// </summary>
	[Guid(Constants.CLSID_ToolWindowItemWizard),
	 ComVisible(true),
	 ProgId(Constants.PROGID_ToolWindowItemWizard)]
	public sealed class ToolWindowItemWizard : BaseProjectItemWizard
	{
		#region Register-Unregister Methods

		/// <summary>
		/// Any exception from either call is logged and swallowed, so a failed wizard registration
		/// does not stop COM registration of the assembly.
		/// </summary>
		[ComRegisterFunction]
		public static void RegisterWizard(Type aType)
		{
			try
			{
				Files.RegisterVSZFile(Constants.PROGID_VS2003, aType, false, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", Constants.guidZenmeRixPkg, Constants.CAPTION_ToolWindowWizard, 2, Constants.DESCRIPTION_ToolWindowWizard, Constants.ICON_ToolWindowWizard, 0, Constants.DEFAULTNAME_ToolWindowWizard, "CSharp");
				Files.RegisterVSZFile(Constants.PROGID_VS2003, aType, false, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", Constants.guidZenmeRixPkg, Constants.CAPTION_ToolWindowWizard, 2, Constants.DESCRIPTION_ToolWindowWizard, Constants.ICON_ToolWindowWizard, 0, Constants.DEFAULTNAME_ToolWindowWizard, "Basic");
			}
			catch (Exception ex)
			{
				Log.SendException("Error registering ToolWindowItemWizard", ex);
			}
		}

		/// <summary>
		/// Unlike registration, this has no try/catch, so an exception here reaches the caller.
		/// </summary>
		[ComUnregisterFunction]
		public static void UnregisterWizard(Type aType)
		{
			Files.UnregisterVSZFile(Constants.PROGID_VS2003, aType, false, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "CSharp");
			Files.UnregisterVSZFile(Constants.PROGID_VS2003, aType, false, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", "Basic");
		}
		#endregion

		#region Methods

		/// <summary>
		/// The references are added before the dialog is shown, so they stay in the project even
		/// when the user cancels.
		/// </summary>
		protected override wizardResult Execute(object[] customParams)
		{
			Project vsProject = ProjectItems.ContainingProject;
			AddReference(vsProject, "DevExpress.SolriNex.Core.dll");
			AddReference(vsProject, "DevExpress.SolriNex.PlugInCore.dll");
			AddReference(vsProject, "DevExpress.SolriNex.StructuralParser.dll");
			AddReference(vsProject, "DevExpress.SolriNex.VSCore.dll");
			AddReference(vsProject, "EnvDTE.dll");
			AddReference(vsProject, "System.dll");
			AddReference(vsProject, "System.Drawing.dll");
			AddReference(vsProject, "System.Windows.Forms.dll");

			string title = String.Empty;
			// Format "D" gives 32 hex digits in hyphenated groups with no braces.
			string guid = Guid.NewGuid().ToString("D");

			bool events = false;

			// For example, "MyPlugIn.csproj" gives the namespace "MyPlugIn", and "MyWindow.cs"
			// below gives the class "MyWindow".
			string namespaceName = System.IO.Path.GetFileNameWithoutExtension(ProjectName);
			string className = System.IO.Path.GetFileNameWithoutExtension(NewItemName);

			if (RunSilent)
			{
				// A silent run needs at least two custom parameters; a null or empty title falls
				// back to the class name.
				title = (string)customParams[0];
				if ((title == null) || (title.Length == 0))
					title = className;
				// Convert.ToBoolean accepts "true" or "false" in any case, returns false for null,
				// and throws on any other text.
				events = Convert.ToBoolean((string)customParams[1]);
			}
			else if (!ToolWindowItemForm.GetInfo(Owner, out title, out events))
				return wizardResult.wizardResultCancel;

			string templateFile = System.IO.Path.Combine(TemplatePath, "ToolWindow" + CodeFileExtension);
			// The new file takes the item name with the extension swapped for the project's code
			// extension.
			ProjectItem item = ProjectItems.AddFromTemplate(templateFile, System.IO.Path.ChangeExtension(NewItemName, CodeFileExtension));
			ReplaceArguments(item,
	             new TemplateArgument("NAMESPACE", namespaceName),
	             new TemplateArgument("CLASSNAME", className),
	             new TemplateArgument("GUID", guid),
	             new TemplateArgument("TITLE", title));
			// With events off, the marked event block is removed; with events on, only the two
			// marker tokens are removed and the code between them stays.
			if (!events)
				DeleteBetweenTokens(item, "%BEGINEVENTS%", "%ENDEVENTS%");
			else
			{
				DeleteToken(item, "%BEGINEVENTS%");
				DeleteToken(item, "%ENDEVENTS%");
			}

			// Opens the item in the view named by this GUID and brings that window to the front.
			Window window = item.Open("{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
			window.Activate();

			return wizardResult.wizardResultSuccess;
		}
		#endregion
	}
}
