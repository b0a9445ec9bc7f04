using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A replacement queued on a document: applied with the document's other queued edits, its
	/// bound range then tells where the new text stands.
	/// </summary>
	public class QueuedReplace
	{
		readonly SourceRange _Range;
		readonly string _Text;

		public QueuedReplace(SourceRange range, string text)
		{
			_Range = range == null ? new SourceRange() : range.Clone();
			_Text = text == null ? String.Empty : text;
		}
		public string Text { get { return _Text; } }
		public SourceRange BoundRange { get { return _Range; } }
		public void BindToCode(IDocument document)
		{
			_Range.BindToCode(document);
		}
		public void RemoveBinding()
		{
			_Range.RemoveBinding();
		}
	}

	/// <summary>
	/// Queued edits and the project of an open document.
	/// </summary>
	public static class DocumentEdits
	{
		static readonly ConditionalWeakTable<IDocument, ArrayList> _Queues = new ConditionalWeakTable<IDocument, ArrayList>();

		public static QueuedReplace QueueReplace(this IDocument document, SourceRange range, string text)
		{
			QueuedReplace edit = new QueuedReplace(range, text);
			_Queues.GetOrCreateValue(document).Add(edit);
			return edit;
		}
		/// <summary>
		/// Applies the queued edits in turn. An edit's range is bound to the document, so the
		/// edits before it have already moved it to where its text now stands.
		/// </summary>
		public static void ApplyQueuedEdits(this IDocument document)
		{
			ArrayList queue;
			if (!_Queues.TryGetValue(document, out queue))
				return;
			_Queues.Remove(document);
			foreach (QueuedReplace edit in queue)
			{
				SourceRange range = edit.BoundRange;
				SourcePoint start = range.Start;
				if (!range.IsEmpty)
					document.DeleteText(new SourceRange(range.Start, range.End));
				SourceRange inserted = edit.Text.Length == 0 ? new SourceRange(start) : document.InsertText(start, edit.Text);
				range.Set(inserted.Start, inserted.End);
			}
		}
		/// <summary>
		/// The project of the active solution that holds the document's file; null when none does.
		/// </summary>
		public static ProjectElement GetProjectElement(this IDocument document)
		{
			if (document == null || ParserServices.SourceModelService == null)
				return null;
			SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
			if (solution == null)
				return null;
			foreach (ProjectElement project in solution.AllProjects)
				if (project.FindSourceFile(document.FullName) != null)
					return project;
			return null;
		}
	}
}
