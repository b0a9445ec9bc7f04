/*
 * Lets the user choose how the class rule that Extract Style creates is scoped, and reads that
 * choice back for the refactoring. The page fills its drop-down with the two StyleScopes values.
 * PreparePage selects the stored value and CommitChanges writes the selected one, both through the
 * storage that the options framework passes in. LoadOptions opens the same storage by category and
 * page name, so it reads what the page last committed without the page being shown.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core.ASP
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>Options page of Extract Style: how the extracted class rule is scoped.</summary>
	public class OptExtractStyle : OptionsPage
	{
		const string Section = "ExtractStyle";
		const string Key = "StyleScope";
		readonly ComboBox cmbStyleScope = new ComboBox();

		public OptExtractStyle()
		{
			Label label = new Label();
			label.Text = "Scope of the new class rule:";
			label.SetBounds(8, 8, 220, 20);
			cmbStyleScope.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbStyleScope.Items.AddRange(new object[] { StyleScopes.None, StyleScopes.Element });
			cmbStyleScope.SetBounds(8, 30, 220, 21);
			Controls.Add(label);
			Controls.Add(cmbStyleScope);
			PreparePage += new PreparePageEventHandler(OptExtractStyle_PreparePage);
			CommitChanges += new CommitChangesEventHandler(OptExtractStyle_CommitChanges);
		}
		public static string GetCategory()
		{
			return "Refactoring";
		}
		public static string GetPageName()
		{
			return "Extract Style";
		}
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		static StyleScopes ReadScope(DecoupledStorage storage)
		{
			// A missing or unparsable value gives StyleScopes.None.
			return (StyleScopes)storage.ReadEnum(Section, Key, typeof(StyleScopes), StyleScopes.None);
		}
		/// <summary>The page's settings as saved.</summary>
		public static StyleScopesOptions LoadOptions()
		{
			using (DecoupledStorage storage = SolriNex.Options.GetStorage(GetCategory(), GetPageName()))
				return new StyleScopesOptions(ReadScope(storage));
		}
		void OptExtractStyle_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			cmbStyleScope.SelectedItem = ReadScope(ea.Storage);
		}
		void OptExtractStyle_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// With nothing selected, nothing is written and the stored value stays.
			if (cmbStyleScope.SelectedItem != null)
				ea.Storage.WriteEnum(Section, Key, (StyleScopes)cmbStyleScope.SelectedItem);
		}
	}
}
