/*
 * Selects lambdas that have at least one parameter whose name is a key of the shared identifier
 * table. SkipChildren returns false, so the whole subtree is searched, including lambdas nested
 * inside lambdas that were already selected.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser.Query {
	internal class TransparentLambdasFilter : ElementFilterBase {

		/// <summary>
		/// Holds the caller's table by reference, so bindings added later are visible to this
		/// filter.
		/// </summary>
		private Hashtable _Identifiers;
		public TransparentLambdasFilter(Hashtable identifiers) {
			_Identifiers = identifiers;
		}

		private bool HasTransparentIdentifier(ILambdaExpression expr) {
			if (expr == null) {
				return false;
			}
			IParameterElementCollection parameters = expr.Parameters;
			if (parameters == null) {
				return false;
			}
			for (int i = 0, count = parameters.Count; i < count; i++) {
				if (_Identifiers.Contains(parameters[i].Name)) {
					return true;
				}
			}
			return false;
		}

		#region ElementFilterBase overrides

		public override bool Apply(IElement element) {
			return (element is ILambdaExpression) && HasTransparentIdentifier((ILambdaExpression)element);
		}

		public override bool SkipChildren(IElement element) {
			return false;
		}
		#endregion
	}
}
