/*
 * Static helpers for inferring the types of lambdas and anonymous methods against delegate types.
 * Predicates classify expressions (lambda, anonymous method, implicit or explicit parameter
 * typing) and type references (bare type parameter names, implicit types, reference types). The
 * getters pull parameter and return types out of lambdas and delegates, unwrapping
 * Expression<TDelegate> to its delegate. ActivateLambdaExpression assigns given parameter types to
 * a lambda's parameters. Return-type inference finds the lambda's first returned expression and
 * resolves its type through the shared source tree resolver.
 */
using System;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public sealed class TypeInferenceHelper
    {
        private TypeInferenceHelper()
        {
        }
        #region private methods
        /// <summary>
        /// Unwraps Expression&lt;TDelegate&gt;: for Expression&lt;Func&lt;int, bool&gt;&gt; it
        /// resolves the first type argument's activated type and returns the Func delegate. Any
        /// other type gives null.
        /// </summary>
        private static IDelegateElement GetDelegateTypeFromExpression(ITypeElement contextType)
        {
            if (contextType == null)
                return null;
            if (!contextType.Is("System.Linq.Expressions.Expression`1"))
                return null;
            ITypeParameterCollection typeParams = contextType.TypeParameters;
            if ((typeParams == null) || (typeParams.Count == 0))
                return null;
            ITypeParameter firstTypeParam = typeParams[0];
            if (firstTypeParam == null)
                return null;
            ITypeReferenceExpression firstTypeParamTypeRef = firstTypeParam.ActivatedType;
            return GetDeclaration(firstTypeParamTypeRef) as IDelegateElement;
        }
        /// <summary>
        /// Replaces the expression and each type with their common-type reductions. Types that do
        /// not reduce to a type reference are dropped, so the collection can end up shorter than it
        /// started.
        /// </summary>
        private static void ReduceToCommonType(ref IExpression element, ref ITypeReferenceExpressionCollection types)
        {
            element = SourceModelUtils.ReduceToCommonType(element) as IExpression;
            if (types == null)
                return;
            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            for (int i = 0; i < types.Count; ++i)
            {
                ITypeReferenceExpression type = types[i];
                ITypeReferenceExpression reducedType = SourceModelUtils.ReduceToCommonType(type) as ITypeReferenceExpression;
                if (reducedType != null)
                    result.Add(reducedType);
            }
            types = result;
        }
        /// <summary>
        /// Returns the first child that is not a parameter, cast to an expression. For an
        /// expression-bodied lambda such as x =&gt; x * 2, that child is the body x * 2.
        /// </summary>
        private static IExpression GetLambdaExpression(IElementCollection children)
        {
            if (children == null)
                return null;
            int count = children.Count;
            for (int i = 0; i < count; ++i)
            {
                IElement child = children[i];
                if (child == null)
                    continue;
                if (child is IParameterElement)
                    continue;
                return child as IExpression;
            }
            return null;
        }
        /// <summary>
        /// Collects return statements depth-first but descends only into statements, so a return
        /// inside an expression child, such as an inner lambda's body, is not reached.
        /// </summary>
        private static void GetReturnStatements(IElementCollection result, IElementCollection children)
        {
            if ((result == null) || (children == null))
                return;
            int count = children.Count;
            for (int i = 0; i < count; ++i)
            {
                IElement child = children[i];
                if (child is IReturnStatement)
                    result.Add(child);
                else if (child is IStatement)
                    GetReturnStatements(result, child.Children);
            }
        }
        /// <summary>
        /// Uses the first return found in that order; later returns are not compared.
        /// </summary>
        private static IExpression GetLambdaReturnExpression(IElementCollection children)
        {
            IElementCollection result = new IElementCollection();
            GetReturnStatements(result, children);
            if (result.Count == 0)
                return null;
            IReturnStatement statement = result[0] as IReturnStatement;
            if (statement == null)
                return null;
            return statement.Expression;
        }
        #endregion
        #region static methods
        /// <summary>
        /// Builds a simple reference carrying the type parameter's name and places it under the
        /// same parent as the type parameter.
        /// </summary>
        public static ITypeReferenceExpression CreateTypeReference(ITypeParameter typeParameter)
        {
            if (typeParameter == null)
                return null;
            LiteTypeReferenceExpression result = new LiteSimpleTypeReferenceExpression(typeParameter.Name);
            result.SetParent(typeParameter.Parent);
            return result;
        }
        /// <summary>
        /// Type references pass through unchanged, and a type declaration gets a new reference
        /// parented like the declaration. Anything else gives null.
        /// </summary>
        public static ITypeReferenceExpression ConvertToTypeReference(IElement element)
        {
            if (element is ITypeReferenceExpression)
                return (ITypeReferenceExpression)element;
            if (element is ITypeElement)
            {
                ITypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReference((ITypeElement)element);
                IElementModifier m_Modifier = (IElementModifier)typeRef;
                m_Modifier.SetParent(element.Parent);
                return typeRef;
            }
            return null;
        }
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, ITypeParameter xj)
        {
            return ContainsTypeParameter(inputTypes, xj.Name);
        }
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, ITypeReferenceExpression xj)
        {
            return ContainsTypeParameter(inputTypes, xj.Name);
        }
        /// <summary>
        /// True when any input type is a bare reference to the named type parameter; a null or
        /// empty collection gives false.
        /// </summary>
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, string name)
        {
            if ((inputTypes == null) || (inputTypes.Count == 0))
                return false;
            int count = inputTypes.Count;
            for (int i = 0; i < count; ++i)
                if (IsTypeParameter(inputTypes[i], name))
                    return true;
            return false;
        }
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, ITypeParameter xi)
        {
            return IsTypeParameter(outputType, xi.Name);
        }
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, ITypeReferenceExpression xi)
        {
            return IsTypeParameter(outputType, xi.Name);
        }
        /// <summary>
        /// A bare reference is one with no Source qualifier, so T matches the name T but Outer.T
        /// does not; the name comparison is case-sensitive.
        /// </summary>
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, string name)
        {
            if ((outputType == null) || (name == null))
                return false;
            return ((outputType.Source == null) && (outputType.Name == name));
        }
        public static bool IsLambdaExpression(IExpression e)
        {
            return (e != null) && (e.ElementType == LanguageElementType.LambdaExpression);
        }
        /// <summary>
        /// Parameter types exclude implicitly typed parameters, so x =&gt; x + 1 yields none and
        /// counts as implicit, while (int x) =&gt; x + 1 yields one. A lambda with no parameters
        /// also counts as implicit.
        /// </summary>
        public static bool IsImplicitlyTypedLambdaExpression(IExpression e)
        {
            if (e == null)
                return false;
            if (e.ElementType != LanguageElementType.LambdaExpression)
                return false;
            ITypeReferenceExpressionCollection params_ = GetLambdaArgumentTypes(e);
            return (params_ == null) || (params_.Count == 0);
        }
        public static bool IsImplicitlyTypedParameter(IParameterElement parameter)
        {
            if (parameter == null)
                return false;
            return parameter.ElementType == LanguageElementType.LambdaImplicitlyTypedParam;
        }
        /// <summary>
        /// A null reference counts as implicit, as does an unqualified reference with no name and
        /// TypeReferenceType.None. Any named or qualified reference counts as explicit.
        /// </summary>
        public static bool IsImplicitTypeReference(ITypeReferenceExpression type)
        {
            if (type == null)
                return true;
            if (type.Source != null)
                return false;
            if ((type.Name == null) || (type.Name.Length == 0))
                return (type.TypeReferenceType == TypeReferenceType.None);
            return false;
        }
        public static bool IsExplicitlyTypedLambdaExpression(IExpression e)
        {
            if (e == null)
                return false;
            return IsLambdaExpression(e) && (!IsImplicitlyTypedLambdaExpression(e));
        }
        public static bool IsAnonymousMethod(IExpression e)
        {
            // Lambdas are excluded here, so only anonymous-method expressions that are not lambdas
            // count.
            return (e is IAnonymousMethodExpression) && (!IsLambdaExpression(e));
        }
        public static bool IsImplicitlyTypedAnonymousMethod(IExpression e)
        {
            if (e == null)
                return false;
            if (e.ElementType != LanguageElementType.AnonymousMethodExpression)
                return false;
            ITypeReferenceExpressionCollection params_ = GetAnonymousMethodArgumentTypes(e);
            return (params_ == null) || (params_.Count == 0);
        }
        public static bool IsExplicitlyTypedAnonymousMethod(IExpression e)
        {
            return IsAnonymousMethod(e) && (!IsImplicitlyTypedAnonymousMethod(e));
        }
        /// <summary>
        /// Always reports false, so no expression is ever treated as a method group.
        /// </summary>
        public static bool IsMethodGroup(IExpression e)
        {
            return false;
        }
        /// <summary>
        /// An unresolved type is treated as a reference type; only enums and structs count as value
        /// types.
        /// </summary>
        public static bool IsReferenceType(ITypeReferenceExpression ue)
        {
            ITypeElement t = GetDeclaration(ue);
            if (t == null)
                return true;
            return (!(t is IEnumerationElement)) && (!(t is IStructElement));
        }
        /// <summary>
        /// Lambdas are checked first, so an expression that is a lambda never reaches the
        /// anonymous-method path.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetLambdaOrAnonymousMethodArgumentTypes(IExpression e)
        {
            if (IsLambdaExpression(e))
                return GetLambdaArgumentTypes(e);
            if (IsAnonymousMethod(e))
                return GetAnonymousMethodArgumentTypes(e);
            return null;
        }
        public static ITypeReferenceExpressionCollection GetLambdaArgumentTypes(IExpression e)
        {
            ILambdaExpression lambda = e as ILambdaExpression;
            if (lambda == null)
                return null;
            return GetParameterTypes(lambda.Parameters);
        }
        public static ITypeReferenceExpressionCollection GetAnonymousMethodArgumentTypes(IExpression e)
        {
            IAnonymousMethodExpression anonMethod = e as IAnonymousMethodExpression;
            if (anonMethod == null)
                return null;
            return GetParameterTypes(anonMethod.Parameters);
        }
		public static ITypeReferenceExpressionCollection GetDelegateParameterTypes(ITypeReferenceExpression t)
        {
            if (t == null)
                return null;
            IDelegateElement d = GetLambdaDelegate(t);
            if (d == null)
                return null;
            return GetParameterTypes(d.Parameters);
        }
        public static ITypeReferenceExpression GetDelegateReturnType(ITypeReferenceExpression t)
        {
            if (t == null)
                return null;
            IDelegateElement d = GetLambdaDelegate(t);
            if (d == null)
                return null;
            return d.Type;
        }
        /// <summary>
        /// Only explicitly declared types are collected: implicit and untyped parameters are
        /// skipped. The result can therefore be shorter than the parameter list, and it is empty,
        /// not null, when no parameter is typed.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetParameterTypes(IParameterElementCollection parameters)
        {
            if (parameters == null)
                return null;
            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            int count = parameters.Count;
            for (int i = 0; i < count; ++i)
            {
                IParameterElement parameter = parameters[i];
                if (parameter == null)
                    continue;
                if (IsImplicitlyTypedParameter(parameter))
                    continue;
                if (parameter.Type == null)
                    continue;
                result.Add(parameter.Type);
            }
            return result;
        }
        public static ITypeElement GetDeclaration(ITypeReferenceExpression reference)
        {
            return ResolveExpressionType(reference);
        }
        /// <summary>
        /// Nullable type references go through ResolveNullable and everything else through
        /// ResolveExpression; only results that are type declarations are returned.
        /// </summary>
        public static ITypeElement ResolveExpressionType(IExpression e)
        {
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            if (e == null)
                return null;
            ITypeReferenceExpression t = e as ITypeReferenceExpression;
            if ((t != null) && (t.IsNullable))
                return resolver.ResolveNullable(t) as ITypeElement;
            return resolver.ResolveExpression(e) as ITypeElement;
        }
        /// <summary>
        /// Accepts either a delegate type, returned directly, or Expression&lt;TDelegate&gt;, which
        /// is unwrapped to its delegate; any other context yields null.
        /// </summary>
        public static IDelegateElement GetLambdaDelegate(ITypeReferenceExpression context)
		{
            ITypeElement contextType = GetDeclaration(context);
            IDelegateElement result = contextType as IDelegateElement;
            if (result == null)
			{
                result = GetDelegateTypeFromExpression(contextType);
				if (result == null)
                    return null;
			}
			return result;
		}
        public static IExpression ActivateLambdaExpression(IExpression e, ITypeReferenceExpressionCollection parameterTypes)
        {
            return ActivateLambdaExpression(e, parameterTypes, true);
        }
        /// <summary>
        /// Works on the reduced expression and types. With cloneExpression set, the parameter types
        /// are set on a copy placed under the same parent.
        /// </summary>
        public static IExpression ActivateLambdaExpression(IExpression e, ITypeReferenceExpressionCollection parameterTypes, bool cloneExpression)
        {
            if (e == null)
                return null;
            IExpression original = e;
            ReduceToCommonType(ref e, ref parameterTypes);
            IExpression result = e;
            if (cloneExpression)
            {
                result = ((IElement)e).Clone() as IExpression; //just to inject a new unique parent
                ((IElementModifier)result).SetParent(e.Parent);
            }
            IAnonymousMethodExpression lambda = result as IAnonymousMethodExpression;
            // Anything that is not an anonymous method expression after reduction gives null.
            if (lambda == null)
                return null;
            IParameterElementCollection lambdaParams = lambda.Parameters;
            // With no parameters there is nothing to type, and the original expression, neither
            // reduced nor cloned, is returned.
            if ((lambdaParams == null) || (lambdaParams.Count == 0))
                return original;
            // A null parameterTypes collection is treated as holding no types.
            int inputTypesCount = (parameterTypes == null) ? 0 : parameterTypes.Count;
            int lambdaParamsCount = lambdaParams.Count;
            // Types are assigned by position up to the shorter of the two lists: a lambda (a, b)
            // given only int types a and leaves b unchanged.
            for (int i = 0; i < lambdaParamsCount; ++i)
            {
                if (i >= inputTypesCount)
                    break;
                IParameterElement lambdaParam = lambdaParams[i];
                ITypeReferenceExpression paramType = parameterTypes[i];
                // The type's current parent is read before SetType so it can be restored
                // afterwards.
                IElement delegateParam = paramType.Parent;
                lambdaParam.SetType(paramType);
                // The type stays the delegate's: its type parameters resolve through the delegate.
                if (paramType is IElementModifier)
                    ((IElementModifier)paramType).SetParent(delegateParam);
            }
            return result;
        }
        /// <summary>
        /// Prefers the expression of the first return statement, as in a block body. When there is
        /// none, it falls back to the first non-parameter child, which is the body of an expression
        /// lambda.
        /// </summary>
        public static IExpression InferLambdaOrAnonymousMethodReturnTypeExpression(IExpression e)
        {
            if (e == null)
                return null;
            IElementCollection body = e.Children;
            if ((body == null) || (body.Count == 0))
                return null;
            IExpression bodyExpr = GetLambdaReturnExpression(body);
            if (bodyExpr == null)
                bodyExpr = GetLambdaExpression(body);            
            return bodyExpr;
        }
        /// <summary>
        /// Resolves the chosen body expression to a type declaration; the result is null when there
        /// is no body expression or it does not resolve to a type.
        /// </summary>
        public static IElement InferLambdaOrAnonymousMethodReturnType(IExpression e)
        {
            if (e == null)
                return null;
            IExpression bodyExpr = InferLambdaOrAnonymousMethodReturnTypeExpression(e);
            if (bodyExpr == null)
                return null;
            return ResolveExpressionType(bodyExpr);
        }
        #endregion
    }
}
