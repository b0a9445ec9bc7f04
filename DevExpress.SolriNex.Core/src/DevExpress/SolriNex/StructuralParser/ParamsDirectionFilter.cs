/*
 * Checks that each argument's passing direction matches the parameter at the same position,
 * walking both lists by index; elements without IWithParameters never match.
 */
using System.Windows.Forms;

namespace DevExpress.SolriNex.StructuralParser
{
	public class ParamsDirectionFilter : ElementFilterBase
	{
		IExpressionCollection _Arguments;

		public ParamsDirectionFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;
		}

		private ArgumentDirection GetParamDirection(IParameterElement param)
		{
			if (param == null)
				return ArgumentDirection.In;

			return param.Direction;
		}

		/// <summary>
		/// A null argument, or one that is not an IArgumentDirectionExpression, counts as In, just
		/// as a null parameter does.
		/// </summary>
		private ArgumentDirection GetExpressionDirection(IExpression expression)
		{
			if (expression == null)
				return ArgumentDirection.In;

			if (!(expression is IArgumentDirectionExpression))
				return ArgumentDirection.In;

			IArgumentDirectionExpression args = expression as IArgumentDirectionExpression;

			return args.Direction;
		}

		private bool CompareParamDirections(IParameterElementCollection parameters, IExpressionCollection arguments)
		{
			if (SignatureHelper.IsParameterListEmpty(parameters))
				return true;

			for (int i = 0; i < parameters.Count; ++i)
			{
				IParameterElement param = parameters[i];

				// The first params array or optional parameter ends the comparison with a match,
				// so positions from there on are not checked.
				if (param.IsParamArray || param.IsOptional)
					return true;

				ArgumentDirection paramDirection = GetParamDirection(param);
				ArgumentDirection argDirection = GetExpressionDirection(arguments[i]);

				// For example, a parameter whose Direction is not In, given a plain argument,
				// yields false.
				if (argDirection != paramDirection)
					return false;
			}
			return true;
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			if (!(element is IWithParameters))
				return false;

			IWithParameters parameters = (IWithParameters)element;

			return CompareParamDirections(parameters.Parameters, _Arguments);
		}
	}
}
