/*
 * Turns a parsed tree of language elements into a parallel tree of lightweight lite elements. The
 * tree covers namespaces, types, members, statements, expressions, type references and some XML
 * and HTML nodes. ConvertElement and ConvertExpression are the main dispatchers: they choose a
 * per-kind Convert or ConvertToStatement overload by runtime type or by ElementType. Each overload
 * builds its lite object, usually records the source location and fake flag, and recurses back
 * through the dispatchers for nested parts. Bodies of methods, accessors and block statements go
 * through a two-pass collect-and-attach step that can wrap declarations in a synthetic statement,
 * and dotted namespace names are split into nested namespace elements. The converter keeps no
 * instance state beyond a separator constant, and every Convert and ConvertToStatement overload
 * returns null for null input.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Hides the class from editor code completion, while the class and its Convert overloads stay
	/// public and callable.
	/// </summary>
	[ System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class LiteConverter {
		/// <summary>
		/// The single character RequestNamespace splits namespace names on. Access operators in the
		/// name are rewritten to this character first, so other separators never reach the split.
		/// </summary>
		private const char CHAR_Separator = '.';

		/// <summary>
		/// Nothing is initialised here. Every conversion works only on its arguments and on the
		/// lite objects it creates, so one instance can be reused for many trees.
		/// </summary>
		public LiteConverter() {
		}

		/// <summary>
		/// Detail nodes come first and ordinary nodes after. Callers therefore see headers, such as
		/// parameters or conditions, before bodies. Either list may be absent.
		/// </summary>
		private NodeList GetChildren (LanguageElement element) {
			// A fresh list is built on every call, so a caller that filters or removes entries
			// from the result never touches the element's own DetailNodes or Nodes collections.
			NodeList result = new NodeList();
			if (element.DetailNodes != null)
				result.AddRange(element.DetailNodes);
			if (element.Nodes != null)
				result.AddRange(element.Nodes);
			return result;
		}
		/// <summary>
		/// Each child is tried as a namespace reference, then a type, then a nested namespace, then
		/// a global member, and the first success wins. Convert(child as NamespaceReference)
		/// receives null for non-references and so returns null.
		/// </summary>
		private void ConvertChildren(LiteNamespaceElement lite, Namespace le) {
			int childrenCount;
			
			NodeList children = GetChildren(le);

			childrenCount = children.Count;

			LanguageElement child;
			for (int i = 0; i < childrenCount; i++) {
				// Entries that are not LanguageElements are skipped before any conversion is
				// tried.
				child = children[i] as LanguageElement;
				if (child == null) continue;
				LiteNamespaceReference globalNsMember = Convert(child as NamespaceReference) as LiteNamespaceReference;
				if (globalNsMember != null) {
					// Using directives found directly in a namespace are stored as globals of that
					// namespace, next to the global members added at the end of this chain.
					lite.AddGlobal(globalNsMember);
					continue;
				}
				// ConvertType returns null for anything that is not a type kind, which is the
				// signal to move on to the next category.
				LiteTypeElement typeMember = ConvertType(child);
				if (typeMember != null) {
					lite.AddType(typeMember);
					continue;
				}
				// Nested namespaces go through RequestNamespace, so a dotted inner name also
				// becomes a chain of segments.
				LiteNamespaceElement nsMember = RequestNamespace(child as Namespace) as LiteNamespaceElement;
				if (nsMember != null) {
					lite.AddNamespace(nsMember);
					continue;
				}
				// ConvertMember tries ConvertType again and then the member kinds, so anything
				// that is neither, such as a statement directly under a namespace, is dropped here
				// without a trace.
				LiteMemberElement globalMember = ConvertMember(child);
				if (globalMember != null)
					lite.AddGlobal(globalMember);
			}
		}


		/// <summary>
		/// Every child goes through ConvertMember alone. Children that are neither type nor member
		/// kinds, such as nested namespaces or stray statements under a type, are silently dropped
		/// rather than attached.
		/// </summary>
		private void ConvertChildren(LiteTypeElement lite, TypeDeclaration le) {
			int membersCount;

			NodeList members = GetChildren(le);

			membersCount = members.Count;

			for (int i = 0; i < membersCount; i++) {
				// A node that is not a LanguageElement reaches ConvertMember as null and comes
				// back as null, so it is skipped like any other failed conversion.
				LiteMemberElement member = ConvertMember(members[i] as LanguageElement);
				if (member == null) continue;
				lite.AddMember(member);
			}
		}
		private void ConvertTypeArguments(LiteReferenceExpression lite, TypeReferenceExpressionCollection args) {
			// A null or empty collection leaves the reference without type arguments, and nothing
			// is added.
			if (args == null || args.Count == 0)
				return;
			for (int i = 0; i < args.Count; i++) {
				// Only results that are type references are kept. A failed argument is skipped, so
				// the arguments after it move forward one position, and the count can end up lower
				// than the source's.
				LiteTypeReferenceExpression arg = ConvertExpression(args[i]) as LiteTypeReferenceExpression;
				if (arg != null) lite.AddTypeArgument(arg);
			}
		}
		/// <summary>
		/// TypeArity is copied even when there are no type arguments, so an open generic keeps its
		/// arity.
		/// </summary>
		private void ConvertTypeArguments(LiteTypeReferenceExpression lite, TypeReferenceExpression le) {
			TypeReferenceExpressionCollection args = le.TypeArguments;
			// The arity is copied before the early return. For example, an open generic reference
			// written with two type slots and no arguments still records arity 2.
			lite.TypeArity = le.TypeArity;
			if (args == null || args.Count == 0) return;
			for (int i = 0; i < args.Count; i++) {
				LiteTypeReferenceExpression arg = ConvertExpression(args[i]) as LiteTypeReferenceExpression;
				if (arg == null) continue;
				// Arguments are added only for the two generic kinds. For any other kind of lite,
				// the converted arguments are discarded.
				if (lite is LiteSimpleGenericTypeReferenceExpression)
					((LiteSimpleGenericTypeReferenceExpression)lite).AddTypeArgument(arg);
				else if (lite is LiteQualifiedGenericTypeReferenceExpression)
					((LiteQualifiedGenericTypeReferenceExpression)lite).AddTypeArgument(arg);
			}
		}

		private void ConvertSecondaryAncestorTypes(LiteTypeElement lite, TypeDeclaration le) {
			TypeReferenceExpressionCollection secondaryTypes = le.SecondaryAncestorTypes;
			// A type without secondary ancestors gets none, and its primary ancestor, if any, is
			// already set by the caller.
			if (secondaryTypes == null || secondaryTypes.Count == 0) return;
			for (int i = 0, count = secondaryTypes.Count; i < count; i++) {
				// Each ancestor that converts to a type reference is added in source order. Other
				// results are skipped, so the lite list can be shorter than the source list.
				LiteTypeReferenceExpression reference = ConvertExpression(secondaryTypes[i]) as LiteTypeReferenceExpression;
				if (reference != null)
					lite.AddSecondaryAncestor(reference);
			}
		}
		private void ConvertAncestorTypes(LiteTypeElement lite, TypeDeclaration le) {
			// Convert(TypeReferenceExpression) returns null for a missing primary ancestor, so a
			// type with none simply gets no primary ancestor. The secondary ancestors are
			// processed in either case.
			LiteTypeReferenceExpression ancestorType = Convert(le.PrimaryAncestorType) as LiteTypeReferenceExpression;
			if (ancestorType != null)
				lite.SetPrimaryAncestor(ancestorType);
			ConvertSecondaryAncestorTypes(lite, le);
		}


		private TypeParameterCollection GetTypeParameters(AccessSpecifiedElement le) {
			// Returns null rather than an empty collection when there is no generic modifier.
			// ConvertTypeParameters treats null and empty alike.
			if (le == null || le.GenericModifier == null)
				return null;
			return le.GenericModifier.TypeParameters;
		}
		private void AddTypeParameter(LiteElement lite, LiteTypeParameterElement param) {
			// Both arguments must be present. A null parameter, from a failed conversion, is
			// ignored here, so callers need not check it.
			if (lite == null || param == null) return;
			// Only methods and types can hold type parameters, and methods are tested first. For
			// any other lite kind, such as a property produced from a template modifier, the
			// parameter is dropped without error.
			if (lite is LiteMethodElement) {
				((LiteMethodElement)lite).AddTypeParameter(param);
			} else if (lite is LiteTypeElement) {
				((LiteTypeElement)lite).AddTypeParameter(param);
			}
		}
		private void AddChildrenExpressions(LiteElement lite, LiteExpression[] expressions) {
			// Expressions are added as plain children in array order. Arrays from
			// ConvertExpressions contain no null entries, because that method filters them out.
			if (lite == null || expressions == null) return;
			for (int i = 0, count = expressions.Length; i < count; i++) {
				lite.AddChild(expressions[i]);
			}
		}
		private void ConvertTypeParameters(LiteElement lite, AccessSpecifiedElement le) {
			// Resolves the generic modifier's parameters and delegates to the collection overload.
			// A missing modifier therefore adds nothing.
			TypeParameterCollection typeParameters = GetTypeParameters(le);
			ConvertTypeParameters(lite, typeParameters);
		}
			
		private void ConvertTypeParameters(LiteElement lite, TypeParameterCollection typeParameters) {
			if (typeParameters == null || typeParameters.Count == 0)
				return;
			for (int i = 0, count = typeParameters.Count; i < count; i++) {
				// The result passes through an as-cast. AddTypeParameter ignores a null, so a
				// parameter that fails to convert disappears and does not leave a gap.
				LiteTypeParameterElement lTypeParameter = Convert(typeParameters[i]) as LiteTypeParameterElement;
				AddTypeParameter(lite, lTypeParameter);
			}
		}
		private LiteTypeParameterElement ConvertTypeOrTemplateParameter(LanguageElement param) {
			if (param == null) return null;
			// The parameter kinds are told apart by runtime type because a template modifier's
			// parameter list mixes both kinds. Any other kind gives null.
			if (param is TypeParameter)
				return Convert(param as TypeParameter) as LiteTypeParameterElement;
			if (param is TemplateParameter)
				return Convert(param as TemplateParameter) as LiteTypeParameterElement;
			return null;
		}
		private void ConvertTypeOrTemplateParameters(LiteElement lite, LanguageElementCollection parameters) {
			if (parameters == null || parameters.Count == 0)
				return;
			for (int i = 0, count = parameters.Count; i < count; i++) {
				// Each entry is converted by its own kind. Nulls are skipped here as well, so only
				// successfully converted parameters reach AddTypeParameter.
				LiteTypeParameterElement lParam = ConvertTypeOrTemplateParameter(parameters[i]);
				if (lParam != null)
					AddTypeParameter(lite, lParam);
			}
		}
		/// <summary>
		/// Handles clauses are recorded only on methods. On other members the implements
		/// expressions become plain children because there is no dedicated slot for them.
		/// </summary>
		private void ConvertImplementsAndHandles(LiteElement lite, Member le) {
			LiteMethodElement method = lite as LiteMethodElement;
			// Handles clauses are converted only when the lite is a method. For properties and
			// events they are ignored entirely, not turned into children.
			if (le.HandlesExpressions != null && method != null) {
				LiteExpression[] handles = ConvertExpressions(le.HandlesExpressions);
				if (handles != null) {
					for (int i = 0; i < handles.Length; i++) {
						method.AddHandlesExpression(handles[i]);
					}
				}
			}
			// Implements clauses are converted for every member kind. Only their destination
			// differs between methods and other members.
			if (le.ImplementsExpressions != null) {
				LiteExpression[] implements = ConvertExpressions(le.ImplementsExpressions);
				if (method != null) {
					// The whole array goes to the method in one call, in source order, with failed
					// expressions already removed by ConvertExpressions.
					method.AddImplementsExpressions(implements);
				} else {
					AddChildrenExpressions(lite, implements);
				}
			}
		}

		private void ConvertTypeParameterConstraints(LiteTypeParameterElement lite, TypeParameter le) {
			TypeParameterConstraintCollection constraints = le.Constraints;
			// A type parameter with no constraints keeps an empty constraint list, and nothing is
			// added.
			if (constraints == null || constraints.Count == 0) return;
			for (int i = 0, count = constraints.Count; i < count; i++) {
				// Kinds that Convert(TypeParameterConstraint) does not recognise come back as null
				// and are skipped, so they leave no entry.
				LiteTypeParameterConstraintElement lConstraint = Convert(constraints[i]) as LiteTypeParameterConstraintElement;
				if (lConstraint != null)
					lite.AddConstraint(lConstraint);
			}
		}
		/// <summary>
		/// Null conversions are dropped, so the result may be shorter than the input and positions
		/// may not line up. An empty input gives an empty array, and only a null input gives null.
		/// </summary>
		private LiteExpression[] ConvertExpressions(ExpressionCollection arrayBounds) {
			if (arrayBounds == null) return null;
			ArrayList convertedExpressions = new ArrayList();
			for (int i = 0; i < arrayBounds.Count; i++) {
				LiteExpression bound = ConvertExpression(arrayBounds[i]);
				if (bound != null)
					convertedExpressions.Add(bound);
			}
			// ToArray with the element type gives a real LiteExpression[] rather than object[], so
			// the cast succeeds. An empty list gives a zero-length array.
			return (LiteExpression[])convertedExpressions.ToArray(typeof(LiteExpression));
		}
		/// <summary>
		/// Entries that fail to convert are added as null, so the parameter positions stay aligned
		/// with the source.
		/// </summary>
		private LiteParameterElementCollection ConvertParameters(LanguageElementCollection parameters) {
			if (parameters == null) return null;
			LiteParameterElementCollection lpc = new LiteParameterElementCollection();
			for (int i = 0, count = parameters.Count; i < count; i++) {
				// The as-cast yields null for any entry that is not a Param, and Convert(Param)
				// returns null for it. Such entries therefore occupy a null slot too, rather than
				// being removed.
				lpc.Add(Convert(parameters[i] as Param));
			}
			return lpc;
		}
		
 		private void ConvertMemberFlags(LiteMemberElement lite, AccessSpecifiedElement le) {
			// Either side missing makes this a no-op, so no partial copy ever happens.
			if (lite == null || le == null) return;
			// Every modifier is copied one to one from the source element, with no checks between
			// the flags at this point.
			lite.Visibility	= le.Visibility;
			lite.IsAbstract = le.IsAbstract;
			lite.IsNew		= le.IsNew;
			lite.IsOverride	= le.IsOverride;
			lite.IsSealed	= le.IsSealed;
			lite.IsExtern	= le.IsExtern;
			lite.IsExplicitInterfaceMember = le.IsExplicitInterfaceMember;
			lite.IsPartial	= le.IsPartial;
			lite.IsStatic	= le.IsStatic;
			lite.IsVirtual	= le.IsVirtual;
			lite.IsConstVolatile = le.IsConstVolatile;
			lite.IsVolatile = le.IsVolatile;
			lite.IsConst	= le.IsConst;
			lite.IsDefaultVisibility = le.IsDefaultVisibility;

			// The block flag is copied with the modifiers, so every member kind that calls this
			// overload also records the source's HasDelimitedBlock.
			lite.HasDelimitedBlock = le.HasDelimitedBlock;
		}
		/// <summary>
		/// Accessors carry only visibility and the block flag. The other modifiers belong to the
		/// owning property or event.
		/// </summary>
		private void ConvertMemberFlags(LiteMemberElement lite, Accessor le) {
			if (lite == null || le == null) return;
			lite.Visibility	= le.Visibility;
			lite.HasDelimitedBlock = le.HasDelimitedBlock;
		}
		/// <summary>
		/// Convert(Method) calls this after ConvertMemberFlags. It copies only the method-specific
		/// data, such as the Lib and Alias values and the operator and cast flags.
		/// </summary>
		private void ConvertMethodFlags(LiteMethodElement lite, Method le) {
			if (lite == null || le == null) return;

			lite.IsMemberFunctionConst = le.IsMemberFunctionConst;
			lite.Lib = le.Lib;
			lite.Alias = le.Alias;
			lite.IsClassOperator = le.IsClassOperator;
			lite.IsImplicitCast = le.IsImplicitCast;
			lite.IsExplicitCast = le.IsExplicitCast;
		}
		/// <summary>
		/// A missing qualifier leaves the lite element's NameQualifier untouched instead of
		/// overwriting it with null.
		/// </summary>
		private void ConvertMemberQualifier(LiteMemberElement element, AccessSpecifiedElement member) {
			if (element == null || member == null)
				return;
			if (member.NameQualifier == null)
				return;
			// The qualifier is converted through ConvertExpression, so any expression kind it
			// dispatches can serve as the qualifier.
			LiteExpression convertedQualifier = ConvertExpression(member.NameQualifier);
			element.NameQualifier = convertedQualifier;
		}
		/// <summary>
		/// The name qualifier is skipped when it is the same object as Qualifier, because the
		/// qualifier is already converted and stored as the outer expression. Copying it would
		/// duplicate it.
		/// </summary>
		private void ConvertNameQualifier(LiteReferenceExpression element, ReferenceExpressionBase reference) {
			if (element == null || reference == null)
				return;
			if (reference.NameQualifier == null)
				return;
			if (reference.NameQualifier == reference.Qualifier)
				return;
			LiteExpression convertedQualifier = ConvertExpression(reference.NameQualifier);
			element.NameQualifier = convertedQualifier;
		}
		/// <summary>
		/// Unlike the reference overload, this one makes no comparison with a Qualifier. A
		/// qualifier that is present is always converted and stored.
		/// </summary>
		private void ConvertNameQualifier(LiteVariableDeclarationStatement element, AccessSpecifiedElement member) {
			if (element == null || member == null)
				return;
			if (member.NameQualifier == null)
				return;
			LiteExpression convertedQualifier = ConvertExpression(member.NameQualifier);
			element.NameQualifier = convertedQualifier;
		}

		/// <summary>
		/// Adds a location with empty ranges. It falls back to the raw FileNode when no proxy
		/// exists, and adds nothing when neither exists.
		/// </summary>
		private void ConvertEmptyLocation(LiteElement lite, LanguageElement le) {
			if (lite == null || le == null) return;
			// A missing proxy means no location at all, even when the element has a raw FileNode.
			// The proxy lookup is the only source accepted here.
			SourceFile sf = SourceModelUtils.GetSourceFileProxy(le.FileNode);
			if (sf == null) sf = le.FileNode;
			if (sf == null) return;
			lite.AddLocation(sf, (TextRange)SourceRange.Empty, (TextRange)SourceRange.Empty);
		}
		private void ConvertHasBlock(LiteStatement lite, DelimiterCapableBlock le) {
			if (lite == null || le == null)
				return;
			lite.HasDelimitedBlock = le.HasDelimitedBlock;
		}
		private void ConvertLocation(LiteElement lite, LanguageElement le) {
			// The element's own NameRange serves as the name range. RequestNamespace calls the
			// three-argument form so that each namespace segment gets its own range.
			ConvertLocation(lite, le, le.NameRange);
		}
		/// <summary>
		/// The location is recorded only when a source file proxy is available. Otherwise the
		/// element is left without any location.
		/// </summary>
		private void ConvertLocation(LiteElement lite, LanguageElement le, SourceRange nameRange) {
			if (lite == null || le == null) return;
			SourceFile sf = SourceModelUtils.GetSourceFileProxy(le.FileNode);
			if (sf == null) return;
			// le.Range covers the whole element, while nameRange marks only its name. Both are
			// cast from SourceRange to TextRange before being stored.
			lite.AddLocation(sf, (TextRange)le.Range, (TextRange)nameRange);
		}
		/// <summary>
		/// Synthetic statements may have an empty range. The name range is used instead, and the
		/// same range serves as both the full range and the name range.
		/// </summary>
		private void ConvertFakeStatementLocation(LiteElement lite, LanguageElement le) {
			if (lite == null || le == null) return;
			SourceFile sf = SourceModelUtils.GetSourceFileProxy(le.FileNode);
			if (sf == null) return;
			SourceRange at = le.Range;
			// For example, a synthetic statement whose Range is empty but whose NameRange covers a
			// name on some line gets that name range as both its full range and its name range.
			if (at.IsEmpty) at = le.NameRange;
			lite.AddLocation(sf, (TextRange)at, (TextRange)at);
		}
		private void ConvertFakeFlag(LiteElement lite, LanguageElement le) {
			if (lite == null || le == null) return;
			// Copies IsFakeNode as it stands. Most Convert overloads call this directly after
			// ConvertLocation, and ConvertTypeInternals does not call it.
			lite.SetFakeFlag(le.IsFakeNode);
		}
		/// <summary>
		/// Says whether ConvertElement produces a lite element for this node itself. Otherwise only
		/// the node's children are converted under the parent.
		/// </summary>
		private bool ElementCanBeConverted(LanguageElement le) {
			// Namespaces, types, delegates, members, the listed statement kinds and all
			// expressions qualify. Anything else is kept raw by ConvertElements so that its
			// children can still be reached.
			return le != null && (
				le is Namespace ||
				le is TypeDeclaration ||
				le is DelegateDefinition ||
				le is Member ||
				ElementIsStatementToConvert(le) ||
				le is Expression);
		}
		/// <summary>
		/// These kinds are converted as statements. Variable kinds appear here, but ConvertElement
		/// sends non-local ones down the member path first.
		/// </summary>
		private bool ElementIsStatementToConvert(LanguageElement le) {
			return le != null && (
				le is InitializedVariable ||
				le is InitializedVolatile ||
				le is Volatile ||
				le is Const ||
				le is ConstVolatile ||
				le is Variable ||
				le is MethodCall ||
				le is AddHandler ||
				le is RemoveHandler ||
				le is Continue ||
				le is Break ||
				le is UsingStatement ||
				le is Fixed ||
				le is With ||
				le is Lock ||
				le is ForEach ||
				le is For ||
				le is Do ||
				le is While ||
				le is Try ||
				le is Catch ||
				le is Finally ||
				le is CaseClause ||
				le is Case ||
				le is Switch ||
				le is ElseIf ||
				le is If ||
				le is Else ||
				le is NestedMethod ||
				le is YieldReturn ||
				le is YieldBreak ||
				le is Return ||
				le is Throw ||
				le is Assignment ||
				le is NamespaceReference ||
				le is OptionStatement);
		}
		/// <summary>
		/// True when some child has the element's name and its name ranges include the element's
		/// name range. A name match alone is not enough, because overloads and same-named locals
		/// share names.
		/// </summary>
		private bool ElementsContains(IElementCollection children, ITextRangeCollection[] nameRanges, LiteElement lite, LanguageElement element) {
			IElementCollection lite_children = children;
			if (lite_children == null || lite_children.Count == 0) return false;
			for (int i = 0, count = lite_children.Count; i < count; i++) {
				IElement c = lite_children[i];
				ITextRangeCollection ranges = nameRanges[i];
				if (ranges == null || ranges.Count == 0) continue;
				if (c.Name == element.Name && ranges.IndexOf((TextRange)element.NameRange) >= 0)
					return true;
			}
			return false;
		}
		private void ExcludeConvertedElements(LiteElement lite, NodeList elements) {
			// Removes from elements every node already represented among lite's children, matched
			// by name and name range, and every ConstructorInitializer. The list is changed in
			// place.
			if (elements == null || elements.Count == 0) return;
			IElementCollection children = lite.Children;
			if (children == null || children.Count == 0) return;
			int liteChildrenCount = children.Count;
			ITextRangeCollection[] nameRanges = new ITextRangeCollection[liteChildrenCount];
			// Name ranges are read once into an array parallel to children, so ElementsContains
			// can index both with the same i.
			for (int i = 0; i < liteChildrenCount; i++)
				nameRanges[i] = children[i].NameRanges;
			liteChildrenCount = elements.Count;
			LanguageElement element;
			// Walks backwards so that RemoveAt never shifts an index that has not been visited
			// yet.
			for (int i = liteChildrenCount-1; i >= 0; i--) {
				element = elements[i] as LanguageElement;
				// The && binds tighter than ||, so a ConstructorInitializer is removed even when
				// no lite child matches it. The null check guards only the lookup.
				if (element != null && ElementsContains(children, nameRanges, lite, element) || element is ConstructorInitializer)
					elements.RemoveAt(i);
			}
		}

		private void ConvertElementAttributes(LiteMemberElement lite, CodeElement le) {
			if (lite == null || le == null) return;
			NodeList attributes = le.Attributes;
			IElementCollection converted = ConvertElementList(attributes);
			if (converted == null) return;
			for (int i = 0; i < converted.Count; i++) {
				lite.AddAttribute(converted[i] as LiteAttributeElement);
			}
		}
		private void ConvertElementAttributes(LiteParameterElement lite, CodeElement param) {
			if (lite == null || param == null) return;
			NodeList attributes = param.Attributes;
			IElementCollection converted = ConvertElementList(attributes);
			if (converted == null) return;
			for (int i = 0; i < converted.Count; i++) {
				lite.AddAttribute(converted[i] as LiteAttributeElement);
			}
		}

		private void ConvertAllElementNodes(LiteElement lite, LanguageElement le) {
			NodeList elements = GetChildren(le);
			ConvertElementNodes(lite, le, elements);
		}
		private void ConvertElementNodes(LiteElement lite, LanguageElement le, NodeList elements) {
			// A missing owner or missing list makes this a no-op, so a construct with no nodes
			// adds nothing and gets no synthetic wrapper.
			if (lite == null || le == null) return;
			if (elements == null) return;
			
			// Conversion runs in two passes, collect then attach, so the decision to add a fake
			// statement can be made before any child is added.
			IElementCollection collector = new IElementCollection();

			// The flag reflects only the direct elements of this list. Declarations inside nested
			// statements are handled when those statements convert their own bodies.
			bool addStatement = ConvertElements(collector, elements);
			// The owner is passed along so AddConvertedElements can check whether it is a
			// Statement and take the fake statement's location from it.
			AddConvertedElements(lite, le, collector, addStatement);
		}

		private bool IsLocalVariable(LanguageElement element) {
			// True only for BaseVariable nodes flagged IsLocal. Fields and parameters give false,
			// even though they are also BaseVariables.
			return element != null && 
				element is BaseVariable &&
				((BaseVariable)element).IsLocal;
		}
		private bool IsUsingDeclaration(LanguageElement element) {
			// Any NamespaceReference counts, including aliases and XML namespace imports, because
			// only the runtime type is checked.
			return element != null &&
				element is NamespaceReference;
		}
		private bool IsForEachDeclaration(LanguageElement element) {
			return element != null &&
				element is ForEach;
		}
		private bool IsCatchDeclaration(LanguageElement element) {
			return element != null &&
				element is Catch;
		}

		/// <summary>
		/// Converts each element into collector, in order. Elements this converter does not model
		/// are added unconverted, so that AddConvertedElements can still reach their children.
		/// Returns true when any local variable or using declaration was seen.
		/// </summary>
		private bool ConvertElements(IElementCollection collector, NodeList elements) {
			bool result = false;
			if (elements == null || collector == null) return result;
			for (int i = 0, count = elements.Count; i < count; i++) {
				LanguageElement element = elements[i] as LanguageElement;
				// Constructor initializers are skipped here because constructors attach them
				// separately, as the initializer or as children.
				if (element == null || element is ConstructorInitializer) continue;
				// An extern declaration's nodes are flattened into the same collector rather than
				// nested. This recurses, and its result flag is discarded.
				if (element is ExternDeclaration) {
					ExternDeclaration externDecl = (ExternDeclaration)element;
					ConvertElements(collector, externDecl.Nodes);
					continue;
				}
				// The test comes before the declaration check, so the flag is raised only for
				// nodes that the converter models.
				if (ElementCanBeConverted(element)) {
					// The flag is raised before conversion, so it stays set even when the
					// declaration itself converts to null.
					if (IsLocalVariable(element) || IsUsingDeclaration(element)) {
						result = true;
					}
					LiteElement convertedElem = ConvertElement(element) as LiteElement;
					if (convertedElem != null)
						collector.Add(convertedElem);
				} else {
					// The raw node is stored in the same collection as converted lite elements.
					// AddConvertedElements tells them apart by their runtime type.
					collector.Add(element);
				}
			}
			return result;
		}
		/// <summary>
		/// Adds the collected elements to lite. When a statement declares locals or usings, they
		/// and the other children are placed under a synthetic LiteFakeStatement spanning the
		/// statement. Declarations then stay scoped to that statement rather than to lite.
		/// </summary>
		private void AddConvertedElements(LiteElement lite, LanguageElement le, IElementCollection elements, bool addStatement) {
			if (lite == null || elements == null) return;
			LiteElement parent = lite;
			// The wrapper is made only when the owner is a Statement. Otherwise the children go
			// straight under lite, even when addStatement is true.
			if (addStatement && le is Statement) {
				LiteFakeStatement statement = new LiteFakeStatement();
				ConvertFakeStatementLocation(statement, le);
				statement.SetParent(lite);
				lite.AddChild(statement);
				parent = statement;
			}
			int count = elements.Count;
			for (int i = 0; i < count; i++) {
				IElement child = elements[i];
				// Null entries are skipped. ConvertElements never adds null, but the collection is
				// checked again here.
				if (child == null) continue;
				if (child is LiteElement) {
					// Converted elements are attached directly, to the wrapper when one was made
					// and to lite otherwise.
					parent.AddChild((LiteElement)child);
				} else if (child is LanguageElement) {
					// A node the converter does not model contributes its own children through a
					// new collect-and-attach pass under the current parent. The contents of such a
					// node therefore appear as siblings of the surrounding statements, and the
					// node itself leaves no element.
					ConvertAllElementNodes(parent, (LanguageElement)child);
				}
			}
		}

		private void ConvertLocalDeclarationFlags(LiteParameterElement param, BaseVariable var) {
			// Only the implicit and returned-value flags are copied for parameters. Convert(Param)
			// uses this overload, and the iteration expression and array modifiers are never read
			// for parameters.
			param.IsImplicit = var.IsImplicit;
			param.IsReturnedValue = var.IsReturnedValue;
		}
		private void ConvertLocalDeclarationFlags(LiteVariableDeclarationStatement statement, BaseVariable var) {
			statement.IsImplicit = var.IsImplicit;
			statement.IsReturnedValue = var.IsReturnedValue;
			// IterationExpression is cast to Expression, so a value of another kind is ignored and
			// the statement keeps no iteration expression.
			Expression iterExp = var.IterationExpression as Expression;
			if (iterExp != null)
				statement.IterationExpression = ConvertExpression(iterExp);
			// Array name modifiers are taken as part of the local-declaration flags, so every
			// caller of this overload also gets the modifiers.
			ConvertModifiers(statement, var);
		}
		private void ConvertModifiers(LiteVariableDeclarationStatement statement, BaseVariable var) {
			// Each modifier converts through ConvertElement like any other node, and failed ones
			// are dropped by ConvertElementList.
			IElementCollection modifiers = ConvertElementList(var.ArrayNameModifiers);
			// An empty result leaves the statement's modifiers untouched rather than setting an
			// empty collection.
			if (modifiers != null && modifiers.Count > 0)
				statement.SetModifiers(modifiers);
		}

		#region type conversion
		private LiteTypeElement ConvertType(LanguageElement le) {
			if (le == null)
				return null;
			// The switch works on ElementType, not on the runtime class. Each case casts with as,
			// so a node whose ElementType does not match its class reaches the typed overload as
			// null and yields null.
			switch (le.ElementType) {
				case LanguageElementType.Class:
					return (LiteTypeElement)Convert(le as Class);
				case LanguageElementType.Module:
					return (LiteTypeElement)Convert(le as Module);
				case LanguageElementType.Interface:
					return (LiteTypeElement)Convert(le as Interface);
				case LanguageElementType.Enum:
					return (LiteTypeElement)Convert(le as Enumeration);
				case LanguageElementType.ManagedClass:
					return (LiteTypeElement)Convert(le as ManagedClass);
				case LanguageElementType.ManagedStruct:
					return (LiteTypeElement)Convert(le as ManagedStruct);
				case LanguageElementType.ValueClass:
					return (LiteTypeElement)Convert(le as ValueClass);
				case LanguageElementType.ValueStruct:
					return (LiteTypeElement)Convert(le as ValueStruct);
				case LanguageElementType.InterfaceClass:
					return (LiteTypeElement)Convert(le as InterfaceClass);
				case LanguageElementType.InterfaceStruct:
					return (LiteTypeElement)Convert(le as InterfaceStruct);
				case LanguageElementType.Union:
					return (LiteTypeElement)Convert(le as Union);
				case LanguageElementType.Struct:
					return (LiteTypeElement)Convert(le as Struct);
				case LanguageElementType.Delegate:
					return (LiteTypeElement)Convert(le as DelegateDefinition);
				case LanguageElementType.ElaboratedTypeReference:
					// An elaborated type reference becomes an elaborated type element here, which
					// is how ConvertElement handles it as well.
					return (LiteTypeElement)Convert(le as ElaboratedTypeReference);
				case LanguageElementType.TemplateModifier:
					// A template modifier may wrap a member rather than a type, and the as-cast
					// turns that case into null here. ConvertMember's own TemplateModifier case
					// then converts the modifier again and keeps the member.
					return Convert(le as TemplateModifier) as LiteTypeElement;
			}
			// Null is the normal answer for every non-type kind. ConvertChildren and ConvertMember
			// use it as the signal to try the next category.
			return null;
		}
		/// <summary>
		/// Location, flags, ancestors, members, type parameters and attributes are converted in
		/// that order. Module and interface repeat the same steps inline and also copy the fake
		/// flag.
		/// </summary>
		private void ConvertTypeInternals(LiteTypeElement element, TypeDeclaration type) {
			ConvertLocation(element, type);
			ConvertMemberFlags(element, type);
			ConvertAncestorTypes(element, type);
			ConvertChildren(element, type);
			ConvertTypeParameters(element, type);
			ConvertElementAttributes(element, type);
		}

		/// <summary>
		/// Types are tried first, so nested types inside a type also become members.
		/// </summary>
		private LiteMemberElement ConvertMember(LanguageElement le) {
			if (le == null)	return null;
			LiteMemberElement member = ConvertType(le);
			if (member != null)
				return member;
			// The accessor kinds are listed as well, so an accessor reached directly still
			// converts. Its overload returns null unless its parent is the matching property or
			// event.
			switch (le.ElementType) {
				case LanguageElementType.Method:
				case LanguageElementType.MethodPrototype:
					return (LiteMemberElement)Convert(le as Method);
				case LanguageElementType.Property:
					return (LiteMemberElement)Convert(le as Property);
				case LanguageElementType.PropertyAccessorGet:
					return (LiteMemberElement)Convert(le as Get);
				case LanguageElementType.PropertyAccessorSet:
					return (LiteMemberElement)Convert(le as Set);
				case LanguageElementType.Event:
					return (LiteMemberElement)Convert(le as Event);
				case LanguageElementType.EventAdd:
					return (LiteMemberElement)Convert(le as EventAdd);
				case LanguageElementType.EventRemove:
					return (LiteMemberElement)Convert(le as EventRemove);
				// Volatile and implicit variables share the Variable overload. If the node's class
				// is not Variable, the as-cast gives null and so does the result.
				case LanguageElementType.Volatile:
				case LanguageElementType.ImplicitVariable:
				case LanguageElementType.Variable:
					return (LiteMemberElement)Convert(le as Variable);
				// ConstVolatile and Const both use the Const overload, which always produces a
				// const field with its value converted.
				case LanguageElementType.ConstVolatile:
				case LanguageElementType.Const:
					return (LiteMemberElement)Convert(le as Const);
				// InitializedVolatile shares the InitializedVariable overload, which chooses a
				// const field or a plain initialized field from IsConst.
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.InitializedVolatile:
					return (LiteMemberElement)Convert(le as InitializedVariable);
				case LanguageElementType.EnumElement:
					return (LiteMemberElement)Convert(le as EnumElement);
				case LanguageElementType.TemplateModifier:
					// The wrapped element decides the kind, and the as-cast drops results that are
					// not members.
					return Convert(le as TemplateModifier) as LiteMemberElement;
			}
			// Unlisted kinds, for example statements or expressions, give null, so namespace and
			// type callers skip them.
			return null;
		}
		
		
		/// <summary>
		/// Checks run from subclass to base class. ElseIf before If, and InitializedVariable and
		/// Const before Variable, keep subclasses from being caught by a base test.
		/// </summary>
		private LiteElement ConvertStatement(LanguageElement element) {
			if (element is QueryIdent)
				return (LiteElement)ConvertToStatement(element as QueryIdent);
			if (element is InitializedVariable)
				return (LiteElement)ConvertToStatement(element as InitializedVariable);
			if (element is Const)
				return (LiteElement)ConvertToStatement(element as Const);
			if (element is Variable)
				return (LiteElement)ConvertToStatement(element as Variable);
			if (element is MethodCall)
				return (LiteElement)ConvertToStatement(element as MethodCall);
			if (element is AddHandler)
				return (LiteElement)ConvertToStatement(element as AddHandler);
			if (element is RemoveHandler)
				return (LiteElement)ConvertToStatement(element as RemoveHandler);
			if (element is UsingStatement)
				return (LiteElement)ConvertToStatement(element as UsingStatement);
			if (element is Fixed)
				return (LiteElement)ConvertToStatement(element as Fixed);
			if (element is With)
				return (LiteElement)ConvertToStatement(element as With);
			if (element is Lock)
				return (LiteElement)ConvertToStatement(element as Lock);
			if (element is Continue)
				return (LiteElement)ConvertToStatement(element as Continue);
			if (element is Break)
				return (LiteElement)ConvertToStatement(element as Break);
			if (element is ForEach)
				return (LiteElement)ConvertToStatement(element as ForEach);
			if (element is For)
				return (LiteElement)ConvertToStatement(element as For);
			if (element is Do)
				return (LiteElement)ConvertToStatement(element as Do);
			if (element is While)
				return (LiteElement)ConvertToStatement(element as While);
			if (element is Try)
				return (LiteElement)ConvertToStatement(element as Try);
			if (element is Catch)
				return (LiteElement)ConvertToStatement(element as Catch);
			if (element is Finally)
				return (LiteElement)ConvertToStatement(element as Finally);
			if (element is CaseClause)
				return (LiteElement)ConvertToStatement(element as CaseClause);
			if (element is Case)
				return (LiteElement)ConvertToStatement(element as Case);
			if (element is Switch)
				return (LiteElement)ConvertToStatement(element as Switch);
			if (element is ElseIf)
				return (LiteElement)ConvertToStatement(element as ElseIf);
			if (element is If)
				return (LiteElement)ConvertToStatement(element as If);
			if (element is Else)
				return (LiteElement)ConvertToStatement(element as Else);
			if (element is Return)
				return (LiteElement)ConvertToStatement(element as Return);
			if (element is YieldReturn)
				return (LiteElement)ConvertToStatement(element as YieldReturn);
			if (element is YieldBreak)
				return (LiteElement)ConvertToStatement(element as YieldBreak);
			if (element is Throw)
				return (LiteElement)ConvertToStatement(element as Throw);
			if (element is NestedMethod)
				return (LiteElement)ConvertToStatement(element as NestedMethod);
			if (element is Assignment)
				return (LiteElement)ConvertToStatement(element as Assignment);
			// A using directive that reaches the statement path becomes a using declaration
			// statement wrapping the converted reference.
			if (element is NamespaceReference)
				return (LiteElement)ConvertToStatement(element as NamespaceReference);
			if (element is OptionStatement)
				return (LiteElement)ConvertToStatement(element as OptionStatement);
			// Kinds that pass ElementIsStatementToConvert but match none of these branches give
			// null, and ConvertElement returns that null.
			return null;
		}



		private LiteParameterElement CreateParameterElement(Param parameter, LiteTypeReferenceExpression type) {
			// The type arrives already converted. Convert(Param) and ConvertBaseVariable share
			// this method, so the type is never converted twice.
			if (parameter == null) return null;
			LiteParameterElement newParam = null;
			// Optional parameters keep their default value expression when one is present.
			if (!parameter.IsOptional) {
				newParam = new LiteParameterElement(parameter.Name, type);
			} else {
				// An optional parameter gets the optional lite subtype even when it has no default
				// value expression.
				LiteOptionalParameterElement optParam = new LiteOptionalParameterElement(parameter.Name, type);
				Expression defaultValueExpression = parameter.DefaultValueExpression;
				if (defaultValueExpression != null)
					optParam.DefaultValue = ConvertExpression(defaultValueExpression);
				newParam = optParam;
			}
			return newParam;
		}


		/// <summary>
		/// Chooses the lite kind from the variable's role: a field, a parameter, or otherwise a
		/// declaration statement. The local case and the fallback case build the same kind.
		/// </summary>
		private IBaseVariable ConvertBaseVariable(BaseVariable variable) {
			if (variable == null)
				return null;
			IBaseVariable result = variable;
			// The type is converted once, before the role is known, and shared by whichever branch
			// runs.
			LiteTypeReferenceExpression type = Convert(variable.MemberTypeReference) as LiteTypeReferenceExpression;
			IBaseVariable lite = null;
			if (result.IsField) {
				LiteFieldElement lField = new LiteFieldElement(variable.Name, type);
				// The field role copies the typedef, object-creation and fixed-buffer flags plus
				// array modifiers, but not the implicit or returned-value flags that the other
				// roles copy.
				lField.IsTypeDef = variable.IsTypeDef;
				lField.IsObjectCreationInit = variable.IsObjectCreationInit;
				lField.IsFixedSizeBuffer    = variable.IsFixedSizeBuffer;
				lite = lField;
				ConvertModifiers(lField, variable);
			} else if (result.IsParameter) {
				// CreateParameterElement returns null only for a null Param. A BaseVariable that
				// reports IsParameter but is not a Param would make the next line throw.
				LiteParameterElement lParameter = CreateParameterElement(variable as Param, type);
				// The parameter role copies only the implicit and returned-value flags. Typedef,
				// object-creation and fixed-buffer data are not kept for parameters.
				lParameter.IsImplicit = variable.IsImplicit;
				lParameter.IsReturnedValue = variable.IsReturnedValue;
				lite = lParameter;
			} else if (result.IsLocal) {
				// The local role builds a declaration statement carrying every variable flag, and
				// the array modifiers are taken as well.
				LiteVariableDeclarationStatement lDecl = new LiteVariableDeclarationStatement(variable.Name, type);
				lDecl.IsImplicit = variable.IsImplicit;
				lDecl.IsReturnedValue = variable.IsReturnedValue;
				lDecl.IsTypeDef = variable.IsTypeDef;
				lDecl.IsObjectCreationInit = variable.IsObjectCreationInit;
				lDecl.IsFixedSizeBuffer    = variable.IsFixedSizeBuffer;
				lite = lDecl;
				ConvertModifiers(lDecl, variable);
			} else {
				LiteVariableDeclarationStatement lDecl = new LiteVariableDeclarationStatement(variable.Name, type);
				lDecl.IsImplicit = variable.IsImplicit;
				lDecl.IsReturnedValue = variable.IsReturnedValue;
				lDecl.IsTypeDef = variable.IsTypeDef;
				lDecl.IsObjectCreationInit = variable.IsObjectCreationInit;
				lDecl.IsFixedSizeBuffer    = variable.IsFixedSizeBuffer;
				lite = lDecl;
				ConvertModifiers(lDecl, variable);
			}
			return lite;
		}
		#endregion

		private LiteExpression ConvertExpression(Expression le) {
			if (le == null) 
				return null;
			LiteExpression lExpression = null;
			// Each case hands the as-cast node to the matching Convert overload. A node whose
			// class does not match its ElementType arrives there as null and yields null.
			switch (le.ElementType) {
				case LanguageElementType.AggregateExpression:
					lExpression = (LiteExpression)Convert(le as AggregateExpression);
					break;
				case LanguageElementType.FromExpression:
					lExpression = (LiteExpression)Convert(le as FromExpression);
					break;
				case LanguageElementType.InExpression:
					lExpression = (LiteExpression)Convert(le as InExpression);
					break;
				case LanguageElementType.JoinExpression:
					lExpression = (LiteExpression)Convert(le as JoinExpression);
					break;
				case LanguageElementType.JoinIntoExpression:
					lExpression = (LiteExpression)Convert(le as JoinIntoExpression);
					break;
				case LanguageElementType.QueryExpression:
					lExpression = (LiteExpression)Convert(le as QueryExpression);
					break;
				case LanguageElementType.LetExpression:
					lExpression = (LiteExpression)Convert(le as LetExpression);
					break;
				case LanguageElementType.WhereExpression:
					lExpression = (LiteExpression)Convert(le as WhereExpression);
					break;
				case LanguageElementType.OrderingExpression:
					lExpression = (LiteExpression)Convert(le as OrderingExpression);
					break;
				case LanguageElementType.OrderByExpression:
					lExpression = (LiteExpression)Convert(le as OrderByExpression);
					break;
				case LanguageElementType.SelectExpression:
					lExpression = (LiteExpression)Convert(le as SelectExpression);
					break;
				case LanguageElementType.IntoExpression:
					lExpression = (LiteExpression)Convert(le as IntoExpression);
					break;
				case LanguageElementType.GroupByExpression:
					lExpression = (LiteExpression)Convert(le as GroupByExpression);
					break;
				case LanguageElementType.LambdaExpression:
					lExpression = (LiteExpression)Convert(le as LambdaExpression);
					break;
				case LanguageElementType.ObjectInitializerExpression:
					lExpression = (LiteExpression)Convert(le as ObjectInitializerExpression);
					break;
				case LanguageElementType.MemberInitializerExpression:
					lExpression = (LiteExpression)Convert(le as MemberInitializerExpression);
					break;
				case LanguageElementType.AddressOfExpression:
					lExpression = (LiteExpression)Convert(le as AddressOfExpression);
					break;
				case LanguageElementType.AnonymousMethodExpression:
					lExpression = (LiteExpression)Convert(le as AnonymousMethodExpression);
					break;
				case LanguageElementType.ArgumentDirectionExpression:
					lExpression = (LiteExpression)Convert(le as ArgumentDirectionExpression);
					break;
				case LanguageElementType.ArrayCreateExpression:
					lExpression = (LiteExpression)Convert(le as ArrayCreateExpression);
					break;
				case LanguageElementType.ArrayInitializerExpression:
					lExpression = (LiteExpression)Convert(le as ArrayInitializerExpression);
					break;
				case LanguageElementType.AssignmentExpression:
					lExpression = (LiteExpression)Convert(le as AssignmentExpression);
					break;
				case LanguageElementType.AttributeVariableInitializer:
					lExpression = (LiteExpression)Convert(le as AttributeVariableInitializer);
					break;
				case LanguageElementType.BaseReferenceExpression:
					lExpression = (LiteExpression)Convert(le as BaseReferenceExpression);
					break;
				case LanguageElementType.EqualsExpression:
					lExpression = (LiteExpression)Convert(le as EqualsExpression);
					break;
				case LanguageElementType.BinaryOperatorExpression:
					lExpression = (LiteExpression)Convert(le as BinaryOperatorExpression);
					break;
				case LanguageElementType.CheckedExpression:
					lExpression = (LiteExpression)Convert(le as CheckedExpression);
					break;
				case LanguageElementType.ThisReferenceExpression:
					lExpression = (LiteExpression)Convert(le as ThisReferenceExpression);
					break;
				case LanguageElementType.Unchecked:
				// Unchecked and UncheckedExpression both use the UncheckedExpression overload, so
				// the lite tree does not tell the two apart.
				case LanguageElementType.UncheckedExpression:
					lExpression = (LiteExpression)Convert(le as UncheckedExpression);
					break;
				case LanguageElementType.ConditionalExpression:
					lExpression = (LiteExpression)Convert(le as ConditionalExpression);
					break;
				case LanguageElementType.IfOperatorExpression:
					lExpression = (LiteExpression)Convert(le as IfOperatorExpression);
					break;
				case LanguageElementType.ConditionalTypeCast:
					lExpression = (LiteExpression)Convert(le as ConditionalTypeCast);
					break;
				case LanguageElementType.DefaultValueExpression:
					lExpression = (LiteExpression)Convert(le as DefaultValueExpression);
					break;
				// Is and IsNot keep their own lite types, unlike the cast kinds that are merged
				// below.
				case LanguageElementType.Is:
					lExpression = (LiteExpression)Convert(le as Is);
					break;
				case LanguageElementType.IsNot:
					lExpression = (LiteExpression)Convert(le as IsNot);
					break;
				case LanguageElementType.LogicalInversion:
					lExpression = (LiteExpression)Convert(le as LogicalInversion);
					break;
				case LanguageElementType.LogicalOperation:
					lExpression = (LiteExpression)Convert(le as LogicalOperation);
					break;
				case LanguageElementType.ParenthesizedExpression:
					lExpression = (LiteExpression)Convert(le as ParenthesizedExpression);
					break;
				case LanguageElementType.RelationalOperation:
					lExpression = (LiteExpression)Convert(le as RelationalOperation);
					break;
				case LanguageElementType.ReDimExpression:
					lExpression = (LiteExpression)Convert(le as ReDimExpression);
					break;
				case LanguageElementType.SizeOfExpression:
					lExpression = (LiteExpression)Convert(le as SizeOfExpression);
					break;
				case LanguageElementType.TypeOfExpression:
					lExpression = (LiteExpression)Convert(le as TypeOfExpression);
					break;
				case LanguageElementType.MemberAccessExpression:
					lExpression = (LiteExpression)Convert(le as MemberAccessExpression);
					break;
				case LanguageElementType.NullCoalescingExpression:
					lExpression = (LiteExpression)Convert(le as NullCoalescingExpression);
					break;
				case LanguageElementType.PrimitiveExpression:
					lExpression = (LiteExpression)Convert(le as PrimitiveExpression);
					break;
				// All cast flavours share one lite cast type, so the specific kind of cast is not
				// kept.
				case LanguageElementType.TypeCastExpression:
				case LanguageElementType.StaticCastExpression:
				case LanguageElementType.DynamicCastExpression:
				case LanguageElementType.ReinterpretCastExpression:
				case LanguageElementType.ConstCastExpression:
				case LanguageElementType.TryCastExpression:
				case LanguageElementType.SafeCastExpression:
					lExpression = (LiteExpression)Convert(le as TypeCastExpression);
					break;
				case LanguageElementType.CastTargetExpression:
					lExpression = (LiteExpression)Convert(le as CastTargetExpression);
					break;
				case LanguageElementType.CTypeExpression:
					lExpression = (LiteExpression)Convert(le as CTypeExpression);
					break;
				case LanguageElementType.DirectCastExpression:
					lExpression = (LiteExpression)Convert(le as DirectCastExpression);
					break;
				case LanguageElementType.TypeCheck:
					lExpression = (LiteExpression)Convert(le as TypeCheck);
					break;
				case LanguageElementType.TypeOfIsExpression:
					lExpression = (LiteExpression)Convert(le as TypeOfIsExpression);
					break;
				case LanguageElementType.UnaryDecrement:
					lExpression = (LiteExpression)Convert(le as UnaryDecrement);
					break;
				case LanguageElementType.UnaryIncrement:
					lExpression = (LiteExpression)Convert(le as UnaryIncrement);
					break;
				case LanguageElementType.UnaryOperatorExpression:
					lExpression = (LiteExpression)Convert(le as UnaryOperatorExpression);
					break;
				case LanguageElementType.ElementReferenceExpression:
				case LanguageElementType.TypedElementReferenceExpression:
					lExpression = (LiteExpression)Convert(le as ElementReferenceExpression);
					break;
				case LanguageElementType.XmlElementReference:
					lExpression = (LiteExpression)Convert(le as XmlElementReferenceExpression);
					break;
				case LanguageElementType.XmlAttributeReference:
					lExpression = (LiteExpression)Convert(le as XmlAttributeReferenceExpression);
					break;
				case LanguageElementType.QualifiedAliasExpression:
					lExpression = (LiteExpression)Convert(le as QualifiedAliasExpression);
					break;
				case LanguageElementType.ObjectCreationExpression:
					lExpression = (LiteExpression)Convert(le as ObjectCreationExpression);
					break;
				case LanguageElementType.IndexerExpression:
					lExpression = (LiteExpression)Convert(le as IndexerExpression);
					break;
				case LanguageElementType.MethodReferenceExpression:
					lExpression = (LiteExpression)Convert(le as MethodReferenceExpression);
					break;
				// Derived reference kinds are upcast to reach the base overload. That overload
				// then picks the specific lite class from ElementType.
				case LanguageElementType.PointerMethodReference:
					lExpression = (LiteExpression)Convert((MethodReferenceExpression)(le as PointerMethodReference));
					break;
				case LanguageElementType.ManagedObjectCreationExpression:
					lExpression = (LiteExpression)Convert((ObjectCreationExpression)(le as ManagedObjectCreationExpression));
					break;
				case LanguageElementType.ManagedArrayCreateExpression:
					lExpression = (LiteExpression)Convert((ArrayCreateExpression)(le as ManagedArrayCreateExpression));
					break;
				case LanguageElementType.CppQualifiedElementReference:
					lExpression = (LiteExpression)Convert((QualifiedElementReference)(le as CppQualifiedElementReference));
					break;
				case LanguageElementType.PointerElementReference:
					lExpression = (LiteExpression)Convert((QualifiedElementReference)(le as PointerElementReference));
					break;
				case LanguageElementType.MethodCallExpression:
					lExpression = (LiteExpression)Convert(le as MethodCallExpression);
					break;
				case LanguageElementType.GetXmlNamespaceOperator:
					lExpression = (LiteExpression)Convert(le as GetXmlNamespaceOperator);
					break;
				case LanguageElementType.TypeReferenceExpression:
				// ElaboratedTypeReference also goes to the type reference overload, which replaces
				// it with its source expression before converting.
				case LanguageElementType.ElaboratedTypeReference:
					lExpression = (LiteExpression)Convert(le as TypeReferenceExpression);
					break;
				case LanguageElementType.FunctionPointerTypeReference:
					lExpression = (LiteExpression)Convert(le as FunctionPointerTypeReference);
					break;
				case LanguageElementType.QualifiedTypeReferenceExpression:
					// Qualified type references share the general type reference overload. That
					// overload picks the qualified lite form itself whenever BaseType is set.
					lExpression = (LiteExpression)Convert(le as TypeReferenceExpression);
					break;
				case LanguageElementType.QualifiedMethodReference:
					lExpression = (LiteExpression)Convert((MethodReferenceExpression)(le as QualifiedMethodReference));
					break;
				case LanguageElementType.QualifiedNestedReference:
					lExpression = (LiteExpression)Convert((QualifiedElementReference)(le as QualifiedNestedReference));
					break;
				case LanguageElementType.QualifiedNestedTypeReference:
					lExpression = (LiteExpression)Convert((TypeReferenceExpression)(le as QualifiedNestedTypeReference));
					break;
				case LanguageElementType.AncestorTypeReference:
					// Ancestor type references also convert as ordinary type references, so base
					// and interface lists use the same lite types as other type uses.
					lExpression = (LiteExpression)Convert(le as TypeReferenceExpression);
					break;
				case LanguageElementType.DeleteExpression:
				// Delete and array delete share one lite type, so whether the source deleted an
				// array is not recorded.
				case LanguageElementType.DeleteArrayExpression:
					lExpression = (LiteExpression)Convert(le as DeleteExpression);
					break;
				case LanguageElementType.ComplexExpression:
					lExpression = (LiteExpression)Convert(le as ComplexExpression);
					break;
				case LanguageElementType.VbXmlExpression:
					// VbXmlExpression is handled by the general XmlExpression overload, which
					// converts the expression's nodes as children.
					lExpression = (LiteExpression)Convert(le as XmlExpression);
					break;
				case LanguageElementType.ShortInitializeExpression:
					lExpression = (LiteExpression)Convert(le as ShortInitializeExpression);
					break;
			}
			// The statement flag is copied from the source once the specific converter has run, so
			// every expression kind gets it. Unlisted kinds return null.
			if (lExpression != null) {
				lExpression.IsStatement = le.IsStatement;
			}
			return lExpression;
		}
		
		public IElementCollection ConvertElementList(NodeList list) {
			// A fresh collection is always returned and never null, so a null or empty list gives
			// an empty collection.
			IElementCollection collector = new IElementCollection();
			if (list == null || list.Count == 0)
				return collector;
			for (int i = 0; i < list.Count; i++) {
				// Entries that are not LanguageElements reach ConvertElement as null and come back
				// as null. Failed conversions are dropped, so the result can be shorter than the
				// input.
				IElement elem = ConvertElement(list[i] as LanguageElement);
				if (elem != null)
					collector.Add(elem);
			}
			return collector;
		}
		
		/// <summary>
		/// The order of these tests matters. Namespace and type checks run before Member, and the
		/// member check runs before the statement and expression checks, because some nodes satisfy
		/// more than one. For example, Variable is both a Member and a statement kind.
		/// </summary>
		public IElement ConvertElement(LanguageElement element) {
			if (element == null)
				return null;
			// Namespaces convert with their name taken whole. Only namespaces nested inside
			// another namespace go through RequestNamespace.
			if (element is Namespace)
				return Convert(element as Namespace);
			// Type declarations return whatever ConvertType gives. A declaration kind missing from
			// its switch returns null here instead of falling through to the member checks.
			if (element is TypeDeclaration)
				return ConvertType(element);
			// An elaborated reference is also an expression, but it is tested here first, so it
			// becomes an elaborated type element rather than a type reference expression.
			if (element is ElaboratedTypeReference)
				return ConvertType(element);
			// Delegates that are not caught by the TypeDeclaration test are converted here
			// directly.
			if (element is DelegateDefinition)
				return Convert(element as DelegateDefinition);
			
			// Local variables are excluded from the member path so they fall through to
			// ElementIsStatementToConvert and become declaration statements rather than fields.
			if (element is Member && !(element is BaseVariable && ((BaseVariable)element).IsLocal))
				return ConvertMember(element);
			// Attributes are tested before the statement and expression checks, so an attribute
			// always gives a LiteAttributeElement.
			if (element is Attribute)
				return Convert(element as Attribute);
			if (ElementIsStatementToConvert(element))
				return ConvertStatement(element);
			// Expressions are tested after statements. A node that is both, such as a method call
			// statement, becomes a statement element.
			if (element is Expression)
				return ConvertExpression((Expression)element);
			// Template modifiers reach this test only when none of the earlier tests matched them.
			// The result may be a type or a member.
			if (element is TemplateModifier)
				return Convert((TemplateModifier)element);
			if (element is NamespaceReference)
				return Convert((NamespaceReference)element);

			// This falls back to array name modifiers and extern declarations. Any other node
			// yields null.
			IElement converted = ConvertOtherElement(element);
			if (converted != null) return converted;
			return null;
		}
		public IElement ConvertOtherElement(IElement element) {
			if (element == null) return null;
			// ElementType, not the runtime type, decides here. The typed overload receives null
			// through the as-cast if the two disagree, and then returns null.
			if (element.ElementType == LanguageElementType.ArrayNameModifier) {
				return Convert(element as ArrayNameModifier);
			}
			if (element.ElementType == LanguageElementType.ExternDeclaration) {
				return Convert(element as ExternDeclaration);
			}
			return null;
		}
		
		public IExternDeclaration Convert(ExternDeclaration externDeclaration) {
			if (externDeclaration == null) return null;
			LiteExternDeclaration result = new LiteExternDeclaration();
			// Brackets are recorded as a flag. The extern declaration keeps its children nested
			// under itself rather than flattened.
			result.HasBrackets = externDeclaration.HasBrackets;
			if (externDeclaration.Nodes != null && externDeclaration.NodeCount > 0) {
				for (int i = 0, count = externDeclaration.NodeCount; i < count; i++) {
					LanguageElement childElem = externDeclaration.Nodes[i] as LanguageElement;
					if (childElem == null) continue;
					// Children convert one by one through ConvertElement and stay under this
					// element. ConvertElements instead flattens an extern declaration into the
					// surrounding list.
					IElement child = ConvertElement(childElem);
					if (child != null)
						result.AddChild(child as LiteElement);
				}
			}
			ConvertLocation(result, externDeclaration);
			ConvertFakeFlag(result, externDeclaration);
			return result;
		}
		public IArrayNameModifier Convert(ArrayNameModifier expression) {
			if (expression == null) return null;
			// Size initializers that fail to convert are dropped. For example, a modifier with two
			// sizes where the second fails keeps one size initializer.
			LiteExpression[] sizeInitializers = ConvertExpressions(expression.SizeInitializers);
			LiteArrayNameModifier result = new LiteArrayNameModifier();
			if (sizeInitializers != null) {
				for (int i = 0; i < sizeInitializers.Length; i++) {
					result.AddSizeInitializer(sizeInitializers[i]);
				}
			}
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		public INamespaceElement Convert(Namespace @namespace) {
			if (@namespace == null) return null;
			LiteNamespaceElement lNamespace = new LiteNamespaceElement(@namespace.Name);
			ConvertLocation(lNamespace, @namespace);
			ConvertFakeFlag(lNamespace, @namespace);
			// The location and fake flag are set before the children convert. Nested namespaces
			// inside go through RequestNamespace.
			ConvertChildren(lNamespace, @namespace);
			return lNamespace;
		}
		public INamespaceElement RequestNamespace(Namespace @namespace) {
			if (@namespace == null)	return null;

			// Splits a dotted namespace name into a chain of nested namespace elements, one per
			// segment, and returns the outermost. Each segment's name range is computed from the
			// start of the original name range, assuming the whole name sits on one line.
			SourceRange oldRange = @namespace.NameRange;
			SourcePoint start = oldRange.Start;
			LiteNamespaceElement currentNamespaceElement = null;
			LiteNamespaceElement startNamespaceElement = null;
			string name = @namespace.Name;
			// Access operators are normalised before splitting, so that only CHAR_Separator has to
			// be split on.
			name = SourceModelUtils.ReplaceAccessOperators(name);

			// A name without separators gives a single segment, so a plain name yields one element
			// whose range covers the whole name. An empty name also gives one empty segment.
			string[] names = name.Split(CHAR_Separator);
			if (names != null && names.Length > 0) {
				for (int i = 0; i < names.Length; i++) {
					string nsName = names[i];
					// The end is the start plus the segment length. The next start skips one
					// character for the separator. For example, "A.BC" starting at offset 10 gives
					// A at 10-11 and BC at 12-14.
					SourcePoint end = new SourcePoint(start.Line, start.Offset + nsName.Length);
					SourcePoint newStart = new SourcePoint(end.Line, end.Offset + 1);
					SourceRange newRange = new SourceRange(start, end);
					start = newStart;
					LiteNamespaceElement current = new LiteNamespaceElement(nsName);
					// The range is passed explicitly so each segment gets its own computed name
					// range, while the full range is the whole namespace's range.
					ConvertLocation(current, @namespace, newRange);
					// Every segment copies the fake flag from the one source namespace.
					ConvertFakeFlag(current, @namespace);
					// Only the innermost segment receives the namespace's contents. The outer
					// segments hold nothing but the next segment, so each type appears exactly
					// once.
					if (i == names.Length - 1)
						ConvertChildren(current, @namespace);
					// The first segment becomes the returned root.
					if (currentNamespaceElement == null) {
						startNamespaceElement = current;
						currentNamespaceElement = current;
					} else {
						// Each later segment is added as a child of the previous one, building the
						// chain from the outside in.
						currentNamespaceElement.AddChild(current);
					}
					currentNamespaceElement = current;
				}
			}
			return startNamespaceElement;
		}
		public IClassElement Convert(Class @class) {
			if (@class == null) return null;
			// This and the eight overloads after it differ only in the lite type they construct.
			// ConvertTypeInternals performs every other step for all of them.
			LiteClassElement result = new LiteClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IStructElement Convert(Struct @struct) {
			if (@struct == null) return null;
			LiteStructElement result = new LiteStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IRefClassElement Convert(ManagedClass @class) {
			if (@class == null) return null;
			LiteRefClassElement result = new LiteRefClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IRefStructElement Convert(ManagedStruct @struct) {
			if (@struct == null) return null;
			LiteRefStructElement result = new LiteRefStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IValueClassElement Convert(ValueClass @class) {
			if (@class == null) return null;
			LiteValueClassElement result = new LiteValueClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IValueStructElement Convert(ValueStruct @struct) {
			if (@struct == null) return null;
			LiteValueStructElement result = new LiteValueStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IUnionElement Convert(Union union) {
			if (union == null) return null;
			LiteUnionElement result = new LiteUnionElement(union.Name);
			ConvertTypeInternals(result, union);
			return result;
		}
		public IInterfaceClassElement Convert(InterfaceClass @class) {
			if (@class == null) return null;
			LiteInterfaceClassElement result = new LiteInterfaceClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IInterfaceStructElement Convert(InterfaceStruct @struct) {
			if (@struct == null) return null;
			LiteInterfaceStructElement result = new LiteInterfaceStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IModuleElement Convert(Module module) {
			if (module == null) return null;
			LiteModuleElement lModule = new LiteModuleElement(module.Name);
			ConvertLocation(lModule, module);
			ConvertFakeFlag(lModule, module);
			// Member flags come after the fake flag and before ancestors. This matches
			// ConvertTypeInternals apart from the added fake flag.
			ConvertMemberFlags(lModule, module);
			ConvertAncestorTypes(lModule, module);
			ConvertChildren(lModule, module);
			ConvertTypeParameters(lModule, module);
			ConvertElementAttributes(lModule, module);
			return lModule;
		}
		public IInterfaceElement Convert(Interface @interface) {
			if (@interface == null) return null;
			LiteInterfaceElement lInterface = new LiteInterfaceElement(@interface.Name);
			ConvertLocation(lInterface, @interface);
			ConvertFakeFlag(lInterface, @interface);
			ConvertMemberFlags(lInterface, @interface);
			ConvertAncestorTypes(lInterface, @interface);
			ConvertChildren(lInterface, @interface);
			ConvertTypeParameters(lInterface, @interface);
			ConvertElementAttributes(lInterface, @interface);
			return lInterface;
		}
		public IEnumerationElement Convert(Enumeration enumeration) {
			if (enumeration == null) return null;
			// Enumerations do not go through ConvertTypeInternals, and no ancestor conversion
			// happens.
			LiteEnumerationElement lEnumeration = new LiteEnumerationElement(enumeration.Name);
			ConvertLocation(lEnumeration, enumeration);
			ConvertFakeFlag(lEnumeration, enumeration);
			// The underlying type is copied as the source value, not converted into a lite type
			// reference.
			lEnumeration.UnderlyingType = enumeration.UnderlyingType;
			ConvertMemberFlags(lEnumeration, enumeration);
			// ConvertChildren sends each child through ConvertMember, which maps enum element
			// nodes to lite enum elements with their values.
			ConvertChildren(lEnumeration, enumeration);
			ConvertTypeParameters(lEnumeration, enumeration);
			ConvertElementAttributes(lEnumeration, enumeration);
			return lEnumeration;
		}

		/// <summary>
		/// delegateMethods must not be null, because only lElement is checked. Each entry is
		/// treated as a method prototype, and non-prototypes convert to null.
		/// </summary>
		private void ConvertDelegateMethods(LiteDelegateElement lElement, IElementCollection delegateMethods) {
			if (lElement == null) return;
			for (int i = 0; i < delegateMethods.Count; i++) {
				IElementModifier delegateMethod = Convert((Method)(delegateMethods[i] as MethodPrototype)) as IElementModifier;
				lElement.AddDelegateMethod(delegateMethod);
			}
		}
		public IDelegateElement Convert(DelegateDefinition @delegate) {
			if (@delegate == null) return null;
			// A delegate without a return type reference gets null here, and the direct cast
			// accepts null.
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(@delegate.MemberTypeReference);
			LiteDelegateElement lDelegate = new LiteDelegateElement(@delegate.Name, type);
			ConvertLocation(lDelegate, @delegate);
			ConvertFakeFlag(lDelegate, @delegate);
			ConvertMemberFlags(lDelegate, @delegate);
			// Type parameters are taken from the generic modifier, the same way as for classes.
			ConvertTypeParameters(lDelegate, @delegate);
			ConvertDelegateMethods(lDelegate, @delegate.DelegateMethods);
			// Parameters come from the Parameters collection. Failed ones keep null slots, so
			// positions match the source.
			lDelegate.AddParameters(ConvertParameters(@delegate.Parameters));
			ConvertElementAttributes(lDelegate, @delegate);
			return lDelegate;
		}
		public IElaboratedTypeElement Convert(ElaboratedTypeReference elaborated) {
			if (elaborated == null)
				return null;
			// The name is kept as a converted expression, and ElaboratedKind is copied unchanged
			// into the element's constructor.
			LiteExpression elaboratedTypeName = ConvertExpression(elaborated.SourceExpression);
			LiteElaboratedTypeElement result = new LiteElaboratedTypeElement(elaboratedTypeName, elaborated.ElaboratedKind);
			// The location comes from the source expression rather than the elaborated reference
			// itself.
			ConvertLocation(result, elaborated.SourceExpression);
			ConvertFakeFlag(result, elaborated);
			// Attributes are read from the elaborated reference itself, not from its source
			// expression.
			ConvertElementAttributes(result, elaborated);
			return result;
		}
		/// <summary>
		/// Converts the element that a template modifier wraps and attaches the template's type and
		/// template parameters to it. Returns null when the modifier is empty or wraps neither a
		/// type nor a member.
		/// </summary>
		public IElement Convert(TemplateModifier modifier) {
			if (modifier == null || modifier.NodeCount == 0)
				return null;
			// The first node is the default candidate for the wrapped declaration.
			LanguageElement element = modifier.Nodes[0] as LanguageElement;
			// When a second node exists and is fake, it is preferred over the first as the wrapped
			// declaration.
			if (modifier.NodeCount > 1) {
				LanguageElement second = modifier.Nodes[1] as LanguageElement;
				if (second != null && second.IsFakeNode)
					element = second;
			}
			if (element == null) return null;
			LanguageElementCollection parameters = modifier.Parameters;
			// Builds a filtered copy, so the modifier's own parameter list is left unchanged.
			LanguageElementCollection templateParameters = new LanguageElementCollection();
			// ParametersCount bounds the loop, and null entries are skipped before the kind test.
			for (int i = 0, count = modifier.ParametersCount; i < count; i++) {
				LanguageElement param = parameters[i];
				if (param == null) continue;
				// Only type and template parameters are forwarded, and other parameter kinds are
				// dropped.
				if (param is TypeParameter || param is TemplateParameter)
					templateParameters.Add(param);
			}
			// A wrapped node that is a type wins over the member path, so a templated class never
			// becomes a member.
			LiteTypeElement lType = ConvertType(element);
			if (lType != null) {
				ConvertTypeOrTemplateParameters(lType, templateParameters);
				return lType;
			}
			LiteMemberElement lMember = ConvertMember(element);
			if (lMember != null) {
				// For members other than methods, AddTypeParameter drops the parameters, so such a
				// member comes back without its template parameters.
				ConvertTypeOrTemplateParameters(lMember, templateParameters);
				return lMember;
			}
			// Null covers wrapped nodes that are neither types nor members, such as statements.
			return null;
		}
		public IParameterElement Convert(Param param) {
			if (param == null)	return null;
			// The type is converted first for every parameter kind, even for implicitly typed
			// lambda parameters, which then ignore it.
			LiteTypeReferenceExpression type = Convert(param.MemberTypeReference) as LiteTypeReferenceExpression;
			LiteParameterElement lParam = null;
			// Extension method parameters and implicitly typed lambda parameters get dedicated
			// lite types. Lambda ones carry no type.
			if (param is ExtensionMethodParam) {
				lParam = new LiteExtensionMethodParam(param.Name, type);
			} else if (param is LambdaImplicitlyTypedParam) {
				lParam = new LiteLambdaImplicitlyTypedParam(param.Name);
			} else {
				lParam = CreateParameterElement(param, type);
			}
			ConvertLocation(lParam, param);
			ConvertFakeFlag(lParam, param);
			// Direction is copied after construction, so every parameter kind keeps it.
			lParam.Direction = param.Direction;
			// The LiteParameterElement overload runs here, copying only the implicit and
			// returned-value flags.
			ConvertLocalDeclarationFlags(lParam, param);
			// Parameter attributes convert like member attributes, through ConvertElementList.
			ConvertElementAttributes(lParam, param);
			return lParam;
		}
		public ITypeParameter Convert(TypeParameter param) {
			if (param == null) return null;
			// The element is named after the parameter. The constraint reference and constraint
			// list are filled in afterwards.
			LiteTypeParameterElement lParam = new LiteTypeParameterElement(param.Name);
			ConvertLocation(lParam, param);
			ConvertFakeFlag(lParam, param);
			// The first detail node, when it is a type reference, is the parameter's constraint
			// reference. The constraint list is converted separately as well.
			if (param.DetailNodeCount > 0 && param.DetailNodes[0] is TypeReferenceExpression)
				lParam.ConstraintReference = Convert(param.DetailNodes[0] as TypeReferenceExpression) as LiteTypeReferenceExpression;
			// The Constraints collection is read separately from the detail node read above.
			ConvertTypeParameterConstraints(lParam, param);
			return lParam;
		}
		public ITypeParameter Convert(TemplateParameter param) {
			if (param == null) return null;
			string name = param.Name;
			// The default value is converted before the kind is known, and it is discarded if the
			// kind is not modelled.
			LiteExpression defaultValue = ConvertExpression(param.DefaultValue);
			LiteTemplateParameterElement lTemplateParameter = null;
			switch (param.ElementType) {
				case LanguageElementType.NamedTemplateParameter:
					lTemplateParameter = new LiteNamedTemplateParameterElement(name, defaultValue);
					break;
				case LanguageElementType.ClassTemplateParameter:
					lTemplateParameter = new LiteClassTemplateParameterElement(name, defaultValue);
					break;
				case LanguageElementType.NestedTemplateParameter:
					lTemplateParameter = new LiteNestedTemplateParameterElement(name, defaultValue);
					break;
			}
			// Template parameter kinds other than named, class and nested are not modelled.
			if (lTemplateParameter == null)
				return null;
			// The double type test guards the cast. The lite kind comes from ElementType, while
			// the nested parameters need the runtime class.
			if (lTemplateParameter is LiteNestedTemplateParameterElement && param is NestedTemplateParameter) {
				NestedTemplateParameter leNestedParam = (NestedTemplateParameter)param;
				LiteNestedTemplateParameterElement liteNestedTemplateParameter = (LiteNestedTemplateParameterElement)lTemplateParameter;
				// Nested parameters convert through ConvertElementList, so failed ones are dropped
				// and the rest keep their order.
				IElementCollection convertedParams = ConvertElementList(leNestedParam.Parameters);
				if (convertedParams != null)
					for (int i = 0; i < convertedParams.Count; i++)
						liteNestedTemplateParameter.AddParameter(convertedParams[i] as LiteElement);
				}
			// Location and fake flag are set last, after the nested parameters.
			ConvertLocation(lTemplateParameter, param);
			ConvertFakeFlag(lTemplateParameter, param);
			return lTemplateParameter;
		}
		public ITypeParameterConstraint Convert(TypeParameterConstraint constraint) {
			if (constraint == null) return null;
			LiteTypeParameterConstraintElement lConstraint = null;
			// Kinds are tested by runtime class. The new, class and struct constraints carry no
			// data beyond location.
			if (constraint is NewTypeParameterConstraint) {
				lConstraint = new LiteNewTypeParameterConstraintElement();
			} else if (constraint is ClassTypeParameterConstraint) {
				lConstraint = new LiteClassTypeParameterConstraintElement();
			} else if (constraint is StructTypeParameterConstraint) {
				lConstraint = new LiteStructTypeParameterConstraintElement();
			} else if (constraint is NamedTypeParameterConstraint) {
				TypeReferenceExpression typeRef = ((NamedTypeParameterConstraint)constraint).TypeReference;
				// A named constraint with a null TypeReference gets a null constraint reference,
				// and the direct cast accepts null.
				LiteTypeReferenceExpression constraintReference = (LiteTypeReferenceExpression)Convert(typeRef);
				lConstraint = new LiteNamedTypeParameterConstraintElement(constraintReference);
			}
			// An unrecognised constraint kind leaves lConstraint null, and then nothing is
			// recorded and null is returned.
			ConvertLocation(lConstraint, constraint);
			ConvertFakeFlag(lConstraint, constraint);
			return lConstraint;
		}

		/// <summary>
		/// Each of these factories picks the prototype subtype when the source method is a
		/// MethodPrototype and the full element otherwise. Both variants take the same constructor
		/// arguments.
		/// </summary>
		private LiteMethodElement CreateConstructorElement(string name, LiteConstructorInitializerElement initializer, bool prototype) {
			if (prototype)
				return new LiteConstructorPrototype(name, initializer);
			return new LiteConstructorElement(name, initializer);
		}
		private LiteMethodElement CreateDestructorElement(string name, bool prototype) {
			if (prototype)
				return new LiteDestructorPrototype(name);
			return new LiteDestructorElement(name);
		}
		private LiteMethodElement CreateFinalizerElement(string name, bool prototype) {
			if (prototype)
				return new LiteFinalizerPrototype(name);
			return new LiteFinalizerElement(name);
		}
		private LiteMethodElement CreateFunctionElement(string name, LiteTypeReferenceExpression type, bool prototype) {
			if (prototype)
				return new LiteFunctionPrototype(name, type);
			return new LiteFunctionElement(name, type);
		}
		private LiteMethodElement CreateProcedureElement(string name, bool prototype) {
			if (prototype)
				return new LiteProcedurePrototype(name);
			return new LiteProcedureElement(name);
		}

		public IMethodElement Convert(Method method) {
			if (method == null) return null;
			LiteMethodElement lMethod = null;
			string name = method.Name;
			// Prototype status comes from the runtime class and is passed to every factory below.
			bool isPrototype = method is MethodPrototype;
			// MethodType values without a case leave lMethod null, and the method then returns
			// null.
			switch (method.MethodType) {
				// Static constructors become type initializers and never carry an initializer.
				case MethodTypeEnum.Constructor: {
					if (method.IsStatic) {
						lMethod = new LiteTypeInitializerElement(name);
					} else {
						LiteConstructorInitializerElement lInitializer = null;
						if (method.Initializer != null) {
							// For a complex initializer, no single initializer is passed to the
							// constructor element. Each sub-initializer is added as a child
							// instead, in source order.
							if (method.Initializer is ComplexConstructorInitializer) {
								lMethod = CreateConstructorElement(name, null, isPrototype);
								ComplexConstructorInitializer complexInit = (ComplexConstructorInitializer)method.Initializer;
								for (int i = 0, count = complexInit.DetailNodeCount; i < count; i++) {
									ConstructorInitializer subInit = complexInit.DetailNodes[i] as ConstructorInitializer;
									if (subInit != null) {
										// lInitializer is reused inside the loop only to hold each
										// sub-initializer. It is not passed to the constructor
										// element afterwards.
										lInitializer = Convert(subInit) as LiteConstructorInitializerElement;
										if (lInitializer != null)
											lMethod.AddChild(lInitializer);
									}
								}
							} else {
								// A simple initializer is converted before the element because the
								// constructor element receives it at construction.
								lInitializer = Convert(method.Initializer) as LiteConstructorInitializerElement;
								lMethod = CreateConstructorElement(name, lInitializer, isPrototype);
							}
						} else
							lMethod = CreateConstructorElement(name, null, isPrototype);
					}
				} break;
				case MethodTypeEnum.Destructor:
					// Destructors and finalizers get distinct lite types and never carry a return
					// type.
					lMethod = CreateDestructorElement(name, isPrototype);
					break;
				case MethodTypeEnum.Finalizer:
					lMethod = CreateFinalizerElement(name, isPrototype);
					break;
				case MethodTypeEnum.Function: {
					LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(method.MemberTypeReference);
					// The return type is converted through the type reference overload and cast
					// directly, so a missing type gives a function with a null type.
					lMethod = CreateFunctionElement(name, type, isPrototype);
				} break;
				case MethodTypeEnum.Void:
					// Void methods become procedures, which have no return type slot.
					lMethod = CreateProcedureElement(name, isPrototype);
					break;
				// Property and event methods become functions when they have a type, and
				// procedures otherwise.
				case MethodTypeEnum.Property:
				case MethodTypeEnum.Event:
					if (method.MemberTypeReference != null) {
						LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(method.MemberTypeReference);
						lMethod = CreateFunctionElement(name, type, isPrototype);
					} else
						lMethod = CreateProcedureElement(name, isPrototype);
					break;
			}
			if (lMethod == null) return null;

			ConvertLocation(lMethod, method);
			ConvertFakeFlag(lMethod, method);
			// The implicit variable's parent is set only when the converted variable supports it,
			// so that it resolves within this method.
			if (method.HasImplicitVariable) {
				// The implicit variable goes through ConvertBaseVariable, so its lite kind follows
				// its role: field, parameter or declaration statement.
				IBaseVariable buf = ConvertBaseVariable(method.ImplicitVariable);
				IElementModifier buf2 = buf as IElementModifier;
				// SetParent is called only when the converted variable supports it. The accessor
				// overloads assign the implicit variable without setting a parent.
				if (buf2 != null)
					buf2.SetParent(lMethod);
				lMethod.ImplicitVariable = buf;
			}
			// The modifiers are copied after construction and location. ConvertMethodFlags then
			// adds the method-only data on top.
			ConvertMemberFlags(lMethod, method);
			ConvertMethodFlags(lMethod, method);
			ConvertMemberQualifier(lMethod, method);
			// AddParameters receives null when Parameters is null, because ConvertParameters
			// returns null for null input.
			lMethod.AddParameters(ConvertParameters(method.Parameters));
			ConvertTypeParameters(lMethod, method);
			// Implements and handles clauses are converted here, so they land in the method's
			// dedicated lists.
			ConvertImplementsAndHandles(lMethod, method);
			// Only Nodes, the body, are converted here. Parameters come from ConvertParameters and
			// are not converted twice.
			ConvertElementNodes(lMethod, method, method.Nodes);
			// Attributes are converted last, after the body.
			ConvertElementAttributes(lMethod, method);

			return lMethod;
		}
		public IConstructorInitializerElement Convert(ConstructorInitializer initializer) {
			if (initializer == null) return null;
			LiteExpression outer = null;
			// Only the first node is read. A first node that is not an Expression gives a null
			// outer expression.
			if (initializer.NodeCount > 0)
				outer = ConvertExpression(initializer.Nodes[0] as Expression);
			// Target is copied unchanged into the initializer element.
			LiteConstructorInitializerElement lInitializer = new LiteConstructorInitializerElement(outer, initializer.Target);
			ConvertLocation(lInitializer, initializer);
			ConvertFakeFlag(lInitializer, initializer);
			// Arguments that fail to convert are dropped, so later arguments move forward in
			// position.
			LiteExpression[] args = ConvertExpressions(initializer.Arguments);
			if (args != null) 
				for (int i = 0; i < args.Length; i++) {
					lInitializer.AddArgument(args[i]);
				}
			return lInitializer;
		}
		public IPropertyElement Convert(Property property) {
			if (property == null) return null;
			LitePropertyElement lProperty = null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(property.MemberTypeReference);
			// Indexed properties get an indexer element and take their Parameters. Plain
			// properties never read Parameters.
			if (property.IsIndexed) {
				LiteIndexerPropertyElement newIndexerProperty = new LiteIndexerPropertyElement(property.Name, type);
				newIndexerProperty.AddParameters(ConvertParameters(property.Parameters));
				lProperty = newIndexerProperty;
			} else {
				lProperty = new LitePropertyElement(property.Name, type);
			}
			ConvertLocation(lProperty, property);
			ConvertFakeFlag(lProperty, property);
			// Implements clauses become plain children of the property, because only methods have
			// a dedicated implements list.
			ConvertImplementsAndHandles(lProperty, property);
			// Each accessor converts only when it is present. The accessor overloads find this
			// property again through Parent to build their names.
			if (property.Getter != null)
				lProperty.GetMethod = Convert(property.Getter);
			if (property.Setter != null)
				lProperty.SetMethod = Convert(property.Setter);
			// The auto-implemented flag is copied directly. It does not change how the accessors
			// are converted.
			lProperty.IsAutoImplemented = property.IsAutoImplemented;
			ConvertMemberFlags(lProperty, property);
			ConvertMemberQualifier(lProperty, property);
			ConvertElementAttributes(lProperty, property);
			return lProperty;
		}
		/// <summary>
		/// Named "get_" followed by the property name, so a property X yields get_X. It is a
		/// function when the first detail node is a type reference and a procedure otherwise. It
		/// returns null when the getter is not directly under a Property.
		/// </summary>
		public IMethodElement Convert(Get getter) {
			if (getter == null) return null;
			Property parent = getter.Parent as Property;
			if (parent == null) return null;
			string name = string.Format("get_{0}", parent.Name);
			LiteTypeReferenceExpression type = null;
			// Only the first detail node is checked for the return type. Any other first node
			// leaves type null and makes the getter a procedure.
			if (getter.DetailNodeCount > 0 && getter.DetailNodes[0] is TypeReferenceExpression)
				type = (LiteTypeReferenceExpression)Convert(getter.DetailNodes[0] as TypeReferenceExpression);
			LiteMethodElement lMethod = null;
			if (type == null) {
				lMethod = new LiteProcedureElement(name);
			} else 
			{
				lMethod = new LiteFunctionElement(name, type);
			}
			ConvertLocation(lMethod, getter);
			ConvertFakeFlag(lMethod, getter);
			// The implicit variable is converted by role through ConvertBaseVariable, and no
			// parent is set on it here.
			if (getter.HasImplicitVariable)
				lMethod.ImplicitVariable = ConvertBaseVariable(getter.ImplicitVariable);

			LanguageElementCollection getParameters = GetGetterParameters(getter);
			// An empty parameter list leaves the method's parameters unset rather than setting an
			// empty collection.
			if (getParameters != null && getParameters.Count > 0) {
				LiteParameterElementCollection pc = ConvertParameters(getParameters);
				lMethod.SetParameters(pc);
			}
			ConvertMemberFlags(lMethod, getter);
			// Only Nodes, the accessor body, go through the collect-and-attach pass. Parameters
			// were handled above.
			ConvertElementNodes(lMethod, getter, getter.Nodes);
			ConvertElementAttributes(lMethod, getter);

			return lMethod;
		}

		/// <summary>
		/// Collects the Param nodes among the detail nodes. Callers fall back to the Parameters
		/// collection when this finds none.
		/// </summary>
		private LanguageElementCollection GetElementParametersCore(LanguageElement element) {
			if (element == null) return null;
			LanguageElementCollection result = new LanguageElementCollection();
			// The filter keeps only Param entries, and the foreach casts each remaining entry to
			// Param.
			ElementTypeFilter filter = new ElementTypeFilter(typeof(Param));
			IElementCollection coll = new IElementCollection();
			// DetailNodes are copied into a new collection, so the element's own detail list is
			// not passed to the filter.
			coll.AddRange(element.DetailNodes);
			coll = filter.Apply(coll);
			if (coll != null && coll.Count > 0) {
				foreach(Param par in coll) {
					result.Add(par);
				}
			}
			return result;
		}
		/// <summary>
		/// The three accessor helpers share the same rule, Param detail nodes first and then the
		/// Parameters collection, and differ only in their argument type.
		/// </summary>
		private LanguageElementCollection GetEventAccessorParameters(EventAccessor accessor) {
			if (accessor == null) return null;
			LanguageElementCollection result = GetElementParametersCore(accessor);
			if (result == null || result.Count == 0) 
				result = accessor.Parameters;
			return result;
		}
		private LanguageElementCollection GetSetterParameters(Set setter) {
			if (setter == null) return null;
			LanguageElementCollection result = GetElementParametersCore(setter);
			if (result == null || result.Count == 0) 
				result = setter.Parameters;
			return result;
		}

		private LanguageElementCollection GetGetterParameters(Get getter) {
			if (getter == null) return null;
			LanguageElementCollection result = GetElementParametersCore(getter);
			if (result == null || result.Count == 0) 
				result = getter.Parameters;
			return result;
		}

		/// <summary>
		/// Always a procedure named "set_" followed by the property name.
		/// </summary>
		public IMethodElement Convert(Set setter) {
			if (setter == null) return null;
			Property parent = setter.Parent as Property;
			if (parent == null) return null;
			string name = string.Format("set_{0}", parent.Name);
			LiteMethodElement lMethod = null;
			// Setters never carry a return type. Unlike the getter, no detail node is inspected.
			lMethod = new LiteProcedureElement(name);
			ConvertLocation(lMethod, setter);
			ConvertFakeFlag(lMethod, setter);
			if (setter.HasImplicitVariable)
				lMethod.ImplicitVariable = ConvertBaseVariable(setter.ImplicitVariable);

			// The same Param-first lookup as the getter is used, so a setter's value parameter can
			// come from either source.
			LanguageElementCollection setParameters = GetSetterParameters(setter);
			if (setParameters != null && setParameters.Count > 0) {
				LiteParameterElementCollection pc = ConvertParameters(setParameters);
				lMethod.SetParameters(pc);
			}
			ConvertMemberFlags(lMethod, setter);
			ConvertElementNodes(lMethod, setter, setter.Nodes);
			ConvertElementAttributes(lMethod, setter);

			return lMethod;
		}
		public IEventElement Convert(Event @event) {
			if (@event == null) return null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(@event.MemberTypeReference);
			// The type is converted before the element is built and may be null if the event has
			// none.
			LiteEventElement lEvent = new LiteEventElement(@event.Name, type);
			ConvertLocation(lEvent, @event);
			ConvertFakeFlag(lEvent, @event);
			ConvertImplementsAndHandles(lEvent, @event);
			// Event parameters come straight from Parameters, not from detail nodes as the
			// accessor helpers do.
			LanguageElementCollection evParams = @event.Parameters;
			if (evParams != null && evParams.Count > 0) {
				LiteParameterElementCollection pc = ConvertParameters(evParams);
				lEvent.SetParameters(pc);
			}
			if (@event.Initializer != null) {
				// An initializer is converted only when present, and it may still end up null if
				// its kind is not handled.
				lEvent.Initializer = ConvertExpression(@event.Initializer);
			}
			if (@event.Adder != null)
				lEvent.AddMethod = Convert(@event.Adder);
			if (@event.Remover != null)
				lEvent.RemoveMethod = Convert(@event.Remover);
			// The raise accessor goes to the EventRaise overload, which names the method raise_
			// followed by the event name.
			if (@event.Raise != null)
				lEvent.RaiseMethod = Convert(@event.Raise);
			ConvertMemberFlags(lEvent, @event);
			// A name qualifier on the event is converted with the member overload, which never
			// compares it with a Qualifier.
			ConvertMemberQualifier(lEvent, @event);
			ConvertElementAttributes(lEvent, @event);
			return lEvent;
		}
		/// <summary>
		/// Event accessors are named after the parent event with the prefixes "add_", "remove_" and
		/// "raise_". They return null when the parent is not an Event.
		/// </summary>
		public IMethodElement Convert(EventAdd adder) {
			if (adder == null) return null;
			Event parent = adder.Parent as Event;
			if (parent == null) return null;
			string name = string.Format("add_{0}", parent.Name);
			// Adders are always procedures, with no return type.
			LiteMethodElement lMethod = new LiteProcedureElement(name);
			ConvertLocation(lMethod, adder);
			ConvertFakeFlag(lMethod, adder);
			if (adder.HasImplicitVariable)
				lMethod.ImplicitVariable = ConvertBaseVariable(adder.ImplicitVariable);

			LanguageElementCollection getParameters = GetEventAccessorParameters(adder);
			if (getParameters != null && getParameters.Count > 0) {
				LiteParameterElementCollection pc = ConvertParameters(getParameters);
				lMethod.SetParameters(pc);
			}
			ConvertMemberFlags(lMethod, adder);
			ConvertElementNodes(lMethod, adder, adder.Nodes);
			ConvertElementAttributes(lMethod, adder);
			return lMethod;
		}
		public IMethodElement Convert(EventRaise raise) {
			if (raise == null) return null;
			Event parent = raise.Parent as Event;
			if (parent == null) return null;
			string name = string.Format("raise_{0}", parent.Name);
			// Raise accessors follow the same steps as adders and removers, with the raise_
			// prefix.
			LiteMethodElement lMethod = new LiteProcedureElement(name);
			ConvertLocation(lMethod, raise);
			ConvertFakeFlag(lMethod, raise);
			if (raise.HasImplicitVariable)
				lMethod.ImplicitVariable = ConvertBaseVariable(raise.ImplicitVariable);

			LanguageElementCollection getParameters = GetEventAccessorParameters(raise);
			if (getParameters != null && getParameters.Count > 0) {
				LiteParameterElementCollection pc = ConvertParameters(getParameters);
				lMethod.SetParameters(pc);
			}
			ConvertMemberFlags(lMethod, raise);
			ConvertElementNodes(lMethod, raise, raise.Nodes);
			ConvertElementAttributes(lMethod, raise);
			return lMethod;
		}
		public IMethodElement Convert(EventRemove remover) {
			if (remover == null) return null;
			Event parent = remover.Parent as Event;
			if (parent == null) return null;
			string name = string.Format("remove_{0}", parent.Name);
			// Removers mirror adders exactly apart from the remove_ prefix.
			LiteMethodElement lMethod = new LiteProcedureElement(name);
			ConvertLocation(lMethod, remover);
			ConvertFakeFlag(lMethod, remover);
			if (remover.HasImplicitVariable)
				lMethod.ImplicitVariable = ConvertBaseVariable(remover.ImplicitVariable);

			LanguageElementCollection getParameters = GetEventAccessorParameters(remover);
			if (getParameters != null && getParameters.Count > 0) {
				LiteParameterElementCollection pc = ConvertParameters(getParameters);
				lMethod.SetParameters(pc);
			}
			ConvertMemberFlags(lMethod, remover);
			ConvertElementNodes(lMethod, remover, remover.Nodes);
			ConvertElementAttributes(lMethod, remover);
			return lMethod;
		}
		public IFieldElement Convert(Variable variable) {
			if (variable == null) return null;
			// The type is cast directly, so a variable without a type reference gives a field with
			// a null type.
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);
			LiteFieldElement lField = null;
			// ASPX tag fields keep a link to the source node and also convert their child nodes.
			if (variable.IsAspxTag) {
				LiteAspxFieldElement lAspxField = new LiteAspxFieldElement(variable.Name, type);
				lAspxField.NodeLink = variable;
				lAspxField.IsRunAtServer = variable.IsRunAtServer;
				// The tag's child nodes go through the collect-and-attach pass, so nested
				// declarations can be wrapped as they are elsewhere.
				ConvertElementNodes(lAspxField, variable, variable.Nodes);
				lField = lAspxField;
			} else {
				lField = new LiteFieldElement(variable.Name, type);
			}
			// Array modifiers are set through the LiteFieldElement overload of ConvertModifiers,
			// which ignores an empty list.
			ConvertModifiers(lField, variable);
			lField.IsTypeDef				= variable.IsTypeDef;
			lField.IsObjectCreationInit		= variable.IsObjectCreationInit;
			lField.IsFixedSizeBuffer        = variable.IsFixedSizeBuffer;
			ConvertLocation(lField, variable);
			ConvertFakeFlag(lField, variable);
			ConvertMemberFlags(lField, variable);
			ConvertMemberQualifier(lField, variable);
			ConvertElementAttributes(lField, variable);
			return lField;
		}
		public IFieldElement Convert(InitializedVariable variable) {
			if (variable == null) return null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);
			// The initializer is converted before the field kind is chosen, since both kinds take
			// it in the constructor.
			LiteExpression val = ConvertExpression(variable.Expression);
			LiteInitializedFieldElement lField = null;
			// A const initialized variable becomes a const field that keeps its initializer value.
			if (variable.IsConst) {
				lField = new LiteConstFieldElement(variable.Name, type, val);
			} else {
				lField = new LiteInitializedFieldElement(variable.Name, type, val);
			}			
			lField.IsTypeDef				= variable.IsTypeDef;
			lField.IsObjectCreationInit		= variable.IsObjectCreationInit;
			lField.IsFixedSizeBuffer        = variable.IsFixedSizeBuffer;
			// Modifiers here are applied after the flags, unlike Convert(Variable), which sets
			// them first. Both set the same fields.
			ConvertModifiers(lField, variable);
			ConvertLocation(lField, variable);
			ConvertFakeFlag(lField, variable);
			ConvertMemberFlags(lField, variable);
			ConvertMemberQualifier(lField, variable);
			ConvertElementAttributes(lField, variable);
			return lField;
		}
		private void ConvertModifiers(LiteFieldElement element, BaseVariable var) {
			// This is the field counterpart of the statement overload. Both skip an empty result,
			// so earlier modifiers stay as they are.
			if (var == null || element == null) return;
			IElementCollection mods = ConvertElementList(var.ArrayNameModifiers);
			if (mods == null || mods.Count == 0) return;
			element.SetModifiers(mods);
		}
		public IEnumElement Convert(EnumElement element) {
			if (element == null) return null;
			LiteEnumElement lEnum = null;
			LiteExpression val = null;
			if (element.ValueExpression != null) val = ConvertExpression(element.ValueExpression);
			// A value expression that fails to convert counts as no value, and the one-argument
			// constructor is used.
			if (val == null) lEnum = new LiteEnumElement(element.Name);
			else lEnum = new LiteEnumElement(element.Name, val);
			ConvertLocation(lEnum, element);
			ConvertFakeFlag(lEnum, element);
			ConvertElementAttributes(lEnum, element);
			return lEnum;
		}
		public IFieldElement Convert(Const @const) {
			if (@const == null) return null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(@const.MemberTypeReference);
			LiteExpression val = ConvertExpression(@const.Value);
			// Always a const field. There is no IsConst test here, and the typedef,
			// object-creation and fixed-buffer flags are not copied.
			LiteConstFieldElement lField = new LiteConstFieldElement(@const.Name, type, val);
			ConvertLocation(lField, @const);
			ConvertFakeFlag(lField, @const);
			ConvertMemberFlags(lField, @const);
			ConvertMemberQualifier(lField, @const);
			ConvertElementAttributes(lField, @const);
			return lField;
		}
		public IVariableDeclarationStatement ConvertToStatement(QueryIdent ident) {
			if (ident == null) return null;
			LiteTypeReferenceExpression type = null;
			if (ident.MemberTypeReference != null)
				type = (LiteTypeReferenceExpression)Convert(ident.MemberTypeReference);
			LiteExpression val = null;
			if (ident.Expression != null)
				val = ConvertExpression(ident.Expression);
			// The constructor order here is type, then name, then value.
			// LiteVariableDeclarationStatement itself takes the name first.
			LiteVariableDeclarationStatement result = new LiteQueryIdent(type, ident.Name, val);
			ConvertLocation((LiteElement)result, ident);
			ConvertFakeFlag(result, ident);
			// The AccessSpecifiedElement overload of ConvertNameQualifier is used, which never
			// compares the qualifier with a Qualifier.
			ConvertNameQualifier(result, ident);
			// The statement overload of ConvertLocalDeclarationFlags adds implicit,
			// returned-value, iteration expression and array modifier data.
			ConvertLocalDeclarationFlags(result, ident);
			return result;
		}

		public IStatement ConvertToStatement(OptionStatement optionStatement) {
			if (optionStatement == null) return null;
			OptionState state = optionStatement.State;
			OptionType type = optionStatement.Type;
			// State and type are stored as they are. There is no body, expression or child to
			// convert.
			LiteOptionStatement result = new LiteOptionStatement(state, type);
			ConvertLocation(result, optionStatement);
			ConvertFakeFlag(result, optionStatement);
			return result;
		}

		public IVariableDeclarationStatement ConvertToStatement(Variable variable) {
			if (variable == null) return null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);
			// Local declarations reach this from ConvertStatement. Only IsTypeDef is copied
			// directly, and the remaining flags come from ConvertLocalDeclarationFlags.
			LiteVariableDeclarationStatement result = new LiteVariableDeclarationStatement(variable.Name, type);
			result.IsTypeDef = variable.IsTypeDef;
			ConvertLocation(result, variable);
			ConvertFakeFlag(result, variable);
			ConvertNameQualifier(result, variable);
			ConvertLocalDeclarationFlags(result, variable);
			return result;
		}
		public IVariableDeclarationStatement ConvertToStatement(InitializedVariable variable) {
			if (variable == null) return null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(variable.MemberTypeReference);
			LiteExpression exp = ConvertExpression(variable.Expression);
			LiteInitializedVariableStatement lStatement = null;
			// Const initialized locals become const declaration statements carrying the converted
			// value, just as the field path produces const fields.
			if (variable.IsConst) {
				lStatement = new LiteConstDeclarationStatement(variable.Name, type, exp);
			} else {
				lStatement = new LiteInitializedVariableStatement(variable.Name, type, exp);
			}
			lStatement.IsTypeDef				= variable.IsTypeDef;
			lStatement.IsObjectCreationInit		= variable.IsObjectCreationInit;
			lStatement.IsFixedSizeBuffer        = variable.IsFixedSizeBuffer;
			ConvertLocation(lStatement, variable);
			ConvertFakeFlag(lStatement, variable);
			ConvertNameQualifier((LiteVariableDeclarationStatement)lStatement, variable);
			ConvertLocalDeclarationFlags((LiteVariableDeclarationStatement)lStatement, variable);
			return lStatement;
		}

		public IMethodCallStatement ConvertToStatement(MethodCall methodCall) {
			if (methodCall == null) return null;
			// The call's Qualifier becomes the outer expression of the statement.
			LiteExpression outer = ConvertExpression(methodCall.Qualifier);
			LiteMethodCallStatement lStatement = new LiteMethodCallStatement(outer);
			ConvertHasBlock(lStatement, methodCall);
			ConvertLocation(lStatement, methodCall);
			ConvertFakeFlag(lStatement, methodCall);
			// Arguments that fail to convert are dropped, so positions can shift.
			LiteExpression[] args = ConvertExpressions(methodCall.Arguments);
			if (args != null) 
				for (int i = 0; i < args.Length; i++) {
					lStatement.AddArgument(args[i]);
				}
			return lStatement;
		}
		public IVariableDeclarationStatement ConvertToStatement(Const @const) {
			if (@const == null) return null;
			LiteTypeReferenceExpression type = (LiteTypeReferenceExpression)Convert(@const.MemberTypeReference);
			LiteExpression val = ConvertExpression(@const.Value);
			LiteConstDeclarationStatement lStatement = new LiteConstDeclarationStatement(@const.Name, type, val);
			ConvertLocation(lStatement, @const);
			ConvertFakeFlag(lStatement, @const);
			ConvertNameQualifier(lStatement, @const);
			// ConvertModifiers is called directly rather than ConvertLocalDeclarationFlags, so
			// implicit and returned-value flags are not copied for const declarations.
			ConvertModifiers(lStatement, @const);
			return lStatement;
		}
		public IUsingStatement ConvertToStatement(UsingStatement st) {
			if (st == null) return null;
			LiteUsingStatement lStatement = new LiteUsingStatement();
			if (st.Initializers != null) {
				for (int i = 0; i < st.Initializers.Count; i++) {
					// Initializers go through ConvertElement, so local declarations and plain
					// expressions are both accepted. Results that are not LiteElements are
					// skipped.
					LiteElement init = ConvertElement(st.Initializers[i]) as LiteElement;
					if (init != null)
						lStatement.AddInitializer(init);
				}
			}
			ConvertHasBlock(lStatement, st);
			ConvertLocation(lStatement, st);
			ConvertFakeFlag(lStatement, st);
			// The body's collect-and-attach pass may add a fake statement wrapper when the body
			// declares locals or usings.
			ConvertElementNodes(lStatement, st, st.Nodes);
			return lStatement;
		}
		public IFixedStatement ConvertToStatement(Fixed st) {
			if (st == null) return null;
			LiteFixedStatement lStatement = new LiteFixedStatement();
			if (st.DetailNodeCount > 0) {
				for (int i = 0, count = st.DetailNodeCount; i < count; i++) {
					LanguageElement detail = st.DetailNodes[i] as LanguageElement;
					if (detail != null) {
						// A local variable detail node takes ConvertElement's statement path and
						// comes back as a declaration statement. Any other result fails the
						// as-cast and is ignored.
						LiteVariableDeclarationStatement loop = ConvertElement(detail) as LiteVariableDeclarationStatement;
						if (loop != null) {
							lStatement.AddInitializer(loop);
						}
					}
				}
			}
			ConvertHasBlock(lStatement, st);
			ConvertLocation(lStatement, st);
			ConvertFakeFlag(lStatement, st);
			ConvertElementNodes(lStatement, st, st.Nodes);
			return lStatement;
		}
		public IWithStatement ConvertToStatement(With with) {
			if (with == null) return null;
			// With, Lock, Do and While share one pattern: convert the controlling expression,
			// build the statement around it, then add the block flag, location, fake flag and
			// body.
			LiteExpression exp = ConvertExpression(with.Expression);
			LiteWithStatement lStatement = new LiteWithStatement(exp);
			ConvertHasBlock(lStatement, with);
			ConvertLocation(lStatement, with);
			ConvertFakeFlag(lStatement, with);
			ConvertElementNodes(lStatement, with, with.Nodes);
			return lStatement;
		}
		public ILockStatement ConvertToStatement(Lock lockSt) {
			if (lockSt == null)	return null;
			LiteExpression exp = ConvertExpression(lockSt.Expression);
			LiteLockStatement lStatement = new LiteLockStatement(exp);
			ConvertHasBlock(lStatement, lockSt);
			ConvertLocation(lStatement, lockSt);
			ConvertFakeFlag(lStatement, lockSt);
			ConvertElementNodes(lStatement, lockSt, lockSt.Nodes);
			return lStatement;
		}
		public IDoStatement ConvertToStatement(Do doSt) {
			if (doSt == null) return null;
			LiteExpression exp = ConvertExpression(doSt.Condition);
			LiteDoStatement lStatement = new LiteDoStatement(exp);
			ConvertHasBlock(lStatement, doSt);
			ConvertLocation(lStatement, doSt);
			ConvertFakeFlag(lStatement, doSt);
			ConvertElementNodes(lStatement, doSt, doSt.Nodes);
			return lStatement;
		}
		public IWhileStatement ConvertToStatement(While whileSt) {
			if (whileSt == null) return null;
			LiteExpression exp = ConvertExpression(whileSt.Condition);
			LiteWhileStatement lStatement = new LiteWhileStatement(exp);
			ConvertHasBlock(lStatement, whileSt);
			ConvertLocation(lStatement, whileSt);
			ConvertFakeFlag(lStatement, whileSt);
			ConvertElementNodes(lStatement, whileSt, whileSt.Nodes);
			return lStatement;
		}
		public IContinueStatement ConvertToStatement(Continue st) {
			if (st == null) return null;
			// Continue and Break carry nothing beyond location and fake flag, and they do not copy
			// a block flag.
			LiteContinueStatement lStatement = new LiteContinueStatement();
			ConvertLocation(lStatement, st);
			ConvertFakeFlag(lStatement, st);
			return lStatement;
		}
		public IBreakStatement ConvertToStatement(Break st) {
			if (st == null) return null;
			LiteBreakStatement lStatement = new LiteBreakStatement();
			ConvertLocation(lStatement, st);
			ConvertFakeFlag(lStatement, st);
			return lStatement;
		}
		public IForEachStatement ConvertToStatement(ForEach foreachSt) {
			if (foreachSt == null) return null;
			LiteVariableDeclarationStatement decl = null;
			// The loop variable is taken only from the first detail node, and only when that node
			// is a Variable.
			if (foreachSt.DetailNodeCount > 0 && foreachSt.DetailNodes[0] is Variable) {
				// A local Variable converts to a declaration statement through ConvertElement. A
				// non-local one would convert to a field, and the as-cast would give null.
				decl = ConvertElement(foreachSt.DetailNodes[0] as Variable) as LiteVariableDeclarationStatement;
			}
			// Expression and NextExpression are converted independently, and either may be null.
			LiteExpression inner = ConvertExpression(foreachSt.Expression);
			LiteExpression nextExpression = ConvertExpression(foreachSt.NextExpression);
			LiteForEachStatement lStatement = new LiteForEachStatement(decl, inner, nextExpression);
			ConvertHasBlock(lStatement, foreachSt);
			ConvertLocation(lStatement, foreachSt);
			ConvertFakeFlag(lStatement, foreachSt);
			ConvertElementNodes(lStatement, foreachSt, foreachSt.Nodes);
			return lStatement;
		}
		public IForStatement ConvertToStatement(For forSt) {
			if (forSt == null) return null;
			LiteForStatement lStatement = new LiteForStatement();
			// Initializers go through ConvertElementList, so failed ones are dropped. Next
			// expressions and incrementors below keep null slots instead.
			lStatement.Initializers = ConvertElementList(forSt.Initializers);
			lStatement.Condition = ConvertExpression(forSt.Condition);
			lStatement.ToExpression = ConvertExpression(forSt.ToExpression);
			lStatement.StepExpression = ConvertExpression(forSt.StepExpression);

			if (forSt.NextExpressionList != null) {
				for (int i = 0, count = forSt.NextExpressionList.Count; i < count; i++) {
					LanguageElement next = forSt.NextExpressionList[i] as LanguageElement;
					if (next != null) {
						// A next expression that fails to convert is still added as null, so
						// positions are preserved.
						LiteExpression nextExpression = ConvertElement(next) as LiteExpression;
						lStatement.AddNextExpression(nextExpression);
					}
				}
			}
			if (forSt.Incrementors != null) {
				for (int i = 0, count = forSt.Incrementors.Count; i < count; i++) {
					// Incrementors convert through ConvertElement rather than ConvertExpression,
					// and any result that is not an expression is added as null.
					LiteExpression e = ConvertElement(forSt.Incrementors[i]) as LiteExpression;
					lStatement.AddIncrementor(e);
				}
			}
			ConvertHasBlock(lStatement, forSt);
			ConvertLocation(lStatement, forSt);
			ConvertFakeFlag(lStatement, forSt);
			ConvertElementNodes(lStatement, forSt, forSt.Nodes);
			return lStatement;
		}
		public IIfStatement ConvertToStatement(If ifSt) {
			if (ifSt == null) return null;
			// Condition is cast to Expression first, so a condition of another kind converts to
			// null and the statement keeps a null condition.
			LiteExpression condition = ConvertExpression(ifSt.Condition as Expression);
			LiteIfStatement lStatement = new LiteIfStatement(condition);
			ConvertHasBlock(lStatement, ifSt);
			ConvertLocation(lStatement, ifSt);
			ConvertFakeFlag(lStatement, ifSt);
			ConvertElementNodes(lStatement, ifSt, ifSt.Nodes);
			return lStatement;
		}
		public IElseIfStatement ConvertToStatement(ElseIf st) {
			if (st == null) return null;
			// Else-if conditions follow the same rule as if conditions.
			LiteExpression condition = ConvertExpression(st.Condition as Expression);
			LiteElseIfStatement lStatement = new LiteElseIfStatement(condition);
			ConvertHasBlock(lStatement, st);
			ConvertLocation(lStatement, st);
			ConvertFakeFlag(lStatement, st);
			ConvertElementNodes(lStatement, st, st.Nodes);
			return lStatement;
		}
		public IElseStatement ConvertToStatement(Else st) {
			if (st == null) return null;
			// An else carries no condition. Only the block flag, location and body are taken.
			LiteElseStatement lStatement = new LiteElseStatement();
			ConvertHasBlock(lStatement, st);
			ConvertLocation(lStatement, st);
			ConvertFakeFlag(lStatement, st);
			ConvertElementNodes(lStatement, st, st.Nodes);
			return lStatement;
		}
		public ICatchStatement ConvertToStatement(Catch catchSt) {
			if (catchSt == null) return null;
			LiteElement parameter = null;
			// The first detail node, if any, is taken as the caught parameter or exception
			// declaration.
			if (catchSt.DetailNodeCount > 0) {
				// ConvertElement lets the first detail node be a local variable, which becomes a
				// declaration statement, or any other convertible node.
				parameter = ConvertElement(catchSt.DetailNodes[0] as LanguageElement) as LiteElement;
			}
			LiteCatchStatement lStatement = new LiteCatchStatement(parameter);
			ConvertHasBlock(lStatement, catchSt);
			ConvertLocation(lStatement, catchSt);
			ConvertFakeFlag(lStatement, catchSt);
			ConvertElementNodes(lStatement, catchSt, catchSt.Nodes);
			return lStatement;
		}
		public IFinallyStatement ConvertToStatement(Finally finallySt) {
			if (finallySt == null) return null;
			// A finally holds only its body.
			LiteFinallyStatement lStatement = new LiteFinallyStatement();
			ConvertHasBlock(lStatement, finallySt);
			ConvertLocation(lStatement, finallySt);
			ConvertFakeFlag(lStatement, finallySt);
			ConvertElementNodes(lStatement, finallySt, finallySt.Nodes);
			return lStatement;
		}
		public ITryStatement ConvertToStatement(Try trySt) {
			if (trySt == null)	return null;
			// The try element is built with no clauses. Only its body nodes are converted here.
			LiteTryStatement lStatement = new LiteTryStatement();
			ConvertHasBlock(lStatement, trySt);
			ConvertLocation(lStatement, trySt);
			ConvertFakeFlag(lStatement, trySt);
			ConvertElementNodes(lStatement, trySt, trySt.Nodes);
			return lStatement;
		}
		public ICaseClauseStatement ConvertToStatement(CaseClause caseClause) {
			if (caseClause == null) return null;
			// Both bounds are optional and stay null when absent. A clause carries no body.
			LiteExpression startValue = caseClause.StartExpression == null ? null : ConvertExpression(caseClause.StartExpression);
			LiteExpression endValue = caseClause.EndExpression == null ? null : ConvertExpression(caseClause.EndExpression);
			LiteCaseClauseStatement lStatement = new LiteCaseClauseStatement(startValue, endValue);
			ConvertLocation(lStatement, caseClause);
			ConvertFakeFlag(lStatement, caseClause);
			return lStatement;
		}

		/// <summary>
		/// Entries that are not case clauses, or that fail to convert, are skipped.
		/// </summary>
		private LiteCaseClauseCollection ConvertCaseClauseCollection(NodeList clauses) {
			LiteCaseClauseCollection result = new LiteCaseClauseCollection();
			if (clauses == null)
				return result;
			for (int i = 0; i < clauses.Count; i++) {
				// The as-cast hands null to ConvertToStatement for non-clause entries, and that
				// overload returns null.
				LiteCaseClauseStatement converted = ConvertToStatement(clauses[i] as CaseClause) as LiteCaseClauseStatement;
				if (converted != null)
					result.Add(converted);
			}
			return result;
		}

		public ICaseClausesList ConvertToStatement(CaseClausesList clausesList) {
			if (clausesList == null) return null;
			// The clause list is converted before the list element is built. A null Clauses value
			// gives an empty clause collection.
			LiteCaseClauseCollection lCollection = ConvertCaseClauseCollection(clausesList.Clauses);
			LiteCaseClausesList lStatement = new LiteCaseClausesList(lCollection);
			ConvertLocation(lStatement, clausesList);
			ConvertFakeFlag(lStatement, clausesList);
			return lStatement;
		}
		public ICaseStatement ConvertToStatement(Case caseSt) {
			if (caseSt == null) return null;
			LiteCaseStatement lStatement = null;
			// A case with a single expression stores that expression. Otherwise it stores the
			// clause list, which covers ranges and multiple values.
			if (caseSt._Expression != null) {
				LiteExpression expression = ConvertExpression(caseSt._Expression);
				lStatement = new LiteCaseStatement(expression);
			} else {
				// When CaseClauses is null, ConvertToStatement returns null and the case holds a
				// null clause list.
				LiteCaseClausesList clausesList = ConvertToStatement(caseSt.CaseClauses) as LiteCaseClausesList;
				lStatement = new LiteCaseStatement(clausesList);
			}
			if (lStatement != null)
				lStatement.IsDefault = caseSt.IsDefault;
			ConvertLocation(lStatement, caseSt);
			ConvertFakeFlag(lStatement, caseSt);
			// The case body goes through the collect-and-attach pass like other block statements.
			ConvertElementNodes(lStatement, caseSt, caseSt.Nodes);
			return lStatement;
		}
		public ISwitchStatement ConvertToStatement(Switch switchSt) {
			if (switchSt == null) return null;
			LiteExpression exp = ConvertExpression(switchSt.Expression);
			LiteSwitchStatement lStatement = new LiteSwitchStatement(exp);
			// Only Case nodes are taken. Anything else directly under the switch is ignored.
			for (int i = 0, count = switchSt.NodeCount; i < count; i++) {
				Case loop = switchSt.Nodes[i] as Case;
				if (loop != null) {
					LiteCaseStatement l = ConvertToStatement(loop) as LiteCaseStatement;
					// Cases are added through AddCaseStatement rather than as general children.
					// The switch has no block flag or body conversion of its own.
					if (l != null) lStatement.AddCaseStatement(l);
				}
			}
			ConvertLocation(lStatement, switchSt);
			ConvertFakeFlag(lStatement, switchSt);
			return lStatement;
		}
		private LiteReturnStatementBase GetLiteReturnStatement(Return returnStatement) {
			Expression outer = returnStatement.Expression;
			// A return without a value becomes a distinct empty-return element rather than a
			// return holding null.
			if (outer == null)
				return new LiteEmptyReturnStatement();
			// A value that fails to convert still produces a LiteReturnStatement, holding null,
			// rather than an empty return.
			LiteExpression @in = ConvertExpression(outer);
			LiteReturnStatement result = new LiteReturnStatement(@in);
			return result;
		}
		private LiteThrowStatement GetLiteThrowStatement(Throw throwStatement) {
			Expression exp = throwStatement.Expression;
			// A throw without an expression is a throw holding null, not a separate element type
			// as with an empty return.
			LiteExpression inner = exp == null ? null : ConvertExpression(exp);
			return new LiteThrowStatement(inner);
		}
		public IReturnStatement ConvertToStatement(Return returnStatement) {
			if (returnStatement == null) return null;
			LiteReturnStatementBase lStatement = GetLiteReturnStatement(returnStatement);
			ConvertLocation(lStatement, returnStatement);
			ConvertFakeFlag(lStatement, returnStatement);
			return lStatement;
		}

		public IThrowStatement ConvertToStatement(Throw throwStatement) {
			if (throwStatement == null) return null;
			LiteThrowStatement lStatement = GetLiteThrowStatement(throwStatement);
			ConvertLocation(lStatement, throwStatement);
			ConvertFakeFlag(lStatement, throwStatement);
			return lStatement;
		}
		public IYieldReturnStatement ConvertToStatement(YieldReturn yieldStatement) {
			if (yieldStatement == null) return null;
			// The yielded value is converted even if missing, in which case the statement holds
			// null.
			LiteExpression exp = ConvertExpression(yieldStatement.Expression);
			LiteYieldReturnStatement lStatement = new LiteYieldReturnStatement(exp);
			ConvertLocation(lStatement, yieldStatement);
			ConvertFakeFlag(lStatement, yieldStatement);
			return lStatement;
		}
		public IYieldBreakStatement ConvertToStatement(YieldBreak yieldStatement) {
			if (yieldStatement == null) return null;
			LiteYieldBreakStatement lStatement = new LiteYieldBreakStatement();
			ConvertLocation(lStatement, yieldStatement);
			ConvertFakeFlag(lStatement, yieldStatement);
			return lStatement;
		}
		public IStatement ConvertToStatement(NestedMethod nested) {
			if (nested == null) return null;
			LiteFakeStatement lStatement = new LiteFakeStatement();
			// A nested method becomes a fake statement, not a method. Its location follows the
			// fake-statement rule, and its nodes are converted into it.
			ConvertFakeStatementLocation(lStatement, nested);
			ConvertFakeFlag(lStatement, nested);
			ConvertElementNodes(lStatement, nested, nested.Nodes);
			return lStatement;
		}
		public IAddHandlerStatement ConvertToStatement(AddHandler addHandler) {
			if (addHandler == null) return null;
			// Expression and AddressExpression are converted independently, and either may be
			// null.
			LiteExpression exp = ConvertExpression(addHandler.Expression);
			LiteExpression addressExpression = ConvertExpression(addHandler.AddressExpression);
			LiteAddHandlerStatement lStatement = new LiteAddHandlerStatement(exp, addressExpression);
			ConvertLocation(lStatement, addHandler);
			ConvertFakeFlag(lStatement, addHandler);
			return lStatement;
		}
		public IRemoveHandlerStatement ConvertToStatement(RemoveHandler removeHandler) {
			if (removeHandler == null) return null;
			LiteExpression exp = ConvertExpression(removeHandler.Expression);
			LiteExpression addressExpression = ConvertExpression(removeHandler.AddressExpression);
			LiteRemoveHandlerStatement lStatement = new LiteRemoveHandlerStatement(exp, addressExpression);
			ConvertLocation(lStatement, removeHandler);
			ConvertFakeFlag(lStatement, removeHandler);
			return lStatement;
		}
		public IStatement ConvertToStatement(Assignment assignment) {
			if (assignment == null) return null;
			LiteExpression left = null;
			// Each side is converted only when present, and the operator is kept as its enum
			// value.
			if (assignment.LeftSide != null)
				left = ConvertExpression(assignment.LeftSide);
			LiteExpression right = null;
			if (assignment.Expression != null)
				right = ConvertExpression(assignment.Expression);
			LiteAssignmentStatement lStatement = new LiteAssignmentStatement(left, assignment.AssignmentOperator, right);
			ConvertLocation(lStatement, assignment);
			ConvertFakeFlag(lStatement, assignment);
			return lStatement;
		}
		public IStatement ConvertToStatement(NamespaceReference reference) {
			if (reference == null) return null;
			LiteNamespaceReference nsReference = null;
			// This check is always true here, because null was already rejected above.
			if (reference != null)
				nsReference = Convert(reference) as LiteNamespaceReference;
			// The wrapper is built even when the reference converts to null.
			LiteUsingDeclarationStatement result = new LiteUsingDeclarationStatement(nsReference);
			ConvertLocation(result, reference);
			ConvertFakeFlag(result, reference);
			return result;
		}
		public INamespaceReference Convert(NamespaceReference reference) {
			if (reference == null) return null;
			LiteElementReferenceExpression alias = null;
			LiteExpression res = null;
			LiteNamespaceReference result = null;
			int detailNodesCount = reference.DetailNodeCount;
			// XML namespace imports keep their prefix and namespace name. An alias needs at least
			// two detail nodes, the alias and its target. With no detail nodes the result is null,
			// and a location cannot be recorded for it.
			if (reference.ElementType == LanguageElementType.XmlNamespaceReference) {
				if (reference.DetailNodeCount > 0)
					res = ConvertExpression(reference.DetailNodes[0] as Expression);
				// The as-cast protects against a node whose ElementType says XML but whose class
				// differs. That case returns null.
				XmlNamespaceReference xmlRef = reference as XmlNamespaceReference;
				if (xmlRef == null) return null;
				string name = xmlRef.Name;
				string namespaceName = xmlRef.NamespaceName;
				result = new LiteXmlNamespaceReference(name, namespaceName, res);
			} else if (reference.IsAlias && detailNodesCount >= 2) {
				alias = ConvertExpression(reference.DetailNodes[0] as Expression) as LiteElementReferenceExpression;
				res = ConvertExpression(reference.DetailNodes[1] as Expression);
				result = new LiteAliasReference(alias, res);
			} else if (detailNodesCount > 0) {
				// Only the first detail node is used as the referenced expression. The reference
				// keeps its own Name as well.
				res = ConvertExpression(reference.DetailNodes[0] as Expression);
				result = new LiteNamespaceReference(reference.Name, res);
			}
			ConvertLocation(result, reference);
			ConvertFakeFlag(result, reference);
			return result;
		}
		public IAttributeElement Convert(Attribute attr) {
			if (attr == null)	return null;
			LiteExpression qualifier = null;
			// The qualifier is converted only when present.
			if (attr.Qualifier != null)
				qualifier = ConvertExpression(attr.Qualifier);
			LiteAttributeElement lAttribute = new LiteAttributeElement(attr.Name, qualifier);
			ConvertLocation(lAttribute, attr);
			ConvertFakeFlag(lAttribute, attr);
			// Arguments that fail to convert are dropped, so named and positional arguments can
			// move forward.
			LiteExpression[] args = ConvertExpressions(attr.Arguments);
			if (args != null) 
				for (int i = 0; i < args.Length; i++) {
					lAttribute.AddArgument(args[i]);
				}
			return lAttribute;
		}
		public IAddressOfExpression Convert(AddressOfExpression expression) {
			if (expression == null) return null;
			// The operand is converted first and wrapped, so the lite element only records what is
			// being addressed.
			LiteExpression inner = ConvertExpression(expression.Expression);
			LiteAddressOfExpression lExpression = new LiteAddressOfExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IAnonymousMethodExpression Convert(AnonymousMethodExpression expression) {
			if (expression == null) return null;
			LiteAnonymousMethodExpression lExpression = new LiteAnonymousMethodExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			// Parameters come only from Parameters, and only Nodes are converted as the body, so
			// parameters are not converted twice.
			lExpression.AddParameters(ConvertParameters(expression.Parameters));
			ConvertElementNodes(lExpression, expression, expression.Nodes);
			return lExpression;
		}
		/// <summary>
		/// Converts the location, the fake flag and the detail nodes shared by query clauses.
		/// </summary>
		private void ConvertBaseSqlExpression(LiteElement lite, QueryExpressionBase expression) {
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
			ConvertElementNodes(lite, expression, expression.DetailNodes);
		}

		public IExpression Convert(FromExpression expression) {
			if (expression == null) return null;
			LiteFromExpression lExpression = new LiteFromExpression();
			// Only InExpressions are converted. Besides them, only the location and fake flag are
			// read.
			LiteExpression[] inExpressions = ConvertExpressions(expression.InExpressions);
			if (inExpressions != null)
				for (int i = 0; i < inExpressions.Length; i++)
					lExpression.AddInExpression(inExpressions[i]);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		
		public IExpression Convert(AggregateExpression expression) {
			if (expression == null) return null;
			LiteAggregateExpression lExpression = new LiteAggregateExpression();
			LiteExpression[] inExpressions = ConvertExpressions(expression.InExpressions);
			if (inExpressions != null)
				for (int i = 0; i < inExpressions.Length; i++)
					lExpression.AddInExpression(inExpressions[i]);
			LiteExpression[] queryOperators = ConvertExpressions(expression.QueryOperators);
			// The converted query operators are handed over as a whole array, in source order.
			lExpression.AddQueryOperators(queryOperators);
			IElementCollection intoElements = ConvertElementList(expression.IntoElements);
			// Into elements convert through ConvertElementList and are handed over as one
			// collection.
			lExpression.AddIntoElements(intoElements);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}

		public IExpression Convert(InExpression expression) {
			if (expression == null) return null;
			// The range variable goes through ConvertElement and must come back as a
			// LiteQueryIdent. Any other result is stored as null.
			LiteQueryIdent queryIdent = ConvertElement(expression.QueryIdent) as LiteQueryIdent;
			LiteExpression inTerm = ConvertExpression(expression.Expression);
			LiteInExpression lExpression = new LiteInExpression(queryIdent, inTerm);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}

		/// <summary>
		/// Shared by the join and join-into conversions, so both record the in-expression, join
		/// expressions and equals expressions the same way.
		/// </summary>
		private void ConvertJoinExpressionBase(JoinExpressionBase expression, LiteJoinExpression lite) {
			if (expression == null || lite == null) return;
			// The in-expression must convert to a LiteInExpression, otherwise it is stored as
			// null.
			LiteInExpression inExpression = ConvertExpression(expression.InExpression) as LiteInExpression;
			LiteExpression[] joinExpressions = ConvertExpressions(expression.JoinExpressions);
			LiteExpression[] equalsExpressions = ConvertExpressions(expression.EqualsExpressions);

			lite.SetInExpression(inExpression);
			if (joinExpressions != null)
				for (int i = 0; i < joinExpressions.Length; i++)
					lite.AddJoinExpression(joinExpressions[i]);
			if (equalsExpressions != null)
				for (int i = 0; i < equalsExpressions.Length; i++)
					lite.AddEqualsExpression(equalsExpressions[i]);
			ConvertLocation(lite, expression);
			ConvertFakeFlag(lite, expression);
		}

		public IExpression Convert(JoinExpression expression) {
			if (expression == null) return null;
			LiteJoinExpression lExpression = new LiteJoinExpression();
			ConvertJoinExpressionBase(expression, lExpression);
			return lExpression;
		}

		public IExpression Convert(JoinIntoExpression expression) {
			if (expression == null) return null;
			LiteJoinIntoExpression lExpression = new LiteJoinIntoExpression();
			ConvertJoinExpressionBase(expression, lExpression);
			// Into elements are converted after the shared join parts. Entries that are not
			// LiteElements are passed on as null.
			IElementCollection intoElements = ConvertElementList(expression.IntoElements);
			if (intoElements != null)
				for (int i = 0; i < intoElements.Count; i++)
					lExpression.AddIntoElement(intoElements[i] as LiteElement);
			return lExpression;
		}

		public IExpression Convert(QueryExpression expression) {
			if (expression == null) return null;
			LiteQueryExpression lExpression = new LiteQueryExpression();
			// The translation is converted only for a query that is not itself a translation,
			// which keeps translations from nesting.
			if (!expression.IsTranslation) {
				Expression translation = expression.Translation;
				LiteExpression translationExpression = ConvertExpression(translation);
				lExpression.Translation = translationExpression;
			}
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			// The query's DetailNodes, not its Nodes, are converted as its children through the
			// collect-and-attach pass.
			ConvertElementNodes(lExpression, expression, expression.DetailNodes);
			return lExpression;
		}

		public IExpression Convert(LetExpression expression) {
			if (expression == null) return null;
			// Declarations go through ConvertLanguageElements, so failed ones are dropped and the
			// rest keep their order.
			LiteElementCollection decls = ConvertLanguageElements(expression.Declarations);
			LiteLetExpression lExpression = new LiteLetExpression();
			if (decls != null)
				for (int i = 0; i < decls.Count; i++)
					lExpression.AddDeclaration(decls[i]);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}

		public IExpression Convert(WhereExpression expression) {
			if (expression == null) return null;
			// Only the where clause is converted. There are no children.
			LiteExpression whereClause = ConvertExpression(expression.WhereClause);
			LiteWhereExpression lExpression = new LiteWhereExpression(whereClause);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}

		public IExpression Convert(OrderingExpression expression) {
			if (expression == null) return null;
			LiteExpression orderingExpression = ConvertExpression(expression.Ordering);
			// Order is copied as it is, and only the ordering expression is converted.
			LiteOrderingExpression lExpression = new LiteOrderingExpression(expression.Order, orderingExpression);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}

		public IExpression Convert(OrderByExpression expression) {
			if (expression == null) return null;
			LiteOrderByExpression lExpression = new LiteOrderByExpression();
			// Failed orderings are dropped, so later keys move forward.
			LiteExpression[] orderings = ConvertExpressions(expression.Orderings);
			if (orderings != null)
				for (int i = 0; i < orderings.Length; i++)
					lExpression.AddOrdering(orderings[i]);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IExpression Convert(GroupByExpression expression) {
			if (expression == null) return null;
			// Group, by and into lists convert independently, and a null list adds nothing.
			LiteElementCollection groups = ConvertLanguageElements(expression.GroupList);
			LiteElementCollection bys = ConvertLanguageElements(expression.ByList);
			LiteElementCollection intoElements = ConvertLanguageElements(expression.IntoElements);
			LiteGroupByExpression lExpression = new LiteGroupByExpression();
			if (groups != null)
				for (int i = 0; i < groups.Count; i++)
					lExpression.AddGroupElement(groups[i]);
			if (bys != null)
				for (int i = 0; i < bys.Count; i++)
					lExpression.AddByElement(bys[i]);
			if (intoElements != null)
				for (int i = 0; i < intoElements.Count; i++)
					lExpression.AddIntoElement(intoElements[i]);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IExpression Convert(ReDimExpression expression) {
			if (expression == null) return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			// Modifiers go through ConvertLanguageElements, so only results that are LiteElements
			// are kept.
			LiteElementCollection modifiers = ConvertLanguageElements(expression.Modifiers);
			LiteReDimExpression lExpression = new LiteReDimExpression();
			lExpression.SetExpression(inner);
			if (modifiers != null)
				for (int i = 0; i < modifiers.Count; i++)
					lExpression.AddModifier(modifiers[i]);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IExpression Convert(SelectExpression expression) {
			if (expression == null) return null;
			// Returned elements that fail to convert are dropped.
			LiteElementCollection returns = ConvertLanguageElements(expression.ReturnedElements);
			LiteSelectExpression lExpression = new LiteSelectExpression();
			if (returns != null)
				for (int i = 0; i < returns.Count; i++)
					lExpression.AddReturnedElement(returns[i]);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		/// <summary>
		/// Null input gives null. Elements that do not convert to a LiteElement are dropped.
		/// </summary>
		private LiteElementCollection ConvertLanguageElements(LanguageElementCollection coll) {
			if (coll == null) return null;
			LiteElementCollection list = new LiteElementCollection();
			for (int i = 0; i < coll.Count; i++) {
				LiteElement element = ConvertElement(coll[i]) as LiteElement;
				if (element != null) list.Add(element);
			}

			return list;
		}
		public IExpression Convert(IntoExpression expression) {
			if (expression == null) return null;
			// The target must convert to a LiteQueryIdent, otherwise the into expression holds
			// null.
			LiteQueryIdent intoTarget = ConvertElement(expression.IntoTarget) as LiteQueryIdent;
			LiteIntoExpression lExpression = new LiteIntoExpression(intoTarget);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IAnonymousMethodExpression Convert(LambdaExpression expression) {
			if (expression == null)	return null;
			LiteLambdaExpression lambdaExpression = new LiteLambdaExpression();
			ConvertLocation(lambdaExpression, expression);
			ConvertFakeFlag(lambdaExpression, expression);
			// Same shape as the anonymous method conversion: parameters from Parameters, body from
			// Nodes. The result is returned as IAnonymousMethodExpression.
			lambdaExpression.AddParameters(ConvertParameters(expression.Parameters));
			ConvertElementNodes(lambdaExpression, expression, expression.Nodes);
			return lambdaExpression;
		}
		public IArgumentDirectionExpression Convert(ArgumentDirectionExpression expression) {
			if (expression == null)	return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			// Direction is passed to the constructor together with the converted operand.
			LiteArgumentDirectionExpression lExpression = new LiteArgumentDirectionExpression(expression.Direction, inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IArrayCreateExpression Convert(ArrayCreateExpression expression) {
			if (expression == null) return null;
			// BaseType and Initializer are narrowed by as-casts, so a result of another kind is
			// stored as null.
			LiteTypeReferenceExpression type = ConvertExpression(expression.BaseType) as LiteTypeReferenceExpression;
			LiteArrayInitializerExpression initializer = ConvertExpression(expression.Initializer) as LiteArrayInitializerExpression;

			LiteArrayCreateExpression lExpression = new LiteArrayCreateExpression(type, initializer);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);

			if (expression.Dimensions != null)
				for (int i = 0, count = expression.Dimensions.Count; i < count; i++) {
					LiteExpression dimention = ConvertExpression(expression.Dimensions[i]);
					// Dimensions keep null entries, so positions match the source.
					// ConvertExpressions would drop them instead.
					lExpression.AddDimension(dimention);
				}

			return lExpression;
		}
		public IArrayInitializerExpression Convert(ArrayInitializerExpression expression) {
			if (expression == null) return null;
			LiteArrayInitializerExpression lExpression = new LiteArrayInitializerExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);

			if (expression.Initializers != null)
				for (int i = 0, count = expression.Initializers.Count; i < count; i++) {
					LiteExpression initializer = ConvertExpression(expression.Initializers[i]);
					// Array initializer entries also keep null slots, so element positions match
					// the source.
					lExpression.AddInitializer(initializer);
				}
			return lExpression;
		}
		public IAssignmentExpression Convert(AssignmentExpression expression) {
			if (expression == null)	return null;
			LiteExpression left = ConvertExpression(expression.LeftSide);
			AssignmentOperatorType operation = expression.AssignmentOperator;
			LiteExpression right = ConvertExpression(expression.RightSide);
			// Both sides and the operator enum go to the constructor, and the operator is not
			// rewritten.
			LiteAssignmentExpression lExpression = new LiteAssignmentExpression(left, operation, right);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IAttributeVariableInitializer Convert(AttributeVariableInitializer expression) {
			if (expression == null) return null;
			LiteExpression left = ConvertExpression(expression.LeftSide);
			LiteExpression right = ConvertExpression(expression.RightSide);
			// Left and right sides are converted independently and either may be null.
			LiteAttributeVariableInitializer lExpression = new LiteAttributeVariableInitializer(left, right);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IBaseReferenceExpression Convert(BaseReferenceExpression expression) {
			if (expression == null)	return null;
			// Base and this references carry nothing beyond location and fake flag.
			LiteBaseReferenceExpression lExpression = new LiteBaseReferenceExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IThisReferenceExpression Convert(ThisReferenceExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteThisReferenceExpression lExpression = new LiteThisReferenceExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IEqualsExpression Convert(EqualsExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression left = ConvertExpression(expression.LeftSide);
			LiteExpression right = ConvertExpression(expression.RightSide);
			// Equality keeps its own lite type, separate from binary and relational operations.
			LiteEqualsExpression lExpression = new LiteEqualsExpression(left, right);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IBinaryOperatorExpression Convert(BinaryOperatorExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression left = ConvertExpression(expression.LeftSide);
			LiteExpression right = ConvertExpression(expression.RightSide);
			LiteBinaryOperatorExpression lExpression = new LiteBinaryOperatorExpression(left, right);
			BinaryOperatorType oper = expression.BinaryOperator;
			// The whole expression range is used as the first name range, because the operator
			// token has no separate range here.
			lExpression.SetFirstNameRange((TextRange)expression.Range);
			// The operator is set after the range, and the lite element does not validate it
			// against the operands.
			lExpression.BinaryOperator = oper;
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ICheckedExpression Convert(CheckedExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression inner = ConvertExpression(expression.Expression);
			LiteCheckedExpression lExpression = new LiteCheckedExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IUncheckedExpression Convert(UncheckedExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression inner = ConvertExpression(expression.Expression);
			LiteUncheckedExpression lExpression = new LiteUncheckedExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IConditionalExpression Convert(ConditionalExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression condition = ConvertExpression(expression.Condition);
			LiteExpression trueExpression = ConvertExpression(expression.TrueExpression);
			// All three parts are converted, in the order condition, true and false.
			LiteExpression falseExpression = ConvertExpression(expression.FalseExpression);
			LiteConditionalExpression lExpression = new LiteConditionalExpression(condition, trueExpression, falseExpression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IConditionalExpression Convert(IfOperatorExpression expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression condition = ConvertExpression(expression.Condition);
			// Only the condition and the false expression are converted. The if-operator lite
			// element takes no true branch.
			LiteExpression falseExpression = ConvertExpression(expression.FalseExpression);
			LiteIfOperatorExpression lExpression = new LiteIfOperatorExpression(condition, falseExpression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IConditionalTypeCast Convert(ConditionalTypeCast expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression left = ConvertExpression(expression.LeftSide);
			LiteExpression right = ConvertExpression(expression.RightSide);
			LiteConditionalTypeCast lExpression = new LiteConditionalTypeCast(left, right);
			// IsIfOperator is copied so the two source forms stay distinct on one lite type.
			lExpression.IsIfOperator = expression.IsIfOperator;
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IDefaultValueExpression Convert(DefaultValueExpression expression) {
			if (expression == null)	return null;
			// TypeReference must convert to a type reference, otherwise the element holds null.
			LiteTypeReferenceExpression inner = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteDefaultValueExpression lExpression = new LiteDefaultValueExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;			
		}
		public IIsExpression Convert(Is expression) {
			if (expression == null)	return null;
			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			LiteIsExpression lExpression = new LiteIsExpression(leftSide, rightSide);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;			
		}
		public IIsNotExpression Convert(IsNot expression) {
			if (expression == null)	return null;
			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			LiteIsNotExpression lExpression = new LiteIsNotExpression(leftSide, rightSide);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;			
		}
		public ILogicalInversionExpression Convert(LogicalInversion expression) {
			if (expression == null)	return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			// IsPostOperator is passed to the constructor together with the converted operand.
			LiteLogicalInversionExpression lExpression = new LiteLogicalInversionExpression(inner, expression.IsPostOperator);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ILogicalOperationExpression Convert(LogicalOperation expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			LogicalOperator lop = expression.LogicalOperator;
			LiteLogicalOperationExpression lExpression = new LiteLogicalOperationExpression(leftSide, lop, rightSide);
			// As with binary operators, the whole expression range stands in for the first name
			// range.
			lExpression.SetFirstNameRange((TextRange)expression.Range);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IParenthesizedExpression Convert(ParenthesizedExpression expression) {
			if (expression == null)	return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			LiteParenthesizedExpression lExpression = new LiteParenthesizedExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IRelationalOperationExpression Convert(RelationalOperation expression) {
			if (expression == null) {
				return null;
			}
			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			RelationalOperator rop = expression.RelationalOperator;
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			LiteRelationalOperationExpression lExpression = new LiteRelationalOperationExpression(leftSide, rop, rightSide);
			// Relational operations also use the whole range as their first name range.
			lExpression.SetFirstNameRange((TextRange)expression.Range);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ISizeOfExpression Convert(SizeOfExpression expression) {
			if (expression == null)	return null;
			// Unlike typeof, the operand is kept as any expression and is not narrowed to a type
			// reference.
			LiteExpression inner = ConvertExpression(expression.TypeReference);
			LiteSizeOfExpression lExpression = new LiteSizeOfExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ITypeOfExpression Convert(TypeOfExpression expression) {
			if (expression == null)	return null;
			// The as-cast stores null when the operand does not convert to a type reference.
			LiteTypeReferenceExpression inner = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteTypeOfExpression lExpression = new LiteTypeOfExpression(inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IMemberAccessExpression Convert(MemberAccessExpression expression) {
			if (expression == null)	return null;
			// Only location and fake flag are kept. None of the source's parts are converted.
			LiteMemberAccessExpression lExpression = new LiteMemberAccessExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public INullCoalescingExpression Convert(NullCoalescingExpression expression) {
			if (expression == null)
				return null;
			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			LiteNullCoalescingExpression lExpression = new LiteNullCoalescingExpression(leftSide, rightSide);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		/// <summary>
		/// A Boolean literal is true only when its value is the boolean true, and any other value
		/// becomes false. Void is treated as the null literal. Every other type keeps its raw
		/// value.
		/// </summary>
		private LitePrimitiveExpressionBase GetLitePrimitiveExpression(PrimitiveExpression expression) {
			PrimitiveType type = expression.PrimitiveType;
			object val = expression.TestValue;
			if (type == PrimitiveType.Boolean) {
				// For example, a Boolean literal whose TestValue is the string "true" becomes
				// false, because only a boxed bool true counts.
				if (val is bool && (bool)val)
					return new LiteTruePrimitiveExpression();
				return new LiteFalsePrimitiveExpression();
			}
			if (type == PrimitiveType.Void)
				return new LiteNullPrimitiveExpression();
			LitePrimitiveExpression result = new LitePrimitiveExpression(type);
			// Value is the raw TestValue object, unconverted.
			result.Value = val;
			return result;
		}
		public IPrimitiveExpression Convert(PrimitiveExpression expression) {
			if (expression == null) {
				return null;
			}
			LitePrimitiveExpressionBase lExpression = GetLitePrimitiveExpression(expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ITypeCastExpression Convert(TypeCastExpression expression) {
			if (expression == null)	return null;
			// TypeReference becomes the outer type and Target the inner operand. Every cast kind
			// routed here from ConvertExpression shares this shape.
			LiteTypeReferenceExpression outer = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression inner = ConvertExpression(expression.Target);
			LiteTypeCastExpression lExpression = new LiteTypeCastExpression(outer, inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ICastTargetExpression Convert(CastTargetExpression expression) {
			if (expression == null)	return null;
			// Cast targets, CType and DirectCast below keep their own lite types but follow the
			// same outer-type and inner-operand layout.
			LiteTypeReferenceExpression outer = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression inner = ConvertExpression(expression.Target);
			LiteCastTargetExpression lExpression = new LiteCastTargetExpression(outer, inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ICTypeExpression Convert(CTypeExpression expression) {
			if (expression == null)	return null;
			LiteTypeReferenceExpression outer = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression inner = ConvertExpression(expression.Target);
			LiteCTypeExpression lExpression = new LiteCTypeExpression(outer, inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IDirectCastExpression Convert(DirectCastExpression expression) {
			if (expression == null)	return null;
			LiteTypeReferenceExpression outer = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteExpression inner = ConvertExpression(expression.Target);
			LiteDirectCastExpression lExpression = new LiteDirectCastExpression(outer, inner);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ITypeCheckExpression Convert(TypeCheck expression) {
			if (expression == null)	return null;
			LiteExpression leftSide = ConvertExpression(expression.LeftSide);
			LiteExpression rightSide = ConvertExpression(expression.RightSide);
			// Both sides are kept as general expressions. Unlike a cast, neither side is narrowed
			// to a type reference.
			LiteTypeCheckExpression lExpression = new LiteTypeCheckExpression(leftSide, rightSide);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public ITypeOfIsExpression Convert(TypeOfIsExpression expression) {
			if (expression == null)	return null;
			LiteExpression refExpression = ConvertExpression(expression.Expression);
			// The type side is narrowed to a type reference, while the checked expression is kept
			// as any expression.
			LiteTypeReferenceExpression typeRef = ConvertExpression(expression.TypeReference) as LiteTypeReferenceExpression;
			LiteTypeOfIsExpression lExpression = new LiteTypeOfIsExpression(refExpression, typeRef);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;			
		}

		public IUnaryDecrementExpression Convert(UnaryDecrement expression) {
			if (expression == null)	return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			// Increment, decrement and the general unary overload all pass IsPostOperator. The
			// general one also passes the operator.
			LiteUnaryDecrementExpression lExpression = new LiteUnaryDecrementExpression(inner, expression.IsPostOperator);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IUnaryIncrementExpression Convert(UnaryIncrement expression) {
			if (expression == null)	return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			LiteUnaryIncrementExpression lExpression = new LiteUnaryIncrementExpression(inner, expression.IsPostOperator);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IUnaryOperatorExpression Convert(UnaryOperatorExpression expression) {
			if (expression == null)	return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			LiteUnaryOperatorExpression lExpression = new LiteUnaryOperatorExpression(inner, expression.IsPostOperator, expression.Operator);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IElementReferenceExpression Convert(ElementReferenceExpression expression) {
			if (expression == null)	return null;
			// Subtypes are routed to their own overloads. The code below handles only plain
			// element references.
			if (expression is QualifiedElementReference) return Convert(expression as QualifiedElementReference);
			if (expression is QualifiedAliasExpression) return  Convert(expression as QualifiedAliasExpression);
			if (expression is TypedElementReferenceExpression) return  Convert(expression as TypedElementReferenceExpression);
			if (expression is XmlAttributeReferenceExpression) return Convert(expression as XmlAttributeReferenceExpression);
			if (expression is XmlElementReferenceExpression) return Convert(expression as XmlElementReferenceExpression);
			// IsModified is passed through the constructor, and IsMulOperator is set right after.
			LiteElementReferenceExpression lExpression = new LiteElementReferenceExpression(expression.Name, expression.IsModified);
			lExpression.IsMulOperator = expression.IsMulOperator;
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public IElementReferenceExpression Convert(XmlAttributeReferenceExpression expression) {
			if (expression == null) return null;
			// The qualifier goes to the constructor. ConvertNameQualifier adds a name qualifier
			// only when it is a different object.
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteXmlAttributeReferenceExpression lExpression = new LiteXmlAttributeReferenceExpression(qualifier, expression.Name);
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public IElementReferenceExpression Convert(XmlElementReferenceExpression expression) {
			if (expression == null) return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			// The XML reference type is copied from the source alongside the qualifier and name.
			LiteXmlElementReferenceExpression lExpression = new LiteXmlElementReferenceExpression(qualifier, expression.Name, expression.XmlReferenceType);
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public IQualifiedElementReferenceExpression Convert(QualifiedElementReference expression) {
			if (expression == null) return null;
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteQualifiedElementReferenceExpression lExpression = null;
			// The lite subtype follows the source ElementType. Plain qualified references are the
			// fallback.
			if (expression.ElementType == LanguageElementType.CppQualifiedElementReference)
				lExpression = new LiteCppQualifiedElementReferenceExpression(qualifier, expression.Name, expression.IsModified);
			else if (expression.ElementType == LanguageElementType.PointerElementReference)
				lExpression = new LitePointerElementReference(qualifier, expression.Name, expression.IsModified);
			else if (expression.ElementType == LanguageElementType.QualifiedNestedReference)
				lExpression = new LiteQualifiedNestedReference(qualifier, expression.Name, expression.IsModified);
			else
				lExpression = new LiteQualifiedElementReferenceExpression(qualifier, expression.Name, expression.IsModified);
			// The multiplication-operator flag is copied after construction for every qualified
			// subtype.
			lExpression.IsMulOperator = expression.IsMulOperator;
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public ITypedElementReferenceExpression Convert(TypedElementReferenceExpression expression) {
			if (expression == null) return null;
			char typeChar = expression.TypeCharacter;
			string name = expression.Name;
			bool isModified = expression.IsModified;

			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			// The type character is stored with the name and modified flag.
			LiteTypedElementReferenceExpression lExpression = new LiteTypedElementReferenceExpression(name, isModified, typeChar);
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public IQualifiedAliasExpression Convert(QualifiedAliasExpression expression) {
			if (expression == null) return null;

			QualifiedAliasExpression qualifiedAlias = expression as QualifiedAliasExpression;
			LiteQualifiedAliasExpression lExpression;
			// A global alias keeps only its modified flag and no name.
			if (qualifiedAlias.IsGlobal) {
				// The global form takes no name. The plain form keeps the alias name.
				lExpression = new LiteGlobalQualifiedAliasExpression(qualifiedAlias.IsModified);
			} else {
				lExpression = new LiteQualifiedAliasExpression(qualifiedAlias.Name, qualifiedAlias.IsModified);
			}
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public IObjectCreationExpression Convert(ObjectCreationExpression expression) {
			if (expression == null) return null;
			// ObjectType must convert to a type reference, otherwise the creation holds a null
			// type.
			LiteTypeReferenceExpression type = ConvertExpression(expression.ObjectType) as LiteTypeReferenceExpression;
			LiteObjectCreationExpression lExpression = new LiteObjectCreationExpression(type);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);

			// Arguments that fail to convert are dropped.
			LiteExpression[] arguments = ConvertExpressions(expression.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++) {
					lExpression.AddArgument(arguments[i]);
				}
			// An object initializer is attached only when present, and only if it converts to a
			// LiteObjectInitializerExpression.
			if (expression.ObjectInitializer != null)
				lExpression.SetObjectInitializer(ConvertExpression(expression.ObjectInitializer) as LiteObjectInitializerExpression);
			return lExpression;
		}

		public IExpression Convert(ObjectInitializerExpression expression) {
			if (expression == null) return null;
			LiteObjectInitializerExpression lExpression = new LiteObjectInitializerExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);

			// Initializers that fail to convert are dropped.
			LiteExpression[] inits = ConvertExpressions(expression.Initializers);
			if (inits != null)
				for (int i = 0; i < inits.Length; i++)
					lExpression.AddInitializer(inits[i]);
			return lExpression;
		}
		public IExpression Convert(MemberInitializerExpression expression) {
			if (expression == null) return null;
			// The member name is copied as it is and the value is converted.
			LiteExpression val = ConvertExpression(expression.Value);
			LiteMemberInitializerExpression lExpression = new LiteMemberInitializerExpression(expression.Name, val);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}

		public IIndexerExpression Convert(IndexerExpression expression) {
			if (expression == null) return null;
			// The Qualifier is the indexed expression, and the arguments follow as indexes.
			LiteExpression outer = ConvertExpression(expression.Qualifier);
			LiteIndexerExpression lExpression = new LiteIndexerExpression(outer);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);

			LiteExpression[] arguments = ConvertExpressions(expression.Arguments);
			if (arguments != null)
				for (int i = 0; i < arguments.Length; i++) {
					lExpression.AddArgument(arguments[i]);
				}
			return lExpression;
		}
		public IMethodReferenceExpression Convert(MethodReferenceExpression expression) {
			if (expression == null) return null;
			LiteExpression outer = ConvertExpression(expression.Qualifier);
			// This overload builds a LiteMethodReferenceExpression for every method reference
			// kind, including the kinds that ConvertExpression upcasts to reach it.
			LiteMethodReferenceExpression lExpression = new LiteMethodReferenceExpression(outer, expression.Name);
			ConvertNameQualifier(lExpression, expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertTypeArguments(lExpression, expression.TypeArguments);
			return lExpression;
		}
		public IFunctionPointerTypeReference Convert(FunctionPointerTypeReference expression) {
			if (expression == null) return null;
			// The element type is already known here, so the function pointer builder receives a
			// matching node.
			LiteFunctionPointerTypeReference lExpression = CreateFunctionPointerTypeReference(expression);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IMethodCallExpression Convert(GetXmlNamespaceOperator expression) {
			if (expression == null) return null;
			LiteGetXmlNamespaceOperator lExpression = new LiteGetXmlNamespaceOperator();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			// Arguments are taken through the MethodCallExpression overload of ConvertArguments,
			// so this operator is treated as a method call.
			ConvertArguments(expression, lExpression);
			return lExpression;
		}
		private void ConvertArguments(MethodCallExpression methodCallExp, LiteMethodCallExpression liteMethodCall) {
			if (methodCallExp == null || liteMethodCall == null) return;
			ExpressionCollection args = methodCallExp.Arguments;
			if (args == null) return;
			// Failed arguments are dropped by ConvertExpressions, and a null Arguments value adds
			// nothing.
			LiteExpression[] arguments = ConvertExpressions(args);
			if (arguments == null) return;
			for (int i = 0; i < arguments.Length; i++)
				liteMethodCall.AddArgument(arguments[i]);
		}
		public IMethodCallExpression Convert(MethodCallExpression expression) {
			if (expression == null) return null;
			// The qualifier becomes the call target, and arguments are added after location and
			// fake flag.
			LiteExpression qualifier = ConvertExpression(expression.Qualifier);
			LiteMethodCallExpression lExpression = new LiteMethodCallExpression(qualifier);
			
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertArguments(expression, lExpression);
			return lExpression;
		}
		private void ConvertArguments(ShortInitializeExpression shortInit, LiteShortInitializeExpression liteShortInit) {
			if (shortInit == null || liteShortInit == null) return;
			ExpressionCollection args = shortInit.Arguments;
			if (args == null) return;
			// Same argument handling as for method calls, for short initializers.
			LiteExpression[] arguments = ConvertExpressions(args);
			if (arguments == null) return;
			for (int i = 0; i < arguments.Length; i++)
				liteShortInit.AddArgument(arguments[i]);
		}
		public IShortInitializeExpression Convert(ShortInitializeExpression expression) {
			if (expression == null) return null;
			LiteShortInitializeExpression lExpression = new LiteShortInitializeExpression();

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			ConvertArguments(expression, lExpression);
			return lExpression;
		}
		private LiteTypeReferenceExpression CreateArrayTypeReference(TypeReferenceExpression expression) {
			LiteTypeReferenceExpression lExpression;
			// The element type converts through the type reference overload, so it can itself be
			// an array, pointer or generic reference.
			LiteTypeReferenceExpression baseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);
			if (expression.ArrayBounds != null && expression.ArrayBounds.Count > 0) {
				LiteExpression[] arrayBounds = ConvertExpressions(expression.ArrayBounds);
				// Rank is narrowed to ushort, and bounds are included only when the source
				// declares them.
				lExpression = new LiteArrayTypeReferenceExpression(baseType, (ushort)expression.Rank, arrayBounds);
			} else {
				// For example, a rank of 2 is stored as (ushort)2 with no bounds list.
				lExpression = new LiteArrayTypeReferenceExpression(baseType, (ushort)expression.Rank);
			}
			return lExpression;
		}
		private LiteTypeReferenceExpression CreatePointerTypeReference(TypeReferenceExpression expression) {
			LiteTypeReferenceExpression lExpression;
			// With no BaseType, a pointer or reference type falls back to a simple named
			// reference.
			if (expression.BaseType == null) {
				lExpression = new LiteSimpleTypeReferenceExpression(expression.Name);
			} else {
				LiteTypeReferenceExpression baseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);
				LitePointerTypeReferenceExpression pointerTypeExp = new LitePointerTypeReferenceExpression(baseType);
				lExpression = pointerTypeExp;
			}
			return lExpression;
		}
		private LiteTypeReferenceExpression CreateGenericTypeReference(TypeReferenceExpression expression) {
			LiteTypeReferenceExpression lExpression;
			// The simple form holds just the name. The qualified form also holds the converted
			// BaseType, and ConvertTypeArguments then copies the arity and arguments.
			if (expression.BaseType == null) {
				lExpression = new LiteSimpleGenericTypeReferenceExpression(expression.Name);
				ConvertTypeArguments(lExpression, expression);
			} else {
				LiteTypeReferenceExpression baseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);
				lExpression = new LiteQualifiedGenericTypeReferenceExpression(expression.Name, baseType);
				ConvertTypeArguments(lExpression, expression);
			}
			return lExpression;
		}
		private LiteTypeReferenceExpression CreateTypeReference(TypeReferenceExpression expression) {
			if (expression == null) return null;
			LiteTypeReferenceExpression lExpression;
			// With no BaseType the reference is simple, otherwise qualified by the converted
			// BaseType.
			if (expression.BaseType == null) {
				lExpression = new LiteSimpleTypeReferenceExpression(expression.Name);
			} else {
				LiteTypeReferenceExpression baseType = (LiteTypeReferenceExpression)Convert(expression.BaseType);
				lExpression = new LiteQualifiedTypeReferenceExpression(expression.Name, baseType);
			}
			return lExpression;
		}
		private bool IsPointerTypeRef(TypeReferenceExpression typeRef) {
			if (typeRef == null) return false;
			// Reference types count as pointers here, so both use the pointer lite form.
			return typeRef.IsPointerType || typeRef.IsReferenceType;
		}
		private LiteFunctionPointerTypeReference CreateFunctionPointerTypeReference(TypeReferenceExpression expression) {
			if (expression == null) return null;
			FunctionPointerTypeReference functionPointer = expression as FunctionPointerTypeReference;
			LiteFunctionPointerTypeReference lExpression = new LiteFunctionPointerTypeReference();
			// functionPointer is null when the expression is not a FunctionPointerTypeReference.
			// Only callers that checked the element type should reach this.
			lExpression.SetReturnType(ConvertExpression(functionPointer.ReturnType) as LiteTypeReferenceExpression);
			if (functionPointer.ParametersCount > 0) {
				// Parameters come from ConvertParameters, so failed ones stay as null slots.
				LiteParameterElementCollection parameters = ConvertParameters(functionPointer.Parameters);
				for (int i = 0; i < parameters.Count; i++)
					lExpression.AddParameter(parameters[i] as IElement);
			}
			return lExpression;
		}
		public ITypeReferenceExpression Convert(TypeReferenceExpression expression) {
			if (expression == null)	return null;
			ElaboratedTypeReference elaborated = expression as ElaboratedTypeReference;
			// An elaborated reference is replaced by its source expression. If that is not a type
			// reference, null is returned.
			if (elaborated != null)
				expression = elaborated.SourceExpression as TypeReferenceExpression;
			if (expression == null)	return null;
			LiteTypeReferenceExpression lExpression = null;
			// The order decides the shape. For example, a generic pointer is classified as a
			// pointer, so its type arguments are not read at this level.
			if (expression.IsArrayType) {
				lExpression = CreateArrayTypeReference(expression);
			} else if (IsPointerTypeRef(expression)) {
				lExpression = CreatePointerTypeReference(expression);
			} else if (expression.IsGeneric) {
				lExpression = CreateGenericTypeReference(expression);
			} else if (expression.ElementType == LanguageElementType.FunctionPointerTypeReference) {
				lExpression = CreateFunctionPointerTypeReference(expression);
			} else {
				lExpression = CreateTypeReference(expression);
			}
			// The name qualifier is converted for every type reference kind, and null stays null.
			lExpression.NameQualifier = ConvertExpression(expression.NameQualifier);
			lExpression.SetTypeProperties(expression);

			// Location and fake flag are applied after the type properties, for every shape.
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IDeleteExpression Convert(DeleteExpression expression) {
			if (expression == null) return null;
			LiteExpression inner = ConvertExpression(expression.Expression);
			// A delete with no convertible operand yields null rather than an empty element.
			if (inner == null)	return null;
			LiteDeleteExpression lExpression = new LiteDeleteExpression(inner);

			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		
		public IComplexExpression Convert(ComplexExpression expression) {
			if (expression == null) return null;
			LiteComplexExpression lExpression = new LiteComplexExpression();
			// Sub-expressions that fail to convert are dropped, and the rest keep their order.
			LiteExpression[] expressions = ConvertExpressions(expression.Expressions);
			// The order of the checks decides the shape. An array of pointers or of generics
			// becomes an array reference whose element type is converted recursively from
			// BaseType. Pointer and reference types win over generic, and the plain simple or
			// qualified form is the fallback.
			if (expressions != null && expressions.Length > 0)
				for (int i = 0; i < expressions.Length; i++)
					lExpression.AddExpression(expressions[i]);
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			return lExpression;
		}
		public IXmlExpression Convert(XmlExpression expression) {
			if (expression == null) return null;
			LiteXmlExpression lExpression = new LiteXmlExpression();
			ConvertLocation(lExpression, expression);
			ConvertFakeFlag(lExpression, expression);
			// Nodes are converted through the collect-and-attach pass, so embedded declarations
			// can be wrapped.
			ConvertElementNodes(lExpression, expression, expression.Nodes);
			return lExpression;
		}
		#region xml docs
		public IXmlNode Convert(XmlNode xmlNode) {
			if (xmlNode == null)
				return null;
			// Only documentation elements, HTML elements and attributes, and ASP code embeddings
			// are modelled. Documentation text, documentation attributes and HTML text yield null.
			switch (xmlNode.ElementType) {
				case LanguageElementType.XmlDocElement:
					// Documentation elements go through the BaseXmlNode overload, which chooses by
					// XmlNodeType.
					return Convert(xmlNode as BaseXmlNode) as LiteXmlNode;
				case LanguageElementType.HtmlElement:
					return Convert(xmlNode as HtmlElement);
				case LanguageElementType.AspCodeEmbedding:
					return Convert(xmlNode as AspCodeEmbedding);
				case LanguageElementType.HtmlAttribute:
					return Convert(xmlNode as HtmlAttribute);
				case LanguageElementType.XmlDocAttribute:
					return null;
				case LanguageElementType.XmlDocText:
				case LanguageElementType.HtmlText:
				default:
					return null;
			}
		}
		public IHtmlElement Convert(HtmlElement element) {
			if (element == null) return null;
			LiteHtmlElement lElement = new LiteHtmlElement();
			// Attributes that fail to convert are skipped, and child nodes go through the
			// collect-and-attach pass.
			if (element.Attributes != null && element.Attributes.Count > 0) {
				for (int i = 0, count = element.Attributes.Count; i < count; i++) {
					IHtmlAttribute converted = Convert(element.Attributes[i]);
					if (converted != null)
						lElement.AddAttribute(converted);
				}
			}
			ConvertLocation(lElement, element);
			ConvertFakeFlag(lElement, element);
			ConvertElementNodes(lElement, element, element.Nodes);
			return lElement;
		}
		public IAspCodeEmbedding Convert(AspCodeEmbedding element) {
			if (element == null)	return null;
			LiteAspCodeEmbedding lElement = new LiteAspCodeEmbedding();
			ConvertLocation(lElement, element);
			ConvertFakeFlag(lElement, element);
			// Its DetailNodes, not Nodes, are converted as children.
			ConvertElementNodes(lElement, element, element.DetailNodes);
			return lElement;
		}
		public IHtmlAttribute Convert(HtmlAttribute element) {
			if (element == null)	return null;
			// Value is copied as it is and InlineExpression is converted, possibly to null.
			LiteExpression expression = ConvertExpression(element.InlineExpression);
			LiteHtmlAttribute lElement = new LiteHtmlAttribute(expression, element.Value);
			ConvertLocation(lElement, element);
			ConvertFakeFlag(lElement, element);
			return lElement;
		}
		public IBaseXmlNode Convert(BaseXmlNode xmlNode) {
			if (xmlNode == null)
				return null;
			XmlNodeType xmlNodeType = xmlNode.XmlNodeType;

			// Only declaration and external-ID nodes are converted, and other XML node types give
			// null.
			switch (xmlNodeType) {
				case XmlNodeType.AttributeDecl:
					return Convert(xmlNode as XmlAttributeDeclaration) as LiteBaseXmlNode;
				case XmlNodeType.AttributeListDecl:
					return Convert(xmlNode as XmlAttributeListDeclaration) as LiteBaseXmlNode;
				case XmlNodeType.ExternalPublicID:
					return Convert(xmlNode as NewExternalIDPublicLink) as LiteBaseXmlNode;
				case XmlNodeType.ExternalSystemID:
					return Convert(xmlNode as NewExternalIDSystemLink) as LiteBaseXmlNode;
				default:
					return null;
			}
		}
		public IBaseXmlNode Convert(XmlAttributeDeclaration xmlNode) {
			if (xmlNode == null)
				return null;
			// Only location and fake flag are recorded. None of the declaration's contents are
			// converted.
			LiteXmlAttributeDeclaration lXmlNode = new LiteXmlAttributeDeclaration();
			ConvertLocation(lXmlNode, xmlNode);
			ConvertFakeFlag(lXmlNode, xmlNode);
			return lXmlNode;
		}
		#endregion
	}
}
