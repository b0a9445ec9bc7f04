/*
 * Declares how the layout serializer treats a property, through its visibility and flags, and a
 * designer serializer that writes a dictionary property as a series of add calls on the expression
 * being serialized.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;

namespace DevExpress.ZenmeRix.Controls.Utils.Serializing {
	public enum XtraSerializationVisibility { Hidden, Visible, Content, Collection }
	[Flags]
	public enum XtraSerializationFlags { None = 0, DefaultValue = 1 }
	/// <summary>
	/// Marks a property that the layout serializer writes, and how.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyAttribute : Attribute {
		XtraSerializationVisibility visibility;
		XtraSerializationFlags flags;
		/// <summary>
		/// By default a property is visible and has no flags.
		/// </summary>
		public XtraSerializablePropertyAttribute() : this(XtraSerializationVisibility.Visible, XtraSerializationFlags.None) { }
		public XtraSerializablePropertyAttribute(XtraSerializationVisibility visibility, XtraSerializationFlags flags) {
			this.visibility = visibility;
			this.flags = flags;
		}
		public XtraSerializationVisibility Visibility { get { return visibility; } }
		public XtraSerializationFlags Flags { get { return flags; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.Utils.Serializers {
	/// <summary>
	/// Writes a Hashtable property as one AddMethodName(value) call per entry that needs it.
	/// </summary>
	public class HashCodeDomSerializer : CodeDomSerializer {
		/// <summary>
		/// Hook for subclasses to skip entries; the base class writes every entry.
		/// </summary>
		protected virtual bool IsNeedSerializeEntry(object value, DictionaryEntry entry) { return true; }
		protected virtual string AddMethodName { get { return "Add"; } }
		public override object Serialize(IDesignerSerializationManager manager, object value) {
			CodeStatementCollection statements = new CodeStatementCollection();
			// The expression for the property being written comes from the manager's context
			// stack; without it, or when the value is not an IDictionary, an empty statement list
			// is returned.
			ExpressionContext context = manager.Context[typeof(ExpressionContext)] as ExpressionContext;
			IDictionary table = value as IDictionary;
			if(context == null || table == null) return statements;
			foreach(DictionaryEntry entry in table) {
				if(!IsNeedSerializeEntry(value, entry)) continue;
				CodeExpression item = SerializeToExpression(manager, entry.Value);
				// Only the entry's value is written, not its key, and an entry whose value gives
				// no expression is skipped; each call is added as an expression statement.
				if(item != null) statements.Add(new CodeMethodInvokeExpression(context.Expression, AddMethodName, item));
			}
			return statements;
		}
	}
}
