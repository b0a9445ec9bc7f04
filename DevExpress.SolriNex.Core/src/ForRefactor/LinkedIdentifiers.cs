using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>Ranges of one document that name the same thing (a new style's name where it is
	/// declared and where it is used).</summary>
	public interface ILinkedIdentifierList
	{
		void Add(SourceRange range);
		void Invalidate();
	}
	/// <summary>The same, across documents (a page and its style sheet).</summary>
	public interface IMultiDocumentLinkedIdentifierContainter
	{
		void Add(FileSourceRange range);
	}

	/// <summary>
	/// Linked identifiers: each list keeps its ranges bound to their document, so they follow the
	/// edits, and repaints them in the views.
	/// </summary>
	public class LinkedIdentifierServices
	{
		readonly ArrayList _Lists = new ArrayList();

		public ILinkedIdentifierList NewList(TextDocument document)
		{
			LinkedIdentifierList list = new LinkedIdentifierList(document);
			_Lists.Add(list);
			return list;
		}
		public IMultiDocumentLinkedIdentifierContainter NewMultiDocumentContainer()
		{
			MultiDocumentContainer container = new MultiDocumentContainer();
			_Lists.Add(container);
			return container;
		}
		/// <summary>Repaints the linked ranges shown in the document's views.</summary>
		public void Invalidate(TextDocument document)
		{
			if (document == null)
				return;
			foreach (object list in _Lists)
				foreach (FileSourceRange range in ((ILinkedRanges)list).Ranges)
					if (range.File == null || range.File.Document == document)
						document.ActiveView.Invalidate(range.Range);
		}

		interface ILinkedRanges
		{
			IList Ranges { get; }
		}
		sealed class LinkedIdentifierList : ILinkedIdentifierList, ILinkedRanges
		{
			readonly TextDocument _Document;
			readonly ArrayList _Ranges = new ArrayList();
			public LinkedIdentifierList(TextDocument document)
			{
				_Document = document;
			}
			public IList Ranges { get { return _Ranges; } }
			public void Add(SourceRange range)
			{
				if (range == null || range.IsEmpty)
					return;
				SourceRange linked = range.Clone();
				linked.BindToCode(_Document);
				_Ranges.Add(new FileSourceRange(null, linked));
			}
			public void Invalidate()
			{
				foreach (FileSourceRange range in _Ranges)
					_Document.ActiveView.Invalidate(range.Range);
			}
		}
		sealed class MultiDocumentContainer : IMultiDocumentLinkedIdentifierContainter, ILinkedRanges
		{
			readonly ArrayList _Ranges = new ArrayList();
			public IList Ranges { get { return _Ranges; } }
			public void Add(FileSourceRange range)
			{
				if (range == null || range.Range == null || range.Range.IsEmpty)
					return;
				TextDocument document = range.File == null ? null : range.File.Document as TextDocument;
				SourceRange linked = range.Range.Clone();
				if (document != null)
					linked.BindToCode(document);
				_Ranges.Add(new FileSourceRange(range.File, linked));
			}
		}
	}

	public sealed partial class SolriNex
	{
		static readonly LinkedIdentifierServices _LinkedIdentifiers = new LinkedIdentifierServices();
		public static LinkedIdentifierServices LinkedIdentifiers { get { return _LinkedIdentifiers; } }
	}
}
