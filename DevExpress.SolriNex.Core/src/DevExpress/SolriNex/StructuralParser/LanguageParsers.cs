using System;
using System.Collections;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class ParserBase
	{
		/// <summary>One parse at a time: a parser's contexts and token queue are its own fields, and
		/// a page's parse runs the style sheet and C# parsers inside it (one lock, so no two parses
		/// wait on each other).</summary>
		protected static readonly object ParseLock = new object();
		/// <summary>Parses the whole text into the context's nodes.</summary>
		protected LanguageElement ParseWhole(ParserContext parserContext, ISourceReader sourceReader)
		{
			lock (ParseLock)
			{
				InitializeContexts(parserContext);
				LanguageElement root = Context;
				TokenQueueBase tokens;
				CommentCollection comments;
				Tokenize(sourceReader, out tokens, out comments);
				HandleQueue(new ParseData(this, tokens, WholeSourceTokenReader.Instance), null);
				SetContext(root);
				CssParser.SetRootRange(root, tokens);
				return root;
			}
		}
		/// <summary>
		/// Parses the file's text from disk into the file element; a file that cannot be read
		/// stays empty.
		/// </summary>
		public virtual void ParseFile(SourceFile file)
		{
			string text = CssParser.ReadFile(file);
			if (text == null)
				return;
			ParserContext context = new ParserContext();
			context.Context = file;
			Parse(context, new SourceStringReader(text));
		}
	}

	/// <summary>
	/// The token reader of a source tokenized whole into one queue: it has nothing more to add.
	/// </summary>
	internal class WholeSourceTokenReader : ITokenReader
	{
		public static readonly WholeSourceTokenReader Instance = new WholeSourceTokenReader();

		public bool ReadNext(TokenQueueBase queue)
		{
			return false;
		}
	}

	/// <summary>
	/// Writes an element back as text of a language.
	/// </summary>
	public delegate string ElementGenerator(LanguageElement element);

	/// <summary>
	/// The parsers and generators of the languages, found by language id (without case) and by
	/// file extension.
	/// </summary>
	public static partial class LanguageParsers
	{
		static readonly Hashtable _Parsers = new Hashtable(StringComparer.OrdinalIgnoreCase);
		static readonly Hashtable _Generators = new Hashtable(StringComparer.OrdinalIgnoreCase);
		static readonly Hashtable _Extensions = new Hashtable(StringComparer.OrdinalIgnoreCase);
		static readonly string[] AspExtensions = { ".aspx", ".ascx", ".master", ".skin", ".asmx", ".ashx" };

		public const string Css = "CSS";
		public const string Html = "HTML";
		public const string JavaScript = "JavaScript";

		static LanguageParsers()
		{
			CssParser css = new CssParser();
			HtmlParser html = new HtmlParser();
			Register(css, new ElementGenerator(CssGenerator.Generate), new string[] { Css }, new string[] { ".css" });
			Register(html, new ElementGenerator(HtmlGenerator.Generate), new string[] { Html, "HTML/XML", "XML" },
				new string[] { ".aspx", ".ascx", ".master", ".skin", ".htm", ".html", ".xml" });
			Register(null, new ElementGenerator(JavaScriptGenerator.Generate), new string[] { JavaScript, "JScript" }, new string[0]);
			Register(new CSharpParser(), new ElementGenerator(CSharpGenerator.Generate), new string[] { CSharpGenerator.LanguageId, "C#" }, new string[] { ".cs" });
		}

		public static void Register(ParserBase parser, ElementGenerator generator, string[] languageIds, string[] extensions)
		{
			lock (_Parsers)
			{
				foreach (string id in languageIds)
				{
					if (parser != null)
						_Parsers[id] = parser;
					if (generator != null)
						_Generators[id] = generator;
				}
				if (parser != null)
					foreach (string ext in extensions)
						_Extensions[ext] = parser;
			}
		}
		public static ParserBase GetParserFromLanguageID(string languageId)
		{
			return languageId == null ? null : (ParserBase)_Parsers[languageId];
		}
		/// <summary>
		/// The parser of files with that extension (".css" or "css").
		/// </summary>
		public static ParserBase GetParserFromFileExt(string ext)
		{
			if (String.IsNullOrEmpty(ext))
				return null;
			return (ParserBase)_Extensions[ext.StartsWith(".") ? ext : "." + ext];
		}
		internal static bool IsAspExtension(string ext)
		{
			return ext != null && Array.IndexOf(AspExtensions, ext.ToLowerInvariant()) >= 0;
		}
		/// <summary>
		/// The language an element is written in: a style sheet's, a script block's statements',
		/// else the page's; a file's from its extension.
		/// </summary>
		public static string GetLanguageID(LanguageElement element)
		{
			if (element is BaseCssElement)
				return Css;
			if (CSharpGenerator.IsCSharpElement(element))
				return CSharpGenerator.LanguageId;
			if ((element is SnippetCodeElement || element is Comment) && element.Parent is HtmlScriptDefinition)
				return JavaScript;
			if (element is SourceFile)
			{
				string ext = Path.GetExtension(element.Name);
				if (GetParserFromFileExt(ext) is CssParser)
					return Css;
				if (String.Compare(ext, ".js", StringComparison.OrdinalIgnoreCase) == 0)
					return JavaScript;
			}
			return Html;
		}
		/// <summary>
		/// The element as text of the language; null when the language has no generator.
		/// </summary>
		public static string GenerateElement(LanguageElement element, string languageId)
		{
			if (element == null)
				return String.Empty;
			if (String.IsNullOrEmpty(languageId))
				languageId = GetLanguageID(element);
			ElementGenerator generator = (ElementGenerator)_Generators[languageId];
			return generator == null ? null : generator(element);
		}
		public static string GenerateElement(LanguageElement element)
		{
			return GenerateElement(element, null);
		}
	}

	/// <summary>
	/// Style sheet text: rules as "selectors {" with a declaration a line, then "}".
	/// </summary>
	public static class CssGenerator
	{
		public static string Generate(LanguageElement element)
		{
			StringBuilder text = new StringBuilder();
			Write(text, element);
			return text.ToString();
		}
		static void Write(StringBuilder text, LanguageElement element)
		{
			if (element is CssStyleRuleBase)
				WriteRule(text, (CssStyleRuleBase)element);
			else if (element is CssSelector)
				WriteSelector(text, (CssSelector)element);
			else if (element is CssPropertyDeclaration)
				WriteProperty(text, (CssPropertyDeclaration)element);
			else if (element is CssMediaDirective)
			{
				CssMediaDirective media = (CssMediaDirective)element;
				text.Append("@media ");
				for (int i = 0; i < media.MediaTypesCount; i++)
					text.Append(i > 0 ? ", " : "").Append(media.MediaTypes[i]);
				text.Append(" {\r\n");
				WriteNodes(text, element);
				text.Append("\r\n}");
			}
			else if (element is CssCharsetDeclaration)
				text.Append("@charset \"").Append(((CssCharsetDeclaration)element).Charset).Append("\";");
			else if (element is SourceFile || element is HtmlStyleDefinition)
				WriteNodes(text, element);
			else if (element != null)
				text.Append(element.Name);
		}
		static void WriteNodes(StringBuilder text, LanguageElement element)
		{
			for (int i = 0; i < element.NodeCount; i++)
			{
				if (i > 0)
					text.Append("\r\n");
				Write(text, element.Nodes[i] as LanguageElement);
			}
		}
		static void WriteRule(StringBuilder text, CssStyleRuleBase rule)
		{
			if (rule is CssPageStyle)
				text.Append("@page");
			CssSelectorCollection selectors = rule.Selectors;
			for (int i = 0; i < selectors.Count; i++)
			{
				text.Append(i > 0 ? ", " : rule is CssPageStyle ? " " : "");
				WriteSelector(text, selectors[i]);
			}
			text.Append(" {\r\n");
			foreach (LanguageElement property in rule.Properties)
			{
				text.Append('\t');
				Write(text, property);
				text.Append(";\r\n");
			}
			text.Append('}');
		}
		/// <summary>
		/// The selector after its ancestors: joined to one it touches in the text ("div.note"),
		/// else after a space ("div .note").
		/// </summary>
		static void WriteSelector(StringBuilder text, CssSelector selector)
		{
			CssSelector ancestor = selector.Ancestor;
			if (ancestor != null)
			{
				WriteSelector(text, ancestor);
				bool joined = !selector.Range.Start.IsEmpty && ancestor.Range.End == selector.Range.Start;
				if (!joined)
					text.Append(' ');
			}
			switch (selector.SelectorType)
			{
				case CssSelectorType.Class:
					text.Append('.').Append(selector.Name);
					break;
				case CssSelectorType.ID:
					text.Append('#').Append(selector.Name);
					break;
				case CssSelectorType.Any:
					text.Append(String.IsNullOrEmpty(selector.Name) ? "*" : selector.Name);
					break;
				case CssSelectorType.PseudoId:
					text.Append(':').Append(selector.Name);
					break;
				case CssSelectorType.PseudoFunction:
					text.Append(':').Append(selector.Name).Append('(').Append(((CssPseudoFunctionSelector)selector).Param).Append(')');
					break;
				default:
					text.Append(selector.Name);
					break;
			}
		}
		static void WriteProperty(StringBuilder text, CssPropertyDeclaration property)
		{
			text.Append(property.Name).Append(": ");
			for (int i = 0; i < property.Values.Count; i++)
			{
				LanguageElement value = property.Values[i] as LanguageElement;
				if (value == null)
					continue;
				ExpressionDelimiter delimiter = value is CssExpression ? ((CssExpression)value).Delimiter : ExpressionDelimiter.Space;
				if (delimiter == ExpressionDelimiter.Comma)
					text.Append(", ");
				else if (delimiter == ExpressionDelimiter.Slash)
					text.Append('/');
				else if (i > 0)
					text.Append(' ');
				text.Append(value.Name);
			}
			if (property.IsImportant)
				text.Append(" !important");
		}
	}

	/// <summary>
	/// Page text: tags with their attributes ("name=\"value\"" after a space; a value that
	/// carries its own quotes keeps them), content a node a line.
	/// </summary>
	public static class HtmlGenerator
	{
		static readonly string[] VoidElements = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "wbr" };

		public static string Generate(LanguageElement element)
		{
			StringBuilder text = new StringBuilder();
			Write(text, element);
			return text.ToString();
		}
		static void Write(StringBuilder text, LanguageElement element)
		{
			if (element is HtmlAttribute)
				WriteAttribute(text, (HtmlAttribute)element);
			else if (element is AspDirective)
			{
				AspDirective directive = (AspDirective)element;
				text.Append("<%@ ").Append(directive.Name);
				WriteAttributes(text, directive);
				text.Append(" %>");
			}
			else if (element is HtmlElement)
				WriteElement(text, (HtmlElement)element);
			else if (element is BaseCssElement)
				text.Append(CssGenerator.Generate(element));
			else if (element is SourceFile)
				WriteNodes(text, element, false);
			else if (element != null)
				text.Append(element.Name);
		}
		static void WriteAttributes(StringBuilder text, HtmlElement element)
		{
			foreach (HtmlAttribute attribute in element.Attributes)
				WriteAttribute(text, attribute);
		}
		static void WriteAttribute(StringBuilder text, HtmlAttribute attribute)
		{
			text.Append(' ').Append(attribute.Name);
			string value = attribute.Value;
			if (value == null)
				return;
			text.Append('=');
			if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
				text.Append(value);
			else
			{
				char quote = value.IndexOf('"') >= 0 && value.IndexOf('\'') < 0 ? '\'' : '"';
				text.Append(quote).Append(value).Append(quote);
			}
		}
		static void WriteElement(StringBuilder text, HtmlElement element)
		{
			text.Append('<').Append(element.Name);
			WriteAttributes(text, element);
			if (element.IsEmptyTag && element.NodeCount == 0)
			{
				text.Append(" />").Append(element.Footer);
				return;
			}
			text.Append('>');
			HtmlScriptDefinition script = element as HtmlScriptDefinition;
			if (script != null && script.ScriptText.Length > 0)
				text.Append(script.ScriptText);
			else if (script != null && script.NodeCount > 0)
				text.Append("\r\n").Append(JavaScriptGenerator.Generate(script));
			else if (element.NodeCount > 0)
			{
				text.Append("\r\n");
				WriteNodes(text, element, element is HtmlStyleDefinition);
				text.Append("\r\n");
			}
			text.Append(element.Footer);
			if (element.NodeCount > 0 || (script != null && script.ScriptText.Length > 0) || Array.IndexOf(VoidElements, element.Name.ToLowerInvariant()) < 0)
				text.Append("</").Append(element.Name).Append('>');
		}
		static void WriteNodes(StringBuilder text, LanguageElement element, bool css)
		{
			for (int i = 0; i < element.NodeCount; i++)
			{
				if (i > 0)
					text.Append("\r\n");
				LanguageElement node = element.Nodes[i] as LanguageElement;
				if (css)
					text.Append(CssGenerator.Generate(node));
				else
					Write(text, node);
			}
		}
	}

	/// <summary>
	/// Script text: a statement or comment a line; a script block as its text.
	/// </summary>
	public static class JavaScriptGenerator
	{
		public static string Generate(LanguageElement element)
		{
			if (element is SnippetCodeElement)
				return ((SnippetCodeElement)element).Code + "\r\n";
			if (element is HtmlScriptDefinition && ((HtmlScriptDefinition)element).ScriptText.Length > 0)
				return ((HtmlScriptDefinition)element).ScriptText;
			if (element is HtmlScriptDefinition || element is SourceFile)
			{
				StringBuilder text = new StringBuilder();
				for (int i = 0; i < element.NodeCount; i++)
					text.Append(Generate(element.Nodes[i] as LanguageElement));
				return text.ToString();
			}
			return element == null ? String.Empty : element.Name + "\r\n";
		}
	}
}
