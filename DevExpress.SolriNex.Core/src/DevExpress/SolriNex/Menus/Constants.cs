/*
 * Groups menu constants: the first and last bar row markers and two command bar identifiers used
 * by the menu code.
 */
using System;

namespace DevExpress.SolriNex.Menus {
	public sealed class Constants{

		public const Int32 FirstBarRow = 0;
		public const Int32 LastBarRow = -1;

		public static readonly CommandBarId HtmlDesignerContextId;
		public static readonly CommandBarId HtmlEditorContextId;

		// Prevent instances from being created
		private Constants() {
		}

	}

}
