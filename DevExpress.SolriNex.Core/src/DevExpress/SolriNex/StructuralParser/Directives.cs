using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A #region. The regions of a file hang under its RegionRootNode.
	/// </summary>
	[Serializable]
	public class RegionDirective : PreprocessorDirective
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Region; } }
	}
}
