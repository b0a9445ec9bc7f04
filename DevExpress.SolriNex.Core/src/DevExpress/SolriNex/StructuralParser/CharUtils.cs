/*
 * Character classification helpers. ResolveSymbol gives a quick answer for ASCII letters, ASCII
 * digits, four punctuation marks and four whitespace characters. Each Is* method relies on that
 * answer and consults Unicode data only when ResolveSymbol returns Unknown. Translate maps any
 * character onto a small set of representative characters.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.Globalization;

    #region CharUtils
    public sealed class CharUtils {
        private CharUtils() {
        }

        #region private code
        /// <summary>
        /// The carriage return and line feed characters are not classed as whitespace here; they
        /// fall through to Unknown, like any non-ASCII character.
        /// </summary>
        private static SymbolType ResolveSymbol(char ch) {
            if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z')) {
                return SymbolType.Letter;
            }
            if (ch >= '0' && ch <= '9') {
                return SymbolType.Digit;
            }
            switch (ch) {
                case ';':
                case '.':
                case '{':
                case '}':
                    return SymbolType.Others;

                case ' ':
                case '\t':
                case '\v':
                case '\f':
                    return SymbolType.WhiteSpace;
            }
            return SymbolType.Unknown;
        }
        #endregion

        #region for internal use
        public static char Translate(char c) {
            switch (c) {
                case '\u201C': // Left Smart Quote
                case '\u201D': // Right Smart Quote
                    c = '"';
                    break;
            }

            // Only these four control characters pass through unchanged; any other control
            // character, such as '\v', ends up as '~'.
            switch (c) {
                case '\b':
                case '\t':
                case '\n':
                case '\r':
                    return c;
            }
            // Printable ASCII, from space through tilde, is returned as is.
            if (c >= ' ' && c <= '~')
                return c;

            UnicodeCategory category = char.GetUnicodeCategory(c);
            switch (category) {
                case UnicodeCategory.UppercaseLetter:
                case UnicodeCategory.LowercaseLetter:
                case UnicodeCategory.TitlecaseLetter:
                case UnicodeCategory.ModifierLetter:
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.LetterNumber:
                    return 'w';

                case UnicodeCategory.NonSpacingMark:
                case UnicodeCategory.SpacingCombiningMark:
                case UnicodeCategory.DecimalDigitNumber:
                case UnicodeCategory.Format:
                case UnicodeCategory.ConnectorPunctuation:
                    return '$';

                default:
                    return '~';
            }
        }

        public static bool IsNewLine(char ch) {
            switch (ch) {
                case '\n':   // Line Feed
                case '\r':   // Carriage Return
                case '\u2028':   // Line Separator U+2028
                case '\u2029':   // Paragraph Separator U+2029
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Matches the whole string exactly, so "\r\n" is true but "\n\r" and "\n\n" are false.
        /// </summary>
        public static bool IsNewLine(string s) {
            switch (s) {
                case "\r":
                case "\n":
                case "\r\n":
                case "\u2028":    // Line Separator U+2028
                case "\u2029":    // Paragraph Separator U+2029
                    return true;
            }
            return false;
        }
        public static bool IsWhiteSpace(char ch) {
            SymbolType symbol = ResolveSymbol(ch);
            if (symbol == SymbolType.WhiteSpace)
                return true;

            if (symbol != SymbolType.Unknown)
                return false;

            UnicodeCategory category = char.GetUnicodeCategory(ch);
            if (category == UnicodeCategory.SpaceSeparator)
                return true;

            return false;
        }
        /// <summary>
        /// A character that ResolveSymbol places in another class, such as a digit or '.', returns
        /// false without calling char.IsLetter.
        /// </summary>
        public static bool IsLetter(char ch) {
            SymbolType symbol = ResolveSymbol(ch);

            if (symbol == SymbolType.Letter)
                return true;

            if (symbol != SymbolType.Unknown)
                return false;

            return char.IsLetter(ch);
        }
        /// <summary>
        /// For characters outside ASCII, char.IsDigit also accepts other scripts' decimal digits.
        /// </summary>
        public static bool IsDigit(char ch) {
            SymbolType symbol = ResolveSymbol(ch);

            if (symbol == SymbolType.Digit)
                return true;

            if (symbol != SymbolType.Unknown)
                return false;

            return char.IsDigit(ch);
        }
        public static bool IsLetterOrDigit(char ch) {
            SymbolType symbol = ResolveSymbol(ch);

            if ((symbol == SymbolType.Digit || symbol == SymbolType.Letter))
                return true;

            if (symbol != SymbolType.Unknown)
                return false;

            return char.IsLetterOrDigit(ch);
        }
        #endregion
    }
    #endregion
}
