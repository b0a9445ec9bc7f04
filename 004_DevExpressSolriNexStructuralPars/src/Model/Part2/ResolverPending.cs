using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Compiled only while the resolver's own files (SourceTreeResolver*.cs) are out of the build: the
	/// attribute-name rule the type searcher calls, as SourceTreeResolver.7.cs writes it.
	/// </summary>
	public partial class SourceTreeResolver
	{
		internal static string FormAttributeName(IAttributeElement element)
		{
			if (element == null) return string.Empty;
			string name = element.Name;
			if (name == null || name.Length == 0) return null;
			if (name.StartsWith(Char.ToString('@')))
				return SourceModelUtils.CleanUpName(name);
			if (name.ToLower().EndsWith("attribute"))
				return name;
			return name + "Attribute";
		}
	}
}
