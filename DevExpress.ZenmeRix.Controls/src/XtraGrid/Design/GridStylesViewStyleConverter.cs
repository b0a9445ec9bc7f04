/*
 * Bit flags for grid column behavior; each member is one distinct bit, so options combine with
 * bitwise OR, and None clears them all.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Design {
	using System;
	using DevExpress.ZenmeRix.Controls.XtraGrid;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.Utils.Design;

	/// <summary>
	/// Finds the grid view behind an object given at construction, which may be a view, column,
	/// band, format condition, or an array whose first element is one of these. It then hands that
	/// view's grid control style table to the base converter. The default entry is named "(none)",
	/// and only user styles are allowed.
	/// </summary>
	public class GridStylesViewStyleConverter : BaseStylesViewStyleConverter {
		private object instance;
		public GridStylesViewStyleConverter(object instance) : base(null) {
			this.instance = instance;
		}
		protected virtual object Instance { get { return instance; } }
		/// <summary>
		/// Resolved anew on each access from the stored instance. An empty array stays as the array
		/// itself, matches none of the types below, and so yields null, as does any other type.
		/// </summary>
		protected virtual BaseView View {
			get {
				object result = Instance;
				if(Instance is Array) {
					Array arr = Instance as Array;
					if(arr.Length > 0) {
						result = arr.GetValue(0);
					}
				}
				if(result is BaseView) return result as BaseView;
				if(result is GridColumn) return (result as GridColumn).View;
				if(result is GridBand) return (result as GridBand).View;
				// A format condition has no direct view, so the view is reached through the
				// collection that holds the condition.
				if(result is StyleFormatCondition) return (result as StyleFormatCondition).Collection.View;
				return null;
			}
		}
		public override ViewStyleHashtable Styles {
			get { return View.GridControl.Styles; }
		}
		protected override string DefaultName { get { return "(none)"; } }
		protected override bool AllowOnlyUserStyles { get { return true; } }
	}
}
