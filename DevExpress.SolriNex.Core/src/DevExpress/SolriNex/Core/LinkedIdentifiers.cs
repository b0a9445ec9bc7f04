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
		void Remove(ILinkedIdentifier identifier);
		LinkedIdentifierListOptions Options { get; set; }
	}
	/// <summary>One range of a list.</summary>
	public interface ILinkedIdentifier
	{
		ILinkedIdentifierList List { get; }
		SourceRange Range { get; }
		string Text { get; }
	}
	public enum LinkedIdentifierListOptions
	{
		None,
		/// <summary>Linked again when its text is put back (a declaration rebuilt), dropped once empty.</summary>
		CreateLIDAndDestroy
	}
	/// <summary>Lists opened together (one refactoring); Close ends the group.</summary>
	public interface IMultiLidContainerGroup
	{
		void Close();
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
		int _DeleteLocks;

		/// <summary>While locked (LockDelete, as often as UnlockDelete), lists that lose their last range stay.</summary>
		public void LockDelete()
		{
			_DeleteLocks++;
		}
		public void UnlockDelete()
		{
			if (_DeleteLocks > 0)
				_DeleteLocks--;
		}
		/// <summary>The linked ranges of the document inside the range, in the order they were linked.</summary>
		public ILinkedIdentifier[] Find(TextDocument document, SourceRange range)
		{
			ArrayList result = new ArrayList();
			foreach (object list in _Lists)
			{
				LinkedIdentifierList identifiers = list as LinkedIdentifierList;
				if (identifiers == null || identifiers.Document != document)
					continue;
				foreach (FileSourceRange linked in identifiers.Ranges)
					if (range != null && range.Contains(linked.Range))
						result.Add(new LinkedIdentifier(identifiers, linked.Range));
			}
			return (ILinkedIdentifier[])result.ToArray(typeof(ILinkedIdentifier));
		}
		public IMultiLidContainerGroup OpenMultiLidContainerGroup()
		{
			return new ContainerGroup();
		}
		/// <summary>The lists of the active document.</summary>
		public LinkedIdentifierStorage ActiveStorage { get { return new LinkedIdentifierStorage(this, SolriNex.Documents.ActiveTextDocument); } }
		void Removed(LinkedIdentifierList list)
		{
			if (_DeleteLocks == 0 && list.Ranges.Count == 0)
				_Lists.Remove(list);
		}

		public ILinkedIdentifierList NewList(TextDocument document)
		{
			LinkedIdentifierList list = new LinkedIdentifierList(document, this);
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
		sealed class LinkedIdentifier : ILinkedIdentifier
		{
			readonly LinkedIdentifierList _List;
			readonly SourceRange _Range;
			public LinkedIdentifier(LinkedIdentifierList list, SourceRange range)
			{
				_List = list;
				_Range = range;
			}
			public ILinkedIdentifierList List { get { return _List; } }
			public SourceRange Range { get { return _Range; } }
			public string Text { get { return _List.Document.GetText(_Range); } }
		}
		sealed class ContainerGroup : IMultiLidContainerGroup
		{
			public void Close()
			{
			}
		}
		sealed class LinkedIdentifierList : ILinkedIdentifierList, ILinkedRanges
		{
			readonly TextDocument _Document;
			readonly ArrayList _Ranges = new ArrayList();
			readonly LinkedIdentifierServices _Owner;
			LinkedIdentifierListOptions _Options;
			public LinkedIdentifierList(TextDocument document, LinkedIdentifierServices owner)
			{
				_Document = document;
				_Owner = owner;
			}
			public TextDocument Document { get { return _Document; } }
			public LinkedIdentifierListOptions Options { get { return _Options; } set { _Options = value; } }
			public void Remove(ILinkedIdentifier identifier)
			{
				foreach (FileSourceRange range in _Ranges)
					if (identifier != null && range.Range == identifier.Range)
					{
						_Ranges.Remove(range);
						range.Range.RemoveAllBindings();
						break;
					}
				_Owner.Removed(this);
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

	public class LinkedIdentifierStorage
	{
		readonly LinkedIdentifierServices _Services;
		readonly TextDocument _Document;
		internal LinkedIdentifierStorage(LinkedIdentifierServices services, TextDocument document)
		{
			_Services = services;
			_Document = document;
		}
		public ILinkedIdentifierList NewList()
		{
			return _Services.NewList(_Document);
		}
	}

	public sealed partial class SolriNex
	{
		static readonly LinkedIdentifierServices _LinkedIdentifiers = new LinkedIdentifierServices();
		public static LinkedIdentifierServices LinkedIdentifiers { get { return _LinkedIdentifiers; } }
	}
}
