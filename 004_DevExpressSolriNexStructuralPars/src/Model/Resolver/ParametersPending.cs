namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Compiled only while ParametersHelper.cs is out of the build (it needs the refactoring side's
	/// VariableUsageInfo, NodesSelection and MemberWithParameters): the one rule the resolver calls,
	/// as ParametersHelper.cs writes it. Delete this file when ParametersHelper.cs compiles.
	/// </summary>
	public class ParametersHelper
	{
		private ParametersHelper()
		{
		}
		public static IElementCollection GetOptionalParameters(IWithParameters element)
		{
			if (element == null || element.Parameters == null)
				return null;
			IElementCollection results = new IElementCollection();
			IParameterElementCollection parameters = element.Parameters;
			foreach (IParameterElement param in parameters)
			{
				if (param.IsOptional)
					results.Add(param);
			}
			return results;
		}
	}
}
