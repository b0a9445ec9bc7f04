/*
 * Works out the type or declaration an expression stands for, with one Resolve overload per
 * expression kind. ResolveExpression is the shared entry point: each overload calls back into it
 * for subexpressions, and it caches results per expression. Most overloads first try a user
 * operator or a declaration lookup, then fall back to a primitive or library type found by full
 * name from the expression's position. Object initializers and With statements are handled by
 * walking up the parent chain, and anonymous types are built from initializer members. Method
 * calls fall through indexers, delegates, overloads, extension methods and built-in type
 * conversions in turn, while nested caches hold declarations per scope and local variables per
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// A user-defined operator wins. Otherwise the result is the left operand's type, so for `a
		/// || b` with no operator found it is the type of a; only with no left side does it fall
		/// back to Boolean.
		/// </summary>
		public IElement Resolve(ILogicalOperationExpression expression) {
			if (expression == null) return null;

			IElement element = ResolveBinaryOperatorExpression(expression);
			if (element != null) return element;

			IExpression leftSide = expression.LeftSide;
			if (leftSide == null) return Resolve((IElement)expression, PrimitiveType.Boolean);
			return leftSide.Resolve(this);
		}
		/// <summary>
		/// Relational operators yield Boolean unless an overloaded operator declaration is found
		/// first.
		/// </summary>
		public IElement Resolve(IRelationalOperationExpression expression) {
			if (expression == null) return null;
			IElement element = ResolveBinaryOperatorExpression(expression);
			if (element != null) return element;
			return Resolve((IElement)expression, PrimitiveType.Boolean);
		}
		/// <summary>
		/// The inner expression is resolved to its declaration and then to that declaration's type,
		/// so `(x)` gives x's type rather than x itself.
		/// </summary>
		public IElement Resolve(IParenthesizedExpression expression) {
			if (expression == null) return null;
			IExpression expr = expression.Expression;
			if (expr == null) return null;
			IElement element = ResolveExpression(expr);
			return ResolveElementType(element);
		}

		/// <summary>
		/// Builds one anonymous-type property. For `Name = value` the type comes from the value;
		/// for a projection such as `p.Age` the expression itself is resolved and its Name becomes
		/// the property name.
		/// </summary>
		private LiteMemberElement GetAnonymousTypeMember(IExpression expression) {
			if (expression == null) return null;
			string name = expression.Name;

			IElement type = null;
			IMemberInitializerExpression init = expression as IMemberInitializerExpression;
			if (init != null) {
				IExpression value = init.Value;
				if (value != null) type = ResolveExpression(value);
			} else
				type = ResolveExpression(expression);

			// If type is null or the helper returns some other kind of reference, typeRef becomes
			// null and the property is still created, just without a type.
			LiteTypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(type) as LiteTypeReferenceExpression;
			return new LitePropertyElement(name, typeRef);
		}
		/// <summary>
		/// An anonymous type built inside a query is parented to the query expression so lookups
		/// from it see the query's scope; otherwise it hangs off the initializer.
		/// </summary>
		private IElement GetParentForObjectInitializer(IObjectInitializerExpression init) {
			if (init == null) return null;
			IElement parent = init.GetParent(LanguageElementType.QueryExpression);
			if (parent != null) return parent;
			return init;
		}

		/// <summary>
		/// Each call makes a new anonymous type element; null initializer entries are skipped, and
		/// members keep initializer order.
		/// </summary>
		private IElement ResolveAnonymousType(IObjectInitializerExpression init) {
			if (init == null) return null;
			LiteAnonymousTypeElement anonType = new LiteAnonymousTypeElement();

			IElement parent = GetParentForObjectInitializer(init);
			anonType.SetParent(parent);

			IExpressionCollection initializers = init.Initializers;
			int count = initializers.Count;
			for (int i = 0; i < count; i++) {
				IExpression expression = initializers[i];
				if (expression == null) continue;

				LiteMemberElement member = GetAnonymousTypeMember(expression);
				if (member != null) anonType.AddMember(member);
			}

			return anonType;
		}
		/// <summary>
		/// Treats a call like `Name(x)` as a conversion when the language supports root members and
		/// Name is a built-in type name; the result is the full type the language maps that name
		/// to. Any other call shape returns null.
		/// </summary>
		private IElement ResolveMethodCallTypeCast(IMethodCallExpression expression) {
			if (expression == null) return null;

			IReferenceExpression simpleMethodReference = expression.Source as IReferenceExpression;
			if (simpleMethodReference == null) return null;

			ILanguageService languageService = ParserServices.LanguageService;
			if (languageService.SupportsRootMembers() == false)
				return null;

			string signature = simpleMethodReference.Name;
			if (languageService.IsBuiltInType(signature)) {
				string typeName = languageService.GetFullTypeName(signature);
				return ResolveType(expression, typeName);
			}

			return null;
		}
		/// <summary>
		/// Without an object type the creation is anonymous, and its type is built from the
		/// initializer.
		/// </summary>
		public IElement Resolve(IObjectCreationExpression expression) {
			if (expression == null) return null;

			IExpression objectType = expression.ObjectType;
			if (objectType == null) {
				IObjectInitializerExpression init = expression.ObjectInitializer;
				if (init != null) return ResolveAnonymousType(init);
				return null;
			}

			IElement element = ResolveExpression(objectType);
			if (element == null) return null;

			// In languages without implicit pointers the created type is wrapped in a type
			// reference built with the flag set, instead of being returned as the bare element.
			ILanguageService languageService = ParserServices.LanguageService;
			if (languageService.SupportsImplicitPointers() == false)
				return LiteModelUtils.CreateTypeReferenceExpression(element, true);
			else
				return element;
		}
		/// <summary>
		/// A cast's result is its target type; the operand is never resolved.
		/// </summary>
		public IElement Resolve(ITypeCastExpression expression) {
			if (expression == null) return null;
			IExpression typeRef = expression.TypeReference;
			if (typeRef == null) return null;
			return ResolveExpression(typeRef);
		}
		/// <summary>
		/// The result of a conditional cast is the type on its right side.
		/// </summary>
		public IElement Resolve(IConditionalTypeCast expression) {
			if (expression == null) return null;
			IExpression rightSide = expression.RightSide;
			if (rightSide == null) return null;
			return ResolveExpression(rightSide);
		}
		public IElement Resolve(ITypeCheckExpression expression) {
			if (expression == null) return null;
			return Resolve((IElement)expression, PrimitiveType.Boolean);
		}
		/// <summary>
		/// Tries in order: anonymous type, unqualified name, global-qualified name, element-typed
		/// or nullable form, lookup inside the resolved qualifier, then the full signature. The
		/// first hit is activated with the expression's generic arguments.
		/// </summary>
		public IElement Resolve(ITypeReferenceExpression expression) {
			if (expression == null) return null;

			// NOTE: type reference can be anonymous: new {X.X, Y.Y}
			IAnonymousTypeReferenceExpression at = expression as IAnonymousTypeReferenceExpression;
			if (at != null) return at.AnonymousType;

			// The resolve point can itself be an anonymous type reference even when the expression
			// is not.
			IElement resolvePoint = GetResolvePoint(expression);
			at = resolvePoint as IAnonymousTypeReferenceExpression;
			if (at != null) return at.AnonymousType;

			IExpression baseType = expression.BaseType;
			if (baseType == null) {
				// Unqualified: look up the name from the resolve point, fall back to the first
				// declaration the expression refers to, and reject anything that is not a type or
				// namespace.
				IElement result = ResolveType(resolvePoint, LiteModelUtils.GetSignaturePart(expression));
				if (result == null)
					result = this.FindFirstElementDeclaration(expression);
				// NOTE: generic elements need to be activated before using 
				if (ElementFilters.IsTypeOrNamespace(result) == false) return null;
				return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
			}

			IReferenceExpression gr = baseType as IReferenceExpression;
			if (SourceModelUtils.IsGlobalReferenceExpression(gr)) {
				IElement globalReferenceElement = FindElementByFullName(resolvePoint, LiteModelUtils.GetSignaturePart(expression));
				if (globalReferenceElement == null || ElementFilters.IsTypeOrNamespace(globalReferenceElement) == false)
					return null;
				return GenericElementActivator.ActivateGenericElementIfNeeded(this, globalReferenceElement, expression);
			}
			// References with an element type and nullable references are returned as the
			// expression itself; ResolveNullable handles the nullable case separately.
			if (expression.HasElementType || expression.IsNullable) return expression;

			// For `A.B`, A is resolved first and B is searched among its declarations; only the
			// first match is used.
			IElement declarationContext = ResolveExpression(baseType);
			if (declarationContext != null) {
				string expressionSignaturePart = LiteModelUtils.GetSignaturePart(expression);
				IElementCollection declarations = FindDeclarationsInContext(declarationContext, expression, expressionSignaturePart);
				if (declarations != null && declarations.Count > 0)
					return GenericElementActivator.ActivateGenericElementIfNeeded(this, declarations[0], expression);

				// If the qualifier is a namespace but B was not found in it, a lookup by the
				// joined full name is tried.
				if (declarationContext is INamespaceElement) {
					INamespaceElement n = (INamespaceElement)declarationContext;
					IElement element = FindElementByFullName(expression, GetFullName(n.FullName, expressionSignaturePart));
					if (element != null)
						return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
				}
			}

			// Last resort: the whole dotted signature is looked up as a full name, but only when
			// HasCleanReferences allows it.
			if (QualifiedExpressionHelper.HasCleanReferences(expression)) {
				IElement element = FindElementByFullName(resolvePoint, expression.FullSignature);
				if (element != null)
					return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
			}

			return null;
		}
		/// <summary>
		/// Used by every overload whose result is a fixed primitive type; start only fixes where
		/// the lookup of the mapped full name begins.
		/// </summary>
		public IElement Resolve(IElement start, PrimitiveType type) {
			if (start == null) return null;
			string typeName = PrimitiveTypeUtils.GetFullTypeName(type);
			return ResolveType(start, typeName);
		}
		/// <summary>
		/// The primitive type is then passed through ResolveLanguagePointerType together with the
		/// expression.
		/// </summary>
		public IElement Resolve(IPrimitiveExpression expression) {
			if (expression == null) return null;
			IElement element = Resolve(expression, expression.PrimitiveType);
			return ResolveLanguagePointerType(expression, element);
		}
		public IElement Resolve(IThisReferenceExpression expression) {
			if (expression == null) return null;
			return FindThisReference(expression);
		}
		public IElement Resolve(IBaseReferenceExpression expression) {
			if (expression == null) return null;
			return FindBaseReference(expression);
		}

		/// <summary>
		/// For `a[i]` the source is resolved first. Element-typed references give their element
		/// type, types with an indexer give the indexer's type, and otherwise the source's
		/// declaration itself is returned.
		/// </summary>
		public IElement Resolve(IIndexerExpression expression) {
			if (expression == null) return null;

			IExpression source = expression.Source;
			if (source == null) return null;

			IElement declaration = ResolveExpression(source);
			if (declaration == null) return null;

			// A type reference result is resolved once more; if it has an element type, its
			// BaseType is the answer and no indexer is searched.
			if (declaration is ITypeReferenceExpression) {
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)declaration;
				declaration = ResolveExpression(typeRef);
				if (typeRef.HasElementType) {
					IExpression baseExpression = typeRef.BaseType;
					if (baseExpression == null)
						return declaration;
					else
						return ResolveExpression(baseExpression);
				}
			}

			// For an array the indexer is searched on its BaseType.
			if (declaration is IArrayTypeElement) {
				IArrayTypeElement array = (IArrayTypeElement)declaration;
				declaration = array.BaseType;
			}

			// FindIndexer receives null when declaration is not a type element.
			IElement indexerElement = this.FindIndexer(declaration as ITypeElement, expression.Arguments);
			if (indexerElement != null) return ResolveElementType(indexerElement);

			return declaration;
		}

		public IElement Resolve(ITypeOfIsExpression expression) {
			if (expression == null) return null;
			return Resolve(expression, PrimitiveType.Boolean);
		}
		public IElement Resolve(ISizeOfExpression expression) {
			if (expression == null) return null;
			// sizeof always resolves to the Integer primitive type.
			return Resolve(expression, PrimitiveType.Integer);
		}
		public IElement Resolve(IUnaryOperatorExpression expression) {
			if (expression == null) return null;

			IExpression baseExpr = expression.Expression;
			if (baseExpr == null) return null;

			// The operand's type is resolved first, and an overloaded operator found for that type
			// replaces it.
			IElement resolved = ResolveExpression(baseExpr);
			IElement type = ResolveElementType(resolved);

			IElement element = ResolveUnaryOperatorExpression(expression, type);
			if (element != null)
				type = element;

			// For a pointer operand the result is the pointed-to type, except for ++ and --, which
			// keep the pointer type.
			ITypeReferenceExpression baseType = type as ITypeReferenceExpression;
			if (baseType != null && IsComplexPointer(baseType) &&
				!(expression is IUnaryIncrementExpression) && !(expression is IUnaryDecrementExpression))
				type = ResolveType(baseType.BaseType); // * indirection operator

			return ChooseAppropriateType(expression, type);
		}
		public IElement Resolve(IBinaryOperatorExpression expression) {
			if (expression == null) return null;
			IElement element = ResolveBinaryOperatorExpression(expression);
			return ResolveLanguagePointerType(expression, element);
		}
		public IElement Resolve(ITypeOfExpression expression) {
			if (expression == null) return null;
			// this is 'typeof' expression
			return ResolveFirst(expression, STR_SystemType);
		}
		public IElement Resolve(IMethodReferenceExpression expression) {
			if (expression == null) return null;
			// NOTE: should be:
			// int a = Array.Copy;
			if (expression.Source == null)
				return ResolveFirst(expression, LiteModelUtils.GetSignaturePart(expression));
			// With a source, the first declaration found is resolved to its type.
			IElement delegateElement = FindFirstDeclaration(expression);
			return ResolveElementType(delegateElement);
		}
		/// <summary>
		/// When the callee is a name, its declarations are gathered first. A result that is neither
		/// a method nor an implicit variable means the parentheses index something, tried as an
		/// indexed property, an indexer of the declaring type, an array element, then an indexer of
		/// the element's own type.
		/// </summary>
		public IElement Resolve(IMethodCallExpression expression) {
			if (expression == null) return null;
			IExpression source = expression.Source;
			if (source == null) return null;

			IElement owner = null;
			IExpressionCollection arguments = expression.Arguments;

			IElementCollection methods = null;
			if (source is IMethodReferenceExpression || source is IElementReferenceExpression) {
				// owner is set only by this lookup, and only a non-null owner lets extension
				// methods be tried later.
				methods = FindDeclarationForExpression(source, out owner);
				if (methods != null && methods.Count > 0) {
					IElement element = methods[0];

					if (element != null && !(element is IMethodElement) && !IsImplicitVariable(element)) {
						IPropertyElement property = element as IPropertyElement;
						if (property != null && property.IsIndexed)
							return ResolveElementType(property);

						IElement indexer = null;
						IElement declType = GetParentType(element);
						indexer = this.FindIndexer(declType, expression.Arguments);
						if (indexer != null)
							return ResolveElementType(indexer);

						IElement elementType = ResolveElementType(element);
						ITypeReferenceExpression typeRef = elementType as ITypeReferenceExpression;
						if (typeRef != null && typeRef.IsArrayType)
							return ResolveType(typeRef.BaseType);
						ITypeElement t = elementType as ITypeElement;
						if (t != null) {
							indexer = this.FindIndexer(t, expression.Arguments);
							if (indexer != null)
								return ResolveElementType(indexer);
						}
					}
				}
			} else {
				// Any other callee is resolved as an expression: element-typed references give
				// their element type, delegates their return type, and types with an indexer the
				// indexer's type.
				IElement declaration = ResolveExpression(source);
				if (declaration == null) return null;

				if (declaration is ITypeReferenceExpression) {
					ITypeReferenceExpression typeRef = (ITypeReferenceExpression)declaration;
					if (typeRef.HasElementType == true && typeRef.BaseType != null) {
						IExpression baseExpression = typeRef.BaseType;
						return ResolveExpression(baseExpression);
					}
					declaration = ResolveExpression(typeRef);
				}

				IDelegateElement delegateElement = declaration as IDelegateElement;
				if (delegateElement != null) {
					IElement delegateResult = ResolveType(delegateElement.Type);
					if (delegateResult != null) return delegateResult;
				}
				IElement indexerElement = this.FindIndexer(declaration as ITypeElement, arguments);
				if (indexerElement != null) return ResolveElementType(indexerElement);
			}

			IElement result = null;
			// Candidates are narrowed by the arguments, and the first survivor is the chosen
			// method.
			methods = FindMethodOrDelegateDeclarations(methods, arguments);
			if (methods == null || methods.Count == 0) {
				if (owner != null)
					methods = FindExtensionMethodDeclarations(source as IMethodReferenceExpression, expression.Arguments);
			}
			if (methods != null && methods.Count > 0)
				result = methods[0];

			// A delegate result is typed through ResolveElementTypeInternal; when nothing matched,
			// the call may still be a built-in type conversion.
			if (result is IDelegateElement)
				return ResolveElementTypeInternal(result);
			else if (result == null) {
				IElement typeCast = ResolveMethodCallTypeCast(expression);
				if (typeCast != null)
					return typeCast;
			}
			return ResolveElementType(result);
		}
		public IElement Resolve(IIsNotExpression expression) {
			if (expression == null) return null;
			return Resolve(expression, PrimitiveType.Boolean);
		}
		/// <summary>
		/// Walks up parents to the nearest statement, returning null if none encloses element.
		/// </summary>
		private IElement GetParentStatement(IElement element) {
			if (element == null) return null;
			IElement parent = element.Parent;
			while (parent != null && !(parent is IStatement))
				parent = parent.Parent;
			return parent;
		}
		/// <summary>
		/// These kinds mark the edge of the current code block, where the search for an enclosing
		/// object initializer stops.
		/// </summary>
		private static bool IsCodeBlockElement(IElement element) {
			if (element == null) return false;
			return
				element is IStatement ||
				element is IBaseVariable ||
				element is IAnonymousMethodExpression ||
				element is IMemberElement;
		}
		/// <summary>
		/// Returns the nearest enclosing object initializer, or null once a statement, variable,
		/// anonymous method or member is reached first, so an initializer outside the current block
		/// is never picked.
		/// </summary>
		private static IObjectInitializerExpression GetParentObjectInitializerExpression(IExpression expression) {
			if (expression == null) return null;
			IElement child = expression, parent = child.Parent;
			while (parent != null) {
				if (IsCodeBlockElement(parent)) return null;
				if (parent is IObjectInitializerExpression)
					return (IObjectInitializerExpression)parent;
				child = parent;
				parent = child.Parent;
			}
			return null;
		}
		/// <summary>
		/// Inside `new T { ... }` a member access resolves to T; otherwise it resolves against the
		/// enclosing With statement's expression, and it is null outside both.
		/// </summary>
		public IElement Resolve(IMemberAccessExpression expression) {
			if (expression == null) return null;

			IObjectInitializerExpression objectInitExpr = GetParentObjectInitializerExpression(expression);
			if (objectInitExpr != null) {
				IObjectCreationExpression objectCreationExpr = objectInitExpr.Parent as IObjectCreationExpression;
				if (objectCreationExpr != null && objectCreationExpr.ObjectType != null) {
					ITypeReferenceExpression objectTypeRef = objectCreationExpr.ObjectType;
					return ResolveExpression(objectTypeRef);
				}
			}

			IElement withElement = expression.ParentWith;
			if (withElement == null)
				return null;
			if (!(withElement is IWithStatement)) return null;

			IWithStatement withStmt = (IWithStatement)withElement;
			IExpression withExpr = withStmt.Expression;
			if (withExpr == null)
				return null;

			// When this member access sits inside the With expression itself, the enclosing With
			// is the one that qualifies it, so the search restarts from the parent of that inner
			// With.
			if (expression.IsParentedBy(withExpr))	// NOTE: inner with us
				withStmt = withStmt.GetParent(LanguageElementType.With) as IWithStatement;

			if (withStmt == null) return null;
			withExpr = withStmt.Expression;
			if (withExpr == null) return null;

			return ResolveExpression(withExpr);
		}
		public IElement Resolve(IQueryExpression expression) {
			if (expression == null) return null;
			IExpression translation = expression.Translation;
			if (translation == null) return null;
			if (translation is IQueryExpressionBase) return null; // Error: recursive resolving of queries
			return ResolveExpression(translation);
		}

		/// <summary>
		/// Gives the type of the first declaration matched by the initialized member, or null when
		/// none is found.
		/// </summary>
		public IElement Resolve(IMemberInitializerExpression expression) {
			if (expression == null) return null;
			IElementCollection declarations = FindDeclarationForExpression(expression);
			if (declarations == null || declarations.Count == 0) return null;
			IElement element = declarations[0];
			return ResolveElementType(element);
		}

		public IElement Resolve(IXmlNode expression) {
			if (expression == null) return null;
			return ResolveSystemXElement(expression);
		}
		/// <summary>
		/// An XML literal whose first child is a processing instruction is an XDocument; any other
		/// is an XElement.
		/// </summary>
		public IElement Resolve(IXmlExpression expression) {
			if (expression == null) return null;

			IElementCollection children = expression.Children;
			if (children != null && children.Count > 0) {
				XmlProcessingInstruction instructions = children[0] as XmlProcessingInstruction;
				if (instructions != null)
					return ResolveSystemXDocument(expression);
			}

			return ResolveSystemXElement(expression);
		}
		public IElement Resolve(IXmlElementReferenceExpression expression) {
			if (expression == null) return null;
			return ResolveSystemIEnumerableOfXElement(expression);
		}
		public IElement Resolve(IXmlAttributeReferenceExpression expression) {
			if (expression == null) return null;
			return ResolveSystemString(expression);
		}
		public IElement Resolve(IGetXmlNamespaceOperator expression) {
			if (expression == null) return null;
			return ResolveXNamespace(expression);
		}

		/// <summary>
		/// Each result is cached per expression when a cache exists; without one, the expression is
		/// resolved every time.
		/// </summary>
		public IElement ResolveExpression(IExpression expression) {
			if (expression == null) return null;

			IProfilingTask task = null;
			// The name and signature strings are built only while profiling is on.
			if (ParserServices.ProfilingService.NeedProfileResolving) {
				string name = expression.Name;
				string sig = expression.ToString();
				string resolving = "Resolving: " + name + " " + sig;
				task = ParserServices.ProfilingService.StartTask(resolving);
			}

			try {
				IResolvingCache cache = GetResolvingCache();
				if (cache == null)
					return expression.Resolve(this);

				if (cache.ContainsResolvedElement(expression))
					return cache.GetResolvedElement(expression);

				IElement resolvedElement = null;

				// A null entry is stored before resolving, so a nested request for the same
				// expression can be answered from the cache instead of recursing again. The
				// finally block then stores the real result, or null if Resolve throws.
				cache.AddResolvedElement(expression, resolvedElement);
				try {
					resolvedElement = expression.Resolve(this);
				} finally {
					cache.AddResolvedElement(expression, resolvedElement);
				}
				return resolvedElement;
			} finally {
				if (task != null) ParserServices.ProfilingService.EndTask(task);
			}
		}
		private void LogMessage(IProfilingTask task, string msg) {
			if (task == null) return;
			DevExpress.SolriNex.Diagnostics.General.Log.SendMsg(msg);
		}
		/// <summary>
		/// Only method declarations among those found are kept, and the group is null if none
		/// remain.
		/// </summary>
		public IElement ResolveMethodGroup(IExpression expression) {
			if (expression == null) return null;
			IExpression methodReference = GetMethodGroupReference(expression);
			if (methodReference == null) return null;
			IElementCollection elements = FindDeclarationForExpression(methodReference, false);
			if (elements == null || elements.Count == 0) return null;
			IElementCollection methods = ElementFilters.Method.Apply(elements);
			if (methods == null || methods.Count == 0) return null;
			LiteMethodGroupElement group = new LiteMethodGroupElement();
			group.AddElements(methods);
			return group;
		}

		/// <summary>
		/// For a nullable reference, the nullable generic type is activated with BaseType as its
		/// single argument; references that are not nullable return null.
		/// </summary>
		public IElement ResolveNullable(ITypeReferenceExpression typeRef) {
			if (typeRef == null || typeRef.IsNullable == false) return null;

			ITypeElement nullableType = ResolveSystemNullable(typeRef);
			if (nullableType == null) return null;

			ITypeReferenceExpressionCollectionImpl arguments = new ITypeReferenceExpressionCollectionImpl();
			arguments.Add(typeRef.BaseType);

			return GenericElementActivator.ActivateGenericElementIfNeeded(nullableType, arguments);
		}
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		internal static string FormAttributeName(IAttributeElement element) {
			return FormAttributeName(element, AttributeSyffixAppendOptions.AppendIfAbsent);
		}
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		internal static string FormAttributeName(IAttributeElement element, AttributeSyffixAppendOptions options) {
			if (element == null) return string.Empty;
			string name = element.Name;
			if (name == null || name.Length == 0) return null;

			// Names beginning with '@' are cleaned up and never get the suffix, whatever the
			// options.
			if (name.StartsWith(Char.ToString('@')))	// for C++
				name = SourceModelUtils.CleanUpName(name);
			else {
				switch (options) {
					case AttributeSyffixAppendOptions.DoNotAppend:
						break;
					case AttributeSyffixAppendOptions.AppendIfAbsent:
						if (name.ToLower().EndsWith("attribute")) break;
						name += "Attribute";
						break;
					case AttributeSyffixAppendOptions.Always:
						name += "Attribute";
						break;
				}
			}
			return name;
		}

		public SourceTreeResolverOptions Options { get { return _Options; } }
		public ISourceModelService SourceModelService { get { return _SourceModelService; } }
		public ILanguageService LanguageService { get { return _LanguageService; } }

		/// <summary>
		/// Precondition: element must not be null, since ElementType is read without a check.
		/// </summary>
		private static bool IsPrototypeOrExtern(IElement element) {
			bool isPrototype = element.ElementType == LanguageElementType.MethodPrototype;
			return isPrototype || ElementFilters.IsExternMember(element);
		}
		private static IFieldElement ToField(IMemberElement input) {
			return input as IFieldElement;
		}
		private static IMethodPrototypeElement ToMethodPrototype(IMemberElement input) {
			return input as IMethodPrototypeElement;
		}

		/// <summary>
		/// Two-level cache: each scope maps to a storage keyed by name, and each name maps to the
		/// declarations found for it.
		/// </summary>
		class ResolverDeclarationsCache {
			Hashtable _Cache;

			public ResolverDeclarationsCache() {
				_Cache = new Hashtable();
			}
			/// <summary>
			/// Misses when the scope has no bucket or the name is null or absent; ignoreCase is
			/// passed on to the storage lookup.
			/// </summary>
			bool GetDeclarations(Hashtable cache, IElement scope, string name, bool ignoreCase, out IElementCollection declarations) {
				declarations = null;
				object value;
				value = cache[scope];
				HybridObjectStorage scopeCache = null;
				if (value != null) {
					scopeCache = (HybridObjectStorage)value;
					string expressionName = name;
					if (expressionName != null && scopeCache.Contains(expressionName, ignoreCase)) {
						declarations = (IElementCollection)scopeCache.Get(expressionName, ignoreCase);
						return true;
					}
				}
				return false;
			}
			/// <summary>
			/// The scope's bucket is created on first store, and a null name stores nothing.
			/// </summary>
			void PutDeclarations(Hashtable cache, IElement scope, string name, IElementCollection declarations) {
				object value = cache[scope];
				HybridObjectStorage scopeCache = null;
				if (value != null)
					scopeCache = (HybridObjectStorage)value;
				if (scopeCache == null) {
					scopeCache = new HybridObjectStorage();
					cache.Add(scope, scopeCache);
				}
				string expressionName = name;
				if (expressionName != null)
					scopeCache.Add(expressionName, declarations);
			}

			/// <summary>
			/// The scope is the enclosing type, else the namespace, else the file itself when its
			/// lowercased full name ends with "xaml". Any other element gets no scope, and the
			/// public methods then neither read nor store.
			/// </summary>
			IElement GetScope(IElement start) {
				IElement scope = start.ParentType;
				if (scope == null)
					scope = start.ParentNamespace;
				if (scope == null && start.FirstFile != null) {
					string name = start.FirstFile.FullName.ToLower();
					if (name.EndsWith("xaml"))
						scope = start.FirstFile;
				}
				return scope;
			}

			public bool GetDeclarations(IElement start, string name, bool ignoreCase, out IElementCollection declarations) {
				declarations = null;
				IElement scope = GetScope(start);
				if (scope == null) return false;
				return GetDeclarations(_Cache, scope, name, ignoreCase, out declarations);
			}
			public void PutDeclarations(IElement start, string name, IElementCollection declarations) {
				IElement scope = GetScope(start);
				if (scope == null) return;
				PutDeclarations(_Cache, scope, name, declarations);
			}
			public void Clear() {
				if (_Cache != null)
					_Cache.Clear();
				_Cache = null;
			}
		}

		/// <summary>
		/// Groups local declarations by signature name, keeping input order within each name; the
		/// table is case-sensitive or not as requested.
		/// </summary>
		class LocalDeclarationCache {
			Hashtable _Locals;
			public LocalDeclarationCache(IElementCollection locals, bool isCaseSensetive) {
				_Locals = HashtableUtils.CreateHashtable(isCaseSensetive);
				if (locals == null || locals.Count == 0) return;
				foreach (IElement e in locals) {
					string name = LiteModelUtils.GetSignaturePart(e);
					if (name != null) {
						IElementCollection variables = null;
						if (_Locals.ContainsKey(name))
							variables = _Locals[name] as IElementCollection;
						else {
							variables = new IElementCollection();
							_Locals.Add(name, variables);
						}
						variables.Add(e);
					}
				}
			}
			/// <summary>
			/// Compares name start positions; a missing name range on either side counts as not
			/// after, so such a declaration is never skipped.
			/// </summary>
			bool StartsAfter(IElement declaration, IElement element) {
				if (declaration == null || element == null) return false;
				if (declaration.NameRanges == null || declaration.NameRanges.Count == 0)
					return false;
				if (element.NameRanges == null || element.NameRanges.Count == 0)
					return false;

				TextRange declRange = declaration.NameRanges[0];
				TextRange elementRange = element.NameRanges[0];

				SourcePoint declPoint = (SourcePoint)declRange.Start;
				SourcePoint elemPoint = (SourcePoint)elementRange.Start;

				return declPoint > elemPoint;
			}

			IElementCollection GetLocals(string name) {
				IElementCollection result = new IElementCollection();
				if (_Locals.ContainsKey(name) == false)
					return result;
				return _Locals[name] as IElementCollection;
			}
			/// <summary>
			/// Scans same-named locals from last to first, skipping any declared after start, and
			/// returns the first whose parent encloses start. With `i` declared in two sibling
			/// loops, a use in the first loop skips the second `i`, since it starts later, and
			/// returns the first, whose loop encloses the use.
			/// </summary>
			public IElement FindDeclaration(IElement start, string name) {
				IElementCollection list = GetLocals(name);
				if (list == null || list.Count == 0) return null;
				int count = list.Count;
				for (int i = count - 1; i >= 0; i--) {
					IElement element = list[i];
					if (StartsAfter(element, start)) continue;
					IElement elementParent = SourceModelUtils.GetParent(element);
					if (elementParent != null && start.IsParentedBy(elementParent)) return element;
				}
				return null;
			}
		}

		/// <summary>
		/// Orders by number of optional parameters, fewest first; an element whose
		/// optional-parameter list comes back null sorts before any that has a list.
		/// </summary>
		class OptionalParametersCountComparer : IComparer {
			static public readonly OptionalParametersCountComparer Default = new OptionalParametersCountComparer();

			public int Compare(object x, object y) {
				IElementCollection xu = ParametersHelper.GetOptionalParameters(x as IWithParameters);
				IElementCollection yu = ParametersHelper.GetOptionalParameters(y as IWithParameters);
				if (xu == null && yu == null)
					return 0;
				if (xu == null)
					return -1;
				if (yu == null)
					return 1;

				return Comparer.DefaultInvariant.Compare(xu.Count, yu.Count);
			}
		}
	}
}
