/*
 * Saves and restores editor state around a reorder: caret position, top visible line, an undo
 * marker to roll back to, and the word wrap setting. Each Save stores into a field that the
 * matching Restore reads, so a restore means something only after its save. Caret and top line are
 * cleared after restoring, so a second restore does nothing. The static pair suspends and resumes
 * pretty listing when the active language is Basic.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderAttributes
{
	public class Persistence
	{
		private SourcePoint _SaveCaretPos;
		private int        _SaveTopLine;
		private int        _SaveUndoPos;
		private bool       _SavedWordWrapping;

		/// <summary>
		/// The -1 makes RestoreTopLine a no-op until SaveTopLine runs, since it acts only on values
		/// above 0.
		/// </summary>
		public Persistence()
		{
			_SaveTopLine = -1;
		}

		public void SaveCaretPos()
		{
			_SaveCaretPos = SolriNex.Caret.SourcePoint;
		}
		public void SaveTopLine()
		{
			_SaveTopLine = SolriNex.TextViews.Active.TopLine;
		}
		public void SaveScreenState()
		{
			SaveCaretPos();
			SaveTopLine();
		}

		public void RestoreCaretPos()
		{
			if (_SaveCaretPos != SourcePoint.Empty)
			{
				try
				{
					SolriNex.Caret.MoveTo(_SaveCaretPos);
				}
				finally
				{
					_SaveCaretPos = SourcePoint.Empty;
				}
			}
		}
		public void RestoreTopLine()
		{
			if (_SaveTopLine > 0)
			{
				try
				{
					SolriNex.TextViews.Active.SetTopLine(_SaveTopLine);
				}
				finally
				{
					_SaveTopLine = 0;
				}
			}
		}
		/// <summary>
		/// The top line is set before the caret moves, so the caret placement is the last change to
		/// the view.
		/// </summary>
		public void RestoreScreenState()
		{
			RestoreTopLine();
			RestoreCaretPos();
		}

		public void SaveUndoPos()
		{
			SaveUndoPos(out _SaveUndoPos, "Param Reorder");
		}
		public void SaveUndoPos(out int undoPos, string markerText)
		{
			undoPos = SolriNex.UndoStack.InsertMarker(markerText);
		}

		public void GoToUndoPos()
		{
			GoToUndoPos(_SaveUndoPos);
		}
		/// <summary>
		/// Does nothing without an active undo manager; a failed rollback is logged and swallowed.
		/// </summary>
		public void GoToUndoPos(int saveUndoPos)
		{
			if (SolriNex.UndoStack.ActiveUndoManager == null)
				return;
			try
			{
				SolriNex.UndoStack.RollbackToMarker(saveUndoPos);
			}
			catch (Exception e)
			{
				DevExpress.SolriNex.Diagnostics.General.Log.SendException("Reorder Parameters: cannot rollback to marked undo position", e);
			}
		}

		public void SaveWordWrapping()
		{
			_SavedWordWrapping = SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap;
		}
		/// <summary>
		/// Word wrap is flipped by a toggle command rather than set, so the command runs only when
		/// the current value differs from the saved one.
		/// </summary>
		public void RestoreWordWrapping()
		{
			if (SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap != _SavedWordWrapping)
				SolriNex.Command.Execute("Edit.ToggleWordWrap");
		}

		public static void ForbidReformatting()
		{
			if (SolriNex.Language.Active == "Basic")
				SolriNex.VSSettings.SuppressVBPrettyListing();
		}

		public static void RestoreReformatting()
		{
			if (SolriNex.Language.Active == "Basic")
				SolriNex.VSSettings.RestoreVBPrettyListing();
		}
	}
}
