using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The root of a parsed file. Enumerating it visits all of its descendants.
	/// </summary>
	[Serializable]
	public class SourceFile : DiskFile, IEnumerable
	{
		NodeList _TextStrings;

		public SourceFile()
		{
		}
		public SourceFile(string filePath) : base(filePath)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SourceFile; } }

		/// <summary>
		/// The string literals the parser met in the file.
		/// </summary>
		public NodeList TextStrings
		{
			get
			{
				if (_TextStrings == null)
					_TextStrings = new NodeList();
				return _TextStrings;
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (LanguageElement element in Descendants)
				yield return element;
		}
	}
}
