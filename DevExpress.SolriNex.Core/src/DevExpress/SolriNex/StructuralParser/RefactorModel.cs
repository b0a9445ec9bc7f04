using System;
using System.Collections;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>A document a file was parsed from, which its elements' ranges refer to.</summary>
	public interface IDocument
	{
		string FileName { get; }
		string FullName { get; }
		/// <summary>The parser of the document's language.</summary>
		ParserBase Parser { get; }
		bool IsDisposed { get; }
		bool IsDisposing { get; }
		/// <summary>The files nested under the document in its project (a page's code-behind file).</summary>
		string[] GetChildFilePaths();
		void DeleteText(SourceRange range);
		SourceRange InsertText(SourcePoint point, string text);
	}

	public partial class SourceFile
	{
		[NonSerialized]
		IDocument _Document;

		[NonSerialized]
		bool _IsInvalid;

		/// <summary>The open document the file was parsed from; null for a file read from disk.</summary>
		public new IDocument Document { get { return _Document; } set { _Document = value; } }
		/// <summary>Set by Invalidate: the file no longer matches its document, which parses it again.</summary>
		public bool IsInvalid { get { return _IsInvalid; } }
		public void Invalidate()
		{
			_IsInvalid = true;
		}
	}

	public abstract partial class LanguageElement
	{
		/// <summary>The open document of the element's file; null when it was read from disk.</summary>
		public IDocument Document
		{
			get
			{
				SourceFile file = FileNode;
				return file == null ? null : file.Document;
			}
		}
		/// <summary>The first of the element's nodes; null when it has none.</summary>
		public LanguageElement FirstChild { get { return NodeCount == 0 ? null : Nodes[0] as LanguageElement; } }
	}

	public partial class HtmlElement
	{
		/// <summary>The project that holds the page.</summary>
		public new ProjectElement Project
		{
			get
			{
				for (LanguageElement element = Parent; element != null; element = element.Parent)
					if (element is ProjectElement)
						return (ProjectElement)element;
				return null;
			}
		}
	}

	/// <summary>A range in a file.</summary>
	public class FileSourceRange
	{
		readonly SourceFile _File;
		SourceRange _Range;

		public FileSourceRange(SourceFile file, SourceRange range)
		{
			_File = file;
			_Range = range;
		}
		public SourceFile File { get { return _File; } }
		public SourceRange Range { get { return _Range; } set { _Range = value; } }
	}
	public class FileSourceRangeCollection : CollectionBase
	{
		public int Add(FileSourceRange range)
		{
			return InnerList.Add(range);
		}
		public FileSourceRange this[int index] { get { return (FileSourceRange)InnerList[index]; } }
	}
	public class SourceRangeCollection : CollectionBase
	{
		public int Add(SourceRange range)
		{
			return InnerList.Add(range);
		}
		public SourceRange this[int index] { get { return (SourceRange)InnerList[index]; } }
	}
}
