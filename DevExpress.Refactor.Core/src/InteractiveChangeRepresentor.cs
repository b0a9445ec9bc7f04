/*
 * Applies a refactoring's prepared text changes and keeps an indented trace log for the
 * refactorings. Start gathers every element's changes into one list, orders the list by start
 * point from the end of the text back, and applies the changes one by one. Log is static, so its
 * level is shared by every caller, and each level indents a line by two spaces.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// Makes the changes a refactoring prepared (PrepareForStart hands them over when it starts), from
	/// the last back, so that the earlier ranges stay where they are. With
	/// LeaveMarkers a marker is dropped where each change was made.
	/// </summary>
	public class InteractiveChangeRepresentor : ISupportInitialize
	{
		bool _IsPaused;
		bool _LeaveMarkers;

		public bool IsPaused { get { return _IsPaused; } set { _IsPaused = value; } }
		public bool LeaveMarkers { get { return _LeaveMarkers; } set { _LeaveMarkers = value; } }
		public event ChangeRepresentorPrepareEventHandler PrepareForStart;

		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
		public void Start()
		{
			// Without a handler, or while paused, Start does nothing; a handler that hands back
			// null also ends it.
			if (PrepareForStart == null || _IsPaused)
				return;
			IDocChangeElementCollection docChanges;
			PrepareForStart(this, out docChanges);
			if (docChanges == null)
				return;
			ArrayList changes = new ArrayList();
			foreach (DocChangeElement element in docChanges)
				changes.AddRange(element.Changes);
			// Changes of all elements are sorted together, so a later change is applied before an
			// earlier one even across elements; changes with the same start keep no defined order.
			changes.Sort(new LastFirst());
			foreach (SetTextChange change in changes)
			{
				change.Apply();
				if (_LeaveMarkers)
					DevExpress.SolriNex.Core.SolriNex.Markers.Drop(change.Owner.TextDocument, change.Range.Start, MarkerStyle.System);
			}
		}
		class LastFirst : IComparer
		{
			public int Compare(object x, object y)
			{
				// Compares y to x, which reverses the order: a change starting at (9,1) sorts
				// before one at (2,4).
				return ((SetTextChange)y).Range.Start.CompareTo(((SetTextChange)x).Range.Start);
			}
		}
	}
}

namespace DevExpress.Refactor.Diagnostics
{
	/// <summary>The refactorings' log. Messages go to the trace listeners, indented by level.</summary>
	public static class Log
	{
		static int _Level;

		static void Write(string message)
		{
			Trace.WriteLine(new string(' ', _Level * 2) + message, "Refactor");
		}
		public static void SendException(string message, Exception exception)
		{
			Write("Exception: " + message + ": " + exception);
		}
		public static void SendException(Exception exception)
		{
			Write("Exception: " + exception);
		}
		public static void SendError(string message)
		{
			Write("Error: " + message);
		}
		public static void SendMsg(string format, params object[] args)
		{
			Write(String.Format(format, args));
		}
		public static void SendErrorWithStackTrace(string message)
		{
			Write("Error: " + message + Environment.NewLine + Environment.StackTrace);
		}
		public static void SendWarningWithStackTrace(string message)
		{
			Write("Warning: " + message + Environment.NewLine + Environment.StackTrace);
		}
		public static void IncreaseLevel(string name)
		{
			Write(name);
			// The name is written at the current level; later messages sit two spaces deeper until
			// DecreaseLevel, which stops at zero.
			_Level++;
		}
		public static void DecreaseLevel()
		{
			if (_Level > 0)
				_Level--;
		}
	}
}
