using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core.ASP
{
	/// <summary>The settings of Move to Code-behind (the page has none yet).</summary>
	public class MoveToCodeBehindOptions
	{
	}
	/// <summary>Options page of Move to Code-behind.</summary>
	public class OptMoveToCodeBehind : OptionsPage
	{
		public static string GetCategory()
		{
			return "Refactoring";
		}
		public static string GetPageName()
		{
			return "Move to Code-behind";
		}
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		/// <summary>The page's settings as saved.</summary>
		public static MoveToCodeBehindOptions LoadOptions()
		{
			return new MoveToCodeBehindOptions();
		}
	}
}
