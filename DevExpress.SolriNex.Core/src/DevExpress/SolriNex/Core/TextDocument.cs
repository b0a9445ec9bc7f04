using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>A text document open in the IDE.</summary>
	public partial class TextDocument
	{
		readonly EnvDTE.TextDocument _Document;

		public TextDocument(EnvDTE.TextDocument document)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			_Document = document;
		}
		public EnvDTE.TextDocument Document { get { return _Document; } }
		/// <summary>The full path of the document's file.</summary>
		public string FullName { get { return _Document.Parent.FullName; } }
	}
}
