namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The class of a source character (CharUtils).
	/// </summary>
	public enum SymbolType
	{
		Unknown,
		Letter,
		Digit,
		WhiteSpace,
		Others
	}
}
