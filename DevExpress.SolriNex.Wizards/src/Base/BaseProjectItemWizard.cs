using System;
using EnvDTE;

namespace DevExpress.SolriNex.Wizards.Base
{
	/// <summary>
	/// Base of the add-item wizards. The IDE's context parameters are: [0] the wizard kind,
	/// [1] the project name, [2] the project's ProjectItems, [3] the item's folder, [4] the item
	/// name, [5] the installation folder, [6] silent. The language is the project's.
	/// </summary>
	public abstract class BaseProjectItemWizard : BaseWizard
	{
		private ProjectItems _ProjectItems;
		private string _NewItemName;
		private bool _RunSilent;

		protected override void ReadContext()
		{
			_ProjectItems = (ProjectItems)ContextParam(2);
			_NewItemName = ContextParam(4) as string;
			_RunSilent = ContextParam(6) != null && Convert.ToBoolean(ContextParam(6));
			_Language = LanguageOfProjectKind(_ProjectItems.ContainingProject.Kind);
		}

		#region Properties
		protected ProjectItems ProjectItems
		{
			get { return _ProjectItems; }
		}
		protected string NewItemName
		{
			get { return _NewItemName; }
		}
		protected bool RunSilent
		{
			get { return _RunSilent; }
		}
		#endregion

		/// <summary>Removes the lines from the one holding beginToken through the one holding endToken.</summary>
		protected void DeleteBetweenTokens(ProjectItem item, string beginToken, string endToken)
		{
			string text = ReadText(item);
			int begin = text.IndexOf(beginToken);
			if (begin < 0)
				return;
			int end = text.IndexOf(endToken, begin);
			if (end < 0)
				return;
			WriteText(item, text.Substring(0, LineStart(text, begin)) + text.Substring(NextLineStart(text, end + endToken.Length)));
		}
		/// <summary>Removes the line holding the token.</summary>
		protected void DeleteToken(ProjectItem item, string token)
		{
			string text = ReadText(item);
			int index = text.IndexOf(token);
			if (index < 0)
				return;
			WriteText(item, text.Substring(0, LineStart(text, index)) + text.Substring(NextLineStart(text, index + token.Length)));
		}

		private static int LineStart(string text, int index)
		{
			return text.LastIndexOf('\n', Math.Max(index - 1, 0)) + 1;
		}
		private static int NextLineStart(string text, int index)
		{
			int newLine = text.IndexOf('\n', index);
			return newLine < 0 ? text.Length : newLine + 1;
		}
	}
}
