/*
 * Base for a spell-check error. It records the offending word and its start and finish positions
 * from the search strategy when it is constructed. HandleError lets the subclass process the error
 * through events; if that reports it handled, the chosen operation is applied through the
 * strategy, otherwise ClientHandingError is raised. Two errors count as equal when both positions
 * match.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules
{
	public abstract class SpellCheckErrorBase
	{
		private SearchStrategy searchStrategy;
		private SpellCheckOperation result;
		private string suggestion;
		/// <summary>
		/// Backing delegate for ClientHandingError, raised when event processing did not handle the
		/// error.
		/// </summary>
		private EventHandler clientHandingError = null;
		
		public event EventHandler ClientHandingError
		{
			add { clientHandingError += value; }
			remove { clientHandingError -= value; }
		}
		private SuggestionCollection suggestions = new SuggestionCollection();
		private string wrongWord = string.Empty;
		private Position startPosition;
		private Position finishPosition;

		/// <summary>
		/// The word and span are read from the strategy's current state at this moment:
		/// CurrentPosition becomes the finish and WordStartPosition the start.
		/// </summary>
		public SpellCheckErrorBase(SearchStrategy strategy)
		{
			searchStrategy = strategy;
			FinishPosition = searchStrategy.CurrentPosition;
			StartPosition = SearchStrategy.WordStartPosition;
			wrongWord = strategy.CheckedWord;
		}

		protected abstract bool ProcessErrorUsingEvent();
		
		public SuggestionCollection Suggestions { get { return suggestions; } }
		public string WrongWord { get { return wrongWord; } }
		protected internal SpellCheckerBase SpellChecker { get { return SearchStrategy.SpellChecker; } }
		protected internal SearchStrategy SearchStrategy { get { return searchStrategy; } }
		public string Suggestion { get { return suggestion; } set { suggestion = value; } }
		public Position StartPosition
		{
			get { return startPosition; }
			set { startPosition = value; }
		}
		public Position FinishPosition
		{
			get { return finishPosition; }
			set { finishPosition = value; }
		}
		public SpellCheckOperation Result { get { return result; } set { result = value; } }
		
		public SpellCheckerRulesController RulesController { get { return SearchStrategy.RulesController; } }

		protected virtual void RaiseClientHandlingEvent()
		{
			if (clientHandingError != null)
				clientHandingError(this, EventArgs.Empty);
		}

		/// <summary>
		/// An empty WrongWord does nothing. A handled error applies Result and Suggestion through
		/// the strategy; an unhandled one is passed on to ClientHandingError subscribers.
		/// </summary>
		public virtual void HandleError()
		{
			if (WrongWord != string.Empty)
			{
				if (ProcessErrorUsingEvent())
				{
					SearchStrategy.DoSpellCheckOperation(Result, Suggestion);
				}
				else
				{
					RaiseClientHandlingEvent();
				}
			}
		}

		public override bool Equals(object obj)
		{
			// Errors that cover the same span are equal. Otherwise the method falls back to
			// reference equality.
			if (obj == null || (obj != null && !(obj is SpellCheckErrorBase)))
				return false;
			SpellCheckErrorBase error = obj as SpellCheckErrorBase;
			if (Position.Equals(error.StartPosition, StartPosition) && Position.Equals(error.FinishPosition, FinishPosition))
				return true;
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			// Mixes the start value with the finish value shifted left 16 bits, counting a null
			// position as 0. For example, start 5 and finish 9 give 5 ^ (9 << 16) = 589829.
			return (StartPosition == null ? 0 : StartPosition.ActualIntValue) ^ ((FinishPosition == null ? 0 : FinishPosition.ActualIntValue) << 16);
		}
	}
}
