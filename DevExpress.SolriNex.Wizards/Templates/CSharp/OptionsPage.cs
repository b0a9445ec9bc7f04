/*
 * Template that OptionsPageItemWizard copies for a new options page; its markers become the
 * namespace, class name, category and page name.
 */
using DevExpress.SolriNex.Core;

namespace %NAMESPACE%
{
	public class %CLASSNAME% : OptionsPage
	{
		public static string GetCategory()
		{
			return @"%CATEGORY%";
		}
		public static string GetPageName()
		{
			return "%PAGENAME%";
		}
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
	}
}
