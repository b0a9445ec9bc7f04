/*
 * Answers what the project model asks of an open IDE document: its parser, chosen by file
 * extension; whether the IDE has closed it; and the files of the project items nested under it.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>What the project model asks of an open document.</summary>
	public partial class TextDocument
	{
		public ParserBase Parser { get { return SolriNex.Language.GetParserFromFileExt(Path.GetExtension(FullName)); } }
		/// <summary>Whether the IDE closed the document.</summary>
		public bool IsDisposed
		{
			get
			{
				try
				{
					return _Document.Parent == null;
				}
				catch (Exception)
				{
					return true;
				}
			}
		}
		public bool IsDisposing { get { return false; } }
		public string[] GetChildFilePaths()
		{
			ArrayList paths = new ArrayList();
			EnvDTE.ProjectItem item = _Document.Parent.ProjectItem;
			// Items without files are skipped, and get_FileNames(1) takes the first name, the
			// collection being 1-based; no project item gives an empty array.
			if (item != null && item.ProjectItems != null)
				foreach (EnvDTE.ProjectItem child in item.ProjectItems)
					if (child.FileCount > 0)
						paths.Add(child.get_FileNames(1));
			return (string[])paths.ToArray(typeof(string));
		}
	}
}
