/*
 * Defines the spell checker's public surface: the operations a user can choose, suggestion lists,
 * the arguments of the unknown-word event, and SpellCheckerBase, which owns the dictionary and
 * options and raises the events. Check creates a SearchStrategy for one pass over a string.
 * SpellCheckerRulesController is what that strategy asks about each word, and it may run silent
 * operations on the strategy before it decides. Position and IntPosition carry the character
 * offsets that events and commands use.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker {
	/// <summary>
	/// SilentChange and SilentIgnore are run by the rules controller without asking any handler;
	/// None maps to no command.
	/// </summary>
	public enum SpellCheckOperation { None, Change, ChangeAll, Ignore, IgnoreAll, AddToDictionary, Delete, Cancel, Options, Undo, Recheck, SilentChange, SilentIgnore, Custom }

	public class SuggestionCollection : CollectionBase {
		public SuggestionBase this[int index] { get { return (SuggestionBase)List[index]; } }
		public int Add(SuggestionBase suggestion) { return List.Add(suggestion); }
		/// <summary>
		/// Sorts the stored list in place with the given comparer, for example SuggestionsComparer.
		/// </summary>
		public void Sort(IComparer comparer) { InnerList.Sort(comparer); }
	}
	/// <summary>
	/// Orders suggestions closest first.
	/// </summary>
	public class SuggestionsComparer : IComparer {
		/// <summary>
		/// Delegates to SuggestionBase.CompareTo, so the order is whatever that comparison defines;
		/// a first argument that is not a SuggestionBase fails the cast.
		/// </summary>
		public int Compare(object a, object b) { return ((SuggestionBase)a).CompareTo(b); }
	}
	public class PrepareSuggestionsEventArgs : EventArgs {
		string word;
		SuggestionCollection suggestions;
		public PrepareSuggestionsEventArgs(string word, SuggestionCollection suggestions) {
			this.word = word;
			this.suggestions = suggestions;
		}
		public string Word { get { return word; } }
		public SuggestionCollection Suggestions { get { return suggestions; } }
	}
	public delegate void PrepareSuggestionsEventHandler(object sender, PrepareSuggestionsEventArgs e);
	public class NotInDictionaryWordFoundEventArgs : EventArgs {
		string word, suggestion;
		SuggestionCollection suggestions;
		SpellCheckOperation result;
		Position startPosition, finishPosition;
		bool handled;
		/// <summary>
		/// Result, Suggestion and Handled are the only settable values and are the handler's way to
		/// answer; the word, suggestions and positions are fixed at construction.
		/// </summary>
		public NotInDictionaryWordFoundEventArgs(string word, SuggestionCollection suggestions, SpellCheckOperation result, string suggestion,
			Position startPosition, Position finishPosition, bool handled) {
			this.word = word;
			this.suggestions = suggestions;
			this.result = result;
			this.suggestion = suggestion;
			this.startPosition = startPosition;
			this.finishPosition = finishPosition;
			this.handled = handled;
		}
		public string Word { get { return word; } }
		public SuggestionCollection Suggestions { get { return suggestions; } }
		public SpellCheckOperation Result { get { return result; } set { result = value; } }
		public string Suggestion { get { return suggestion; } set { suggestion = value; } }
		public Position StartPosition { get { return startPosition; } }
		public Position FinishPosition { get { return finishPosition; } }
		public bool Handled { get { return handled; } set { handled = value; } }
	}
	public delegate void NotInDictionaryWordFoundEventHandler(object sender, NotInDictionaryWordFoundEventArgs e);

	/// <summary>
	/// Checks a text word by word against its dictionary. A word it does not know is reported through
	/// NotInDictionaryWordFound; the handler picks the operation (change, ignore, add, ...) that the
	/// checker then applies to the text.
	/// </summary>
	public class SpellCheckerBase {
		int levenshteinDistance = 4, suggestionCount = 5;
		/// <summary>
		/// The dictionary and options belong to the checker and outlast each Check call, so words
		/// added to the custom dictionary stay known in later checks.
		/// </summary>
		DictionaryHelper dictionary = new DictionaryHelper();
		OptionsSpellingBase optionsSpelling = new OptionsSpellingBase();
		public event PrepareSuggestionsEventHandler PrepareSuggestions;
		public event NotInDictionaryWordFoundEventHandler NotInDictionaryWordFound;
		public event EventHandler OptionsDialogShowing, CustomCommand;
		public int LevenshteinDistance { get { return levenshteinDistance; } set { levenshteinDistance = value; } }
		public int SuggestionCount { get { return suggestionCount; } set { suggestionCount = value; } }
		public DictionaryHelper Dictionary { get { return dictionary; } }
		public OptionsSpellingBase OptionsSpelling { get { return optionsSpelling; } }
		/// <summary>
		/// Checks the text from its start and returns it as the chosen operations left it.
		/// </summary>
		public string Check(string text) {
			// A fresh strategy per call means ignore lists, change-all pairs and the undo stack
			// start empty each time; the strategy edits its own copy of the text, and that copy is
			// returned.
			SearchStrategy strategy = new SearchStrategy(this, text);
			strategy.Check();
			return strategy.Text;
		}
		public virtual void OnPrepareSuggestions(PrepareSuggestionsEventArgs e) {
			// Raising is skipped when there are no subscribers; handlers run synchronously before
			// the method returns.
			if(PrepareSuggestions != null) PrepareSuggestions(this, e);
		}
		public virtual void OnNotInDictionaryWordFound(NotInDictionaryWordFoundEventArgs e) {
			if(NotInDictionaryWordFound != null) NotInDictionaryWordFound(this, e);
		}
		/// <summary>
		/// protected internal so the operations manager can raise these for its options and custom
		/// commands.
		/// </summary>
		protected internal virtual void OnOptionsDialogShowing() {
			if(OptionsDialogShowing != null) OptionsDialogShowing(this, EventArgs.Empty);
		}
		protected internal virtual void OnCustomCommand() {
			if(CustomCommand != null) CustomCommand(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Decides whether the strategy's current word is an error: words the options skip, words
	/// ignored or changed for the whole text, and dictionary words are not.
	/// </summary>
	public class SpellCheckerRulesController {
		SpellCheckerBase spellChecker;
		public SpellCheckerRulesController(SpellCheckerBase spellChecker) { this.spellChecker = spellChecker; }
		/// <summary>
		/// Checks run in a fixed order: option-based skips, then ignore lists, then change-all
		/// pairs, then the dictionary. The first one that applies ends the check with no error.
		/// </summary>
		public virtual SpellCheckErrorBase CheckWord(SearchStrategy strategy) {
			string word = strategy.CheckedWord;
			OptionsSpellingBase options = spellChecker.OptionsSpelling;
			if(options.IsIgnoreWordsWithNumbers() && word.IndexOfAny("0123456789".ToCharArray()) >= 0) return null;
			// Single-character words never count as upper- or mixed-case; with
			// IgnoreUpperCaseWords, "ABC" is skipped but "A" is still checked.
			if(options.IsIgnoreUpperCaseWords() && word.Length > 1 && word == word.ToUpperInvariant()) return null;
			// Mixed case means some letter after the first is upper case while the word is not all
			// upper case: "heLLo" is skipped, but "Hello" and "HELLO" are not.
			if(options.IsIgnoreMixedCaseWords() && word.Length > 1 && word.Substring(1) != word.Substring(1).ToLowerInvariant() && word != word.ToUpperInvariant()) return null;
			TextOperationsManager manager = strategy.OperationsManager;
			// An ignored word still goes through the strategy as a SilentIgnore operation before
			// it passes.
			if(manager.IsIgnored(word, strategy.WordStartPosition)) {
				strategy.DoSpellCheckOperation(SpellCheckOperation.SilentIgnore, word);
				return null;
			}
			// A word with a change-all pair is replaced in the text at once by SilentChange; the
			// walk resumes after the new text, so the replacement itself is not checked.
			string change = manager.GetChangeAllSuggestion(word);
			if(change != null) {
				strategy.DoSpellCheckOperation(SpellCheckOperation.SilentChange, change);
				return null;
			}
			if(strategy.DictionaryHelper.Contains(word)) return null;
			return new NotInDictionaryWordError(strategy);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser {
	/// <summary>
	/// A place in the checked text.
	/// </summary>
	public abstract class Position {
		public abstract int ActualIntValue { get; }
		/// <summary>
		/// Two positions are equal when both are null, when they are the same object, or when they
		/// hold the same offset; a single null is never equal.
		/// </summary>
		public static bool Equals(Position a, Position b) {
			if(ReferenceEquals(a, b)) return true;
			if(ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.ActualIntValue == b.ActualIntValue;
		}
		public override string ToString() { return ActualIntValue.ToString(); }
	}
	/// <summary>
	/// A character offset.
	/// </summary>
	public class IntPosition : Position {
		int value;
		public IntPosition(int value) { this.value = value; }
		public override int ActualIntValue { get { return value; } }
	}
}
