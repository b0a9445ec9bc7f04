/*
 * Walks a string word by word, asks the rules controller about each word, and applies the
 * operations chosen for rejected words to an editable copy of the text. SearchStrategy holds that
 * copy, the read cursor and the current word's bounds. Commands built for an operation act through
 * TextOperationsManager, which records undoable replacements, ignore lists and change-all pairs.
 * The manager calls back into the strategy to replace text, move the cursor or cancel.
 * DictionaryHelper holds the known words, and SuggestionsCalculator scores them against a word by
 * edit distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker.Rules;

namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Strategies {
	/// <summary>
	/// The known words: the dictionary's and those the user added.
	/// </summary>
	public class DictionaryHelper {
		/// <summary>
		/// Both sets compare ordinally ignoring case, so "Word" and "word" are one entry and
		/// lookups ignore case.
		/// </summary>
		HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		HashSet<string> customWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		public void AddWords(IEnumerable<string> list) { foreach(string word in list) words.Add(word); }
		public void AddToCustomDictionary(string word) { customWords.Add(word); }
		public bool Contains(string word) { return words.Contains(word) || customWords.Contains(word); }
		/// <summary>
		/// Dictionary words come first, then custom ones; a word held in both sets is yielded
		/// twice.
		/// </summary>
		public IEnumerable<string> Words { get { foreach(string w in words) yield return w; foreach(string w in customWords) yield return w; } }
	}
	/// <summary>
	/// Lists the known words with their edit (Levenshtein) distance from a word.
	/// </summary>
	public static class SuggestionsCalculator {
		/// <summary>
		/// Every known word is added with its distance, with no cutoff or limit applied here; both
		/// sides are lower-cased first so case never adds to the distance.
		/// </summary>
		public static void CalcSuggestions(string word, DictionaryHelper dictionary, SuggestionCollection result) {
			string lower = word.ToLowerInvariant();
			foreach(string candidate in dictionary.Words)
				result.Add(new SuggestionBase(candidate, Distance(lower, candidate.ToLowerInvariant())));
		}
		/// <summary>
		/// A two-row dynamic programme: prev holds the distances from the first i-1 characters of a
		/// to each prefix of b, and cur is built from it by deletion, insertion or substitution.
		/// "teh" to "the" scores 2, two substitutions, since swapping neighbours is not a single
		/// step here. An empty a gives b.Length.
		/// </summary>
		static int Distance(string a, string b) {
			int[] prev = new int[b.Length + 1], cur = new int[b.Length + 1];
			for(int j = 0; j <= b.Length; j++) prev[j] = j;
			for(int i = 1; i <= a.Length; i++) {
				cur[0] = i;
				for(int j = 1; j <= b.Length; j++)
					cur[j] = Math.Min(Math.Min(prev[j] + 1, cur[j - 1] + 1), prev[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
				// The arrays are swapped rather than copied, so after the loop prev holds the last
				// row.
				int[] t = prev; prev = cur; cur = t;
			}
			return prev[b.Length];
		}
	}
	/// <summary>
	/// Walks a text word by word; each word the rules reject becomes an error whose chosen
	/// operation runs as the matching command.
	/// </summary>
	public class SearchStrategy {
		StringBuilder text;
		/// <summary>
		/// index is the read cursor into text; text edits and MoveTo adjust it, so the walk follows
		/// the edited text.
		/// </summary>
		int index;
		bool cancelled;
		SpellCheckerBase spellChecker;
		SpellCheckerRulesController rulesController;
		TextOperationsManager operationsManager;
		Position currentPosition, wordStartPosition;
		string checkedWord = string.Empty;
		public SearchStrategy(SpellCheckerBase spellChecker, string text) {
			this.spellChecker = spellChecker;
			this.text = new StringBuilder(text);
			this.rulesController = new SpellCheckerRulesController(spellChecker);
			this.operationsManager = new TextOperationsManager(this);
		}
		public string Text { get { return text.ToString(); } }
		public SpellCheckerBase SpellChecker { get { return spellChecker; } }
		public DictionaryHelper DictionaryHelper { get { return spellChecker.Dictionary; } }
		public SpellCheckerRulesController RulesController { get { return rulesController; } }
		public TextOperationsManager OperationsManager { get { return operationsManager; } }
		public Position CurrentPosition { get { return currentPosition; } }
		public Position WordStartPosition { get { return wordStartPosition; } }
		public string CheckedWord { get { return checkedWord; } }
		/// <summary>
		/// Each call restarts from the first character. A Cancel takes effect before the next word
		/// is read, and handling an error may edit the text or move the cursor before the loop goes
		/// on.
		/// </summary>
		public void Check() {
			index = 0;
			cancelled = false;
			while(!cancelled && NextWord()) {
				SpellCheckErrorBase error = rulesController.CheckWord(this);
				if(error != null) error.HandleError();
			}
		}
		/// <summary>
		/// Letters, digits and apostrophes make up words, so "don't" is one word and "well-known"
		/// is two.
		/// </summary>
		static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '\''; }
		/// <summary>
		/// Skips separators, then reads a whole word. Its start becomes WordStartPosition and its
		/// end, one past the last character, becomes CurrentPosition; in "a  cat" the second word
		/// spans 3 to 6. Returns false once only separators remain.
		/// </summary>
		bool NextWord() {
			while(index < text.Length && !IsWordChar(text[index])) index++;
			if(index >= text.Length) return false;
			int start = index;
			while(index < text.Length && IsWordChar(text[index])) index++;
			wordStartPosition = new IntPosition(start);
			currentPosition = new IntPosition(index);
			checkedWord = text.ToString(start, index - start);
			return true;
		}
		/// <summary>
		/// Runs the operation on the current word through its command.
		/// </summary>
		public void DoSpellCheckOperation(SpellCheckOperation operation, string suggestion) {
			// An operation that CreateCommand does not map, such as None, yields no command and
			// nothing happens. Otherwise the command gets the current word's bounds and text plus
			// the suggestion, and runs only if it reports itself Enabled.
			SpellCheckerCommand command = CreateCommand(operation);
			if(command == null) return;
			command.Start = WordStartPosition;
			command.Finish = CurrentPosition;
			command.Word = CheckedWord;
			command.Suggestion = suggestion;
			if(command.Enabled) command.DoCommand();
		}
		/// <summary>
		/// Virtual so a derived strategy can supply other commands.
		/// </summary>
		protected virtual SpellCheckerCommand CreateCommand(SpellCheckOperation operation) {
			TextOperationsManager m = operationsManager;
			switch(operation) {
				case SpellCheckOperation.Change: return new SpellCheckerChangeCommand(m);
				case SpellCheckOperation.ChangeAll: return new SpellCheckerChangeAllCommand(m);
				case SpellCheckOperation.Ignore: return new SpellCheckerIgnoreCommand(m);
				case SpellCheckOperation.IgnoreAll: return new SpellCheckerIgnoreAllCommand(m);
				case SpellCheckOperation.AddToDictionary: return new SpellCheckerAddToDictionaryCommand(m);
				case SpellCheckOperation.Delete: return new SpellCheckerDeleteCommand(m);
				case SpellCheckOperation.Cancel: return new SpellCheckerCancelCommand(m);
				case SpellCheckOperation.Options: return new SpellCheckerOptionsCommand(m);
				case SpellCheckOperation.Undo: return new SpellCheckerUndoCommand(m);
				case SpellCheckOperation.Recheck: return new SpellCheckerRecheckCommand(m);
				case SpellCheckOperation.SilentChange: return new SpellCheckerSilentChangeCommand(m);
				case SpellCheckOperation.SilentIgnore: return new SpellCheckerSilentIgnoreCommand(m);
				case SpellCheckOperation.Custom: return new SpellCheckerCustomCommand(m);
			}
			return null;
		}
		internal string GetText(int start, int finish) { return text.ToString(start, finish - start); }
		/// <summary>
		/// Puts value in place of [start, finish); the walk goes on after the new text.
		/// </summary>
		internal void ReplaceText(int start, int finish, string value) {
			// The cursor is kept in step with the edit. At or past finish it moves by the change
			// in length; inside the old range it goes to the end of the new text; at or before
			// start it stays. With the cursor at 3 after "teh", replacing [0, 3) by "there" moves
			// it to 5.
			text.Remove(start, finish - start).Insert(start, value);
			if(index >= finish) index += value.Length - (finish - start);
			else if(index > start) index = start + value.Length;
		}
		internal void MoveTo(int position) { index = position; }
		internal void Cancel() { cancelled = true; }
	}
	/// <summary>
	/// The operations a command applies to the checked text: changes that can be undone, and the
	/// words ignored once (at a place) or everywhere.
	/// </summary>
	public class TextOperationsManager {
		class Change {
			public int Start;
			public string OldText, NewText;
		}
		SearchStrategy strategy;
		Stack<Change> undoStack = new Stack<Change>();
		HashSet<string> ignoreAll = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// ignoreAll ignores case, while ignoreOnce keys are the offset plus the exact text, such
		/// as "12:teh", so only that occurrence at that offset matches.
		/// </summary>
		HashSet<string> ignoreOnce = new HashSet<string>();
		/// <summary>
		/// Keys are the original text of changed words, compared ignoring case, each mapped to its
		/// replacement.
		/// </summary>
		Dictionary<string, string> changeAll = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public TextOperationsManager(SearchStrategy strategy) { this.strategy = strategy; }
		public bool IsIgnored(string word, Position start) {
			return ignoreAll.Contains(word) || ignoreOnce.Contains(start.ActualIntValue + ":" + word);
		}
		public string GetChangeAllSuggestion(string word) {
			string res;
			return changeAll.TryGetValue(word, out res) ? res : null;
		}
		void ReplaceCore(Position start, Position finish, string value, bool undoable) {
			int s = start.ActualIntValue, f = finish.ActualIntValue;
			// The old text is read before the replacement so Undo can restore it; every replace
			// path here passes true, so silent changes and deletions are undone as well.
			if(undoable) undoStack.Push(new Change { Start = s, OldText = strategy.GetText(s, f), NewText = value });
			strategy.ReplaceText(s, f, value);
		}
		public void Replace(Position start, Position finish, string suggestion) { ReplaceCore(start, finish, suggestion, true); }
		public void ChangeAll(Position start, Position finish, string suggestion) {
			// The pair is keyed by the text currently in the range, read before it is replaced.
			changeAll[strategy.GetText(start.ActualIntValue, finish.ActualIntValue)] = suggestion;
			ReplaceCore(start, finish, suggestion, true);
		}
		public void ChangeSilent(Position start, Position finish, string suggestion) { ReplaceCore(start, finish, suggestion, true); }
		public void Delete(Position start, Position finish) { ReplaceCore(start, finish, string.Empty, true); }
		public void AddToDictionary(string word) { strategy.DictionaryHelper.AddToCustomDictionary(word); }
		public void IgnoreAll(string word) { ignoreAll.Add(word); }
		public void IgnoreOnce(Position start, Position finish, string word) { ignoreOnce.Add(start.ActualIntValue + ":" + word); }
		public void IgnoreSilent(string word) { }
		public void Cancel() { strategy.Cancel(); }
		/// <summary>
		/// Starts the walk again from the text's start; words ignored once are checked again.
		/// </summary>
		public void Recheck() {
			// Ignore-all words and change-all pairs stay in force; only single ignores are
			// forgotten.
			ignoreOnce.Clear();
			strategy.MoveTo(0);
		}
		/// <summary>
		/// Takes back the last change; the walk goes on from the restored word.
		/// </summary>
		public void Undo() {
			if(undoStack.Count == 0) return;
			Change change = undoStack.Pop();
			// The changed text sits at Start with NewText's length, so that range is swapped back
			// for OldText; moving the cursor to Start makes the restored word the next one
			// checked.
			strategy.ReplaceText(change.Start, change.Start + change.NewText.Length, change.OldText);
			strategy.MoveTo(change.Start);
		}
		public void ShowOptionsDialog() { strategy.SpellChecker.OnOptionsDialogShowing(); }
		public void DoCustomCommand() { strategy.SpellChecker.OnCustomCommand(); }
	}
}
