/*
 * Defines syntax-tree nodes for expressions, statements, constructor initializers and template
 * parameters, each owning its children in typed fields or in lists created on first use. Every
 * child is stored through a setter that also calls SetParent on it, so constructors, cloning and
 * child replacement all keep parent links pointing at the owning node. Visiting and child
 * enumeration walk the same non-null children in the same fixed order. Cloning runs in two steps:
 * Clone builds an empty instance through the protected constructor, and CloneDataFrom fills it
 * level by level, base class first, deep-cloning each child and re-parenting the copy. Expression
 * nodes resolve by passing themselves to an ISourceTreeResolver.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the unary operator nodes.
	/// </summary>
	[Serializable]
	internal abstract class LiteOperatorExpression : LiteExpression
	{

		/// <summary>
		/// The parameterless protected constructors in this file leave every child null; Clone uses
		/// them to create an empty node that CloneDataFrom then fills.
		/// </summary>
		protected LiteOperatorExpression()
		{
		}
		/// <summary>
		/// This level has no fields of its own, so it copies only the base data. The as-cast guard
		/// returns early when source is another kind of element, the same check every CloneDataFrom
		/// below makes before touching its own fields.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteOperatorExpression element = source as LiteOperatorExpression;
			if (element == null)
				return;
		}
		/// <summary>
		/// This level owns no children, so a non-null old element is ignored here; subclasses that
		/// own children override this without calling it.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
	}
	/// <summary>
	/// Two operands and an operator: "a + b".
	/// </summary>
	[Serializable]
	internal class LiteBinaryOperatorExpression : LiteOperatorExpression, IBinaryOperatorExpression
	{
		/// <summary>
		/// Either operand may be null; every method below skips a null side instead of failing.
		/// </summary>
		LiteExpression _LeftSide;
		LiteExpression _RightSide;
		/// <summary>
		/// The constructor does not set this, so it stays at the enum's default value until the
		/// BinaryOperator setter or cloning assigns it.
		/// </summary>
		BinaryOperatorType _BinaryOperator;

		protected LiteBinaryOperatorExpression()
		{
		}
		/// <summary>
		/// A null side is stored as is and gets no parent link.
		/// </summary>
		public LiteBinaryOperatorExpression(LiteExpression leftSide, LiteExpression rightSide)
		{
			SetLeftSide(leftSide);
			SetRightSide(rightSide);
		}
		/// <summary>
		/// Only a non-null new value is re-parented to this node; the operand that was in the slot
		/// before is not touched here.
		/// </summary>
		protected void SetLeftSide(LiteExpression value)
		{
			_LeftSide = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetRightSide(LiteExpression value)
		{
			_RightSide = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Hands the left operand to the visitor before the right one and does not recurse itself,
		/// so descending further is up to the visitor's Visit.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_LeftSide != null)
				visitor.Visit(_LeftSide);
			if (_RightSide != null)
				visitor.Visit(_RightSide);
		}
		/// <summary>
		/// Lazy iterator that yields left, then right, skipping nulls: "a + b" gives [a, b] and a
		/// node with only a right side gives [b]. The slots are read when enumeration reaches them,
		/// not when the method is called.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_LeftSide != null)
				yield return _LeftSide;
			if (_RightSide != null)
				yield return _RightSide;
		}
		/// <summary>
		/// Copies the operator value, then deep-clones each non-null operand and attaches the
		/// copies through the setters, so their parent is the new node and not the source. If a
		/// clone is not a LiteExpression, the as-cast stores null in that slot.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteBinaryOperatorExpression element = source as LiteBinaryOperatorExpression;
			if (element == null)
				return;
			_BinaryOperator = element._BinaryOperator;
			if (element._LeftSide != null)
				SetLeftSide(element._LeftSide.Clone(options) as LiteExpression);
			if (element._RightSide != null)
				SetRightSide(element._RightSide.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Finds the slot holding oldElement with ==, left first, and stores newElement there
		/// through the setter. If both sides hold the same node, only the left one is replaced. A
		/// newElement that is not a LiteExpression clears the slot, and an element found in neither
		/// slot leaves the node unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_LeftSide == oldElement)
			{
				SetLeftSide(newElement as LiteExpression);
				return;
			}
			if (_RightSide == oldElement)
			{
				SetRightSide(newElement as LiteExpression);
				return;
			}
		}
		/// <summary>
		/// Example: cloning "a + b" creates an empty node, then CloneDataFrom copies the operator
		/// and clones a and b, giving a separate subtree whose operands point back to the new node.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteBinaryOperatorExpression result = new LiteBinaryOperatorExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A null resolver gives null. Otherwise C# picks the resolver overload at compile time
		/// from this node's static type, here Resolve(IBinaryOperatorExpression).
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		/// <summary>
		/// The operands are read-only here; they change only through the constructor, cloning or
		/// ReplaceChild, all of which set the parent link.
		/// </summary>
		public IExpression LeftSide { get { return _LeftSide; } }
		public IExpression RightSide { get { return _RightSide; } }
		public BinaryOperatorType BinaryOperator { get { return _BinaryOperator; } set { _BinaryOperator = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.BinaryOperatorExpression; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// Keeps the operator's range as the name range, in the file the node was located in.
		/// </summary>
		public void SetFirstNameRange(TextRange range)
		{
			// FirstFile is cast with as, so a first file that is not a SourceFile reaches
			// AddLocation as null, together with the node's FirstRange and the given range.
			AddLocation(FirstFile as SourceFile, FirstRange, range);
		}
	}
	/// <summary>
	/// A cast of target to a type: "(T)x".
	/// </summary>
	[Serializable]
	internal class LiteTypeCastExpression : LiteExpression, ITypeCastExpression
	{
		/// <summary>
		/// Children in visit order are the type first, then the expression being cast, so "(T)x"
		/// visits T, then x.
		/// </summary>
		LiteTypeReferenceExpression _TypeReference;
		LiteExpression _Target;

		protected LiteTypeCastExpression()
		{
		}
		public LiteTypeCastExpression(LiteTypeReferenceExpression typeReference, LiteExpression target)
		{
			SetTypeReference(typeReference);
			SetTarget(target);
		}
		protected void SetTypeReference(LiteTypeReferenceExpression value)
		{
			_TypeReference = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetTarget(LiteExpression value)
		{
			_Target = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
			if (_Target != null)
				visitor.Visit(_Target);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_TypeReference != null)
				yield return _TypeReference;
			if (_Target != null)
				yield return _Target;
		}
		/// <summary>
		/// Clones the type reference and the target independently. A child that is null in the
		/// source stays null in the copy, because the field starts out null in the empty clone.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTypeCastExpression element = source as LiteTypeCastExpression;
			if (element == null)
				return;
			if (element._TypeReference != null)
				SetTypeReference(element._TypeReference.Clone(options) as LiteTypeReferenceExpression);
			if (element._Target != null)
				SetTarget(element._Target.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// The type slot is checked first and accepts only a LiteTypeReferenceExpression: replacing
		/// the type with any other node leaves that slot null through the as-cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_TypeReference == oldElement)
			{
				SetTypeReference(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (_Target == oldElement)
			{
				SetTarget(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTypeCastExpression result = new LiteTypeCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			// Dispatches to Resolve(ITypeCastExpression), the overload that matches this node's
			// static type.
			return resolver.Resolve(this);
		}
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
		public IExpression Target { get { return _Target; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCastExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	/// <summary>
	/// Base of the statements that run their children on a condition (if, else, catch).
	/// </summary>
	[Serializable]
	internal abstract class LiteConditionalStatement : LiteStatement
	{

		protected LiteConditionalStatement()
		{
		}
		/// <summary>
		/// Adds no fields, so cloning only passes the base data through.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConditionalStatement element = source as LiteConditionalStatement;
			if (element == null)
				return;
		}
	}
	/// <summary>
	/// Base of return-like statements; the subclass holds the returned value.
	/// </summary>
	[Serializable]
	internal abstract class LiteReturnStatementBase : LiteStatement, IReturnStatement
	{

		protected LiteReturnStatementBase()
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteReturnStatementBase element = source as LiteReturnStatementBase;
			if (element == null)
				return;
		}
		/// <summary>
		/// Left to subclasses, which decide where the returned value is stored; this base clones no
		/// value itself.
		/// </summary>
		public abstract IExpression Expression { get; }
		/// <summary>
		/// Every subclass reports Return as its element type unless it overrides this.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Return; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// An event and the handler added to or removed from it.
	/// </summary>
	[Serializable]
	internal abstract class LiteHandlerStatement : LiteStatement, IHandlerStatement
	{
		LiteExpression _Expression;
		LiteExpression _AddressOfExpression;

		protected LiteHandlerStatement()
		{
		}
		/// <summary>
		/// Public, but the class is abstract, so this runs only as the base of a concrete
		/// subclass's constructor.
		/// </summary>
		public LiteHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression)
		{
			SetExpression(expression);
			SetAddressOfExpression(addressOfExpression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetAddressOfExpression(LiteExpression value)
		{
			_AddressOfExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// _Expression is visited and enumerated before _AddressOfExpression.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_AddressOfExpression != null)
				visitor.Visit(_AddressOfExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_AddressOfExpression != null)
				yield return _AddressOfExpression;
		}
		/// <summary>
		/// Deep-clones both expressions; as in the other nodes, the copies are attached through the
		/// setters so that they point to the clone.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteHandlerStatement element = source as LiteHandlerStatement;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
			if (element._AddressOfExpression != null)
				SetAddressOfExpression(element._AddressOfExpression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Checks _Expression before _AddressOfExpression; the first match is replaced and the
		/// method returns.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
			if (_AddressOfExpression == oldElement)
			{
				SetAddressOfExpression(newElement as LiteExpression);
				return;
			}
		}
		public IExpression Expression { get { return _Expression; } }
		public IExpression AddressOfExpression { get { return _AddressOfExpression; } }
	}
	/// <summary>
	/// A case label of a switch with the statements under it.
	/// </summary>
	[Serializable]
	internal class LiteCaseStatement : LiteStatement, ICaseStatement
	{
		/// <summary>
		/// The case label is typed as LiteElement, so any lite node can be stored as the label.
		/// </summary>
		LiteElement _Expression;
		/// <summary>
		/// Stays null until the first AddCaseChild call; every reader checks for null before using
		/// it.
		/// </summary>
		IElementCollection _Children;
		/// <summary>
		/// The constructor never sets this; only the IsDefault setter or cloning does.
		/// </summary>
		bool _IsDefault;

		protected LiteCaseStatement()
		{
		}
		public LiteCaseStatement(LiteElement expression)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteElement value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Null items are dropped. Each item is appended and then re-parented, so statements added
		/// as s1, then s2 are listed and visited in that order.
		/// </summary>
		public void AddCaseChild(LiteElement item)
		{
			if (item == null)
				return;
			if (_Children == null)
				_Children = new IElementCollection();
			_Children.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			// The label is visited first, then every statement in the list through
			// LiteModelUtils.VisitNodeList.
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCaseStatement element = source as LiteCaseStatement;
			if (element == null)
				return;
			_IsDefault = element._IsDefault;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteElement);
			if (element._Children != null)
			{
				// The statement list is deep-cloned as a whole, and SetParent receives the new
				// list rather than each item, unlike single children, which go through their
				// setters.
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteElement);
				return;
			}
			// The label slot is checked first, so a node that is both the label and a list item is
			// replaced only as the label. Items in the list are found and swapped through
			// LiteElementHelper.
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCaseStatement result = new LiteCaseStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IElement Expression { get { return _Expression; } }
		public bool IsDefault { get { return _IsDefault; } set { _IsDefault = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Case; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Sends generic child additions into the case's statement list, so they get the same null
		/// check and parenting as AddCaseChild.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			AddCaseChild(element);
		}
	}
	/// <summary>
	/// A local variable: its name, type and flags.
	/// </summary>
	[Serializable]
	internal class LiteVariableDeclarationStatement : LiteStatement, IVariableDeclarationStatement, IBaseVariable
	{
		/// <summary>
		/// The type, the name qualifier and the iteration expression are the owned children,
		/// visited and enumerated in that order; the name and the flags are plain values.
		/// </summary>
		LiteTypeReferenceExpression _Type;
		LiteExpression _NameQualifier;
		LiteExpression _IterationExpression;
		string _VariableName;
		bool _IsImplicit;
		bool _IsReturnedValue;
		bool _IsTypeDef;
		bool _IsObjectCreationInit;
		bool _IsFixedSizeBuffer;

		protected LiteVariableDeclarationStatement()
		{
		}
		/// <summary>
		/// All flags start false; only the name and the type are set here.
		/// </summary>
		public LiteVariableDeclarationStatement(string variableName, LiteTypeReferenceExpression type)
		{
			_VariableName = variableName;
			SetType(type);
		}
		protected void SetType(LiteTypeReferenceExpression value)
		{
			_Type = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetNameQualifier(LiteExpression value)
		{
			_NameQualifier = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetIterationExpression(LiteExpression value)
		{
			_IterationExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Type != null)
				visitor.Visit(_Type);
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
			if (_IterationExpression != null)
				visitor.Visit(_IterationExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Type != null)
				yield return _Type;
			if (_NameQualifier != null)
				yield return _NameQualifier;
			if (_IterationExpression != null)
				yield return _IterationExpression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteVariableDeclarationStatement element = source as LiteVariableDeclarationStatement;
			if (element == null)
				return;
			// Copies the name and the five flags as values before deep-cloning the three child
			// expressions.
			_VariableName = element._VariableName;
			_IsImplicit = element._IsImplicit;
			_IsReturnedValue = element._IsReturnedValue;
			_IsTypeDef = element._IsTypeDef;
			_IsObjectCreationInit = element._IsObjectCreationInit;
			_IsFixedSizeBuffer = element._IsFixedSizeBuffer;
			if (element._Type != null)
				SetType(element._Type.Clone(options) as LiteTypeReferenceExpression);
			if (element._NameQualifier != null)
				SetNameQualifier(element._NameQualifier.Clone(options) as LiteExpression);
			if (element._IterationExpression != null)
				SetIterationExpression(element._IterationExpression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Tries the type, then the name qualifier, then the iteration expression. The type slot
		/// accepts only a LiteTypeReferenceExpression; any other replacement leaves it null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Type == oldElement)
			{
				SetType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (_NameQualifier == oldElement)
			{
				SetNameQualifier(newElement as LiteExpression);
				return;
			}
			if (_IterationExpression == oldElement)
			{
				SetIterationExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteVariableDeclarationStatement result = new LiteVariableDeclarationStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ITypeReferenceExpression Type { get { return _Type; } }
		public string VariableName { get { return _VariableName; } set { _VariableName = value; } }
		public bool IsImplicit { get { return _IsImplicit; } set { _IsImplicit = value; } }
		public bool IsReturnedValue { get { return _IsReturnedValue; } set { _IsReturnedValue = value; } }
		public bool IsTypeDef { get { return _IsTypeDef; } set { _IsTypeDef = value; } }
		public bool IsObjectCreationInit { get { return _IsObjectCreationInit; } set { _IsObjectCreationInit = value; } }
		public bool IsFixedSizeBuffer { get { return _IsFixedSizeBuffer; } set { _IsFixedSizeBuffer = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Set only through SetModifiers, which passes the whole collection to SetParent.
		/// </summary>
		IElementCollection _Modifiers;
		public void SetModifiers(IElementCollection modifiers)
		{
			_Modifiers = modifiers;
			SetParent(modifiers);
		}
		/// <summary>
		/// Returns EmptyLiteElements.EmptyIElementCollection instead of null when no modifiers were
		/// set.
		/// </summary>
		public IElementCollection Modifiers { get { return _Modifiers != null ? _Modifiers : EmptyLiteElements.EmptyIElementCollection; } }
		/// <summary>
		/// Name and VariableName share _VariableName; Name turns null into an empty string, while
		/// VariableName returns the field as stored.
		/// </summary>
		public override string Name { get { return _VariableName == null ? String.Empty : _VariableName; } set { _VariableName = value; } }
		/// <summary>
		/// A plain declaration has no value. LiteInitializedVariableStatement overrides this with
		/// its initializer, and LiteConstDeclarationStatement inherits that override.
		/// </summary>
		public virtual IExpression Expression { get { return null; } }
		/// <summary>
		/// Virtual so that LiteConstDeclarationStatement can answer true.
		/// </summary>
		public virtual bool IsConst { get { return false; } }
		public virtual bool IsVolatile { get { return false; } }
		public virtual bool IsBitField { get { return false; } }
		public virtual IExpression BitFieldSize { get { return null; } }
		/// <summary>
		/// True exactly when an iteration expression is stored.
		/// </summary>
		public bool HasIterationExpression { get { return _IterationExpression != null; } }
		/// <summary>
		/// The interface asks for an IExpression, while the public property below is a settable
		/// LiteExpression, so the interface member is implemented explicitly; both read
		/// _NameQualifier.
		/// </summary>
		IExpression IBaseVariable.NameQualifier { get { return _NameQualifier; } }
		public LiteExpression NameQualifier { get { return _NameQualifier; } set { SetNameQualifier(value); } }
		public LiteExpression IterationExpression { get { return _IterationExpression; } set { SetIterationExpression(value); } }
		/// <summary>
		/// Same split as NameQualifier: the interface view is read-only, and the public setter goes
		/// through SetIterationExpression so that the new value is parented.
		/// </summary>
		IExpression IVariableDeclarationStatement.IterationExpression { get { return _IterationExpression; } }
		/// <summary>
		/// Fixes the variable kind: these nodes always answer true for IsLocal and false for the
		/// other IBaseVariable kinds.
		/// </summary>
		public bool IsLocal { get { return true; } }
		public bool IsField { get { return false; } }
		public bool IsParameter { get { return false; } }
		public bool IsAspxTag { get { return false; } }
		public bool IsRunAtServer { get { return false; } }
	}
	/// <summary>
	/// A local variable with its initial value.
	/// </summary>
	[Serializable]
	internal class LiteInitializedVariableStatement : LiteVariableDeclarationStatement
	{
		/// <summary>
		/// Owned in addition to the base children; visiting and enumeration put it last.
		/// </summary>
		LiteExpression _Initializer;

		protected LiteInitializedVariableStatement()
		{
		}
		public LiteInitializedVariableStatement(string variableName, LiteTypeReferenceExpression type, LiteExpression initializer) : base(variableName, type)
		{
			SetInitializer(initializer);
		}
		protected void SetInitializer(LiteExpression value)
		{
			_Initializer = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Runs the base visit first, so the order is type, name qualifier, iteration expression,
		/// then initializer; "int x = 5" visits int, then 5.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
		}
		/// <summary>
		/// Returns the base sequence from an ordinary method, and the iterator below walks it.
		/// </summary>
		IEnumerable<IElement> GetBaseChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseChildren())
				yield return child;
			if (_Initializer != null)
				yield return _Initializer;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			// The base data (name, flags, type, qualifier and iteration expression) is copied
			// first; then the initializer is cloned and parented.
			base.CloneDataFrom(source, options);
			LiteInitializedVariableStatement element = source as LiteInitializedVariableStatement;
			if (element == null)
				return;
			if (element._Initializer != null)
				SetInitializer(element._Initializer.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Checks the initializer first and otherwise falls back to the base slots, so any of the
		/// four children can be replaced.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Initializer == oldElement)
			{
				SetInitializer(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInitializedVariableStatement result = new LiteInitializedVariableStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVariable; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Exposes the initializer as the declaration's value, for example 5 in "int x = 5".
		/// </summary>
		public override IExpression Expression { get { return _Initializer; } }
	}
	/// <summary>
	/// A local constant and its value.
	/// </summary>
	[Serializable]
	internal class LiteConstDeclarationStatement : LiteInitializedVariableStatement
	{

		protected LiteConstDeclarationStatement()
		{
		}
		/// <summary>
		/// The value is stored as the initializer, so Expression returns it.
		/// </summary>
		public LiteConstDeclarationStatement(string variableName, LiteTypeReferenceExpression type, LiteExpression value) : base(variableName, type, value)
		{
		}
		/// <summary>
		/// Has no fields of its own, so cloning relies entirely on the initialized-variable base.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConstDeclarationStatement element = source as LiteConstDeclarationStatement;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstDeclarationStatement result = new LiteConstDeclarationStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Const; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Apart from the element type, this is the only difference from an initialized variable.
		/// </summary>
		public override bool IsConst { get { return true; } }
	}
	/// <summary>
	/// The ": base(...)" or ": this(...)" call of a constructor.
	/// </summary>
	[Serializable]
	internal class LiteConstructorInitializerElement : LiteSolidElement, IConstructorInitializerElement
	{
		/// <summary>
		/// Children are the outer expression and the argument list, visited and enumerated in that
		/// order.
		/// </summary>
		LiteExpression _Outer;
		/// <summary>
		/// Stays null until the first AddArgument call.
		/// </summary>
		LiteExpressionCollection _Arguments;
		InitializerTarget _Target;

		protected LiteConstructorInitializerElement()
		{
		}
		/// <summary>
		/// The argument list starts empty; arguments are added one at a time through AddArgument.
		/// </summary>
		public LiteConstructorInitializerElement(LiteExpression outer, InitializerTarget target)
		{
			SetOuter(outer);
			_Target = target;
		}
		protected void SetOuter(LiteExpression value)
		{
			_Outer = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Null arguments are skipped. The list is created on first use, and each argument is
		/// parented to this node in call order, so base(a, b) adds a, then b.
		/// </summary>
		public void AddArgument(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Arguments == null)
				_Arguments = new LiteExpressionCollection();
			_Arguments.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Outer != null)
				visitor.Visit(_Outer);
			if (_Arguments != null)
				LiteModelUtils.VisitNodeList(_Arguments, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Outer != null)
				yield return _Outer;
			if (_Arguments != null)
				foreach (IElement child in _Arguments)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConstructorInitializerElement element = source as LiteConstructorInitializerElement;
			if (element == null)
				return;
			// The target is copied as a value and the outer expression is cloned. The argument
			// list is deep-cloned as a whole and passed to SetParent.
			_Target = element._Target;
			if (element._Outer != null)
				SetOuter(element._Outer.Clone(options) as LiteExpression);
			if (element._Arguments != null)
			{
				_Arguments = element._Arguments.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Arguments);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Outer == oldElement)
			{
				SetOuter(newElement as LiteExpression);
				return;
			}
			// The argument list is searched only after the outer slot, and the swap within the
			// list goes through LiteElementHelper.
			if (LiteElementHelper.Contains(_Arguments, oldElement))
			{
				LiteElementHelper.Replace(_Arguments, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstructorInitializerElement result = new LiteConstructorInitializerElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// With no arguments, this returns a new empty collection on every call, so items added to
		/// it never reach the node; AddArgument is the way to add arguments.
		/// </summary>
		public IExpressionCollection Arguments { get { return _Arguments != null ? (IExpressionCollection)_Arguments : new LiteExpressionCollection(); } }
		public InitializerTarget Target { get { return _Target; } set { _Target = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ConstructorInitializer; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// A C++ template parameter and its default.
	/// </summary>
	[Serializable]
	internal class LiteTemplateParameterElement : LiteSolidElement, ITypeParameter
	{
		/// <summary>
		/// The default value is the only owned child; the name is a plain value.
		/// </summary>
		LiteExpression _DefaultValue;
		string _ParameterName;

		protected LiteTemplateParameterElement()
		{
		}
		/// <summary>
		/// defaultValue may be null; a null default is then neither visited nor enumerated.
		/// </summary>
		public LiteTemplateParameterElement(string parameterName, LiteExpression defaultValue)
		{
			_ParameterName = parameterName;
			SetDefaultValue(defaultValue);
		}
		protected void SetDefaultValue(LiteExpression value)
		{
			_DefaultValue = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_DefaultValue != null)
				visitor.Visit(_DefaultValue);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_DefaultValue != null)
				yield return _DefaultValue;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTemplateParameterElement element = source as LiteTemplateParameterElement;
			if (element == null)
				return;
			// The name is copied as a value and the default is deep-cloned.
			_ParameterName = element._ParameterName;
			if (element._DefaultValue != null)
				SetDefaultValue(element._DefaultValue.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_DefaultValue == oldElement)
			{
				SetDefaultValue(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTemplateParameterElement result = new LiteTemplateParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IExpression DefaultValue { get { return _DefaultValue; } }
		public string ParameterName { get { return _ParameterName; } set { _ParameterName = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.TemplateParameter; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Shares _ParameterName with ParameterName; here a null name reads as an empty string.
		/// </summary>
		public override string Name { get { return _ParameterName == null ? String.Empty : _ParameterName; } set { _ParameterName = value; } }
		/// <summary>
		/// A template parameter is never activated and has no constraints.
		/// </summary>
		public ITypeReferenceExpression ActivatedType { get { return null; } }
		public ITypeParameterConstraintCollection Constraints { get { return EmptyLiteElements.EmptyITypeParameterConstraintCollection; } }
		public bool IsActivated { get { return false; } }
	}
}
