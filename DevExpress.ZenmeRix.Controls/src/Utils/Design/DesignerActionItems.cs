/*
 * Describes smart-tag entries: a base item with a display name, category and description, and a
 * method item that calls a method of its action list by name through reflection.
 */
using System;
using System.Reflection;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	/// <summary>
	/// One smart-tag entry of a DesignerActionList.
	/// </summary>
	public class DesignerActionItem {
		string displayName, category, description;
		public DesignerActionItem(string displayName, string category, string description) {
			this.displayName = displayName;
			this.category = category;
			this.description = description;
		}
		public string DisplayName { get { return displayName; } }
		public string Category { get { return category; } }
		public string Description { get { return description; } }
	}
	/// <summary>
	/// A smart-tag entry that calls the named public method of its list.
	/// </summary>
	public class DesignerActionMethodItem : DesignerActionItem {
		DesignerActionList actionList;
		string memberName;
		public DesignerActionMethodItem(DesignerActionList actionList, string memberName, string displayName, string category)
			: base(displayName, category, null) {
			this.actionList = actionList;
			this.memberName = memberName;
		}
		public string MemberName { get { return memberName; } }
		public void Invoke() {
			// Looks for a public instance method with no arguments on the list's runtime type; if
			// no method has that name, InvokeMember throws MissingMethodException.
			actionList.GetType().InvokeMember(memberName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, actionList, null);
		}
	}
}
