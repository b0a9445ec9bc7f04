/*
 * Defines syntax-tree node classes for using and access declarations, a C++ attribute section, a
 * comma-joined constructor initializer, an extern block, a visibility specifier, two query
 * expressions, an extension method parameter, and initialized and implicit variables. Each
 * concrete Clone builds a blank instance through a parameterless constructor and then calls
 * CloneDataFrom on it. CloneDataFrom runs the base copy first and copies the class's own fields
 * only when the source is of the same type. Classes that own a child expression first ask
 * SourceModelUtils.GetCloneFromNodes for a matching clone of it, and fall back to the expression's
 * own Clone when that yields null. ReplaceOwnedReference swaps that child when it is the element
 * being replaced and otherwise defers to the base.
 */
using System.Text;

namespace DevExpress.SolriNex.StructuralParser {
	#region UsingDeclaration
	public class UsingDeclaration : NamespaceReference {
		/// <summary>
		/// The expression named by the using; the constructor copies its ToString text into the
		/// element name.
		/// </summary>
		private Expression _Declaration;

		/// <summary>
		/// Gives Clone a blank instance whose fields CloneDataFrom then fills.
		/// </summary>
		protected UsingDeclaration() {
		}

		public UsingDeclaration(Expression declaration) {
			_Declaration = declaration;
			// A null declaration leaves the name untouched.
			if (_Declaration != null)
				this._Name = _Declaration.ToString();
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			// A null source copies nothing at all, not even the base data.
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// For a source of another type, only the base data is copied and the declaration stays
			// as it was.
			if (!(source is UsingDeclaration))
				return;
			UsingDeclaration UsingDeclaration = (UsingDeclaration)source;
			if (UsingDeclaration._Declaration != null) {
				_Declaration = SourceModelUtils.GetCloneFromNodes(this, UsingDeclaration, UsingDeclaration._Declaration)
					as Expression;
				// No clone came back from GetCloneFromNodes, so the source's expression is
				// deep-cloned with the same options.
				if (_Declaration == null)
					_Declaration = UsingDeclaration._Declaration.Clone(options) as Expression;
			}
		}

		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement) {
			// This is a reference comparison, so only the exact owned instance matches. A
			// newElement that is not an Expression leaves the field null.
			if (_Declaration == oldElement) {
				_Declaration = newElement as Expression;
				return;
			}
			base.ReplaceOwnedReference(oldElement, newElement);
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			UsingDeclaration UsingDeclaration = new UsingDeclaration();
			UsingDeclaration.CloneDataFrom(this, options);
			return UsingDeclaration;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.UsingDeclaration; } }

		/// <summary>
		/// Setting this does not refresh the name that the constructor derived from the
		/// declaration.
		/// </summary>
		public Expression Declaration { get { return _Declaration; } set { _Declaration = value; } }
	}
	#endregion

	#region AccessDeclaration
	public class AccessDeclaration : CodeElement {
		private Expression _Declaration;
		private MemberVisibility _Visibility;

		protected AccessDeclaration() {
		}

		public AccessDeclaration(Expression declaration) {
			// With a null declaration, neither the field nor Name is assigned.
			if (declaration != null) {
				_Declaration = declaration;
				this.Name = declaration.ToString();
			}
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is AccessDeclaration))
				return;
			AccessDeclaration AccessDeclaration = (AccessDeclaration)source;
			// Visibility is copied before the declaration, and it is copied even when the source
			// has no declaration.
			this._Visibility = AccessDeclaration.Visibility;
			if (AccessDeclaration._Declaration != null) {
				_Declaration = SourceModelUtils.GetCloneFromNodes(this, AccessDeclaration, AccessDeclaration._Declaration)
					as Expression;
				if (_Declaration == null)
					_Declaration = AccessDeclaration._Declaration.Clone(options) as Expression;
			}
		}

		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement) {
			// Matches only the very instance held; any other element goes to the base.
			if (_Declaration == oldElement) {
				_Declaration = newElement as Expression;
				return;
			}
			base.ReplaceOwnedReference(oldElement, newElement);
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			AccessDeclaration AccessDeclaration = new AccessDeclaration();
			AccessDeclaration.CloneDataFrom(this, options);
			return AccessDeclaration;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AccessDeclaration; } }
		public Expression Declaration { get { return _Declaration; } set { _Declaration = value; } }
		public MemberVisibility Visibility { get { return _Visibility; } set { _Visibility = value; } }
	}
	#endregion

	#region CppAttributeSection
	public class CppAttributeSection : AttributeSection {
		/// <summary>
		/// Protected, so subclasses can read and write the target type directly; CloneDataFrom
		/// copies it.
		/// </summary>
		protected AttributeTargetType _TargetType;

		public CppAttributeSection()
			: base() {
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CppAttributeSection))
				return;
			CppAttributeSection attribute = (CppAttributeSection)source;
			// Only the target type is added here; the attribute content is copied by the base.
			this._TargetType = attribute._TargetType;
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			CppAttributeSection attribute = new CppAttributeSection();
			attribute.CloneDataFrom(this, options);
			return attribute;
		}

		public AttributeTargetType TargetType { get { return _TargetType; } set { _TargetType = value; } }

		public override LanguageElementType ElementType { get { return LanguageElementType.CppAttributeSection; } }
	}
	#endregion

	#region ComplexConstructorInitializer
	public class ComplexConstructorInitializer : ConstructorInitializer {
		public ComplexConstructorInitializer() {
		}

		/// <summary>
		/// Joins the ToString text of every detail node with commas and no spaces. For example,
		/// nodes a, b and c give "a,b,c", and a null or empty DetailNodes gives an empty string.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			if (DetailNodes != null && DetailNodes.Count > 0) {
				// Makes the comma go before every node except the first.
				bool firstTime = true;
				for (int cnt = 0; cnt < DetailNodes.Count; cnt++) {
					if (firstTime)
						firstTime = false;
					else
						sb.Append(",");
					sb.AppendFormat("{0}", DetailNodes[cnt].ToString());
				}
			}
			return sb.ToString();
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			ComplexConstructorInitializer initializer = new ComplexConstructorInitializer();
			initializer.CloneDataFrom(this, options);
			return initializer;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ComplexConstructorInitializer; } }

	}
	#endregion

	#region ExternDeclaration
	public class ExternDeclaration : DelimiterCapableBlock, IExternDeclaration {
		/// <summary>
		/// Copied by CloneDataFrom but not used by ToString.
		/// </summary>
		private bool _HasBrackets;

		public ExternDeclaration() {
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is ExternDeclaration))
				return;
			ExternDeclaration declaration = (ExternDeclaration)source;
			this._HasBrackets = declaration._HasBrackets;
		}

		public override string ToString() {
			// Returns the same keyword whatever the block holds or whether it has brackets.
			return "extern";
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			ExternDeclaration declaration = new ExternDeclaration();
			declaration.CloneDataFrom(this, options);
			return declaration;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ExternDeclaration; } }

		public bool HasBrackets { get { return _HasBrackets; } set { _HasBrackets = value; } }
	}
	#endregion

	#region MemberVisibilitySpecifier
	public class MemberVisibilitySpecifier : CodeElement {
		private MemberVisibility _MemberVisibility;

		public MemberVisibilitySpecifier() {
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is MemberVisibilitySpecifier))
				return;
			MemberVisibilitySpecifier specifier = (MemberVisibilitySpecifier)source;
			this._MemberVisibility = specifier._MemberVisibility;
		}

		public override string ToString() {
			// Adds nothing to the base text, so the visibility value does not appear in it.
			return base.ToString(); ;
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			MemberVisibilitySpecifier specifier = new MemberVisibilitySpecifier();
			specifier.CloneDataFrom(this, options);
			return specifier;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MemberVisibilitySpecifier; } }

		public MemberVisibility MemberVisibility {
			get { return _MemberVisibility; }
			set { _MemberVisibility = value; }
		}
	}
	#endregion

	#region QueryExpressionBase
	public abstract class QueryExpressionBase : Expression, IQueryExpressionBase {
		/// <summary>
		/// Query expressions resolve to null unless a subclass overrides this.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
	}
	#endregion

	#region DistinctExpression
	public class DistinctExpression : QueryExpressionBase, IDistinctExpression {
		public override BaseElement Clone(ElementCloneOptions options) {
			DistinctExpression distinct = new DistinctExpression();
			distinct.CloneDataFrom(this, options);
			return distinct;
		}

		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Distinct; } }

		public override string ToString() {
			// Gives a fixed label, not the operands.
			return "DistinctExpression";
		}
	}
	#endregion

	#region EqualsExpression
	/// <summary>
	/// Equals Expression
	/// </summary>
	public class EqualsExpression : BinaryOperatorExpression, IEqualsExpression {
		protected EqualsExpression() {
		}

		/// <summary>
		/// Initializes a new instance of the Equals expression class
		/// </summary>
		/// <param name="left">Defines the left operand expression for this expression</param>
		/// <param name="right">Defines the right operand expression for this expression</param>
		public EqualsExpression(Expression left, Expression right)
			: base(left, BinaryOperatorType.Equality, right) { }

		public override BaseElement Clone(ElementCloneOptions options) {
			EqualsExpression equals = new EqualsExpression();
			equals.CloneDataFrom(this, options);
			return equals;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.EqualsExpression; } }

		public override string ToString() {
			// Gives a fixed label; the left and right operands are not shown.
			return "EqualsExpression";
		}
	}
	#endregion

	#region ExtensionMethodParam
	public class ExtensionMethodParam : Param, IExtensionMethodParam
	{
		protected ExtensionMethodParam()
		{
		}

		/// <summary>
		/// Type and name are handled entirely by Param.
		/// </summary>
		public ExtensionMethodParam(string type, string name) : base(type, name)
		{
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			ExtensionMethodParam extensionMethodParam = new ExtensionMethodParam();
			extensionMethodParam.CloneDataFrom(this, options);
			return extensionMethodParam;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ExtensionMethodParam; } }
	}
	#endregion

	#region InitializedVariable
	public partial class InitializedVariable : InitializedValue {
		/// <summary>
		/// Copied by CloneDataFrom and exposed through the IsObjectCreationInit override.
		/// </summary>
		private bool _IsObjectCreationInit;

		public InitializedVariable() {
		}

		/// <summary>
		/// The constructors chain down to the three-argument form, so InitializedVariable("x") has
		/// an empty type and a null initializer.
		/// </summary>
		public InitializedVariable(string name) : this(string.Empty, name) { }

		public InitializedVariable(string type, string name) : this(type, name, null) { }

		public InitializedVariable(string type, string name, Expression expr) : base(type, name, expr) { }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is InitializedVariable))
				return;
			InitializedVariable obj = (InitializedVariable)source;
			_IsObjectCreationInit = obj._IsObjectCreationInit;
		}
		/// <summary>
		/// Hidden from editor completion lists but still callable and overridden.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override BaseElement Clone(ElementCloneOptions options) {
			InitializedVariable v = new InitializedVariable();
			v.CloneDataFrom(this, options);
			return v;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVariable; } }

		public override bool IsObjectCreationInit { get { return _IsObjectCreationInit; } set { _IsObjectCreationInit = value; } }
	}
	#endregion

	#region ImplicitVariable
	public class ImplicitVariable : InitializedVariable, IImplicitVariable {
		protected ImplicitVariable() {
			// Set here as well because this constructor does not chain to the public one.
			HasType = false;
		}

		public ImplicitVariable(string name, Expression initializer) : base(string.Empty, name, initializer) {
			HasType = false;
		}

		/// <summary>
		/// Declares the variable with no initializer.
		/// </summary>
		public ImplicitVariable(string name) : this(name, null) {
		}

		public override BaseElement Clone(ElementCloneOptions options) {
			ImplicitVariable v = new ImplicitVariable();
			v.CloneDataFrom(this, options);
			return v;
		}

		/// <summary>
		/// Builds the type and name, then adds " = initializer" when there is one. For example,
		/// empty MemberType, Name x and initializer 5 give "x = 5"; MemberType int gives "int x =
		/// 5".
		/// </summary>
		public override string ToString() {
			string s = string.Empty;
			// A null or empty type leaves just the name.
			if (MemberType == null || MemberType == string.Empty)
				s = Name;
			else
				s = MemberType + " " + Name;
			if (_Expression != null)
				s = string.Format("{0} = {1}", s, _Expression);
			return s;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ImplicitVariable; } }
	}
	#endregion
}
