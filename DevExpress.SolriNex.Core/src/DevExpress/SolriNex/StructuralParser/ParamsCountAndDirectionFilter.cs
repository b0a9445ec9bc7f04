namespace DevExpress.SolriNex.StructuralParser
{
	public class ParamsCountAndDirectionFilter : ElementFilterBase
	{
		private IExpressionCollection _Arguments;
		private IElementFilter _ParamsCountFilter;
		private IElementFilter _ParamsDirectionFilter;

		public ParamsCountAndDirectionFilter(IExpressionCollection arguments)
		{
			_Arguments = arguments;

			_ParamsCountFilter = new ParamsCountFilter(arguments); 
			_ParamsDirectionFilter = new ParamsDirectionFilter(arguments);
		}

		/// <summary>
		/// The count check runs first, because the direction check indexes the arguments by
		/// parameter position and needs them to line up.
		/// </summary>
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			// return false if element property: Paramcount is not equal to arguments count
			if (!_ParamsCountFilter.Apply(element))
				return false;

			// CPP & VB allow passing parameter by reference without 'Ref' keyword.
			//All parameters are passed by reference in VB and most parameters are passed by reference in C++ by default.
			if (ParserServices.LanguageService.IsBasic || ParserServices.LanguageService.IsCPlusPlus)
				return true;

			// return false if parameters and arguments direction do not match
			return _ParamsDirectionFilter.Apply(element);
		}
	}
}
