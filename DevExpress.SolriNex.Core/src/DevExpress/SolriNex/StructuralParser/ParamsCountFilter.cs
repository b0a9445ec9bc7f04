/*
 * Decides whether an element with parameters could accept a given argument list by count alone,
 * allowing for a trailing params array and optional parameters; elements without IWithParameters
 * never match.
 */
using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.StructuralParser
{
	public class ParamsCountFilter : ElementFilterBase
	{
		private IExpressionCollection _Arguments;

		public ParamsCountFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}

		private bool HasParamsArray(IParameterElementCollection parameters)
		{
			if ((parameters == null) || (parameters.Count == 0))
				return false;

			// Only the last parameter is examined for IsParamArray.
			return parameters[parameters.Count - 1].IsParamArray;
		}
		
		private bool HasOptionalParameters(IParameterElementCollection parameters, out int optionalParamsCount)
		{
			optionalParamsCount = 0;

			if ((parameters == null) || (parameters.Count == 0))
				return false;

			for (int i = 0; i < parameters.Count; ++i)
			{
				IParameterElement p = parameters[i];
				if (p != null && p.IsOptional)
					optionalParamsCount++;
			}
			return optionalParamsCount > 0;
		}

		private bool CompareParametersCount(IParameterElementCollection parameters, IExpressionCollection arguments)
		{
			if (SignatureHelper.IsParameterListEmpty(parameters))
			{
				if ((arguments == null) || (arguments.Count == 0))
					return true;
			}

			if (parameters == null || arguments == null)
				return false;

			if ((parameters.Count == 0))
				return false;

			int optionalParamsCount;
			bool hasParamsArray = HasParamsArray(parameters);

			bool hasOptionalParameters = HasOptionalParameters(parameters, out optionalParamsCount);
			
			// With a params array the arguments must at least cover the parameters before it: for
			// (a, b, params c) one argument fails, while two or five pass.
			if (hasParamsArray && (arguments.Count < parameters.Count - 1))
				return false;

			// With optional parameters the count must lie between the required and the total: for
			// (a, b = 1, c = 2) one to three arguments pass, zero or four fail.
			if (hasOptionalParameters && (arguments.Count < parameters.Count - optionalParamsCount))
				return false;

			if (hasOptionalParameters && (arguments.Count > parameters.Count))
				return false;

			// With neither a params array nor optional parameters, the counts must be exactly
			// equal.
			if (!hasParamsArray && !hasOptionalParameters && (parameters.Count != arguments.Count))
				return false;

			return true;
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			if (!(element is IWithParameters))
				return false;

			IWithParameters parameters = (IWithParameters)element;

			return CompareParametersCount(parameters.Parameters, _Arguments);
		}
	}
}
