using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.Query
{
	/// <summary>
	/// Rewrites a query expression into the extension-method calls it stands for (Where, Select,
	/// SelectMany, OrderBy, Join, GroupBy, ...), clause by clause, through its rules.
	/// </summary>
	public class QueryExpressionTranslator
	{
		readonly TransparentIdentifierBinder _IteratorBinder = new TransparentIdentifierBinder();
		readonly QueryTranslationRuleCollection _Rules = new QueryTranslationRuleCollection();
		readonly ExplicitRangeVariableTypeRule _RangeVariableTypeRule;
		bool _SimplifySelectExpressions;

		public QueryExpressionTranslator()
		{
			_RangeVariableTypeRule = new ExplicitRangeVariableTypeRule(this);
			_Rules.Add(new AggregateQueryRule(this));
			_Rules.Add(new DegenerateRule(this));
			_Rules.Add(new FromLetWhereJoinOrderbyRule(this));
		}
		public TransparentIdentifierBinder IteratorBinder { get { return _IteratorBinder; } }
		public bool SimplifySelectExpressions { get { return _SimplifySelectExpressions; } set { _SimplifySelectExpressions = value; } }
		void ApplyRangeVariableTypes(QueryExpression query)
		{
			for (int i = 0; i < query.DetailNodeCount; i++)
			{
				FromExpression from = query.DetailNodes[i] as FromExpression;
				if (from == null)
					continue;
				for (int j = 0; j < from.InExpressions.Count; j++)
					if (_RangeVariableTypeRule.Supports(from.InExpressions[j]))
						_RangeVariableTypeRule.Execute(from.InExpressions[j]);
			}
		}
		QueryTranslationRule FindRule(LanguageElement element)
		{
			foreach (QueryTranslationRule rule in _Rules)
				if (rule.Supports(element))
					return rule;
			return null;
		}
		/// <summary>
		/// Translates the query's clauses until no rule applies; the query itself changes along the
		/// way. Returns the resulting expression, or the query when no rule takes it.
		/// </summary>
		public LanguageElement Translate(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			if (query == null)
				return element;
			ApplyRangeVariableTypes(query);
			LanguageElement result = query;
			QueryTranslationRule rule;
			while (result is QueryExpression && (rule = FindRule(result)) != null)
			{
				int clauses = query.DetailNodeCount;
				LanguageElement next = rule.Execute(result);
				// A rule that leaves the query as it was ends the translation.
				if (next == null || next == result && query.DetailNodeCount == clauses)
					break;
				result = next;
			}
			_IteratorBinder.ProcessTransparentIdentifiers(result);
			return result;
		}
	}

	public class QueryTranslationRuleCollection : CollectionBase
	{
		public int Add(QueryTranslationRule rule)
		{
			return List.Add(rule);
		}
		public QueryTranslationRule this[int index] { get { return (QueryTranslationRule)List[index]; } }
	}

	/// <summary>
	/// One rewriting step of a query; the helpers build the calls, lambdas and declarations the
	/// rules put in place of clauses.
	/// </summary>
	public abstract class QueryTranslationRule
	{
		readonly QueryExpressionTranslator _Translator;

		protected QueryTranslationRule(QueryExpressionTranslator translator)
		{
			_Translator = translator;
		}
		public QueryExpressionTranslator Translator { get { return _Translator; } }
		public abstract bool Supports(LanguageElement element);
		public abstract LanguageElement Execute(LanguageElement element);

		protected static bool FromExpressionIsValid(FromExpression from)
		{
			return from != null && from.ElementType == LanguageElementType.FromExpression && from.InExpressions.Count > 0 && from.InExpressions[0] is InExpression;
		}
		protected static void AddDetailNodeIfNeeded(LanguageElement parent, LanguageElement child)
		{
			if (parent != null && child != null && child.Parent != parent)
				parent.AddDetailNode(child);
		}
		/// <summary>
		/// qualifier.name&lt;typeArguments&gt;(), the arguments added later.
		/// </summary>
		protected static MethodCallExpression CreateExtensionMethodCallExpression(Expression qualifier, string name, SourceRange nameRange, TypeReferenceExpression[] typeArguments)
		{
			MethodReferenceExpression reference = new MethodReferenceExpression(name);
			reference.NameRange = nameRange;
			if (qualifier != null)
			{
				if (qualifier.Parent != null)
					qualifier.Parent.RemoveDetailNode(qualifier);
				reference.Qualifier = qualifier;
				reference.AddDetailNode(qualifier);
			}
			if (typeArguments != null)
				for (int i = 0; i < typeArguments.Length; i++)
					if (typeArguments[i] != null)
					{
						if (reference.TypeArguments == null)
							reference.TypeArguments = new TypeReferenceExpressionCollection();
						reference.TypeArguments.Add(typeArguments[i]);
						reference.AddDetailNode(typeArguments[i]);
					}
			MethodCallExpression call = new MethodCallExpression(reference);
			call.AddDetailNode(reference);
			return call;
		}
		protected static LambdaExpression CreateLambdaExpression(TypeReferenceExpression paramType, string paramName, SourceRange paramNameRange, LanguageElement body)
		{
			LanguageElementCollection bodies = new LanguageElementCollection();
			if (body != null)
				bodies.Add(body);
			return CreateLambdaExpression(new TypeReferenceExpression[] { paramType }, new string[] { paramName }, new SourceRange[] { paramNameRange }, bodies);
		}
		/// <summary>
		/// (p1, p2, ...) =&gt; body. One element is the body itself; several are returned together
		/// as an anonymous object, each named by its declaration.
		/// </summary>
		protected static LambdaExpression CreateLambdaExpression(TypeReferenceExpression[] paramTypes, string[] paramNames, SourceRange[] paramNameRanges, LanguageElementCollection elements)
		{
			LambdaExpression lambda = new LambdaExpression();
			for (int i = 0; i < paramNames.Length; i++)
			{
				bool typed = paramTypes != null && i < paramTypes.Length && paramTypes[i] != null;
				Param param = typed ? new Param() : new LambdaImplicitlyTypedParam(paramNames[i]);
				param.Name = paramNames[i];
				if (paramNameRanges != null && i < paramNameRanges.Length && paramNameRanges[i] != null)
					param.NameRange = paramNameRanges[i];
				if (typed)
					param.MemberTypeReference = paramTypes[i];
				lambda.AddParameter(param);
			}
			LanguageElement body = CreateBody(elements);
			if (body != null)
			{
				Detach(body);
				lambda.AddNode(body);
			}
			return lambda;
		}
		protected static void Detach(LanguageElement element)
		{
			if (element.Parent == null)
				return;
			if (!element.Parent.ReplaceDetailNode(element, (LanguageElement)null))
				element.Parent.RemoveNode(element);
		}
		static Expression ToValue(LanguageElement element)
		{
			InExpression inExpr = element as InExpression;
			if (inExpr != null && inExpr.QueryIdent != null)
				return new ElementReferenceExpression(inExpr.QueryIdent.Name);
			QueryIdent ident = element as QueryIdent;
			if (ident != null)
				return ident.Expression != null ? ident.Expression : new ElementReferenceExpression(ident.Name);
			return element as Expression;
		}
		static LanguageElement CreateBody(LanguageElementCollection elements)
		{
			if (elements == null || elements.Count == 0)
				return null;
			if (elements.Count == 1 && !(elements[0] is QueryIdent && ((QueryIdent)elements[0]).Expression != null))
				return ToValue(elements[0]);
			ObjectInitializerExpression initializer = new ObjectInitializerExpression();
			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i];
				Expression value = ToValue(element);
				if (value == null)
					continue;
				bool named = element is QueryIdent && ((QueryIdent)element).Expression != null;
				Detach(value);
				if (named)
					value = new AssignmentExpression(new ElementReferenceExpression(element.Name, element.NameRange), null, value);
				initializer.AddInitializer(value);
			}
			ObjectCreationExpression creation = new ObjectCreationExpression();
			creation.ObjectInitializer = initializer;
			return creation;
		}
		protected static QueryIdent CreateDeclaration(TypeReferenceExpression type, string name, SourceRange nameRange, Expression expression)
		{
			QueryIdent ident = new QueryIdent(name);
			if (nameRange != null)
				ident.NameRange = nameRange;
			if (type != null)
				ident.MemberTypeReference = type;
			if (expression != null)
			{
				Detach(expression);
				ident.Expression = expression;
			}
			return ident;
		}
		protected static InExpression CreateInExpression(QueryIdent ident, Expression source)
		{
			InExpression inExpr = new InExpression();
			inExpr.QueryIdent = ident;
			if (source != null)
				Detach(source);
			inExpr.Expression = source;
			return inExpr;
		}
		/// <summary>
		/// An aggregate into target applied to the qualifier: "Sum(x.a)" gives
		/// qualifier.Sum(it =&gt; x.a). With asExpression the call itself comes back, otherwise a
		/// declaration named after the target.
		/// </summary>
		protected static LanguageElement CreateInitializerFromTarget(Expression qualifier, TypeReferenceExpression itType, string itName, SourceRange itNameRange, LanguageElement target, bool asExpression)
		{
			if (target == null)
				return qualifier;
			MethodCallExpression function = target as MethodCallExpression;
			if (target is QueryIdent)
				function = ((QueryIdent)target).Expression as MethodCallExpression;
			Expression value = qualifier;
			if (function != null)
			{
				MethodCallExpression call = CreateExtensionMethodCallExpression(qualifier, function.Name, SourceRange.Empty, new TypeReferenceExpression[0]);
				for (int i = 0; i < function.ArgumentsCount; i++)
					call.AddArgument(CreateLambdaExpression(itType, itName, itNameRange, function.Arguments[i]));
				value = call;
			}
			if (asExpression)
				return value;
			return CreateDeclaration(null, target.Name, target.NameRange, value);
		}
		protected static LanguageElement[] ProcessIntoTargets(string qualifierName, TypeReferenceExpression itType, string itName, SourceRange itNameRange, LanguageElementCollection targets)
		{
			if (targets == null)
				return new LanguageElement[0];
			LanguageElement[] result = new LanguageElement[targets.Count];
			for (int i = 0; i < targets.Count; i++)
				result[i] = CreateInitializerFromTarget(new ElementReferenceExpression(qualifierName), itType, itName, itNameRange, targets[i], false);
			return result;
		}
		/// <summary>
		/// One target gives its call; several an anonymous object with one member per target.
		/// </summary>
		protected static LanguageElement FormAnonymousTypeIfNeeded(Expression qualifier, TypeReferenceExpression itType, string itName, SourceRange itNameRange, LanguageElementCollection targets)
		{
			if (targets == null || targets.Count <= 1)
				return CreateInitializerFromTarget(qualifier, itType, itName, itNameRange, targets == null || targets.Count == 0 ? null : targets[0], true);
			LanguageElementCollection members = new LanguageElementCollection();
			for (int i = 0; i < targets.Count; i++)
				members.Add(CreateInitializerFromTarget(i == 0 ? qualifier : (Expression)qualifier.Clone(), itType, itName, itNameRange, targets[i], false));
			return CreateBody(members);
		}
		/// <summary>
		/// The leading from and its first range variable; null when the query does not start so.
		/// </summary>
		protected static InExpression GetFirstInExpression(QueryExpression query)
		{
			if (query == null || query.DetailNodeCount == 0)
				return null;
			FromExpression from = query.DetailNodes[0] as FromExpression;
			if (!FromExpressionIsValid(from))
				return null;
			return from.InExpressions[0] as InExpression;
		}
		/// <summary>
		/// Puts call in place of the query's source when clauses remain after the consumed one,
		/// else the call is the whole translation.
		/// </summary>
		protected static LanguageElement Continue(QueryExpression query, InExpression inExpr, MethodCallExpression call)
		{
			if (query.DetailNodeCount > 1)
			{
				inExpr.Expression = call;
				return query;
			}
			return call;
		}
	}

	/// <summary>
	/// A clause rule for "from x in s CLAUSE ...": applies when the second clause is of type T.
	/// </summary>
	public abstract class SecondClauseRule : QueryTranslationRule
	{
		protected SecondClauseRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		protected abstract bool IsClause(LanguageElement clause);
		public override bool Supports(LanguageElement element)
		{
			QueryExpression query = element as QueryExpression;
			return GetFirstInExpression(query) != null && query.DetailNodeCount > 1 && IsClause((LanguageElement)query.DetailNodes[1]);
		}
	}

	/// <summary>
	/// "from x in s select e" gives s.Select(x =&gt; e); a select of the range variable itself
	/// after other clauses is dropped when the translator simplifies selects.
	/// </summary>
	public class SelectRule : SecondClauseRule
	{
		public SelectRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		protected override bool IsClause(LanguageElement clause)
		{
			return clause is SelectExpression;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = (QueryExpression)element;
			InExpression inExpr = GetFirstInExpression(query);
			SelectExpression select = (SelectExpression)query.DetailNodes[1];
			query.RemoveDetailNode(select);
			LanguageElementCollection returned = select.ReturnedElements;
			if (Translator.SimplifySelectExpressions && returned.Count == 1 && returned[0] is ElementReferenceExpression && returned[0].Name == inExpr.QueryIdent.Name && inExpr.Expression is MethodCallExpression)
				return Continue(query, inExpr, (MethodCallExpression)inExpr.Expression);
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, "Select", SourceRange.Empty, new TypeReferenceExpression[0]);
			call.AddArgument(CreateLambdaExpression(new TypeReferenceExpression[] { inExpr.QueryIdent.MemberTypeReference }, new string[] { inExpr.QueryIdent.Name }, new SourceRange[] { inExpr.QueryIdent.NameRange }, returned));
			return Continue(query, inExpr, call);
		}
	}

	/// <summary>
	/// "from x in s let y = e ..." gives "from it in s.Select(x =&gt; new { x, y = e }) ...",
	/// it a transparent identifier carrying x and y.
	/// </summary>
	public class LetRule : SecondClauseRule
	{
		public LetRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		protected override bool IsClause(LanguageElement clause)
		{
			return clause is LetExpression && ((LetExpression)clause).Declarations.Count > 0;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = (QueryExpression)element;
			InExpression inExpr = GetFirstInExpression(query);
			LetExpression let = (LetExpression)query.DetailNodes[1];
			query.RemoveDetailNode(let);
			LanguageElementCollection members = new LanguageElementCollection();
			members.Add(inExpr);
			for (int i = 0; i < let.Declarations.Count; i++)
				members.Add(let.Declarations[i]);
			MethodCallExpression call = CreateExtensionMethodCallExpression(inExpr.Expression, "Select", SourceRange.Empty, new TypeReferenceExpression[0]);
			call.AddArgument(CreateLambdaExpression(new TypeReferenceExpression[] { inExpr.QueryIdent.MemberTypeReference }, new string[] { inExpr.QueryIdent.Name }, new SourceRange[] { inExpr.QueryIdent.NameRange }, members));
			if (query.DetailNodeCount <= 1)
				return call;
			TypeReferenceExpression itType;
			SourceRange itNameRange;
			string itName = Translator.IteratorBinder.RegisterIterator(members, out itType, out itNameRange);
			inExpr.QueryIdent = CreateDeclaration(itType, itName, itNameRange, null);
			inExpr.Expression = call;
			return query;
		}
	}

	/// <summary>
	/// "from x in s orderby a, b descending ..." gives s.OrderBy(x =&gt; a).ThenByDescending(x =&gt; b).
	/// </summary>
	public class OrderByRule : SecondClauseRule
	{
		public OrderByRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		protected override bool IsClause(LanguageElement clause)
		{
			return clause is OrderByExpression && ((OrderByExpression)clause).Orderings.Count > 0;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = (QueryExpression)element;
			InExpression inExpr = GetFirstInExpression(query);
			OrderByExpression orderBy = (OrderByExpression)query.DetailNodes[1];
			query.RemoveDetailNode(orderBy);
			Expression source = inExpr.Expression;
			for (int i = 0; i < orderBy.Orderings.Count; i++)
			{
				OrderingExpression ordering = orderBy.Orderings[i] as OrderingExpression;
				Expression key = ordering != null ? ordering.Ordering : orderBy.Orderings[i];
				bool descending = ordering != null && ordering.Order == OrderingDirection.Descending;
				string name = (i == 0 ? "OrderBy" : "ThenBy") + (descending ? "Descending" : String.Empty);
				MethodCallExpression call = CreateExtensionMethodCallExpression(source, name, SourceRange.Empty, new TypeReferenceExpression[0]);
				call.AddArgument(CreateLambdaExpression(inExpr.QueryIdent.MemberTypeReference, inExpr.QueryIdent.Name, inExpr.QueryIdent.NameRange, key));
				source = call;
			}
			return Continue(query, inExpr, (MethodCallExpression)source);
		}
	}

	/// <summary>
	/// "from x in s join y in t on kx equals ky ..." gives
	/// s.Join(t, x =&gt; kx, y =&gt; ky, (x, y) =&gt; result), the result the following select or a
	/// transparent identifier carrying x and y.
	/// </summary>
	public class JoinRule : SecondClauseRule
	{
		public JoinRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		protected override bool IsClause(LanguageElement clause)
		{
			JoinExpression join = clause as JoinExpression;
			return join != null && join.InExpression is InExpression && join.EqualsExpressions.Count > 0 && join.EqualsExpressions[0] is BinaryOperatorExpression;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			QueryExpression query = (QueryExpression)element;
			InExpression outer = GetFirstInExpression(query);
			JoinExpression join = (JoinExpression)query.DetailNodes[1];
			InExpression inner = (InExpression)join.InExpression;
			BinaryOperatorExpression equals = (BinaryOperatorExpression)join.EqualsExpressions[0];
			query.RemoveDetailNode(join);
			SelectExpression select = query.DetailNodeCount > 1 ? query.DetailNodes[1] as SelectExpression : null;
			LanguageElementCollection result = new LanguageElementCollection();
			if (select != null)
			{
				query.RemoveDetailNode(select);
				result = select.ReturnedElements;
			}
			else
			{
				result.Add(outer);
				result.Add(inner);
			}
			Expression innerSource = inner.Expression;
			MethodCallExpression call = CreateExtensionMethodCallExpression(outer.Expression, "Join", SourceRange.Empty, new TypeReferenceExpression[0]);
			Detach(innerSource);
			call.AddArgument(innerSource);
			call.AddArgument(CreateLambdaExpression(outer.QueryIdent.MemberTypeReference, outer.QueryIdent.Name, outer.QueryIdent.NameRange, equals.LeftSide));
			call.AddArgument(CreateLambdaExpression(inner.QueryIdent.MemberTypeReference, inner.QueryIdent.Name, inner.QueryIdent.NameRange, equals.RightSide));
			call.AddArgument(CreateLambdaExpression(
				new TypeReferenceExpression[] { outer.QueryIdent.MemberTypeReference, inner.QueryIdent.MemberTypeReference },
				new string[] { outer.QueryIdent.Name, inner.QueryIdent.Name },
				new SourceRange[] { outer.QueryIdent.NameRange, inner.QueryIdent.NameRange },
				result));
			if (query.DetailNodeCount <= 1)
				return call;
			if (select == null)
			{
				TypeReferenceExpression itType;
				SourceRange itNameRange;
				string itName = Translator.IteratorBinder.RegisterIterator(result, out itType, out itNameRange);
				outer.QueryIdent = CreateDeclaration(itType, itName, itNameRange, null);
			}
			outer.Expression = call;
			return query;
		}
	}

	/// <summary>
	/// Take, TakeWhile, Skip and SkipWhile come from Basic query clauses the model has no
	/// element for, so these rules accept nothing.
	/// </summary>
	public class TakeRule : QueryTranslationRule
	{
		public TakeRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
		public override bool Supports(LanguageElement element)
		{
			return false;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			return element;
		}
	}

	public class TakeWhileRule : TakeRule
	{
		public TakeWhileRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
	}

	public class SkipRule : TakeRule
	{
		public SkipRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
	}

	public class SkipWhileRule : TakeRule
	{
		public SkipWhileRule(QueryExpressionTranslator translator) : base(translator)
		{
		}
	}

	/// <summary>
	/// The hidden type a transparent identifier stands for; its nodes are its members.
	/// </summary>
	public class AnonymousType : LanguageElement
	{
		bool _SplitOnMembers;

		public AnonymousType(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeDeclaration; } }
		public bool SplitOnMembers { get { return _SplitOnMembers; } set { _SplitOnMembers = value; } }
	}

	/// <summary>
	/// A member of an AnonymousType.
	/// </summary>
	public class AnonymousMethod : LanguageElement
	{
		public AnonymousMethod(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Elements handed back together, as its nodes.
	/// </summary>
	public class ElementList : LanguageElement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Unknown; } }
	}

	/// <summary>
	/// The range variables of a query declared before a point.
	/// </summary>
	public class ControlVariableFilter : ElementFilterBase
	{
		readonly SourcePoint _Point;

		public ControlVariableFilter(SourcePoint point)
		{
			_Point = point;
		}
		public override bool Apply(IElement element)
		{
			QueryIdent ident = element as QueryIdent;
			return ident != null && ident.NameRange != null && ident.NameRange.Start < _Point;
		}
	}
}
