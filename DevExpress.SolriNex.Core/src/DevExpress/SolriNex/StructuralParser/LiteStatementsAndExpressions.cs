/*
 * Lightweight syntax nodes for loops, try, finally and using bodies, jumps, assignments and many
 * expressions, query clauses among them. Every node follows one pattern. Children live in private
 * fields or in collections created on first add, and each Set or Add method stores the child and
 * calls its SetParent with this node. Accept and GetAllChildren walk the fields in one fixed
 * order. CloneDataFrom copies scalar values and clones the children. Clone creates a bare instance
 * and fills it through CloneDataFrom. ReplaceChild finds a child by reference and checks single
 * fields before collections.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// "while (c)" and its body.
	/// </summary>
	[Serializable]
	internal class LiteWhileStatement : LiteStatement, IWhileStatement
	{
		/// <summary>
		/// The loop test. It is null until set, and Accept and GetAllChildren skip it while it is
		/// null.
		/// </summary>
		LiteExpression _Condition;
		/// <summary>
		/// Body nodes. The list is created on the first AddBodyElement, so an empty body allocates
		/// nothing, and CodeChildren substitutes a shared empty collection while this is null.
		/// </summary>
		IElementCollection _Children;

		/// <summary>
		/// Used by Clone, which fills every field afterwards through CloneDataFrom.
		/// </summary>
		protected LiteWhileStatement()
		{
		}
		/// <summary>
		/// The condition may be null. The body is filled afterwards through AddBodyElement or
		/// AddChild.
		/// </summary>
		public LiteWhileStatement(LiteExpression condition)
		{
			SetCondition(condition);
		}
		/// <summary>
		/// Assigning through here keeps the condition's parent link pointing at this loop. A null
		/// value clears the field and leaves the old condition's parent untouched.
		/// </summary>
		protected void SetCondition(LiteExpression value)
		{
			_Condition = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Null items are ignored. Items are appended in call order, which is also the order in
		/// which visitors and GetAllChildren see them.
		/// </summary>
		public void AddBodyElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_Children == null)
				_Children = new IElementCollection();
			_Children.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Visits the condition before the body, the same order GetAllChildren yields.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		/// <summary>
		/// This is a lazy iterator: fields are read only during enumeration, so children added
		/// after the call but before enumeration still appear.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Condition != null)
				yield return _Condition;
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		/// <summary>
		/// The base copy runs first. A source of another node type stops the copy after the base
		/// data. Condition and body are copied through Clone and DeepClone, not assigned. Example:
		/// a source with condition c and two body statements gives a copy with its own clone of c
		/// and a cloned body list.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteWhileStatement element = source as LiteWhileStatement;
			if (element == null)
				return;
			if (element._Condition != null)
				SetCondition(element._Condition.Clone(options) as LiteExpression);
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				// SetParent is called on the cloned collection as a whole, not on each item as
				// AddBodyElement does.
				SetParent(_Children);
			}
		}
		/// <summary>
		/// Children are matched by reference, the condition first. The as cast turns a replacement
		/// that is not a LiteExpression into null, so the condition slot is emptied. An old element
		/// found nowhere leaves the node unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Condition == oldElement)
			{
				SetCondition(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		/// <summary>
		/// Builds an empty loop through the protected constructor and copies the rest from this
		/// one, so a field added to the class must also be handled in CloneDataFrom.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteWhileStatement result = new LiteWhileStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Read-only through the interface. The condition changes only through the constructor,
		/// cloning or ReplaceChild.
		/// </summary>
		public IExpression Condition { get { return _Condition; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.While; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Everything added through the generic entry point goes to the body; the condition cannot
		/// be set this way.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		/// <summary>
		/// Never null. An empty body returns the shared EmptyIElementCollection, which is not this
		/// loop's own list.
		/// </summary>
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
	}
	/// <summary>
	/// "do ... while (c)" and its body.
	/// </summary>
	[Serializable]
	internal class LiteDoStatement : LiteStatement, IDoStatement
	{
		/// <summary>
		/// Same fields and methods as the while node; only ElementType differs, so a change to one
		/// usually belongs in the other.
		/// </summary>
		LiteExpression _Condition;
		IElementCollection _Children;

		protected LiteDoStatement()
		{
		}
		/// <summary>
		/// Same contract as the while constructor: it takes only the condition, and the body is
		/// added later.
		/// </summary>
		public LiteDoStatement(LiteExpression condition)
		{
			SetCondition(condition);
		}
		protected void SetCondition(LiteExpression value)
		{
			_Condition = value;
			if (value != null)
				value.SetParent(this);
		}
		public void AddBodyElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_Children == null)
				_Children = new IElementCollection();
			_Children.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// The condition is visited before the body even though it follows the body in the source
		/// text.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Condition != null)
				yield return _Condition;
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteDoStatement element = source as LiteDoStatement;
			if (element == null)
				return;
			if (element._Condition != null)
				SetCondition(element._Condition.Clone(options) as LiteExpression);
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		/// <summary>
		/// As in the while node, a replacement for the condition that is not an expression leaves
		/// the slot null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Condition == oldElement)
			{
				SetCondition(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDoStatement result = new LiteDoStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IExpression Condition { get { return _Condition; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Do; } }
		public override int ImageIndex { get { return -1; } }
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
	}
	/// <summary>
	/// "for (init; c; incr)" and Basic's "For i = a To b Step s ... Next".
	/// </summary>
	[Serializable]
	internal class LiteForStatement : LiteStatement, IForStatement
	{
		/// <summary>
		/// The test expression. It can also be set publicly through the Condition property.
		/// </summary>
		LiteExpression _Condition;
		/// <summary>
		/// Bound and step of the Basic form. A loop built without them keeps both null, and Accept
		/// and GetAllChildren skip them.
		/// </summary>
		LiteExpression _ToExpression;
		LiteExpression _StepExpression;
		/// <summary>
		/// Expressions after Next, held as general elements rather than expressions, unlike the
		/// incrementors.
		/// </summary>
		LiteElementCollection _NextExpressions;
		/// <summary>
		/// The parts after the second semicolon, kept in the order they are added.
		/// </summary>
		LiteExpressionCollection _Incrementors;
		IElementCollection _Children;

		/// <summary>
		/// Public and parameterless, unlike the other loops' constructors; every part is set
		/// afterwards through the properties and Add methods.
		/// </summary>
		public LiteForStatement()
		{
		}
		protected void SetCondition(LiteExpression value)
		{
			_Condition = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetToExpression(LiteExpression value)
		{
			_ToExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetStepExpression(LiteExpression value)
		{
			_StepExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Accepts any LiteElement, not only expressions. Null is ignored, and the list is created
		/// on first use.
		/// </summary>
		public void AddNextExpression(LiteElement item)
		{
			if (item == null)
				return;
			if (_NextExpressions == null)
				_NextExpressions = new LiteElementCollection();
			_NextExpressions.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Only expressions are accepted. Each one is appended and parented to the loop.
		/// </summary>
		public void AddIncrementor(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Incrementors == null)
				_Incrementors = new LiteExpressionCollection();
			_Incrementors.Add(item);
			item.SetParent(this);
		}
		public void AddBodyElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_Children == null)
				_Children = new IElementCollection();
			_Children.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Visit order is condition, To, Step, Next expressions, incrementors, then body.
		/// GetAllChildren yields in the same order, so the two must change together.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_ToExpression != null)
				visitor.Visit(_ToExpression);
			if (_StepExpression != null)
				visitor.Visit(_StepExpression);
			if (_NextExpressions != null)
				LiteModelUtils.VisitNodeList(_NextExpressions, visitor);
			if (_Incrementors != null)
				LiteModelUtils.VisitNodeList(_Incrementors, visitor);
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		/// <summary>
		/// Groups that were never set contribute nothing. Example: a C-style loop with a condition,
		/// one incrementor and two statements yields four children.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Condition != null)
				yield return _Condition;
			if (_ToExpression != null)
				yield return _ToExpression;
			if (_StepExpression != null)
				yield return _StepExpression;
			if (_NextExpressions != null)
				foreach (IElement child in _NextExpressions)
					yield return child;
			if (_Incrementors != null)
				foreach (IElement child in _Incrementors)
					yield return child;
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		/// <summary>
		/// Copies the three single expressions, then clones each collection that exists. A
		/// collection absent from the source stays null in the copy rather than becoming empty.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteForStatement element = source as LiteForStatement;
			if (element == null)
				return;
			if (element._Condition != null)
				SetCondition(element._Condition.Clone(options) as LiteExpression);
			if (element._ToExpression != null)
				SetToExpression(element._ToExpression.Clone(options) as LiteExpression);
			if (element._StepExpression != null)
				SetStepExpression(element._StepExpression.Clone(options) as LiteExpression);
			if (element._NextExpressions != null)
			{
				_NextExpressions = element._NextExpressions.DeepClone(options) as LiteElementCollection;
				SetParent(_NextExpressions);
			}
			if (element._Incrementors != null)
			{
				_Incrementors = element._Incrementors.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Incrementors);
			}
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		/// <summary>
		/// Single slots are checked before the lists, and the first match wins. A non-expression
		/// replacement for condition, To or Step empties that slot.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Condition == oldElement)
			{
				SetCondition(newElement as LiteExpression);
				return;
			}
			if (_ToExpression == oldElement)
			{
				SetToExpression(newElement as LiteExpression);
				return;
			}
			if (_StepExpression == oldElement)
			{
				SetStepExpression(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_NextExpressions, oldElement))
			{
				LiteElementHelper.Replace(_NextExpressions, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_Incrementors, oldElement))
			{
				LiteElementHelper.Replace(_Incrementors, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		/// <summary>
		/// Uses the public constructor, then copies every part through CloneDataFrom.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteForStatement result = new LiteForStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// With no incrementor added, each call returns a new empty collection, so items added to
		/// that result are not kept on the loop; AddIncrementor is the way to add one.
		/// </summary>
		public IExpressionCollection Incrementors { get { return _Incrementors != null ? (IExpressionCollection)_Incrementors : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.For; } }
		public override int ImageIndex { get { return -1; } }
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
		/// <summary>
		/// Set only as a whole collection through the Initializers property, never item by item.
		/// </summary>
		IElementCollection _Initializers;
		/// <summary>
		/// The declarations and expressions before the first ";"; they become children of the loop.
		/// </summary>
		public IElementCollection Initializers
		{
			get { return _Initializers != null ? _Initializers : EmptyLiteElements.EmptyIElementCollection; }
			// The setter stores the value and then calls SetParent with it, null included.
			set
			{
				_Initializers = value;
				SetParent(value);
			}
		}
		/// <summary>
		/// These setters route through the Set methods, so every assignment also sets the parent
		/// link.
		/// </summary>
		public LiteExpression Condition { get { return _Condition; } set { SetCondition(value); } }
		public LiteExpression ToExpression { get { return _ToExpression; } set { SetToExpression(value); } }
		public LiteExpression StepExpression { get { return _StepExpression; } set { SetStepExpression(value); } }
	}
	/// <summary>
	/// "foreach (T x in e)": the loop variable, the collection and the body.
	/// </summary>
	[Serializable]
	internal class LiteForEachStatement : LiteStatement, IForEachStatement
	{
		/// <summary>
		/// Typed as LiteElement rather than LiteExpression, so ReplaceChild accepts any node for
		/// this slot.
		/// </summary>
		LiteElement _Declaration;
		LiteExpression _Expression;
		/// <summary>
		/// A third single child. It is set only through the constructor, cloning or ReplaceChild,
		/// and exposed read-only.
		/// </summary>
		LiteExpression _NextExpression;
		IElementCollection _Children;

		/// <summary>
		/// Used only by Clone; the public constructor needs the three parts.
		/// </summary>
		protected LiteForEachStatement()
		{
		}
		/// <summary>
		/// Any of the three may be null; the matching Set method then stores null and sets no
		/// parent.
		/// </summary>
		public LiteForEachStatement(LiteElement declaration, LiteExpression expression, LiteExpression nextExpression)
		{
			SetDeclaration(declaration);
			SetExpression(expression);
			SetNextExpression(nextExpression);
		}
		protected void SetDeclaration(LiteElement value)
		{
			_Declaration = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetNextExpression(LiteExpression value)
		{
			_NextExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		public void AddBodyElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_Children == null)
				_Children = new IElementCollection();
			_Children.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Declaration, collection, next expression, then body, the same order GetAllChildren
		/// yields.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Declaration != null)
				visitor.Visit(_Declaration);
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_NextExpression != null)
				visitor.Visit(_NextExpression);
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Declaration != null)
				yield return _Declaration;
			if (_Expression != null)
				yield return _Expression;
			if (_NextExpression != null)
				yield return _NextExpression;
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		/// <summary>
		/// Each single slot is cloned on its own. Example: a source with a declaration and a body
		/// but no next expression gives a copy with those two parts and a null next expression.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteForEachStatement element = source as LiteForEachStatement;
			if (element == null)
				return;
			if (element._Declaration != null)
				SetDeclaration(element._Declaration.Clone(options) as LiteElement);
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
			if (element._NextExpression != null)
				SetNextExpression(element._NextExpression.Clone(options) as LiteExpression);
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		/// <summary>
		/// Any LiteElement can replace the declaration. The two expression slots become null when
		/// the new node is not a LiteExpression.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Declaration == oldElement)
			{
				SetDeclaration(newElement as LiteElement);
				return;
			}
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
			if (_NextExpression == oldElement)
			{
				SetNextExpression(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteForEachStatement result = new LiteForEachStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IElement Declaration { get { return _Declaration; } }
		public IExpression Expression { get { return _Expression; } }
		public IExpression NextExpression { get { return _NextExpression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ForEach; } }
		public override int ImageIndex { get { return -1; } }
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
	}
	/// <summary>
	/// "try" and its body.
	/// </summary>
	[Serializable]
	internal class LiteTryStatement : LiteStatement, ITryStatement
	{
		/// <summary>
		/// Only the try body is held here; nothing in this node refers to catch or finally blocks.
		/// </summary>
		IElementCollection _Children;

		public LiteTryStatement()
		{
		}
		/// <summary>
		/// Null is ignored. Each body item is appended and gets this node as its parent.
		/// </summary>
		public void AddBodyElement(LiteElement item)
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
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTryStatement element = source as LiteTryStatement;
			if (element == null)
				return;
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		/// <summary>
		/// Only the body list can hold the old element. Any other element leaves the node
		/// unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTryStatement result = new LiteTryStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Try; } }
		public override int ImageIndex { get { return -1; } }
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		/// <summary>
		/// Never null; an empty body yields the shared empty collection.
		/// </summary>
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
	}
	/// <summary>
	/// "finally" and its body.
	/// </summary>
	[Serializable]
	internal class LiteFinallyStatement : LiteStatement, IFinallyStatement
	{
		/// <summary>
		/// Body of the finally block, created on the first add.
		/// </summary>
		IElementCollection _Children;

		public LiteFinallyStatement()
		{
		}
		public void AddBodyElement(LiteElement item)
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
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		/// <summary>
		/// Only base data and the body list exist to copy; the body is cloned when present.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFinallyStatement element = source as LiteFinallyStatement;
			if (element == null)
				return;
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFinallyStatement result = new LiteFinallyStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Finally; } }
		public override int ImageIndex { get { return -1; } }
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
	}
	/// <summary>
	/// "using (resources)" and its body.
	/// </summary>
	[Serializable]
	internal class LiteUsingStatement : LiteStatement, IUsingStatement
	{
		/// <summary>
		/// Resources from inside the parentheses, kept apart from the body so visitors and
		/// GetAllChildren reach them first.
		/// </summary>
		IElementCollection _Initializers;
		IElementCollection _Children;

		public LiteUsingStatement()
		{
		}
		/// <summary>
		/// Null is ignored. Resources are kept in the order they are added.
		/// </summary>
		public void AddInitializer(LiteElement item)
		{
			if (item == null)
				return;
			if (_Initializers == null)
				_Initializers = new IElementCollection();
			_Initializers.Add(item);
			item.SetParent(this);
		}
		public void AddBodyElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_Children == null)
				_Children = new IElementCollection();
			_Children.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Initializers first, then body. Both lists are skipped while null.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Initializers != null)
				LiteModelUtils.VisitNodeList(_Initializers, visitor);
			if (_Children != null)
				LiteModelUtils.VisitNodeList(_Children, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Initializers != null)
				foreach (IElement child in _Initializers)
					yield return child;
			if (_Children != null)
				foreach (IElement child in _Children)
					yield return child;
		}
		/// <summary>
		/// Each list is cloned only if the source has it, so a copy of a statement with no
		/// resources keeps a null initializer list.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteUsingStatement element = source as LiteUsingStatement;
			if (element == null)
				return;
			if (element._Initializers != null)
			{
				_Initializers = element._Initializers.DeepClone(options) as IElementCollection;
				SetParent(_Initializers);
			}
			if (element._Children != null)
			{
				_Children = element._Children.DeepClone(options) as IElementCollection;
				SetParent(_Children);
			}
		}
		/// <summary>
		/// The initializer list is searched before the body, so an element in both would be
		/// replaced only among the initializers.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Initializers, oldElement))
			{
				LiteElementHelper.Replace(_Initializers, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_Children, oldElement))
			{
				LiteElementHelper.Replace(_Children, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteUsingStatement result = new LiteUsingStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// When nothing was added, a fresh empty collection comes back on every call, so adding to
		/// it does not change the statement; AddInitializer does.
		/// </summary>
		public IElementCollection Initializers { get { return _Initializers != null ? (IElementCollection)_Initializers : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.UsingStatement; } }
		public override int ImageIndex { get { return -1; } }
		public override void AddChild(LiteElement element)
		{
			AddBodyElement(element);
		}
		/// <summary>
		/// Holds only the body; the resources are reachable through Initializers and
		/// GetAllChildren.
		/// </summary>
		public override IElementCollection CodeChildren { get { return _Children != null ? _Children : EmptyLiteElements.EmptyIElementCollection; } }
	}
	/// <summary>
	/// "break;".
	/// </summary>
	[Serializable]
	internal class LiteBreakStatement : LiteFlowBreakStatement, IBreakStatement
	{

		/// <summary>
		/// A leaf with no fields of its own, so every structural override is trivial.
		/// </summary>
		public LiteBreakStatement()
		{
		}
		/// <summary>
		/// No children, so nothing is visited and GetAllChildren yields an empty sequence.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		/// <summary>
		/// Only base data exists to copy; the cast result is not used after the null check.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteBreakStatement element = source as LiteBreakStatement;
			if (element == null)
				return;
		}
		/// <summary>
		/// There is no child that could match, so every call leaves the node unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteBreakStatement result = new LiteBreakStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Break; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// "continue;".
	/// </summary>
	[Serializable]
	internal class LiteContinueStatement : LiteFlowBreakStatement, IContinueStatement
	{

		/// <summary>
		/// Same leaf shape as the break node; ElementType is the only difference.
		/// </summary>
		public LiteContinueStatement()
		{
		}
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteContinueStatement element = source as LiteContinueStatement;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteContinueStatement result = new LiteContinueStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Continue; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// "yield break;".
	/// </summary>
	[Serializable]
	internal class LiteYieldBreakStatement : LiteYieldStatement, IYieldBreakStatement
	{

		/// <summary>
		/// A leaf on the LiteYieldStatement base, with nothing to visit, clone or replace beyond
		/// the base data.
		/// </summary>
		public LiteYieldBreakStatement()
		{
		}
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteYieldBreakStatement element = source as LiteYieldBreakStatement;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteYieldBreakStatement result = new LiteYieldBreakStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.YieldBreak; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// "yield return e;".
	/// </summary>
	[Serializable]
	internal class LiteYieldReturnStatement : LiteYieldStatement, IYieldReturnStatement
	{
		/// <summary>
		/// The produced value. It may stay null, in which case nothing is visited.
		/// </summary>
		LiteExpression _Expression;

		protected LiteYieldReturnStatement()
		{
		}
		/// <summary>
		/// The expression is parented here; a null argument gives a statement with no value child.
		/// </summary>
		public LiteYieldReturnStatement(LiteExpression expression)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteYieldReturnStatement element = source as LiteYieldReturnStatement;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// A replacement that is not an expression clears the value slot.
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
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteYieldReturnStatement result = new LiteYieldReturnStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.YieldReturn; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// "return;" without a value.
	/// </summary>
	[Serializable]
	internal class LiteEmptyReturnStatement : LiteReturnStatementBase
	{

		/// <summary>
		/// No ElementType override appears here, so the kind comes from LiteReturnStatementBase.
		/// </summary>
		public LiteEmptyReturnStatement()
		{
		}
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteEmptyReturnStatement element = source as LiteEmptyReturnStatement;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEmptyReturnStatement result = new LiteEmptyReturnStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Always null, which separates this node from a return that carries a value.
		/// </summary>
		public override IExpression Expression { get { return null; } }
	}
	/// <summary>
	/// "a = b;" as a statement.
	/// </summary>
	[Serializable]
	internal class LiteAssignmentStatement : LiteStatement, IAssignmentStatement
	{
		LiteExpression _LeftSide;
		LiteExpression _Expression;
		/// <summary>
		/// The operator kind is a plain value, not a child, so cloning copies it directly and
		/// visitors never see it.
		/// </summary>
		AssignmentOperatorType _AssignmentOperator;

		protected LiteAssignmentStatement()
		{
		}
		/// <summary>
		/// The left side is parented first and the right side last; the operator is stored between
		/// them.
		/// </summary>
		public LiteAssignmentStatement(LiteExpression leftSide, AssignmentOperatorType assignmentOperator, LiteExpression expression)
		{
			SetLeftSide(leftSide);
			_AssignmentOperator = assignmentOperator;
			SetExpression(expression);
		}
		protected void SetLeftSide(LiteExpression value)
		{
			_LeftSide = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_LeftSide != null)
				visitor.Visit(_LeftSide);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_LeftSide != null)
				yield return _LeftSide;
			if (_Expression != null)
				yield return _Expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAssignmentStatement element = source as LiteAssignmentStatement;
			if (element == null)
				return;
			// The operator is copied before the sides, and a source with no sides still passes its
			// operator to the copy.
			_AssignmentOperator = element._AssignmentOperator;
			if (element._LeftSide != null)
				SetLeftSide(element._LeftSide.Clone(options) as LiteExpression);
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Left side is checked first. Either side becomes null when the replacement is not an
		/// expression.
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
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAssignmentStatement result = new LiteAssignmentStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IExpression LeftSide { get { return _LeftSide; } }
		public IExpression Expression { get { return _Expression; } }
		/// <summary>
		/// The operator alone has a public setter; the sides are read-only here.
		/// </summary>
		public AssignmentOperatorType AssignmentOperator { get { return _AssignmentOperator; } set { _AssignmentOperator = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Assignment; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// Basic's "AddHandler e, AddressOf h".
	/// </summary>
	[Serializable]
	internal class LiteAddHandlerStatement : LiteHandlerStatement, IAddHandlerStatement
	{

		protected LiteAddHandlerStatement()
		{
		}
		/// <summary>
		/// Both parts are passed to LiteHandlerStatement; this class adds only its element type.
		/// </summary>
		public LiteAddHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) : base(expression, addressOfExpression)
		{
		}
		/// <summary>
		/// Nothing is stored on this class itself, so the base copy does all the work.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAddHandlerStatement element = source as LiteAddHandlerStatement;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAddHandlerStatement result = new LiteAddHandlerStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AddHandler; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// Basic's "Option Strict On" and its kin.
	/// </summary>
	[Serializable]
	internal class LiteOptionStatement : LiteStatement
	{
		/// <summary>
		/// Both settings are enum values, so the node has no children and cloning copies them
		/// directly.
		/// </summary>
		OptionState _State;
		OptionType _Type;

		protected LiteOptionStatement()
		{
		}
		public LiteOptionStatement(OptionState state, OptionType type)
		{
			_State = state;
			_Type = type;
		}
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		/// <summary>
		/// State and type are copied only when the source is the same node type.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteOptionStatement element = source as LiteOptionStatement;
			if (element == null)
				return;
			_State = element._State;
			_Type = element._Type;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOptionStatement result = new LiteOptionStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public OptionState State { get { return _State; } set { _State = value; } }
		public OptionType Type { get { return _Type; } set { _Type = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.OptionStatement; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// The clauses of a Basic case label.
	/// </summary>
	[Serializable]
	internal class LiteCaseClausesList : LiteStatement, ICaseClausesList
	{
		/// <summary>
		/// Clauses created by AddClause or handed over whole by the second constructor.
		/// </summary>
		LiteCaseClauseCollection _Clauses;

		public LiteCaseClausesList()
		{
		}
		/// <summary>
		/// Only LiteCaseClauseStatement items are accepted. Null is ignored.
		/// </summary>
		public void AddClause(LiteCaseClauseStatement item)
		{
			if (item == null)
				return;
			if (_Clauses == null)
				_Clauses = new LiteCaseClauseCollection();
			_Clauses.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Clauses != null)
				LiteModelUtils.VisitNodeList(_Clauses, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Clauses != null)
				foreach (IElement child in _Clauses)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCaseClausesList element = source as LiteCaseClausesList;
			if (element == null)
				return;
			if (element._Clauses != null)
			{
				_Clauses = element._Clauses.DeepClone(options) as LiteCaseClauseCollection;
				SetParent(_Clauses);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Clauses, oldElement))
			{
				LiteElementHelper.Replace(_Clauses, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCaseClausesList result = new LiteCaseClausesList();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClausesList; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Takes the whole clause collection at once. AddClause can append to it later, since it
		/// reuses the same field.
		/// </summary>
		public LiteCaseClausesList(LiteCaseClauseCollection clauses)
		{
			_Clauses = clauses;
			SetParent(clauses);
		}
	}
	[Serializable]
	internal class LiteAddressOfExpression : LiteExpression, IAddressOfExpression
	{
		/// <summary>
		/// The operand. Accept, GetAllChildren, cloning and ReplaceChild all go through this one
		/// field.
		/// </summary>
		LiteExpression _Expression;

		protected LiteAddressOfExpression()
		{
		}
		public LiteAddressOfExpression(LiteExpression expression)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAddressOfExpression element = source as LiteAddressOfExpression;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAddressOfExpression result = new LiteAddressOfExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Dispatches to the resolver overload for this node type. Without a resolver the result is
		/// null rather than an exception.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.AddressOfExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteCheckedExpression : LiteExpression, ICheckedExpression
	{
		LiteExpression _Expression;

		protected LiteCheckedExpression()
		{
		}
		/// <summary>
		/// Wraps a single operand, parented on construction.
		/// </summary>
		public LiteCheckedExpression(LiteExpression expression)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCheckedExpression element = source as LiteCheckedExpression;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCheckedExpression result = new LiteCheckedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// With a resolver present, the call goes to its overload for checked expressions.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.CheckedExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteDeleteExpression : LiteExpression, IDeleteExpression
	{
		LiteExpression _Expression;

		protected LiteDeleteExpression()
		{
		}
		public LiteDeleteExpression(LiteExpression expression)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteDeleteExpression element = source as LiteDeleteExpression;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDeleteExpression result = new LiteDeleteExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The resolver is never called; the result is null with or without one.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.DeleteExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteParenthesizedExpression : LiteExpression, IParenthesizedExpression
	{
		/// <summary>
		/// The inner expression; the parentheses themselves are not stored as a node.
		/// </summary>
		LiteExpression _Expression;

		protected LiteParenthesizedExpression()
		{
		}
		public LiteParenthesizedExpression(LiteExpression expression)
		{
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteParenthesizedExpression element = source as LiteParenthesizedExpression;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteParenthesizedExpression result = new LiteParenthesizedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Resolution is handed to the resolver overload for parenthesized expressions.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ParenthesizedExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteDefaultValueExpression : LiteExpression, IDefaultValueExpression
	{
		/// <summary>
		/// Typed as a type reference, so ReplaceChild empties the slot for any replacement of
		/// another type.
		/// </summary>
		LiteTypeReferenceExpression _TypeReference;

		protected LiteDefaultValueExpression()
		{
		}
		public LiteDefaultValueExpression(LiteTypeReferenceExpression typeReference)
		{
			SetTypeReference(typeReference);
		}
		protected void SetTypeReference(LiteTypeReferenceExpression value)
		{
			_TypeReference = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_TypeReference != null)
				yield return _TypeReference;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteDefaultValueExpression element = source as LiteDefaultValueExpression;
			if (element == null)
				return;
			if (element._TypeReference != null)
				SetTypeReference(element._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		/// <summary>
		/// Only the type reference can be replaced. Any other old element is ignored.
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
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDefaultValueExpression result = new LiteDefaultValueExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.DefaultValueExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteArgumentDirectionExpression : LiteExpression, IArgumentDirectionExpression
	{
		LiteExpression _Expression;
		/// <summary>
		/// The direction is a plain value copied by CloneDataFrom and never visited.
		/// </summary>
		ArgumentDirection _Direction;

		protected LiteArgumentDirectionExpression()
		{
		}
		/// <summary>
		/// The direction is stored before the expression is parented; the order does not affect the
		/// result.
		/// </summary>
		public LiteArgumentDirectionExpression(ArgumentDirection direction, LiteExpression expression)
		{
			_Direction = direction;
			SetExpression(expression);
		}
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// Copies the direction even when the source has no expression.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteArgumentDirectionExpression element = source as LiteArgumentDirectionExpression;
			if (element == null)
				return;
			_Direction = element._Direction;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArgumentDirectionExpression result = new LiteArgumentDirectionExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public IExpression Expression { get { return _Expression; } }
		public ArgumentDirection Direction { get { return _Direction; } set { _Direction = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ArgumentDirectionExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteAttributeVariableInitializer : LiteExpression, IAttributeVariableInitializer
	{
		/// <summary>
		/// Name on the left and value on the right, each a separate single child.
		/// </summary>
		LiteExpression _LeftSide;
		LiteExpression _RightSide;

		protected LiteAttributeVariableInitializer()
		{
		}
		public LiteAttributeVariableInitializer(LiteExpression leftSide, LiteExpression rightSide)
		{
			SetLeftSide(leftSide);
			SetRightSide(rightSide);
		}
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
		protected override void Accept(IElementVisitor visitor)
		{
			if (_LeftSide != null)
				visitor.Visit(_LeftSide);
			if (_RightSide != null)
				visitor.Visit(_RightSide);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_LeftSide != null)
				yield return _LeftSide;
			if (_RightSide != null)
				yield return _RightSide;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAttributeVariableInitializer element = source as LiteAttributeVariableInitializer;
			if (element == null)
				return;
			if (element._LeftSide != null)
				SetLeftSide(element._LeftSide.Clone(options) as LiteExpression);
			if (element._RightSide != null)
				SetRightSide(element._RightSide.Clone(options) as LiteExpression);
		}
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
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAttributeVariableInitializer result = new LiteAttributeVariableInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Passes the right side, not this node, to the resolver's ResolveExpression, so the answer
		/// is whatever that resolves the assigned value to.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.ResolveExpression(RightSide);
		}
		public IExpression LeftSide { get { return _LeftSide; } }
		public IExpression RightSide { get { return _RightSide; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeVariableInitializer; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteAssignmentExpression : LiteExpression, IAssignmentExpression
	{
		LiteExpression _LeftSide;
		LiteExpression _RightSide;
		/// <summary>
		/// Stored apart from both sides and copied by value, like the assignment statement's
		/// operator.
		/// </summary>
		AssignmentOperatorType _AssignmentOperator;

		protected LiteAssignmentExpression()
		{
		}
		public LiteAssignmentExpression(LiteExpression leftSide, AssignmentOperatorType assignmentOperator, LiteExpression rightSide)
		{
			SetLeftSide(leftSide);
			_AssignmentOperator = assignmentOperator;
			SetRightSide(rightSide);
		}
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
		protected override void Accept(IElementVisitor visitor)
		{
			if (_LeftSide != null)
				visitor.Visit(_LeftSide);
			if (_RightSide != null)
				visitor.Visit(_RightSide);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_LeftSide != null)
				yield return _LeftSide;
			if (_RightSide != null)
				yield return _RightSide;
		}
		/// <summary>
		/// The operator is copied first. Each side is cloned only when present in the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAssignmentExpression element = source as LiteAssignmentExpression;
			if (element == null)
				return;
			_AssignmentOperator = element._AssignmentOperator;
			if (element._LeftSide != null)
				SetLeftSide(element._LeftSide.Clone(options) as LiteExpression);
			if (element._RightSide != null)
				SetRightSide(element._RightSide.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Left side is matched before right. A replacement that is not an expression empties the
		/// matched side.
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
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAssignmentExpression result = new LiteAssignmentExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public IExpression LeftSide { get { return _LeftSide; } }
		public IExpression RightSide { get { return _RightSide; } }
		public AssignmentOperatorType AssignmentOperator { get { return _AssignmentOperator; } set { _AssignmentOperator = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.AssignmentExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteBaseReferenceExpression : LiteExpression, IBaseReferenceExpression
	{

		/// <summary>
		/// A leaf with no children. Only its type identifies it.
		/// </summary>
		public LiteBaseReferenceExpression()
		{
		}
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteBaseReferenceExpression element = source as LiteBaseReferenceExpression;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteBaseReferenceExpression result = new LiteBaseReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Handed to the resolver overload for base references.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.BaseReferenceExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteArrayInitializerExpression : LiteExpression, IArrayInitializerExpression
	{
		/// <summary>
		/// Element values in the order they are added.
		/// </summary>
		LiteExpressionCollection _Initializers;

		public LiteArrayInitializerExpression()
		{
		}
		/// <summary>
		/// Only expressions are accepted, and null is ignored.
		/// </summary>
		public void AddInitializer(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Initializers == null)
				_Initializers = new LiteExpressionCollection();
			_Initializers.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Initializers != null)
				LiteModelUtils.VisitNodeList(_Initializers, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Initializers != null)
				foreach (IElement child in _Initializers)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteArrayInitializerExpression element = source as LiteArrayInitializerExpression;
			if (element == null)
				return;
			if (element._Initializers != null)
			{
				_Initializers = element._Initializers.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Initializers);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Initializers, oldElement))
			{
				LiteElementHelper.Replace(_Initializers, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayInitializerExpression result = new LiteArrayInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		/// <summary>
		/// An unset list comes back as a new empty collection on each call, so items added to it
		/// are lost.
		/// </summary>
		public IExpressionCollection Initializers { get { return _Initializers != null ? (IExpressionCollection)_Initializers : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteArrayCreateExpression : LiteExpression, IArrayCreateExpression
	{
		/// <summary>
		/// Element type of the array, a type reference.
		/// </summary>
		LiteTypeReferenceExpression _BaseType;
		LiteArrayInitializerExpression _Initializer;
		/// <summary>
		/// Size expressions, added one at a time after construction.
		/// </summary>
		LiteExpressionCollection _Dimensions;

		protected LiteArrayCreateExpression()
		{
		}
		/// <summary>
		/// Either argument may be null. Dimensions are not constructor arguments, so they are added
		/// afterwards with AddDimension in source order.
		/// </summary>
		public LiteArrayCreateExpression(LiteTypeReferenceExpression baseType, LiteArrayInitializerExpression initializer)
		{
			SetBaseType(baseType);
			SetInitializer(initializer);
		}
		protected void SetBaseType(LiteTypeReferenceExpression value)
		{
			_BaseType = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetInitializer(LiteArrayInitializerExpression value)
		{
			_Initializer = value;
			if (value != null)
				value.SetParent(this);
		}
		public void AddDimension(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Dimensions == null)
				_Dimensions = new LiteExpressionCollection();
			_Dimensions.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Base type, initializer, then dimensions. GetAllChildren keeps the same order.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_BaseType != null)
				visitor.Visit(_BaseType);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
			if (_Dimensions != null)
				LiteModelUtils.VisitNodeList(_Dimensions, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_BaseType != null)
				yield return _BaseType;
			if (_Initializer != null)
				yield return _Initializer;
			if (_Dimensions != null)
				foreach (IElement child in _Dimensions)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteArrayCreateExpression element = source as LiteArrayCreateExpression;
			if (element == null)
				return;
			if (element._BaseType != null)
				SetBaseType(element._BaseType.Clone(options) as LiteTypeReferenceExpression);
			if (element._Initializer != null)
				SetInitializer(element._Initializer.Clone(options) as LiteArrayInitializerExpression);
			if (element._Dimensions != null)
			{
				_Dimensions = element._Dimensions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Dimensions);
			}
		}
		/// <summary>
		/// A replacement for the base type or the initializer must match that slot's exact node
		/// type, or the slot becomes null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_BaseType == oldElement)
			{
				SetBaseType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (_Initializer == oldElement)
			{
				SetInitializer(newElement as LiteArrayInitializerExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Dimensions, oldElement))
			{
				LiteElementHelper.Replace(_Dimensions, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayCreateExpression result = new LiteArrayCreateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public ITypeReferenceExpression BaseType { get { return _BaseType; } }
		public IArrayInitializerExpression Initializer { get { return _Initializer; } }
		/// <summary>
		/// Returns a fresh empty collection while none was added; AddDimension is the only way to
		/// record one.
		/// </summary>
		public IExpressionCollection Dimensions { get { return _Dimensions != null ? (IExpressionCollection)_Dimensions : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayCreateExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteObjectCreationExpression : LiteExpression, IObjectCreationExpression
	{
		/// <summary>
		/// The created type. It is set by the constructor and exposed read-only.
		/// </summary>
		LiteTypeReferenceExpression _ObjectType;
		LiteObjectInitializerExpression _ObjectInitializer;
		/// <summary>
		/// Constructor arguments in call order. The list is created on the first AddArgument.
		/// </summary>
		LiteExpressionCollection _Arguments;

		protected LiteObjectCreationExpression()
		{
		}
		/// <summary>
		/// Takes only the type. Arguments and an object initializer are attached afterwards.
		/// </summary>
		public LiteObjectCreationExpression(LiteTypeReferenceExpression objectType)
		{
			SetObjectType(objectType);
		}
		protected void SetObjectType(LiteTypeReferenceExpression value)
		{
			_ObjectType = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// A private setter shared by SetObjectInitializer, cloning and ReplaceChild, so all three
		/// paths set the parent the same way.
		/// </summary>
		void SetObjectInitializerElement(LiteObjectInitializerExpression value)
		{
			_ObjectInitializer = value;
			if (value != null)
				value.SetParent(this);
		}
		public void AddArgument(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Arguments == null)
				_Arguments = new LiteExpressionCollection();
			_Arguments.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Type, initializer, then arguments, so the initializer is visited before the arguments.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_ObjectType != null)
				visitor.Visit(_ObjectType);
			if (_ObjectInitializer != null)
				visitor.Visit(_ObjectInitializer);
			if (_Arguments != null)
				LiteModelUtils.VisitNodeList(_Arguments, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ObjectType != null)
				yield return _ObjectType;
			if (_ObjectInitializer != null)
				yield return _ObjectInitializer;
			if (_Arguments != null)
				foreach (IElement child in _Arguments)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteObjectCreationExpression element = source as LiteObjectCreationExpression;
			if (element == null)
				return;
			if (element._ObjectType != null)
				SetObjectType(element._ObjectType.Clone(options) as LiteTypeReferenceExpression);
			if (element._ObjectInitializer != null)
				SetObjectInitializerElement(element._ObjectInitializer.Clone(options) as LiteObjectInitializerExpression);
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
			if (_ObjectType == oldElement)
			{
				SetObjectType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (_ObjectInitializer == oldElement)
			{
				SetObjectInitializerElement(newElement as LiteObjectInitializerExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Arguments, oldElement))
			{
				LiteElementHelper.Replace(_Arguments, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteObjectCreationExpression result = new LiteObjectCreationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// With a resolver present, the call goes to its overload for object creation.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public ITypeReferenceExpression ObjectType { get { return _ObjectType; } }
		public IObjectInitializerExpression ObjectInitializer { get { return _ObjectInitializer; } }
		/// <summary>
		/// A new empty collection is returned while no argument was added; it is not attached to
		/// the node.
		/// </summary>
		public IExpressionCollection Arguments { get { return _Arguments != null ? (IExpressionCollection)_Arguments : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCreationExpression; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// The public way to attach an initializer. Passing null clears it.
		/// </summary>
		public void SetObjectInitializer(LiteObjectInitializerExpression initializer)
		{
			SetObjectInitializerElement(initializer);
		}
	}
	[Serializable]
	internal class LiteComplexExpression : LiteExpression, IComplexExpression
	{
		/// <summary>
		/// Sub-expressions in the order they are added.
		/// </summary>
		LiteExpressionCollection _Expressions;

		public LiteComplexExpression()
		{
		}
		public void AddExpression(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Expressions == null)
				_Expressions = new LiteExpressionCollection();
			_Expressions.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expressions != null)
				LiteModelUtils.VisitNodeList(_Expressions, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expressions != null)
				foreach (IElement child in _Expressions)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteComplexExpression element = source as LiteComplexExpression;
			if (element == null)
				return;
			if (element._Expressions != null)
			{
				_Expressions = element._Expressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Expressions);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Expressions, oldElement))
			{
				LiteElementHelper.Replace(_Expressions, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteComplexExpression result = new LiteComplexExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The resolver is never used; the result is always null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		/// <summary>
		/// As with the other optional lists, the empty result is a new collection on each call and
		/// is not stored.
		/// </summary>
		public IExpressionCollection Expressions { get { return _Expressions != null ? (IExpressionCollection)_Expressions : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ComplexExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteCTypeExpression : LiteTypeCastExpression, ICTypeExpression
	{

		protected LiteCTypeExpression()
		{
		}
		/// <summary>
		/// Type reference and target are held by LiteTypeCastExpression; this class only fixes the
		/// element type.
		/// </summary>
		public LiteCTypeExpression(LiteTypeReferenceExpression typeReference, LiteExpression target) : base(typeReference, target)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCTypeExpression element = source as LiteCTypeExpression;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCTypeExpression result = new LiteCTypeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CTypeExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteCastTargetExpression : LiteTypeCastExpression, ICastTargetExpression
	{

		protected LiteCastTargetExpression()
		{
		}
		/// <summary>
		/// Same shape as the CType node, on the same cast base, with a different element type.
		/// </summary>
		public LiteCastTargetExpression(LiteTypeReferenceExpression typeReference, LiteExpression target) : base(typeReference, target)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteCastTargetExpression element = source as LiteCastTargetExpression;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteCastTargetExpression result = new LiteCastTargetExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CastTargetExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteConditionalTypeCast : LiteBinaryOperatorExpression, IConditionalTypeCast
	{
		/// <summary>
		/// Not a constructor argument. It stays false until set through IsIfOperator and is copied
		/// by CloneDataFrom.
		/// </summary>
		bool _IsIfOperator;

		protected LiteConditionalTypeCast()
		{
		}
		/// <summary>
		/// Both operands go to the binary operator base. The flag is set separately.
		/// </summary>
		public LiteConditionalTypeCast(LiteExpression leftSide, LiteExpression rightSide) : base(leftSide, rightSide)
		{
		}
		/// <summary>
		/// The base copies the operands. Only the flag is added here.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConditionalTypeCast element = source as LiteConditionalTypeCast;
			if (element == null)
				return;
			_IsIfOperator = element._IsIfOperator;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConditionalTypeCast result = new LiteConditionalTypeCast();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public bool IsIfOperator { get { return _IsIfOperator; } set { _IsIfOperator = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalTypeCast; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteXmlExpression : LiteExpression, IXmlExpression
	{
		/// <summary>
		/// XML parts, created on the first add and kept in order.
		/// </summary>
		IElementCollection _Nodes;

		public LiteXmlExpression()
		{
		}
		public void AddNode(LiteElement item)
		{
			if (item == null)
				return;
			if (_Nodes == null)
				_Nodes = new IElementCollection();
			_Nodes.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Nodes != null)
				LiteModelUtils.VisitNodeList(_Nodes, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Nodes != null)
				foreach (IElement child in _Nodes)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteXmlExpression element = source as LiteXmlExpression;
			if (element == null)
				return;
			if (element._Nodes != null)
			{
				_Nodes = element._Nodes.DeepClone(options) as IElementCollection;
				SetParent(_Nodes);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Nodes, oldElement))
			{
				LiteElementHelper.Replace(_Nodes, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlExpression result = new LiteXmlExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.VbXmlExpression; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// The generic add routes every child into the node list.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			AddNode(element);
		}
	}
	[Serializable]
	internal class LiteXmlElementReferenceExpression : LiteQualifiedElementReferenceExpression, IXmlElementReferenceExpression
	{
		/// <summary>
		/// The reference kind, a value copied on clone and never visited.
		/// </summary>
		XmlReferenceType _XmlReferenceType;

		protected LiteXmlElementReferenceExpression()
		{
		}
		/// <summary>
		/// Source and name go to the qualified reference base. Only the reference kind is stored
		/// here.
		/// </summary>
		public LiteXmlElementReferenceExpression(LiteExpression source, string name, XmlReferenceType xmlReferenceType) : base(source, name)
		{
			_XmlReferenceType = xmlReferenceType;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteXmlElementReferenceExpression element = source as LiteXmlElementReferenceExpression;
			if (element == null)
				return;
			_XmlReferenceType = element._XmlReferenceType;
		}
		/// <summary>
		/// Null is filtered out here. Every other case is handed to the qualified reference base.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlElementReferenceExpression result = new LiteXmlElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public XmlReferenceType XmlReferenceType { get { return _XmlReferenceType; } set { _XmlReferenceType = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlElementReference; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteXmlAttributeReferenceExpression : LiteQualifiedElementReferenceExpression, IXmlAttributeReferenceExpression
	{

		protected LiteXmlAttributeReferenceExpression()
		{
		}
		/// <summary>
		/// Adds no state to the qualified reference base; ElementType is the only difference.
		/// </summary>
		public LiteXmlAttributeReferenceExpression(LiteExpression source, string name) : base(source, name)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteXmlAttributeReferenceExpression element = source as LiteXmlAttributeReferenceExpression;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlAttributeReferenceExpression result = new LiteXmlAttributeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlAttributeReference; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteQualifiedNestedReference : LiteQualifiedElementReferenceExpression
	{

		protected LiteQualifiedNestedReference()
		{
		}
		/// <summary>
		/// Passes isModified to the base, which holds it. This class only fixes the element type.
		/// </summary>
		public LiteQualifiedNestedReference(LiteExpression source, string name, bool isModified) : base(source, name, isModified)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteQualifiedNestedReference element = source as LiteQualifiedNestedReference;
			if (element == null)
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQualifiedNestedReference result = new LiteQualifiedNestedReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedNestedReference; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteQueryExpression : LiteExpression, IQueryExpression
	{
		/// <summary>
		/// An optional expression set through Translation. It is held apart from the clauses and
		/// visited before them.
		/// </summary>
		LiteExpression _Translation;
		/// <summary>
		/// Query clauses in the order they are added.
		/// </summary>
		IElementCollection _Clauses;

		public LiteQueryExpression()
		{
		}
		/// <summary>
		/// Also reached through the public Translation setter, so every assignment sets the parent.
		/// </summary>
		protected void SetTranslation(LiteExpression value)
		{
			_Translation = value;
			if (value != null)
				value.SetParent(this);
		}
		public void AddClause(LiteElement item)
		{
			if (item == null)
				return;
			if (_Clauses == null)
				_Clauses = new IElementCollection();
			_Clauses.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Translation != null)
				visitor.Visit(_Translation);
			if (_Clauses != null)
				LiteModelUtils.VisitNodeList(_Clauses, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Translation != null)
				yield return _Translation;
			if (_Clauses != null)
				foreach (IElement child in _Clauses)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteQueryExpression element = source as LiteQueryExpression;
			if (element == null)
				return;
			if (element._Translation != null)
				SetTranslation(element._Translation.Clone(options) as LiteExpression);
			if (element._Clauses != null)
			{
				_Clauses = element._Clauses.DeepClone(options) as IElementCollection;
				SetParent(_Clauses);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Translation == oldElement)
			{
				SetTranslation(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Clauses, oldElement))
			{
				LiteElementHelper.Replace(_Clauses, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQueryExpression result = new LiteQueryExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryExpression; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// The public property accepts a LiteExpression, while the interface view returns the same
		/// field as IExpression.
		/// </summary>
		public LiteExpression Translation { get { return _Translation; } set { SetTranslation(value); } }
		IExpression IQueryExpression.Translation { get { return _Translation; } }
		/// <summary>
		/// The generic add treats every child as a clause.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			AddClause(element);
		}
	}
	[Serializable]
	internal class LiteFromExpression : LiteExpression, IFromExpression
	{
		/// <summary>
		/// Source expressions of the from clause, in the order they are added.
		/// </summary>
		LiteExpressionCollection _InExpressions;

		public LiteFromExpression()
		{
		}
		public void AddInExpression(LiteExpression item)
		{
			if (item == null)
				return;
			if (_InExpressions == null)
				_InExpressions = new LiteExpressionCollection();
			_InExpressions.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_InExpressions != null)
				LiteModelUtils.VisitNodeList(_InExpressions, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_InExpressions != null)
				foreach (IElement child in _InExpressions)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFromExpression element = source as LiteFromExpression;
			if (element == null)
				return;
			if (element._InExpressions != null)
			{
				_InExpressions = element._InExpressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_InExpressions);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_InExpressions, oldElement))
			{
				LiteElementHelper.Replace(_InExpressions, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFromExpression result = new LiteFromExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// No resolution is attempted; the result is null with or without a resolver.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpressionCollection InExpressions { get { return _InExpressions != null ? (IExpressionCollection)_InExpressions : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.FromExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteWhereExpression : LiteExpression, IWhereExpression
	{
		/// <summary>
		/// The filter expression. It is null when none was given.
		/// </summary>
		LiteExpression _WhereClause;

		protected LiteWhereExpression()
		{
		}
		public LiteWhereExpression(LiteExpression whereClause)
		{
			SetWhereClause(whereClause);
		}
		protected void SetWhereClause(LiteExpression value)
		{
			_WhereClause = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_WhereClause != null)
				visitor.Visit(_WhereClause);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_WhereClause != null)
				yield return _WhereClause;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteWhereExpression element = source as LiteWhereExpression;
			if (element == null)
				return;
			if (element._WhereClause != null)
				SetWhereClause(element._WhereClause.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_WhereClause == oldElement)
			{
				SetWhereClause(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteWhereExpression result = new LiteWhereExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The resolver is never used, so the result is always null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpression WhereClause { get { return _WhereClause; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.WhereExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteIntoExpression : LiteExpression, IIntoExpression
	{
		/// <summary>
		/// Typed as LiteQueryIdent, so replacing it with any other node type empties the slot.
		/// </summary>
		LiteQueryIdent _IntoTarget;

		protected LiteIntoExpression()
		{
		}
		public LiteIntoExpression(LiteQueryIdent intoTarget)
		{
			SetIntoTarget(intoTarget);
		}
		protected void SetIntoTarget(LiteQueryIdent value)
		{
			_IntoTarget = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_IntoTarget != null)
				visitor.Visit(_IntoTarget);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_IntoTarget != null)
				yield return _IntoTarget;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteIntoExpression element = source as LiteIntoExpression;
			if (element == null)
				return;
			if (element._IntoTarget != null)
				SetIntoTarget(element._IntoTarget.Clone(options) as LiteQueryIdent);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_IntoTarget == oldElement)
			{
				SetIntoTarget(newElement as LiteQueryIdent);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIntoExpression result = new LiteIntoExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		/// <summary>
		/// Exposed as a plain IElement, not as a query identifier.
		/// </summary>
		public IElement IntoTarget { get { return _IntoTarget; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.IntoExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteLetExpression : LiteExpression, ILetExpression
	{
		/// <summary>
		/// Declarations in the order they are added.
		/// </summary>
		IElementCollection _Declarations;

		public LiteLetExpression()
		{
		}
		public void AddDeclaration(LiteElement item)
		{
			if (item == null)
				return;
			if (_Declarations == null)
				_Declarations = new IElementCollection();
			_Declarations.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Declarations != null)
				LiteModelUtils.VisitNodeList(_Declarations, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Declarations != null)
				foreach (IElement child in _Declarations)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteLetExpression element = source as LiteLetExpression;
			if (element == null)
				return;
			if (element._Declarations != null)
			{
				_Declarations = element._Declarations.DeepClone(options) as IElementCollection;
				SetParent(_Declarations);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Declarations, oldElement))
			{
				LiteElementHelper.Replace(_Declarations, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLetExpression result = new LiteLetExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		/// <summary>
		/// While unset, each call returns a new empty collection that is not stored on the node.
		/// </summary>
		public IElementCollection Declarations { get { return _Declarations != null ? (IElementCollection)_Declarations : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.LetExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteSelectExpression : LiteExpression, ISelectExpression
	{
		/// <summary>
		/// Selected items, created on the first add.
		/// </summary>
		IElementCollection _ReturnedElements;

		public LiteSelectExpression()
		{
		}
		public void AddReturnedElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_ReturnedElements == null)
				_ReturnedElements = new IElementCollection();
			_ReturnedElements.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_ReturnedElements != null)
				LiteModelUtils.VisitNodeList(_ReturnedElements, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ReturnedElements != null)
				foreach (IElement child in _ReturnedElements)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteSelectExpression element = source as LiteSelectExpression;
			if (element == null)
				return;
			if (element._ReturnedElements != null)
			{
				_ReturnedElements = element._ReturnedElements.DeepClone(options) as IElementCollection;
				SetParent(_ReturnedElements);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_ReturnedElements, oldElement))
			{
				LiteElementHelper.Replace(_ReturnedElements, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteSelectExpression result = new LiteSelectExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IElementCollection ReturnedElements { get { return _ReturnedElements != null ? (IElementCollection)_ReturnedElements : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.SelectExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteOrderingExpression : LiteExpression, IOrderingExpression
	{
		/// <summary>
		/// The key expression to sort by.
		/// </summary>
		LiteExpression _Ordering;
		/// <summary>
		/// The sort direction, a value copied on clone and never visited.
		/// </summary>
		OrderingDirection _Order;

		protected LiteOrderingExpression()
		{
		}
		/// <summary>
		/// The direction is stored first, then the key is parented.
		/// </summary>
		public LiteOrderingExpression(OrderingDirection order, LiteExpression ordering)
		{
			_Order = order;
			SetOrdering(ordering);
		}
		protected void SetOrdering(LiteExpression value)
		{
			_Ordering = value;
			if (value != null)
				value.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Ordering != null)
				visitor.Visit(_Ordering);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Ordering != null)
				yield return _Ordering;
		}
		/// <summary>
		/// The direction is copied before the key and is kept even when the source has no key.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteOrderingExpression element = source as LiteOrderingExpression;
			if (element == null)
				return;
			_Order = element._Order;
			if (element._Ordering != null)
				SetOrdering(element._Ordering.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Ordering == oldElement)
			{
				SetOrdering(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOrderingExpression result = new LiteOrderingExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpression Ordering { get { return _Ordering; } }
		public OrderingDirection Order { get { return _Order; } set { _Order = value; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.OrderingExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteOrderByExpression : LiteExpression, IOrderByExpression
	{
		/// <summary>
		/// Ordering items in the order they are added, each usually an ordering expression but
		/// typed as any expression.
		/// </summary>
		LiteExpressionCollection _Orderings;

		public LiteOrderByExpression()
		{
		}
		public void AddOrdering(LiteExpression item)
		{
			if (item == null)
				return;
			if (_Orderings == null)
				_Orderings = new LiteExpressionCollection();
			_Orderings.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Orderings != null)
				LiteModelUtils.VisitNodeList(_Orderings, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Orderings != null)
				foreach (IElement child in _Orderings)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteOrderByExpression element = source as LiteOrderByExpression;
			if (element == null)
				return;
			if (element._Orderings != null)
			{
				_Orderings = element._Orderings.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Orderings);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_Orderings, oldElement))
			{
				LiteElementHelper.Replace(_Orderings, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOrderByExpression result = new LiteOrderByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpressionCollection Orderings { get { return _Orderings != null ? (IExpressionCollection)_Orderings : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.OrderByExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteGroupByExpression : LiteExpression, IGroupByExpression
	{
		/// <summary>
		/// Items after Group, the first of three independent lists.
		/// </summary>
		IElementCollection _GroupList;
		/// <summary>
		/// Keys after By.
		/// </summary>
		IElementCollection _ByList;
		/// <summary>
		/// Items after Into.
		/// </summary>
		IElementCollection _IntoElements;

		public LiteGroupByExpression()
		{
		}
		public void AddGroupElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_GroupList == null)
				_GroupList = new IElementCollection();
			_GroupList.Add(item);
			item.SetParent(this);
		}
		public void AddByElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_ByList == null)
				_ByList = new IElementCollection();
			_ByList.Add(item);
			item.SetParent(this);
		}
		public void AddIntoElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_IntoElements == null)
				_IntoElements = new IElementCollection();
			_IntoElements.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Group items, then keys, then into items; GetAllChildren follows the same order.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_GroupList != null)
				LiteModelUtils.VisitNodeList(_GroupList, visitor);
			if (_ByList != null)
				LiteModelUtils.VisitNodeList(_ByList, visitor);
			if (_IntoElements != null)
				LiteModelUtils.VisitNodeList(_IntoElements, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_GroupList != null)
				foreach (IElement child in _GroupList)
					yield return child;
			if (_ByList != null)
				foreach (IElement child in _ByList)
					yield return child;
			if (_IntoElements != null)
				foreach (IElement child in _IntoElements)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteGroupByExpression element = source as LiteGroupByExpression;
			if (element == null)
				return;
			if (element._GroupList != null)
			{
				_GroupList = element._GroupList.DeepClone(options) as IElementCollection;
				SetParent(_GroupList);
			}
			if (element._ByList != null)
			{
				_ByList = element._ByList.DeepClone(options) as IElementCollection;
				SetParent(_ByList);
			}
			if (element._IntoElements != null)
			{
				_IntoElements = element._IntoElements.DeepClone(options) as IElementCollection;
				SetParent(_IntoElements);
			}
		}
		/// <summary>
		/// The lists are searched in visit order, and the first one holding the old element gets
		/// the replacement.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_GroupList, oldElement))
			{
				LiteElementHelper.Replace(_GroupList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_ByList, oldElement))
			{
				LiteElementHelper.Replace(_ByList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_IntoElements, oldElement))
			{
				LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteGroupByExpression result = new LiteGroupByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		/// <summary>
		/// Each of the three getters returns a new empty collection while its list is unset, so
		/// adding to the result has no effect.
		/// </summary>
		public IElementCollection GroupList { get { return _GroupList != null ? (IElementCollection)_GroupList : new IElementCollection(); } }
		public IElementCollection ByList { get { return _ByList != null ? (IElementCollection)_ByList : new IElementCollection(); } }
		public IElementCollection IntoElements { get { return _IntoElements != null ? (IElementCollection)_IntoElements : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.GroupByExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteAggregateExpression : LiteExpression, IAggregateExpression
	{
		/// <summary>
		/// Source expressions, typed as expressions.
		/// </summary>
		LiteExpressionCollection _InExpressions;
		/// <summary>
		/// Query operators, held as general elements.
		/// </summary>
		IElementCollection _QueryOperators;
		/// <summary>
		/// Into items, the last of the three lists in visit order.
		/// </summary>
		IElementCollection _IntoElements;

		public LiteAggregateExpression()
		{
		}
		public void AddInExpression(LiteExpression item)
		{
			if (item == null)
				return;
			if (_InExpressions == null)
				_InExpressions = new LiteExpressionCollection();
			_InExpressions.Add(item);
			item.SetParent(this);
		}
		public void AddQueryOperator(LiteElement item)
		{
			if (item == null)
				return;
			if (_QueryOperators == null)
				_QueryOperators = new IElementCollection();
			_QueryOperators.Add(item);
			item.SetParent(this);
		}
		public void AddIntoElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_IntoElements == null)
				_IntoElements = new IElementCollection();
			_IntoElements.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_InExpressions != null)
				LiteModelUtils.VisitNodeList(_InExpressions, visitor);
			if (_QueryOperators != null)
				LiteModelUtils.VisitNodeList(_QueryOperators, visitor);
			if (_IntoElements != null)
				LiteModelUtils.VisitNodeList(_IntoElements, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_InExpressions != null)
				foreach (IElement child in _InExpressions)
					yield return child;
			if (_QueryOperators != null)
				foreach (IElement child in _QueryOperators)
					yield return child;
			if (_IntoElements != null)
				foreach (IElement child in _IntoElements)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAggregateExpression element = source as LiteAggregateExpression;
			if (element == null)
				return;
			if (element._InExpressions != null)
			{
				_InExpressions = element._InExpressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_InExpressions);
			}
			if (element._QueryOperators != null)
			{
				_QueryOperators = element._QueryOperators.DeepClone(options) as IElementCollection;
				SetParent(_QueryOperators);
			}
			if (element._IntoElements != null)
			{
				_IntoElements = element._IntoElements.DeepClone(options) as IElementCollection;
				SetParent(_IntoElements);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_InExpressions, oldElement))
			{
				LiteElementHelper.Replace(_InExpressions, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_QueryOperators, oldElement))
			{
				LiteElementHelper.Replace(_QueryOperators, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_IntoElements, oldElement))
			{
				LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAggregateExpression result = new LiteAggregateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpressionCollection InExpressions { get { return _InExpressions != null ? (IExpressionCollection)_InExpressions : new LiteExpressionCollection(); } }
		public IElementCollection QueryOperators { get { return _QueryOperators != null ? (IElementCollection)_QueryOperators : new IElementCollection(); } }
		public IElementCollection IntoElements { get { return _IntoElements != null ? (IElementCollection)_IntoElements : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.AggregateExpression; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// A null array does nothing and null entries are skipped by AddQueryOperator. Example: [a,
		/// null, b] adds a and b, in that order.
		/// </summary>
		public void AddQueryOperators(LiteExpression[] operators)
		{
			if (operators != null)
				foreach (LiteExpression element in operators)
					AddQueryOperator(element);
		}
		/// <summary>
		/// Items that are not LiteElement become null through the as cast and are then dropped by
		/// AddIntoElement's null check.
		/// </summary>
		public void AddIntoElements(IElementCollection elements)
		{
			if (elements != null)
				foreach (IElement element in elements)
					AddIntoElement(element as LiteElement);
		}
	}
	[Serializable]
	internal class LiteJoinIntoExpression : LiteJoinExpression, IJoinIntoExpression
	{
		/// <summary>
		/// Into items added on top of what the join base holds.
		/// </summary>
		IElementCollection _IntoElements;

		public LiteJoinIntoExpression()
		{
		}
		public void AddIntoElement(LiteElement item)
		{
			if (item == null)
				return;
			if (_IntoElements == null)
				_IntoElements = new IElementCollection();
			_IntoElements.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// The join base visits its own children first, so into items come last.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_IntoElements != null)
				LiteModelUtils.VisitNodeList(_IntoElements, visitor);
		}
		/// <summary>
		/// Calls base.GetAllChildren from a plain method outside the iterator below, which
		/// enumerates it before the into items.
		/// </summary>
		IEnumerable<IElement> GetBaseChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// Base children first, then into items, the same order Accept uses.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseChildren())
				yield return child;
			if (_IntoElements != null)
				foreach (IElement child in _IntoElements)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteJoinIntoExpression element = source as LiteJoinIntoExpression;
			if (element == null)
				return;
			if (element._IntoElements != null)
			{
				_IntoElements = element._IntoElements.DeepClone(options) as IElementCollection;
				SetParent(_IntoElements);
			}
		}
		/// <summary>
		/// The into list is checked first, and every other child falls through to the join base.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (LiteElementHelper.Contains(_IntoElements, oldElement))
			{
				LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteJoinIntoExpression result = new LiteJoinIntoExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IElementCollection IntoElements { get { return _IntoElements != null ? (IElementCollection)_IntoElements : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.JoinIntoExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	[Serializable]
	internal class LiteReDimExpression : LiteExpression, IReDimExpression
	{
		/// <summary>
		/// The target expression.
		/// </summary>
		LiteExpression _Expression;
		/// <summary>
		/// Further parts, created on first add and kept in order.
		/// </summary>
		IElementCollection _Modifiers;

		public LiteReDimExpression()
		{
		}
		/// <summary>
		/// Public here, unlike the protected setters on the other nodes, so callers can set the
		/// target after construction.
		/// </summary>
		public void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		public void AddModifier(LiteElement item)
		{
			if (item == null)
				return;
			if (_Modifiers == null)
				_Modifiers = new IElementCollection();
			_Modifiers.Add(item);
			item.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_Modifiers != null)
				foreach (IElement child in _Modifiers)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteReDimExpression element = source as LiteReDimExpression;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
			if (element._Modifiers != null)
			{
				_Modifiers = element._Modifiers.DeepClone(options) as IElementCollection;
				SetParent(_Modifiers);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Modifiers, oldElement))
			{
				LiteElementHelper.Replace(_Modifiers, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteReDimExpression result = new LiteReDimExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The resolver is never called, so the result is null in every case.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IExpression Expression { get { return _Expression; } }
		public IElementCollection Modifiers { get { return _Modifiers != null ? (IElementCollection)_Modifiers : new IElementCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.ReDimExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
}
