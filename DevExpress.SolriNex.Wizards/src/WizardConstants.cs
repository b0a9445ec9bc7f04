/*
 * Shared constants for registering the wizards: the package GUID, the DTE ProgId used for
 * registration, icon, caption, description and default-name strings, and each wizard's COM CLSID
 * and ProgId. Also holds a wizard button enum and a name/value pair struct.
 */
namespace DevExpress.SolriNex.Wizards 
{
	public sealed class Constants
	{
		#region Fields

		// Registry
		public const string guidZenmeRixPkg = "{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}";

		// Program ID's
		public const string PROGID_VS2002 = "VisualStudio.DTE.7";
		/// <summary>
		/// The ToolWindowItemWizard uses this ProgId for both registering and unregistering.
		/// </summary>
		public const string PROGID_VS2003 = "VisualStudio.DTE.7.1";

		// Strings
		public const string ICON_StandardWizard = "201";
		public const string ICON_ToolWindowWizard = "202";
		public const string ICON_OptionsPageWizard = "203";
		public const string ICON_PlugInProject = "204";

		public const string CAPTION_StandardWizard = "#2101";
		public const string CAPTION_ToolWindowWizard = "#2102";
		public const string CAPTION_OptionsPageWizard = "#2103";
		public const string CAPTION_PlugInProject = "#2104";

		public const string DESCRIPTION_StandardWizard = "#2201";
		public const string DESCRIPTION_ToolWindowWizard = "#2202";
		public const string DESCRIPTION_OptionsPageWizard = "#2203";
		public const string DESCRIPTION_PlugInProject = "#2204";

		public const string DEFAULTNAME_StandardWizard = "#2301";
		public const string DEFAULTNAME_ToolWindowWizard = "#2302";
		public const string DEFAULTNAME_OptionsPageWizard = "#2303";
		public const string DEFAULTNAME_PlugInProject = "#2304";

		// Plug-in Item Wizards
		public const string CLSID_StandardPlugInItemWizard = "834E8724-7BA0-4f99-A87F-6E8D6CA2BEB1";
		/// <summary>
		/// It is used as the Guid attribute of ToolWindowItemWizard, so it must stay unique among
		/// the CLSIDs listed here.
		/// </summary>
		public const string CLSID_ToolWindowItemWizard = "834E8724-7BA0-4f99-A87F-6E8D6CA2BEB0";
		public const string CLSID_OptionsPageItemWizard = "834E8724-7BA0-4f99-A87F-6E8D6CA2BEB4";

		// Project Wizard
		public const string CLSID_SolriNexProjectWizard = "834E8724-7BA0-4f99-A87F-6E8D6CA2BEB5";

		// Plug-in Item Wizards
		public const string PROGID_StandardPlugInItemWizard = "DevExpress.SolriNex.Wizards.StandardPlugInItemWizard";
		public const string PROGID_ToolWindowItemWizard = "DevExpress.SolriNex.Wizards.ToolWindowItemWizard";
		public const string PROGID_OptionsPageItemWizard = "DevExpress.SolriNex.Wizards.OptionsPageItemWizard";

		// Project Wizard
		public const string PROGID_SolriNexProjectWizard = "DevExpress.SolriNex.Wizards.SolriNexProjectWizard";
		#endregion

		#region Constructors

		/// <summary>
		/// Private, so the class serves only as a holder for its constants and cannot be created.
		/// </summary>
		private Constants()
		{
		}
		#endregion
	}

	public enum ButtonKind { Cancel, Back, Next, Finish };

	/// <summary>
	/// A name/value pair whose fields are set once in the constructor and cannot be changed
	/// afterwards.
	/// </summary>
	public struct Argument
	{
		#region Fields

		public readonly string Name;
		public readonly string Value;
		#endregion
		#region Constructors

		public Argument(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}
		#endregion
	}
}
