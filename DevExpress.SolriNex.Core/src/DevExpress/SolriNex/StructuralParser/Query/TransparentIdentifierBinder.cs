/*
 * Keeps a table of generated identifiers for query range variables, each bound to an
 * AnonymousType. The children of that type are AnonymousMethod placeholders for member names, or
 * nested anonymous types for names that are themselves bound. RegisterIterator returns the
 * declaration's own name when there is one declaration; otherwise it generates a numbered name and
 * binds it to all of them. ProcessTransparentIdentifiers finds every lambda with a bound parameter
 * name. It first splits bound references in object initializers into member references, then
 * qualifies body references that are not lambda parameters through the anonymous type chain.
 * Bindings persist across calls until Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser.Query {

	public class TransparentIdentifierBinder {
		#region Private members

		/// <summary>
		/// Maps an identifier name to its AnonymousType; once a name is bound, later bindings for
		/// it are ignored.
		/// </summary>
		private Hashtable _Bindings;
		#endregion
		#region Public constructor

		public TransparentIdentifierBinder()
			: base() {
			_Bindings = new Hashtable();
		}
		#endregion

		#region Private methods


		private string GetTransparentIdentifierName(int number) {
			return string.Format("<<:fictive{0}:>>", number);
		}

		/// <summary>
		/// Gathers every descendant lambda that the filter accepts, meaning at least one of its
		/// parameters is a bound name.
		/// </summary>
		private LambdaExpression[] CollectTransparentLambdas(LanguageElement element, Hashtable bindings) {
			ArrayList expressions = new ArrayList();
			IElementFilter filter = new TransparentLambdasFilter(bindings);
			foreach (LambdaExpression lambdaExpr in new ElementEnumerable(element, filter, true)) {
				expressions.Add(lambdaExpr);
			}
			return (LambdaExpression[])expressions.ToArray(typeof(LambdaExpression));
		}

		/// <summary>
		/// Keeps method references at any level, but element references only when their Level is 1.
		/// </summary>
		private ReferenceExpressionBase[] CollectReferences(LanguageElement e) {
			if (e == null) {
				return null;
			}
			ArrayList references = new ArrayList();
			foreach (ReferenceExpressionBase reference in new ElementEnumerable(e, new Type[] { typeof(ElementReferenceExpression), typeof(MethodReferenceExpression) }, true)) {
				if ((reference is MethodReferenceExpression) || (reference.Level == 1)) {
					references.Add(reference);
				}
			}
			return (ReferenceExpressionBase[])references.ToArray(typeof(ReferenceExpressionBase));
		}

		private bool LambdaContainsParameter(LambdaExpression expr, string name) {
			for (int i = 0, count = expr.ParameterCount; i < count; i++) {
				if (expr.Parameters[i].Name == name) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Attaches a fresh qualifier to expr and returns it, so repeated calls grow the chain
		/// outward: a, then T.a, then U.T.a.
		/// </summary>
		private QualifiedElementReference AddQualifier(QualifiedElementReference expr, string qualifierName) {
			QualifiedElementReference newExpr = new QualifiedElementReference(qualifierName);
			expr.Qualifier = newExpr;
			return newExpr;
		}

		/// <summary>
		/// Swaps the reference in its parent for a qualified copy, as a detail node or an ordinary
		/// node depending on where it sits. It then adds one qualifier for each ancestor of member,
		/// stopping after the ancestor named scopeName, or at the root if none matches. For member
		/// a directly under type T0 with scope T0, the result is T0.a.
		/// </summary>
		private void BuildQualifier(string scopeName, LanguageElement member, ReferenceExpressionBase reference) {
			if (member == null || reference == null) {
				return;
			}
			QualifiedElementReference qExpr = reference.CreateQualifiedElementReference();

			LanguageElement owner = reference.Parent;
			if (owner != null) {
				if (reference.IsDetailNode) {
					reference.Parent.ReplaceDetailNode(reference, qExpr);
				} else {
					reference.Parent.ReplaceNode(reference, qExpr);
				}
			}

			for (LanguageElement currentType = member.Parent; currentType != null; currentType = currentType.Parent) {
				qExpr = AddQualifier(qExpr, currentType.Name);
				if (currentType.Name == scopeName) {
					break;
				}
			}
		}

		/// <summary>
		/// For each lambda parameter that names a binding, it looks up the reference's start name
		/// among the children of that anonymous type and qualifies it when found.
		/// </summary>
		private void BuildQualifier(LambdaExpression expr, ReferenceExpressionBase reference, Hashtable bindings) {
			ReferenceExpressionBase referenceExpr = QualifiedExpressionHelper.GetStartElement(reference) as ReferenceExpressionBase;
			if (referenceExpr == null) {
				return;
			}
			for (int i = 0, count = expr.ParameterCount; i < count; i++) {
				string scopeName = expr.Parameters[i].Name;
				AnonymousType value = bindings[scopeName] as AnonymousType;
				if (value != null) {
					LanguageElement member = value.FindChildByName(referenceExpr.Name);
					if (member != null) {
						BuildQualifier(scopeName, member, referenceExpr);
					}
				}
			}
		}

		/// <summary>
		/// References whose start element is already one of the lambda's own parameters are left
		/// unchanged.
		/// </summary>
		private void AddNecesseryQualifiers(LambdaExpression expr, Hashtable bindings) {
			if (expr == null || bindings == null) {
				return;
			}
			ReferenceExpressionBase[] references = CollectReferences(expr);
			if (references == null) {
				return;
			}
			for (int i = 0, count = references.Length; i < count; i++) {
				ReferenceExpressionBase refExpr = references[i];
				LanguageElement startElement = QualifiedExpressionHelper.GetStartElement(refExpr);
				if (LambdaContainsParameter(expr, startElement.Name)) {
					continue;
				}
				BuildQualifier(expr, refExpr, bindings);
			}
		}

		/// <summary>
		/// Produces qualifier.member for each AnonymousMethod child, skipping nested anonymous
		/// types. For qualifier T0 with members a and b, the result is T0.a and T0.b. An empty
		/// qualifier or a null type gives null.
		/// </summary>
		private LanguageElementCollection SplitAnonymousTypeReference(string qualifier, AnonymousType type) {
			if (ParserServices.StringService.IsNullOrEmpty(qualifier) || type == null) {
				return null;
			}
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < type.NodeCount; i++) {
				AnonymousMethod anonymousMethod = type.Nodes[i] as AnonymousMethod;
				if (anonymousMethod != null) {
					ElementReferenceExpression refExpr = new ElementReferenceExpression(qualifier);
					result.Add(new QualifiedElementReference(refExpr, anonymousMethod.Name, SourceRange.Empty));
				}
			}
			return result;
		}

		/// <summary>
		/// Acts only when the lambda's first node is an object creation with an initializer. Each
		/// initializer that is a plain reference to a bound name whose type allows splitting is
		/// replaced by that type's member references, inserted at the original position.
		/// </summary>
		private void SplitAnonymousTypes(LambdaExpression expr, Hashtable bindings) {
			if (expr == null || expr.NodeCount == 0 || bindings == null) {
				return;
			}
			ObjectCreationExpression creationExpr = expr.Nodes[0] as ObjectCreationExpression;
			if (creationExpr == null) {
				return;
			}
			ObjectInitializerExpression initializer = creationExpr.ObjectInitializer;
			if (initializer == null) {
				return;
			}
			for (int i = 0; i < initializer.Initializers.Count; i++) {
				ElementReferenceExpression refExpr = initializer.Initializers[i] as ElementReferenceExpression;
				if (refExpr == null) {
					continue;
				}
				AnonymousType anonymousType = bindings[refExpr.Name] as AnonymousType;
				if (anonymousType != null && anonymousType.SplitOnMembers) {
					LanguageElementCollection elements = SplitAnonymousTypeReference(refExpr.Name, anonymousType);
					if (elements != null && elements.Count > 0) {
						int index = initializer.Initializers.IndexOf(refExpr);
						initializer.Initializers.InsertRange(index, elements);
						initializer.ReplaceDetailNode(refExpr, elements);
					}
				}
			}
		}

		/// <summary>
		/// Returns three parallel arrays of the same length and order: names, name ranges and type
		/// references. An InExpression contributes its QueryIdent; other elements contribute their
		/// own name and range with a null type. Entries that are not LanguageElements are skipped.
		/// </summary>
		private string[] GetDeclarationNames(LanguageElementCollectionBase declarations, out SourceRange[] nameRanges, out TypeReferenceExpression[] types) {
			types = new TypeReferenceExpression[0];
			nameRanges = new SourceRange[0];

			if (declarations == null) {
				return new string[0];
			}
			ArrayList names = new ArrayList();
			ArrayList ranges = new ArrayList();
			ArrayList exprs = new ArrayList();
			for (int i = 0; i < declarations.Count; i++) {
				LanguageElement element = declarations[i] as LanguageElement;
				if (element != null) {
					string name = element.Name;
					SourceRange range = element.NameRange;
					TypeReferenceExpression typeReference = null;
					if (element is InExpression) {
						InExpression inExpr = (InExpression)element;
						name = inExpr.QueryIdent.Name;
						range = inExpr.QueryIdent.NameRange;
						typeReference = inExpr.QueryIdent.MemberTypeReference;
					} else if (element is QueryIdent) {
						QueryIdent queryIdent = (QueryIdent)element;
						name = queryIdent.Name;
						range = queryIdent.NameRange;
						typeReference = queryIdent.MemberTypeReference;
					}
					names.Add(name);
					ranges.Add(range);
					exprs.Add(typeReference);
				}
			}
			nameRanges = (SourceRange[])ranges.ToArray(typeof(SourceRange));
			types = (TypeReferenceExpression[])exprs.ToArray(typeof(TypeReferenceExpression));
			return (string[])names.ToArray(typeof(string));
		}
		#endregion
		#region Internal methods

		internal AnonymousType FindAnonymousType(string name) {
			if (name == null) {
				return null;
			}
			return _Bindings[name] as AnonymousType;
		}
		#endregion
		#region Public methods

		/// <summary>
		/// Returns the first unused numbered name, starting at 0: with indices 0 and 1 bound, index
		/// 2 is chosen. The name is not registered. After 100000 attempts the last candidate is
		/// returned whether or not it is free.
		/// </summary>
		public string GetUniqueTransparentIdentifierName() {
			string result = string.Empty;
			for (int i = 0; i < 100000; i++) {
				result = GetTransparentIdentifierName(i);
				if (_Bindings.ContainsKey(result) == false) {
					return result;
				}
			}
			return result;
		}

		public string RegisterIterator(LanguageElementCollectionBase declarations, out TypeReferenceExpression itType, out SourceRange nameRange) {
			return RegisterIterator(declarations, false, out itType, out nameRange);
		}

		/// <summary>
		/// A generated name is always computed, but it is returned unbound when there are no
		/// declarations. With exactly one declaration, that declaration's own name, range and type
		/// are returned instead of the generated name. Only with two or more are the names bound
		/// under the generated one.
		/// </summary>
		public string RegisterIterator(LanguageElementCollectionBase declarations, bool canSplitIterator, out TypeReferenceExpression itType, out SourceRange nameRange) {
			nameRange = SourceRange.Empty;
			itType = null;
			string result = GetUniqueTransparentIdentifierName();
			if (declarations == null || declarations.Count == 0) {
				return result;
			}
			SourceRange[] ranges;
			TypeReferenceExpression[] references;
			string[] names = GetDeclarationNames(declarations, out ranges, out references);
			if (names.Length == 1) {
				nameRange = ranges[0];
				itType = references[0];
				return names[0];
			}
			BindIdentifier(result, canSplitIterator, names);
			return result;
		}

		public void BindIdentifier(string name, params string[] memberNames) {
			BindIdentifier(name, false, memberNames);
		}

		/// <summary>
		/// Ignores an empty name or a null member list, and keeps any existing binding for the
		/// name. Members equal to the name, compared case-insensitively, are skipped. A member that
		/// is already bound is nested as its anonymous type; otherwise it becomes a placeholder.
		/// Binding T1 to T0 and c, with T0 bound to a and b, gives T1 holding T0(a, b) and c.
		/// </summary>
		public void BindIdentifier(string name, bool canSplitIterator, params string[] memberNames) {
			if (name == null || name.Length == 0 || memberNames == null) {
				return;
			}
			if (_Bindings.Contains(name)) {
				return;
			}

			AnonymousType anonymousType = new AnonymousType(name);
			anonymousType.SplitOnMembers = canSplitIterator;
			_Bindings.Add(name, anonymousType);
			for (int i = 0; i < memberNames.Length; i++) {
				string member = memberNames[i];
				if (string.Compare(member, name, true) == 0) {
					continue;
				}
				AnonymousType type = FindAnonymousType(member);
				if (type != null) {
					anonymousType.AddNode(type);
				} else {
					AnonymousMethod method = new AnonymousMethod(member);
					anonymousType.AddNode(method);
				}
			}
		}

		/// <summary>
		/// Splitting runs over all lambdas before any qualifying starts, so qualification sees the
		/// initializers already expanded.
		/// </summary>
		public void ProcessTransparentIdentifiers(LanguageElement element) {
			if (element == null) {
				return;
			}
			LambdaExpression[] lambdaExprs = CollectTransparentLambdas(element, _Bindings);
			if (lambdaExprs == null) {
				return;
			}
			for (int i = 0; i < lambdaExprs.Length; i++) {
				SplitAnonymousTypes(lambdaExprs[i], _Bindings);
			}
			for (int i = 0; i < lambdaExprs.Length; i++) {
				AddNecesseryQualifiers(lambdaExprs[i], _Bindings);
			}
		}

		public void Clear() {
			_Bindings.Clear();
		}
		#endregion
	}
}
