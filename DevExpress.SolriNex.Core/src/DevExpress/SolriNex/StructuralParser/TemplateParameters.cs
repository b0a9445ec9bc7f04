/*
 * Models C++-style template parameters as code elements that hold a name and an optional
 * default-value expression. The subclasses render as "typename" or "class", followed by the name
 * and " = default" when one is set. Cloning builds a blank instance and then fills it through
 * CloneDataFrom. The default value is copied through GetCloneFromNodes and falls back to its own
 * Clone when that returns null. The explicit type-parameter members report no activated type, an
 * empty constraint collection and not activated.
 */
using System.Text;
using VSLangProj;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser {   
	#region TemplateParameter

	public class TemplateParameter : CodeElement, ITemplateParameter {
		private Expression _DefaultValue;

		/// <summary>
		/// Chains to an empty name and no default value.
		/// </summary>
		public TemplateParameter() : this(string.Empty, null) {
		}

		public TemplateParameter(string name, Expression defaultValue) {
			this._Name = name;
			this._DefaultValue = defaultValue;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is TemplateParameter))
				return;
			TemplateParameter parameter = (TemplateParameter)source;
			// With no default in the source, the field keeps whatever value it already had.
			if (parameter._DefaultValue != null) {
				_DefaultValue = SourceModelUtils.GetCloneFromNodes(this, parameter, parameter._DefaultValue) as Expression;
				// No clone came back from GetCloneFromNodes, so the default value is deep-cloned
				// with the same options.
				if (_DefaultValue == null)
					_DefaultValue = parameter._DefaultValue.Clone(options) as Expression;
			}
		}

		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement) {
			// Reference match on the owned default; a newElement that is not an Expression leaves
			// it null.
			if (_DefaultValue == oldElement) {
				_DefaultValue = newElement as Expression;
				return;
			}
			base.ReplaceOwnedReference(oldElement, newElement);
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			TemplateParameter parameter = new TemplateParameter();
			parameter.CloneDataFrom(this, options);
			return parameter;
		}

		/// <summary>
		/// The base class reports Unknown, and each subclass overrides this with its own kind.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Unknown; } }
		public Expression DefaultValue { get { return _DefaultValue; }
			set { _DefaultValue = value; } 
		}
		/// <summary>
		/// Exposes the same stored expression through the interface.
		/// </summary>
		IExpression ITemplateParameter.DefaultValue { get{ return _DefaultValue; } }
		#region explicit interface 
		/// <summary>
		/// These fixed answers mean a template parameter never appears activated or constrained.
		/// </summary>
		ITypeReferenceExpression ITypeParameter.ActivatedType { get { return null; } }
		ITypeParameterConstraintCollection ITypeParameter.Constraints { get { return EmptyLiteElements.EmptyITypeParameterConstraintCollection; } }
		bool ITypeParameter.IsActivated { get { return false; } }
		#endregion
	}

	#endregion

	#region NamedTemplateParameter

	public class NamedTemplateParameter : TemplateParameter, INamedTemplateParameter {
		protected NamedTemplateParameter() {
		}

		public NamedTemplateParameter(string name, Expression defaultValue) : base(name, defaultValue) {
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("typename ");
			// An empty name leaves "typename " with a trailing space. Name T and default int give
			// "typename T = int".
			if (Name != string.Empty)
				sb.Append(Name);
			if (DefaultValue != null)
				sb.AppendFormat(" = {0}", DefaultValue.ToString());
			return sb.ToString();
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			NamedTemplateParameter parameter = new NamedTemplateParameter();
			parameter.CloneDataFrom(this, options);
			return parameter;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NamedTemplateParameter; } }
	}

	#endregion

	#region ClassTemplateParameter

	public class ClassTemplateParameter : TemplateParameter, IClassTemplateParameter {
		protected ClassTemplateParameter() {
		}

		public ClassTemplateParameter(string name, Expression defaultValue) : base(name, defaultValue) {
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("class ");
			// Same layout as NamedTemplateParameter with "class": name T and default int give
			// "class T = int".
			if (Name != string.Empty)
				sb.Append(Name);
			if (DefaultValue != null)
				sb.AppendFormat(" = {0}", DefaultValue.ToString());
			return sb.ToString();
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			ClassTemplateParameter parameter = new ClassTemplateParameter();
			parameter.CloneDataFrom(this, options);
			return parameter;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ClassTemplateParameter; } }
	}

	#endregion

}
