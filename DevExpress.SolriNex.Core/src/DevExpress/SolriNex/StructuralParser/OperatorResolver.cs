/*
 * Finds the user-defined operator method that a unary or binary expression calls, and returns the
 * element its SourceTreeResolver resolves that method to. The public entry points map the
 * expression's operator to an overloadable OperatorType. ResolveOperator then wraps the operand
 * types and operand expressions into arrays, so one path serves both arities. For each operand
 * type, GetOperatorsFromType looks up members under the language's operator method name, keeps
 * class operators and lets the resolver filter them against the arguments. GetOperators merges the
 * per-type lists without duplicates, and the first merged candidate is used with no further
 * ranking.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    internal class OperatorResolver
    {
        /// <summary>
        /// Shared resolver that both filters candidate operators by argument and turns the chosen
        /// operator into its result element; the constructor rejects null.
        /// </summary>
        private SourceTreeResolver _Resolver;
        public OperatorResolver(SourceTreeResolver resolver)
        {
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            _Resolver = resolver;
        }
        /// <summary>
        /// Appends each operator not seen yet to result. checkedOperators is shared across all
        /// operand types of one lookup, so for a + b where both operands are of type T, T's
        /// operator appears once in the result.
        /// </summary>
        private void AddOperators(IElementCollection result, IElementCollection operators, Hashtable checkedOperators)
        {
            if ((result == null) || (operators == null))
                return;
            foreach (IElement element in operators)
            {
                if (!checkedOperators.ContainsKey(element))
                {
                    result.Add(element);
                    checkedOperators.Add(element, element);
                }
            }
        }
        private IElementCollection GetOperators(IElement[] types, OperatorType op, IExpressionCollection arguments)
        {
            // No operand types means no lookup: callers get null rather than an empty collection.
            if ((types == null) || (types.Length == 0))
                return null;
            IElementCollection result = new IElementCollection();
            Hashtable checkedOperators = new Hashtable();
            foreach (IElement type in types)
            {
                // Per-type results are null when the type is null, has no matching members or has
                // none that survive filtering, so such types add nothing.
                IElementCollection operators = GetOperators(type, op, arguments);
                if (operators != null)
                    AddOperators(result, operators, checkedOperators);
            }
            return result;
        }
        private IElementCollection GetOperators(IElement type, OperatorType op, IExpressionCollection arguments)
        {
            if ((type == null) || (arguments == null))
                return null;
            IElementCollection operators = GetOperatorsFromType(type, op, arguments);
            // An empty candidate list becomes null, so the caller can skip it with one null test.
            if ((operators != null) && (operators.Count > 0))
                return operators;
            return null;
        }
        private IElementCollection GetOperatorsFromType(IElement type, OperatorType op, IExpressionCollection arguments)
        {
            if ((type == null) || (arguments == null))
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            // The operator method name depends on the argument count, so the same OperatorType can
            // map to different names for one argument (unary) and two arguments (binary).
            string name = languageService.GetOverloadableOperatorName(op, arguments.Count);
            ITypeElement tp = type as ITypeElement;
            if (tp == null)
                return null;
            IMemberElementCollection members = tp.FindMembers(name);
            if (members == null)
                return null;
            // Keeps only members that are class operators, dropping ordinary methods that share
            // the looked-up name.
            PredicateElementFilter filter = new PredicateElementFilter(delegate(IElement element)
            {
                if (element == null)
                    return false;
                IMethodElement method = element as IMethodElement;
                return method.IsClassOperator;
            });
            IElementCollection operators = ElementCollector.Filter(members, filter);
            // The final applicability check against the call's arguments is left to the shared
            // resolver.
            return _Resolver.FilterMembers(operators, arguments);
        }
        private IElement ResolveOperator(IElement type, OperatorType op, IExpression arg)
        {
            return ResolveOperator(new IElement[] { type }, op, new IExpression[] { arg });
        }
        private IElement ResolveOperator(IElement leftType, IElement rightType, OperatorType op, IExpression left, IExpression right)
        {
            return ResolveOperator(new IElement[] { leftType, rightType }, op, new IExpression[] { left, right });
        }
        private IElement ResolveOperator(IElement[] types, OperatorType op, IExpression[] args)
        {
            if (types == null)
                return null;
            // Operand expressions are copied into a collection whose Count drives the operator
            // name lookup; a null args array yields zero arguments.
            LiteExpressionCollection arguments = new LiteExpressionCollection();
            if (args != null)
                arguments.AddRange(args);
            IElementCollection operators = GetOperators(types,  op, arguments);
            if (operators == null || operators.Count == 0)
                return null;
            // The first candidate in merge order wins, so the left operand type's operators take
            // precedence over the right's.
            IElement oper = operators[0];
            return _Resolver.ResolveElementType(oper);
        }
        public IElement ResolveUnaryOperator(IUnaryOperatorExpression unary, IElement type)
        {
            if (unary == null)
                return null;
            // Operators with no overloadable form map to OperatorType.None and resolve to null
            // without any member search.
            OperatorType op = UnaryOperatorExpression.GetOverloadableOperatorType(unary.UnaryOperator);
            if (op == OperatorType.None)
                return null;
            return ResolveOperator(type, op, unary.Expression);
        }
        public IElement ResolveBinaryOperator(IBinaryOperatorExpression binary, IElement leftType, IElement rightType)
        {
            if (binary == null)
                return null;
            OperatorType op = BinaryOperatorExpression.GetOverloadableOperatorType(binary.BinaryOperator);
            if (op == OperatorType.None)
                return null;
            return ResolveOperator(leftType, rightType, op, binary.LeftSide, binary.RightSide);
        }
    }
}
