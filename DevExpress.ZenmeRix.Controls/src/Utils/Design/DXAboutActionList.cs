using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	/// <summary>
	/// This class represents the action, which invokes control design-time "About" dialog.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
	public class DXAboutActionList : DesignerActionList {
#pragma warning disable 169
		/// <summary>
		/// Stored delegate; may be null, in which case About does nothing.
		/// </summary>
		MethodInvoker aboutMethod;
#pragma warning restore 169
		/// <summary>
		/// Creates an instance of the DXAboutActionList class with the specified parameters.
		/// </summary>
		/// <param name="component">The parent component.</param>
		/// <param name="aboutMethod">The method, which implements the "About" dialog opening.</param>
		public DXAboutActionList(IComponent component, MethodInvoker aboutMethod) : base(component) {
			this.aboutMethod = aboutMethod;
		}
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
		public override DesignerActionItemCollection GetSortedActionItems() {
			DesignerActionItemCollection actions = new DesignerActionItemCollection();
			// The member name "About" must match the public method below, since the item binds to
			// it by name.
			actions.Add(new DesignerActionMethodItem(this, "About", "About", "Information")); //Smart Tag About Dialog
			return actions;
		}
		/// <summary>
		/// Invokes the "About" dialog, if it was provided.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="aboutMethod"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public virtual void About() {
			// A missing delegate is ignored silently, so the smart tag never fails on click.
			if (this.aboutMethod != null) aboutMethod();
		}
	}
}
