/*
 * Defines the formatting values a document shares by index: character, paragraph and tab settings,
 * each kept once in a cache keyed by its own equality, plus flag sets telling which values a style
 * sets. Callers never change a cached item; they clone it, change the copy and ask the cache for
 * the copy's index, which adds the copy when it is new. Fonts are cached separately by name, size
 * and style, and created lazily for screen and document units. A simple vowel-and-consonant rule
 * finds hyphenation points in a word.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraPrinting;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region UniqueItemsCache
	/// <summary>
	/// Shared immutable formatting values, each kept once: GetItemIndex returns the index of an equal
	/// item, adding the item when none is there yet. Entry 0 holds the defaults.
	/// </summary>
	public abstract class UniqueItemsCache<T> where T : class {
		/// <summary>
		/// items maps index to value and indexes maps value to index; both grow together and
		/// nothing is ever removed, so an index stays valid for the cache's life.
		/// </summary>
		List<T> items = new List<T>();
		Dictionary<T, int> indexes = new Dictionary<T, int>();
		public T this[int index] { get { return items[index]; } }
		public int Count { get { return items.Count; } }
		/// <summary>
		/// Lookup uses T's Equals and GetHashCode, so an item must not change after it is added or
		/// its entry can no longer be found; a null item throws from the dictionary.
		/// </summary>
		public int GetItemIndex(T item) {
			int index;
			if(indexes.TryGetValue(item, out index))
				return index;
			// Example: a new cache holding only entry 0 gives an unseen item index 1, and a later
			// equal item returns 1 without being added.
			items.Add(item);
			indexes.Add(item, items.Count - 1);
			return items.Count - 1;
		}
	}
	#endregion
	#region Character formatting
	/// <summary>Int constants for FontUnderlineType (the values are stored as int).</summary>
	public static class FontUnderlineType {
		public const int None = 0, Single = 1, Double = 2, Dotted = 3, Thick = 4;
	}
	public static class FontStrikeoutType {
		public const int None = 0, Single = 1, Double = 2;
	}
	/// <summary>
	/// Same numbers as FontUnderlineType, limited to None, Single and Double.
	/// </summary>
	public static class DocumentFontUnderlineType {
		public const int None = FontUnderlineType.None, Single = FontUnderlineType.Single, Double = FontUnderlineType.Double;
	}
	public static class DocumentFontStrikeoutType {
		public const int None = FontStrikeoutType.None, Single = FontStrikeoutType.Single, Double = FontStrikeoutType.Double;
	}
	public class CharacterFormattingInfo {
		/// <summary>
		/// Defaults are Arial at size 10, nothing bold or italic, no underline or strikeout, and
		/// empty colors.
		/// </summary>
		public string FontName = "Arial";
		public int FontSize = 10;
		public bool FontBold, FontItalic, AllCaps, UnderlineWordsOnly, StrikeoutWordsOnly;
		public int FontUnderlineType, FontStrikeoutType;
		public Color ForeColor = Color.Empty, BackColor = Color.Empty, UnderlineColor = Color.Empty, StrikeoutColor = Color.Empty;
		public CharacterFormattingInfo Clone() { return (CharacterFormattingInfo)MemberwiseClone(); }
		public override bool Equals(object obj) {
			CharacterFormattingInfo o = obj as CharacterFormattingInfo;
			return o != null && FontName == o.FontName && FontSize == o.FontSize && FontBold == o.FontBold && FontItalic == o.FontItalic
				&& AllCaps == o.AllCaps && UnderlineWordsOnly == o.UnderlineWordsOnly && StrikeoutWordsOnly == o.StrikeoutWordsOnly
				&& FontUnderlineType == o.FontUnderlineType && FontStrikeoutType == o.FontStrikeoutType && ForeColor == o.ForeColor
				&& BackColor == o.BackColor && UnderlineColor == o.UnderlineColor && StrikeoutColor == o.StrikeoutColor;
		}
		/// <summary>
		/// Hashes a subset of the fields; items that differ only in the other fields share a hash
		/// but still compare unequal, which Equals settles.
		/// </summary>
		public override int GetHashCode() {
			return (FontName == null ? 0 : FontName.GetHashCode()) ^ (FontSize << 8) ^ (FontBold ? 1 : 0) ^ (FontItalic ? 2 : 0)
				^ (FontUnderlineType << 2) ^ (FontStrikeoutType << 5) ^ ForeColor.GetHashCode() ^ (BackColor.GetHashCode() << 1);
		}
	}
	public class CharacterFormattingOptions {
		public bool UseFontName, UseFontSize, UseFontBold, UseFontItalic, UseAllCaps, UseUnderlineWordsOnly, UseStrikeoutWordsOnly,
			UseFontUnderlineType, UseFontStrikeoutType, UseForeColor, UseBackColor, UseUnderlineColor, UseStrikeoutColor;
		public CharacterFormattingOptions() { }
		/// <summary>
		/// Sets all thirteen flags to one value; the cache uses false and then true for its first
		/// two entries.
		/// </summary>
		public CharacterFormattingOptions(bool all) {
			UseFontName = UseFontSize = UseFontBold = UseFontItalic = UseAllCaps = UseUnderlineWordsOnly = UseStrikeoutWordsOnly =
				UseFontUnderlineType = UseFontStrikeoutType = UseForeColor = UseBackColor = UseUnderlineColor = UseStrikeoutColor = all;
		}
		public CharacterFormattingOptions Clone() { return (CharacterFormattingOptions)MemberwiseClone(); }
		/// <summary>
		/// Bit i is flag i in declaration order, bits 0 to 12. Example: UseFontName and UseFontBold
		/// give 1 | 4 = 5.
		/// </summary>
		int Bits {
			get {
				bool[] flags = { UseFontName, UseFontSize, UseFontBold, UseFontItalic, UseAllCaps, UseUnderlineWordsOnly, UseStrikeoutWordsOnly,
					UseFontUnderlineType, UseFontStrikeoutType, UseForeColor, UseBackColor, UseUnderlineColor, UseStrikeoutColor };
				int result = 0;
				for(int i = 0; i < flags.Length; i++)
					if(flags[i])
						result |= 1 << i;
				return result;
			}
		}
		public override bool Equals(object obj) {
			CharacterFormattingOptions o = obj as CharacterFormattingOptions;
			// Two option sets are equal exactly when the same flags are on.
			return o != null && o.Bits == Bits;
		}
		public override int GetHashCode() { return Bits; }
	}
	/// <summary>Entry 0: the default values.</summary>
	public class CharacterFormattingInfoCache : UniqueItemsCache<CharacterFormattingInfo> {
		public CharacterFormattingInfoCache() { GetItemIndex(new CharacterFormattingInfo()); }
	}
	/// <summary>Entry 0: nothing set; entry 1: everything set (the default style's options).</summary>
	public class CharacterFormattingOptionsCache : UniqueItemsCache<CharacterFormattingOptions> {
		public CharacterFormattingOptionsCache() {
			GetItemIndex(new CharacterFormattingOptions(false));
			GetItemIndex(new CharacterFormattingOptions(true));
		}
	}
	#endregion
	#region Paragraph formatting
	public enum ParagraphAlignment { Left, Center, Right, Justify }
	public enum ParagraphLineSpacing { Single, Sesquialteral, Double, Multiple, Exactly, AtLeast }
	public enum ParagraphFirstLineIndent { None, Indented, Hanging }
	public class ParagraphFormattingInfo {
		public ParagraphAlignment Alignment;
		public int LeftIndent, RightIndent, SpacingBefore, SpacingAfter, FirstLineIndent;
		public ParagraphLineSpacing LineSpacingType;
		public float LineSpacing;
		public ParagraphFirstLineIndent FirstLineIndentType;
		public bool SuppressHyphenation;
		public ParagraphFormattingInfo Clone() { return (ParagraphFormattingInfo)MemberwiseClone(); }
		public override bool Equals(object obj) {
			ParagraphFormattingInfo o = obj as ParagraphFormattingInfo;
			return o != null && Alignment == o.Alignment && LeftIndent == o.LeftIndent && RightIndent == o.RightIndent
				&& SpacingBefore == o.SpacingBefore && SpacingAfter == o.SpacingAfter && FirstLineIndent == o.FirstLineIndent
				&& LineSpacingType == o.LineSpacingType && LineSpacing == o.LineSpacing && FirstLineIndentType == o.FirstLineIndentType
				&& SuppressHyphenation == o.SuppressHyphenation;
		}
		public override int GetHashCode() {
			// SuppressHyphenation is left out of the hash but checked by Equals.
			return (int)Alignment ^ (LeftIndent << 2) ^ (RightIndent << 7) ^ (SpacingBefore << 11) ^ (SpacingAfter << 15)
				^ (FirstLineIndent << 19) ^ ((int)LineSpacingType << 23) ^ LineSpacing.GetHashCode() ^ ((int)FirstLineIndentType << 27);
		}
	}
	public class ParagraphFormattingOptions {
		public bool UseAlignment, UseLeftIndent, UseRightIndent, UseSpacingBefore, UseSpacingAfter, UseLineSpacing, UseFirstLineIndent, UseSuppressHyphenation;
		public ParagraphFormattingOptions() { }
		public ParagraphFormattingOptions(bool all) {
			UseAlignment = UseLeftIndent = UseRightIndent = UseSpacingBefore = UseSpacingAfter = UseLineSpacing = UseFirstLineIndent = UseSuppressHyphenation = all;
		}
		public ParagraphFormattingOptions Clone() { return (ParagraphFormattingOptions)MemberwiseClone(); }
		/// <summary>
		/// Eight flags in bits 0 to 7 in declaration order, so UseAlignment alone is 1 and all
		/// flags set is 255.
		/// </summary>
		int Bits {
			get {
				bool[] flags = { UseAlignment, UseLeftIndent, UseRightIndent, UseSpacingBefore, UseSpacingAfter, UseLineSpacing, UseFirstLineIndent, UseSuppressHyphenation };
				int result = 0;
				for(int i = 0; i < flags.Length; i++)
					if(flags[i])
						result |= 1 << i;
				return result;
			}
		}
		public override bool Equals(object obj) {
			ParagraphFormattingOptions o = obj as ParagraphFormattingOptions;
			return o != null && o.Bits == Bits;
		}
		public override int GetHashCode() { return Bits; }
	}
	public class ParagraphFormattingInfoCache : UniqueItemsCache<ParagraphFormattingInfo> {
		public ParagraphFormattingInfoCache() { GetItemIndex(new ParagraphFormattingInfo()); }
	}
	public class ParagraphFormattingOptionsCache : UniqueItemsCache<ParagraphFormattingOptions> {
		/// <summary>
		/// Entry 0 sets nothing and entry 1 sets everything, as in the character options cache.
		/// </summary>
		public ParagraphFormattingOptionsCache() {
			GetItemIndex(new ParagraphFormattingOptions(false));
			GetItemIndex(new ParagraphFormattingOptions(true));
		}
	}
	#endregion
	#region Tabs
	public enum TabAlignmentType { Left, Center, Right, Decimal }
	public struct TabInfo {
		public int Position;
		public TabAlignmentType Alignment;
		public TabInfo(int position, TabAlignmentType alignment) { Position = position; Alignment = alignment; }
	}
	/// <summary>Tab stops ordered by position (document units); one stop per position.</summary>
	public class TabFormattingInfo {
		List<TabInfo> tabs = new List<TabInfo>();
		public int Count { get { return tabs.Count; } }
		public TabInfo this[int index] { get { return tabs[index]; } }
		/// <summary>
		/// Walks past smaller positions to keep the list sorted; an equal position is replaced, not
		/// duplicated. Example: adding 150 to stops at 100 and 200 inserts it at index 1.
		/// </summary>
		public void Add(TabInfo tab) {
			int i = 0;
			while(i < tabs.Count && tabs[i].Position < tab.Position)
				i++;
			if(i < tabs.Count && tabs[i].Position == tab.Position)
				tabs[i] = tab;
			else
				tabs.Insert(i, tab);
		}
		/// <summary>
		/// Copies the list so the clone's Add leaves this one alone; TabInfo is a struct, so the
		/// stops are copied by value.
		/// </summary>
		public TabFormattingInfo Clone() {
			TabFormattingInfo result = new TabFormattingInfo();
			result.tabs.AddRange(tabs);
			return result;
		}
		/// <summary>The stops of both; where both have a stop at one position, the first one's wins.</summary>
		public static TabFormattingInfo Merge(TabFormattingInfo master, TabFormattingInfo slave) {
			// Adds the master's stops onto a copy of the slave, so Add's replacement on equal
			// positions keeps the master's stop. Example: master {100 Left} and slave {100 Right,
			// 200 Left} give {100 Left, 200 Left}.
			TabFormattingInfo result = slave.Clone();
			for(int i = 0; i < master.Count; i++)
				result.Add(master[i]);
			return result;
		}
		public override bool Equals(object obj) {
			TabFormattingInfo o = obj as TabFormattingInfo;
			if(o == null || o.Count != Count)
				return false;
			// Compares in order, which works because Add keeps both lists sorted.
			for(int i = 0; i < Count; i++)
				if(!tabs[i].Equals(o.tabs[i]))
					return false;
			return true;
		}
		public override int GetHashCode() {
			int result = Count;
			foreach(TabInfo tab in tabs)
				result = result * 31 + tab.Position + (int)tab.Alignment;
			return result;
		}
	}
	public class TabFormattingInfoCache : UniqueItemsCache<TabFormattingInfo> {
		public TabFormattingInfoCache() { GetItemIndex(new TabFormattingInfo()); }
	}
	#endregion
	#region Fonts
	public class FontInfo {
		string name;
		int size;
		FontStyle style;
		Font font, documentFont;
		public FontInfo(string name, int size, FontStyle style) {
			this.name = name;
			this.size = size;
			this.style = style;
		}
		public string Name { get { return name; } }
		public int Size { get { return size; } }
		public FontStyle Style { get { return style; } }
		/// <summary>
		/// Created on first use in points and kept until Dispose; after Dispose, a later read makes
		/// a new one.
		/// </summary>
		public Font Font {
			get {
				if(font == null)
					font = new Font(name, size, style, GraphicsUnit.Point);
				return font;
			}
		}
		/// <summary>The font in world units of 1/300 inch, for a surface scaled to document units.</summary>
		public Font DocumentFont {
			get {
				if(documentFont == null)
					documentFont = new Font(name, size * GraphicsDpi.Document / GraphicsDpi.Point, style, GraphicsUnit.World);
				return documentFont;
			}
		}
		/// <summary>
		/// Nulls both fields so a second Dispose does nothing and later reads rebuild the fonts.
		/// </summary>
		internal void Dispose() {
			if(font != null)
				font.Dispose();
			if(documentFont != null)
				documentFont.Dispose();
			font = documentFont = null;
		}
	}
	/// <summary>One FontInfo per name, size and style; the font is made when first asked for.</summary>
	public class FontCache {
		List<FontInfo> items = new List<FontInfo>();
		Dictionary<string, int> indexes = new Dictionary<string, int>();
		public FontInfo this[int index] { get { return items[index]; } }
		public int Count { get { return items.Count; } }
		public int GetFontIndex(string name, int size, FontStyle style) {
			// Example key: Arial, size 10 and FontStyle.Bold give 'Arial|10|1'.
			string key = name + "|" + size + "|" + (int)style;
			int index;
			if(!indexes.TryGetValue(key, out index)) {
				items.Add(new FontInfo(name, size, style));
				index = items.Count - 1;
				indexes.Add(key, index);
			}
			return index;
		}
		/// <summary>
		/// Disposes the fonts but keeps every FontInfo, so indexes already handed out stay valid.
		/// </summary>
		internal void Dispose() {
			foreach(FontInfo info in items)
				info.Dispose();
		}
	}
	#endregion
	/// <summary>
	/// Hyphenation points of a word as offsets from its start: a break goes before a consonant that
	/// stands between two vowels, or between two consonants that stand between vowels, leaving at
	/// least two letters on each side.
	/// </summary>
	public class Hyphenizer {
		/// <summary>
		/// Treats y as a vowel in either case; every other character, including accented letters,
		/// counts as a consonant.
		/// </summary>
		static bool IsVowel(char ch) { return "aeiouyAEIOUY".IndexOf(ch) >= 0; }
		public ArrayList Hyphenize(string word) {
			ArrayList result = new ArrayList();
			if(word == null)
				return result;
			// i runs from 2 to Length - 2, leaving two characters on each side and keeping word[i
			// + 1] in range; words shorter than four characters give an empty list.
			for(int i = 2; i <= word.Length - 2; i++) {
				// Only the two characters at the break must be letters; a non-letter further out
				// counts as a consonant in the checks below.
				if(!Char.IsLetter(word[i - 1]) || !Char.IsLetter(word[i]))
					continue;
				// Example: 'paper' breaks at 2 (pa-per) by the vowel-consonant-vowel rule, and
				// 'better' breaks at 3 (bet-ter) by the vowel-two-consonants-vowel rule.
				bool vcv = IsVowel(word[i - 1]) && !IsVowel(word[i]) && IsVowel(word[i + 1]);
				bool vccv = i >= 2 && IsVowel(word[i - 2]) && !IsVowel(word[i - 1]) && !IsVowel(word[i]) && IsVowel(word[i + 1]);
				if(vcv || vccv)
					result.Add(i);
			}
			return result;
		}
	}
}
