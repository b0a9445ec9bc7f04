/*
 * Represents a word the dictionary did not recognize. It builds a trimmed list of suggestions,
 * lets the SpellChecker's events adjust it, then stores the chosen operation and replacement and
 * reports whether a handler dealt with it.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;


namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules
{
	public class NotInDictionaryWordError : SpellCheckErrorBase
	{
		public NotInDictionaryWordError(SearchStrategy strategy)
			: base(strategy)
		{
			// Change is the operation used unless a NotInDictionaryWordFound handler picks
			// another.
			Result = SpellCheckOperation.Change;
		}

		/// <summary>
		/// HandleError in the base class calls this and uses the returned handled flag.
		/// </summary>
		protected override bool ProcessErrorUsingEvent()
		{
			return NotInDictionaryWordFound();
		}

		protected virtual bool NotInDictionaryWordFound()
		{
			PopulateSuggestionsList();
			return OnNotInDictionaryWordFound();
		}

		/// <summary>
		/// The loop walks backwards so that RemoveAt never shifts entries it has not checked yet.
		/// After entries beyond LevenshteinDistance are dropped, the list is cut from the end to
		/// SuggestionCount; for example, 7 survivors with SuggestionCount 5 lose the last two.
		/// PrepareSuggestions then sees the final list.
		/// </summary>
		protected virtual void PopulateSuggestionsList()
		{
			SuggestionsCalculator.CalcSuggestions(WrongWord, SearchStrategy.DictionaryHelper, Suggestions);
			Suggestions.Sort(new SuggestionsComparer());			
			for (int i = Suggestions.Count - 1; i >= 0; i--)
			{
				if (Suggestions[i].Distance > SpellChecker.LevenshteinDistance)
				{
					Suggestions.RemoveAt(i);
				}
			}
			while (Suggestions.Count > SpellChecker.SuggestionCount)
			{
				Suggestions.RemoveAt(Suggestions.Count - 1);
			}
			SpellChecker.OnPrepareSuggestions(new PrepareSuggestionsEventArgs(WrongWord, Suggestions));
		}

		protected virtual bool OnNotInDictionaryWordFound()
		{
			SpellCheckOperation result = SpellCheckOperation.Change;
			// The best suggestion is preselected; when there are none, the wrong word itself is
			// offered, so a plain Change leaves the text as it was.
			string suggestion = (Suggestions.Count > 0) ? Suggestions[0].Suggestion : WrongWord;
			bool handled = false;
			// Handled starts false. Unless a handler sets Handled, HandleError raises the client
			// event instead.
			NotInDictionaryWordFoundEventArgs e = new NotInDictionaryWordFoundEventArgs(WrongWord, 
				Suggestions, result, suggestion, StartPosition, FinishPosition, handled);

			SpellChecker.OnNotInDictionaryWordFound(e);
			// Copies back whatever result and replacement the event handlers chose.
			Result = e.Result;
			Suggestion = e.Suggestion;
			return e.Handled;
		}
	}
}
