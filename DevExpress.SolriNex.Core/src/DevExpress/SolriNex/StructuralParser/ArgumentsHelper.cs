/*
 * Locates call arguments by position or by name, and resolves the types of parameters and argument
 * expressions through an ISourceTreeResolver. It then compares those types or tests conversions
 * between them with CodeAnalysis.TypeComparer. Argument lookup tries the positional slot first and
 * falls back to a named-argument search. Parameter type resolution turns on assembly search in the
 * resolver's options for the duration of the call, and for a params parameter it resolves the
 * element type of the array. The comparison methods can take a Hashtable keyed by parameter, so
 * that repeated comparisons resolve each parameter only once.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;
    using System.Collections;

    using EnvDTE;

    #region ArgumentsHelper
    /// <summary>
    /// Holds only static members; the private constructor keeps code outside the class from
    /// creating instances.
    /// </summary>
    public sealed class ArgumentsHelper {
        private ArgumentsHelper() {
        }

        #region private code
        /// <summary>
        /// Returns the first argument in named form whose left side names the parameter, meaning an
        /// IAttributeVariableInitializer with an element reference on the left that matches through
        /// LiteModelUtils.NamesMatch. The whole initializer is returned, not its right side.
        /// Returns null for a null or empty name, a null collection, or no match.
        /// </summary>
        private static IExpression FindArgumentByName(string name, IExpressionCollection arguments, bool stripDirection) {
            if (name == null || name == string.Empty || arguments == null)
                return null;

            for (int i = 0; i < arguments.Count; i++) {
                // With stripDirection set, a direction wrapper is removed before the named-form
                // test, so a wrapped named argument can still match.
                IExpression argument = GetArgumentExpression(arguments[i], stripDirection);

                if (argument != null && argument is IAttributeVariableInitializer) {
                    IAttributeVariableInitializer initializer = argument as IAttributeVariableInitializer;

                    if (initializer.LeftSide != null && initializer.LeftSide is IElementReferenceExpression) {
                        IElementReferenceExpression left = initializer.LeftSide as IElementReferenceExpression;

                        if (LiteModelUtils.NamesMatch(left, name))
                            return argument;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Unwraps an IArgumentDirectionExpression only when stripDirection is true; any other
        /// argument comes back unchanged.
        /// </summary>
        private static IExpression GetArgumentExpression(IExpression argument, bool stripDirection) {
            if (argument == null)
                return null;

            if (stripDirection && argument is IArgumentDirectionExpression)
                return ((IArgumentDirectionExpression)argument).Expression;

            return argument;
        }

        private static IElement ResolveElementType(ISourceTreeResolver resolver, IParameterElement param) {
            if (resolver == null)
                return null;

            // The caller's setting is saved so that the finally block can restore it, even when
            // resolution throws; otherwise the shared resolver would keep searching assemblies for
            // every later lookup.
            bool _SearchInAssemblies = resolver.Options.SearchInAssemblies;
            resolver.Options.SearchInAssemblies = true;
            try {
                // A params parameter is declared as an array, so its element type is resolved
                // instead; for example, params int[] resolves to int.
                if (param.IsParamArray) {
                    ITypeReferenceExpression type = param.Type;
                    if (type == null)
                        return null;
                    // Only one array level is stripped.
                    if (type.IsArrayType)
                        type = type.BaseType;

                    return resolver.ResolveType(type);
                }
                return resolver.ResolveElementType(param);
            }
            finally {
                resolver.Options.SearchInAssemblies = _SearchInAssemblies;
            }
        }
        /// <summary>
        /// Cached variant. A null resolution result is stored as well, and ContainsKey tells a
        /// cached null apart from an entry that is absent, so a failed lookup is not repeated.
        /// </summary>
        private static IElement ResolveElementType(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement param) {
            if (typesCache == null)
                return ResolveElementType(resolver, param);

            IElement element = null;
            if (typesCache.ContainsKey(param))
                element = typesCache[param] as IElement;
            else {
                element = ResolveElementType(resolver, param);
                typesCache.Add(param, element);
            }
            return element;
        }

        /// <summary>
        /// True as soon as any type argument in the list refers to one of the generic element's
        /// type parameters.
        /// </summary>
        private static bool UsesTypeParameters(IGenericElement generic, ITypeReferenceExpressionCollection types) {
            foreach (ITypeReferenceExpression type in types) {
                if (type.UsesTypeParameters(generic))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Compares names with an exact, case-sensitive string equality; a null or non-generic
        /// element has no type parameters.
        /// </summary>
        private static bool ContainsTypeParameter(IGenericElement generic, string name) {
            if (generic == null || !generic.IsGeneric)
                return false;
            foreach (ITypeParameter param in generic.TypeParameters)
                if (param.Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// For a primitive literal, re-resolves the argument with the PrimitiveType that
        /// PrimitiveTypeUtils derives from the literal's value. Any other argument keeps the
        /// argumentType it was given.
        /// </summary>
        private static IElement GetMinimumArgumentType(ISourceTreeResolver resolver, IExpression argument, IElement argumentType) {
            if (resolver == null || argument == null || argumentType == null)
                return null;

            IPrimitiveExpression primitive = argument as IPrimitiveExpression;
            if (primitive != null) {
                PrimitiveType type = PrimitiveTypeUtils.GetPrimitiveType(primitive.Value);
                return resolver.Resolve(argument, type);
            }
            return argumentType;
        }

        #endregion

        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression) {
            return ResolveExpression(resolver, expression, false);
        }

        #region for internal use
        /// <summary>
        /// With resolveMethodGroup set, method-group resolution is tried first, and ordinary
        /// expression resolution is used only when that yields null.
        /// </summary>
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression, bool resolveMethodGroup) {
            if (resolver == null || expression == null)
                return null;

            if (!resolveMethodGroup)
                return resolver.ResolveExpression(expression);

            IElement element = resolver.ResolveMethodGroup(expression);
            if (element != null)
                return element;

            return resolver.ResolveExpression(expression);
        }
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments) {
            return ResolveArgumentTypes(resolver, arguments, true);
        }
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda) {
            return ResolveArgumentTypes(resolver, arguments, resolveLambda, false);
        }
        /// <summary>
        /// Maps each argument expression to its resolved type. An anonymous method that is skipped
        /// because resolveLambda is false is stored with a null value, while an argument whose type
        /// fails to resolve is left out. Callers can therefore tell "skipped" (key present, null)
        /// from "unresolved" (key absent).
        /// </summary>
        public static Hashtable ResolveArgumentTypes(ISourceTreeResolver resolver, IExpressionCollection arguments, bool resolveLambda, bool resolveMethodGroup) {
            Hashtable result = new Hashtable();
            if (arguments == null || arguments.Count == 0)
                return result;

            for (int i = 0, cnt = arguments.Count; i < cnt; i++) {
                IExpression argument = arguments[i];
                if ((argument is IAnonymousMethodExpression) && ! resolveLambda)
                    result.Add(argument, null);
                else {
                    IElement type = ArgumentsHelper.ResolveExpression(resolver, argument, resolveMethodGroup);
                    if (type != null)
                        result.Add(argument, type);
                }
            }
            return result;
        }

        /// <summary>
        /// Walks up to the nearest enclosing method call statement or method call expression and
        /// returns its argument list. Returns null when no such parent exists, or when the parent
        /// is of neither interface type.
        /// </summary>
        public static IExpressionCollection GetArguments(IMethodReferenceExpression expression) {
            if (expression == null)
                return null;

            IElement parent = expression.GetParent(LanguageElementType.MethodCall, LanguageElementType.MethodCallExpression);
            if (parent == null)
                return null;

            if (parent is IMethodCallStatement)
                return ((IMethodCallStatement)parent).Arguments;

            if (parent is IMethodCallExpression)
                return ((IMethodCallExpression)parent).Arguments;

            return null;
        }

        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName) {
            return GetArgument(arguments, paramNumber, paramName, true);
        }
        /// <summary>
        /// The parameter name used for the named fallback comes from
        /// LiteModelUtils.GetSignaturePart(element).
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, IElement element, bool stripDirection) {
            string paramName = LiteModelUtils.GetSignaturePart(element);
            return GetArgument(arguments, paramNumber, paramName, stripDirection);
        }

        /// <summary>
        /// Example: with arguments (a, b) and paramNumber 1, the result is b. If slot 1 holds a
        /// named initializer, or paramNumber is negative or at least Count, the result comes from
        /// the name search instead. That result is the whole initializer, or null when nothing
        /// matches.
        /// </summary>
        public static IExpression GetArgument(IExpressionCollection arguments, int paramNumber, string paramName, bool stripDirection) {
            if (arguments == null)
                return null;

            IExpression argument = null;
            if (paramNumber >= 0 && paramNumber < arguments.Count)
                argument = GetArgumentExpression(arguments[paramNumber], stripDirection);

            if (argument == null || argument is IAttributeVariableInitializer)
                argument = FindArgumentByName(paramName, arguments, stripDirection);

            return argument;
        }

        /// <summary>
        /// Tests for a conversion from the first parameter's type to the second's.
        /// </summary>
        public static bool HasConversion(ISourceTreeResolver resolver, IParameterElement first, IParameterElement second, TypeConversionMode mode) {
            if (resolver == null || first == null || second == null)
                return false;

            IElement firstType = ResolveElementType(resolver, first);
            IElement secondType = ResolveElementType(resolver, second);

            return CodeAnalysis.TypeComparer.HasConversion(resolver, firstType, secondType, mode);
        }
        /// <summary>
        /// Here the conversion direction is from the expression's type to the parameter's type, the
        /// reverse of the argument order.
        /// </summary>
        public static bool HasConversion(ISourceTreeResolver resolver, IParameterElement aParam, IExpression expr, TypeConversionMode mode) {
            if (resolver == null || aParam == null || expr == null)
                return false;

            IElement paramType = ResolveElementType(resolver, aParam);
            IElement exprType = ResolveExpression(resolver, expr);

            return CodeAnalysis.TypeComparer.HasConversion(resolver, exprType, paramType, mode);
        }
        /// <summary>
        /// Tries the given argumentType first. When that fails and an argument is supplied, it
        /// retries with GetMinimumArgumentType, so a primitive literal can still pass through the
        /// type derived from its value.
        /// </summary>
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement argumentType, IExpression argument, TypeConversionMode mode) {
            if (resolver == null || parameter == null)
                return false;

            IElement paramType = ResolveElementType(resolver, parameter);
            if (CodeAnalysis.TypeComparer.HasConversion(resolver, argumentType, paramType, argument, mode))
                return true;

            if (argument == null)
                return false;

            IElement minType = GetMinimumArgumentType(resolver, argument, argumentType);
            return CodeAnalysis.TypeComparer.HasConversion(resolver, minType, paramType, argument, mode);
        }
        /// <summary>
        /// Plain check of a conversion from type to the parameter's resolved type.
        /// </summary>
        public static bool HasParamConversion(ISourceTreeResolver resolver, IParameterElement parameter, IElement type, TypeConversionMode mode) {
            if (resolver == null || parameter == null || type == null)
                return false;

            IElement paramType = ArgumentsHelper.ResolveElementType(resolver, parameter);
            return CodeAnalysis.TypeComparer.HasConversion(resolver, type, paramType, mode);
        }

        public static int CompareTypes(ISourceTreeResolver resolver, IParameterElement firstParam, IParameterElement secondParam) {
            if (resolver == null || firstParam == null || secondParam == null)
                return 0;

            IElement firstType = ResolveElementType(resolver, firstParam);
            IElement secondType = ResolveElementType(resolver, secondParam);

            return CompareElementTypes(resolver, firstType, secondType);
        }
        /// <summary>
        /// A null cache falls back to the uncached comparison.
        /// </summary>
        public static int CompareTypes(ISourceTreeResolver resolver, Hashtable typesCache, IParameterElement firstParam, IParameterElement secondParam) {
            if (resolver == null || firstParam == null || secondParam == null)
                return 0;

            if (typesCache == null)
                return CompareTypes(resolver, firstParam, secondParam);

            IElement firstType = ResolveElementType(resolver, typesCache, firstParam);
            IElement secondType = ResolveElementType(resolver, typesCache, secondParam);

            return CompareElementTypes(resolver, firstType, secondType);
        }
        public static int CompareParameterType(ISourceTreeResolver resolver, IParameterElement firstParam, IElement secondType) {
            if (resolver == null || firstParam == null || secondType == null)
                return 0;

            IElement firstType = ResolveElementType(resolver, firstParam);
            return CompareElementTypes(resolver, firstType, secondType);
        }
        /// <summary>
        /// Returns 0 when either type is missing or the full names are equal, -1 when firstType
        /// converts implicitly to secondType, and 1 otherwise. Example: if TypeComparer reports int
        /// converting implicitly to long, then (int, long) gives -1, and (long, int) gives 1 unless
        /// the reverse conversion is also reported. Two unrelated types give 1 in both orders.
        /// </summary>
        public static int CompareElementTypes(ISourceTreeResolver resolver, IElement firstType, IElement secondType) {
            if (resolver == null || firstType == null || secondType == null)
                return 0;

            if (firstType == null || secondType == null)
                return 0;
            if (firstType.FullName == secondType.FullName)
                return 0;
            if (CodeAnalysis.TypeComparer.HasConversion(resolver, firstType, secondType, TypeConversionMode.ImplicitConversion))
                return -1;
            else
                return 1;
        }

        /// <summary>
        /// Checks the generic type arguments first, then recurses through BaseType, which for an
        /// array reference is its element type. When no BaseType remains, the innermost name is
        /// matched against the type parameters; for example, T[] reaches T.
        /// </summary>
        public static bool UsesTypeParameters(ITypeReferenceExpression type, IGenericElement generic) {
            if (type == null)
                return false;
            if (type.IsGeneric && UsesTypeParameters(generic, type.TypeArguments))
                return true;
            if (type.BaseType == null)
                return ContainsTypeParameter(generic, type.Name);

            return UsesTypeParameters(type.BaseType, generic);
        }

        /// <summary>
        /// Only a bare name counts: T is a type parameter, while T[], List&lt;T&gt; and any
        /// reference with an element type are not.
        /// </summary>
        public static bool IsTypeParameter(ITypeReferenceExpression reference, IGenericElement generic) {
            if (generic == null || reference == null)
                return false;
            if (reference.BaseType != null)
                return false;
            if (reference.IsGeneric || reference.HasElementType)
                return false;

            return ContainsTypeParameter(generic, reference.Name);
        }
        #endregion
    }
    #endregion
}
