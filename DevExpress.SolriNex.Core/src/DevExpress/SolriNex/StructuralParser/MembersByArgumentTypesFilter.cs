/*
 * Filters members whose parameter list can accept a given argument list. Argument types are either
 * resolved once at construction or passed in as a table keyed by argument expression. Apply checks
 * each parameter of an IWithParameters element against the argument found for it. Lambda and
 * anonymous-method arguments, with parentheses stripped, are checked against the delegate behind
 * the parameter type: parameter types must be equal, and the inferred return expression must
 * convert to the delegate's return type. Other arguments go to ArgumentsHelper.HasParamConversion
 * under the chosen conversion mode, and also receive the argument expression when MinMatchTable
 * enables it.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
namespace DevExpress.SolriNex.StructuralParser
{
	public class MembersByArgumentTypesFilter : ElementFilterBase
	{
		private ISourceTreeResolver _Resolver;
		private IExpressionCollection _Arguments;
		private Hashtable _ArgumentTypes;
		private TypeConversionMode _Mode;
		/// <summary>
		/// Maps argument expressions to bool flags; it stays null unless set through MinMatchTable,
		/// and while null no argument takes the minimum-match path.
		/// </summary>
		private Hashtable _MinMatchTable;
		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments) : this(resolver, arguments, TypeConversionMode.Implicit)
		{
		}
		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, TypeConversionMode mode) : base()
		{
			if (resolver == null)
			{
				throw new ArgumentNullException("resolver");
			}
			_Resolver = resolver;
			_Arguments = arguments;
			// Resolving here lets every later Apply call reuse one table of argument types.
			_ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(_Resolver, arguments);
			_Mode = mode;
		}
		public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, Hashtable argumentTypes, TypeConversionMode mode)
		{
			if (resolver == null)
			{
				throw new ArgumentNullException("resolver");
			}
			_Resolver = resolver;
			_Arguments = arguments;
			_ArgumentTypes = argumentTypes;
			_Mode = mode;
		}
		private static bool HasLambdaConversion(ISourceTreeResolver resolver, IDelegateElement delegateType, IAnonymousMethodExpression lambda, TypeConversionMode mode)
		{
			if (resolver == null || delegateType == null || lambda == null)
			{
				return false;
			}
			bool isImplicitLambda = TypeInferenceHelper.IsImplicitlyTypedLambdaExpression(lambda);
			bool isImplicitAnonymousMethod = TypeInferenceHelper.IsImplicitlyTypedAnonymousMethod(lambda);
			IParameterElementCollection parameters = delegateType.Parameters;
			ITypeReferenceExpressionCollection parameterTypes = TypeInferenceHelper.GetParameterTypes(parameters);
			ITypeReferenceExpression type = delegateType.Type;
			if (isImplicitLambda)
			{
				// An implicitly typed lambda gets its parameters typed from the delegate; if
				// activation does not yield an anonymous method expression, lambda becomes null
				// and the checks below return false.
				lambda = TypeInferenceHelper.ActivateLambdaExpression(lambda, parameterTypes) as IAnonymousMethodExpression;
			}
			// Implicitly typed anonymous methods skip the parameter comparison, so only their
			// return type is checked.
			if (!isImplicitAnonymousMethod && !CheckLamdaParameters(resolver, parameters, lambda))
			{
				return false;
			}
			if (!CheckLambdaReturnType(resolver, type, lambda, mode))
			{
				return false;
			}
			return true;
		}
		private static bool CheckLamdaParameters(ISourceTreeResolver resolver, IParameterElementCollection parameters, IAnonymousMethodExpression lambda)
		{
			if (resolver == null || parameters == null || lambda == null)
			{
				return false;
			}
			IParameterElementCollection lambdaParameters = lambda.Parameters;
			// A lambda with no parameter collection counts as zero parameters, so it matches only
			// a delegate that has none.
			int lambdaCount = (lambdaParameters == null) ? 0 : lambdaParameters.Count;
			int count = parameters.Count;
			if (count != lambdaCount)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				IParameterElement parameter = parameters[i];
				ITypeReferenceExpression type = lambdaParameters[i].Type;
				if (!TypeComparer.TypesAreEqual(resolver, parameter.Type, type))
				{
					return false;
				}
			}
			return true;
		}
		private static bool CheckLambdaReturnType(ISourceTreeResolver resolver, ITypeReferenceExpression type, IAnonymousMethodExpression lambda, TypeConversionMode mode)
		{
			if (resolver == null || type == null || lambda == null)
			{
				return false;
			}
			IExpression returnExpression = TypeInferenceHelper.InferLambdaOrAnonymousMethodReturnTypeExpression(lambda);
			// A body that returns nothing rules out no candidate.
			if (returnExpression == null)
			{
				return true;
			}
			// A lambda that returns another lambda, such as x => y => x + y, is checked by
			// recursing with the delegate of the outer delegate's return type.
			IAnonymousMethodExpression innerLambda = returnExpression as IAnonymousMethodExpression;
			if (innerLambda != null)
			{
				IDelegateElement lambdaDelegate = TypeInferenceHelper.GetLambdaDelegate(type);
				if (lambdaDelegate == null)
				{
					return false;
				}
				return HasLambdaConversion(resolver, lambdaDelegate, innerLambda, mode);
			}
			IElement from = TypeInferenceHelper.ResolveExpressionType(returnExpression);
			ITypeElement to = TypeInferenceHelper.GetDeclaration(type);
			// A return type that is unknown, left to type inference or void (which drops the value)
			// rules out no candidate.
			if (from == null || to == null || to.IsTypeParameter || to.FullName == "System.Void")
			{
				return true;
			}
			// Only this last step depends on the conversion mode; parameter types above must be
			// equal.
			return TypeComparer.HasConversion(resolver, from, to, mode);
		}
		private IExpression GetInnerExpression(IExpression expr)
		{
			if (expr == null)
			{
				return null;
			}
			Hashtable expressions = new Hashtable();
			return GetInnerExpression(expressions, expr);
		}
		/// <summary>
		/// Walks down through parenthesized wrappers, recording each one, and stops if a wrapper is
		/// met again; for ((x =&gt; x)) two wrappers are recorded and the lambda is returned. A
		/// wrapper with no inner expression is returned as it is.
		/// </summary>
		private IExpression GetInnerExpression(Hashtable expressions, IExpression expr)
		{
			if (expr == null)
			{
				return null;
			}
			if (expressions.ContainsKey(expr))
			{
				return expr;
			}
			IParenthesizedExpression parenthesized = expr as IParenthesizedExpression;
			if (parenthesized != null)
			{
				IExpression expression = parenthesized.Expression;
				if (expression == null)
				{
					return parenthesized;
				}
				expressions.Add(parenthesized, null);
				return GetInnerExpression(expressions, expression);
			}
			return expr;
		}
		/// <summary>
		/// True only when a table is set and holds a true entry for this exact argument; a missing
		/// entry counts as false.
		/// </summary>
		private bool CanUseMinMatch(IExpression argument)
		{
			if (argument == null || _MinMatchTable == null)
			{
				return false;
			}
			object value = _MinMatchTable[argument];
			if (value == null)
			{
				return false;
			}
			return (bool)value;
		}
		private bool CompareParamTypes(IParameterElementCollection parameters, IExpressionCollection arguments, Hashtable argumentTypes, TypeConversionMode mode)
		{
			if (parameters == null)
			{
				return false;
			}
			// With no table of argument types, every element that has a parameter list passes.
			if (argumentTypes == null)
			{
				return true;
			}
			if (SignatureHelper.IsParameterListEmpty(parameters) && (arguments == null || arguments.Count == 0))
			{
				return true;
			}
			for (int i = 0; i < parameters.Count; i++)
			{
				IParameterElement parameter = parameters[i];
				if (parameter == null)
				{
					return false;
				}
				// The first params-array or optional parameter ends the walk with acceptance, so
				// later parameters and the extra-argument check below are not reached.
				if (parameter.IsParamArray || parameter.IsOptional)
				{
					return true;
				}
				string signaturePart = LiteModelUtils.GetSignaturePart(parameter);
				// Looks up the argument for position i together with the parameter's signature
				// part; if none is found, the member is rejected.
				IExpression argument = ArgumentsHelper.GetArgument(arguments, i, signaturePart, false);
				if (argument == null)
				{
					return false;
				}
				// Only the lambda test uses the unwrapped expression; the type table and
				// MinMatchTable are keyed by the original argument.
				IExpression innerExpression = this.GetInnerExpression(argument);
				IAnonymousMethodExpression lambda = innerExpression as IAnonymousMethodExpression;
				if (lambda != null)
				{
					if (!HasLambdaConversion(_Resolver, parameter, lambda, mode))
					{
						return false;
					}
				}
				else
				{
					IElement argumentType = argumentTypes[argument] as IElement;
					IExpression minMatchExpression = null;
					if (CanUseMinMatch(argument))
					{
						minMatchExpression = argument;
					}
					if (!ArgumentsHelper.HasParamConversion(_Resolver, parameter, argumentType, minMatchExpression, mode))
					{
						return false;
					}
				}
			}
			// Even after every parameter has matched, surplus arguments reject the member, for
			// example three arguments against two parameters.
			if (arguments != null && arguments.Count > parameters.Count)
			{
				return false;
			}
			return true;
		}
		public override bool Apply(IElement element)
		{
			if (element == null)
			{
				return false;
			}
			if (!(element is IWithParameters))
			{
				return false;
			}
			IWithParameters withParameters = (IWithParameters)element;
			return CompareParamTypes(withParameters.Parameters, _Arguments, _ArgumentTypes, _Mode);
		}
		/// <summary>
		/// Entry point for callers that hold a parameter; a parameter without a type, or one whose
		/// type yields no delegate, gives false.
		/// </summary>
		public static bool HasLambdaConversion(ISourceTreeResolver resolver, IParameterElement parameter, IAnonymousMethodExpression lambda, TypeConversionMode mode)
		{
			if (resolver == null || parameter == null || lambda == null)
			{
				return false;
			}
			ITypeReferenceExpression type = parameter.Type;
			if (type == null)
			{
				return false;
			}
			IDelegateElement lambdaDelegate = TypeInferenceHelper.GetLambdaDelegate(type);
			if (lambdaDelegate == null)
			{
				return false;
			}
			return HasLambdaConversion(resolver, lambdaDelegate, lambda, mode);
		}
		/// <summary>
		/// It must be set before Apply to take effect, since each comparison reads it through
		/// CanUseMinMatch.
		/// </summary>
		public Hashtable MinMatchTable
		{
			get
			{
				return _MinMatchTable;
			}
			set
			{
				_MinMatchTable = value;
			}
		}
	}
}
