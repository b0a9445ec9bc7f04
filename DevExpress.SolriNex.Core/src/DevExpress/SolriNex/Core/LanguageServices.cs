using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class SolriNex
	{
		static readonly LanguageServices _Language = new LanguageServices();

		public static LanguageServices Language { get { return _Language; } }
	}

	/// <summary>The languages' parsers and the generators that write elements back as text.</summary>
	public partial class LanguageServices
	{
		/// <summary>The element as text of its own language (CSS, HTML or JavaScript).</summary>
		public string GenerateElement(LanguageElement element)
		{
			// An element not yet in a file is written in the language of the active C# document.
			if (element != null && element.FileNode == null && !(element is SourceFile) && Active == CSharpGenerator.LanguageId)
				return LanguageParsers.GenerateElement(element, Active);
			return LanguageParsers.GenerateElement(element);
		}
		/// <summary>The element as text of the language with that id ("HTML", "CSS", "JavaScript").</summary>
		public string GenerateElement(LanguageElement element, string languageID)
		{
			return LanguageParsers.GenerateElement(element, languageID);
		}
		public ParserBase GetParserFromLanguageID(string languageID)
		{
			return LanguageParsers.GetParserFromLanguageID(languageID);
		}
		public ParserBase GetParserFromFileExt(string ext)
		{
			return LanguageParsers.GetParserFromFileExt(ext);
		}
	}
}
