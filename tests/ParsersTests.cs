/*
 * Parser tests that read HTML, ASP.NET pages and style sheets through the language registry and
 * check the resulting trees against the source text. ParseText parses a string into a fresh source
 * file, and Find fetches an element by name. TextAt cuts out the text a range covers, so positions
 * can be checked as plain strings. AssertRoundTrips generates each top-level element back to text,
 * reparses it alone, and compares both trees through Describe's textual signature. The page test
 * runs this whole chain on one page; the others probe attribute values, directives, style
 * attributes, malformed markup and generation.
 */
using System;
using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using Xunit;
using Language = DevExpress.SolriNex.Core.SolriNex;

namespace ZenmeRix.Tests
{
    public class ParsersTests
    {
        /// <summary>
        /// An ASP.NET page with CRLF line ends. It covers directives, server and plain tags, an
        /// inline style sheet, external and inline client script, and a server script block.
        /// </summary>
        const string Page =
            "<%@ Page Language=\"C#\" AutoEventWireup=\"true\" CodeFile=\"Default.aspx.cs\" Inherits=\"_Default\" %>\r\n" +
            "<%@ Register TagPrefix=\"uc\" TagName=\"Menu\" Src=\"Menu.ascx\" %>\r\n" +
            "<html>\r\n" +
            "<head runat=\"server\">\r\n" +
            "  <title>Test</title>\r\n" +
            "  <style type=\"text/css\">\r\n" +
            "    .note { color: red; }\r\n" +
            "  </style>\r\n" +
            "  <link rel=\"stylesheet\" type=\"text/css\" href=\"site.css\" />\r\n" +
            "  <script type=\"text/javascript\" src=\"lib/util.js\"></script>\r\n" +
            "</head>\r\n" +
            "<body>\r\n" +
            "  <!-- the form -->\r\n" +
            "  <form id=\"form1\" runat=\"server\">\r\n" +
            "    <asp:Label ID=\"Label1\" runat=\"server\" style=\"color: blue; font-weight:bold\" Text='Hi' />\r\n" +
            "    <asp:TextBox ID=\"TextBox1\" runat=\"server\" EnableViewState=\"false\"></asp:TextBox>\r\n" +
            "  </form>\r\n" +
            "  <script type=\"text/javascript\">\r\n" +
            "  // greet\r\n" +
            "  function greet() { alert('hi'); }\r\n" +
            "  var x = 1;\r\n" +
            "  </script>\r\n" +
            "  <script runat=\"server\">\r\n" +
            "  void Page_Load(object sender, EventArgs e) { }\r\n" +
            "  </script>\r\n" +
            "</body>\r\n" +
            "</html>\r\n";

        /// <summary>
        /// A style sheet with LF line ends, holding a comment, three rules and a media block. It is
        /// written to a file so that the file-based parse is exercised.
        /// </summary>
        const string StyleSheet =
            "/* site */\n" +
            "body { margin: 0; font-family: Arial, \"Times New Roman\", serif; }\n" +
            ".header, #main {\n" +
            "  color: #336699;\n" +
            "  padding: 2px 4px !important;\n" +
            "}\n" +
            "div.note p:hover { background: url(img/bg.png) no-repeat }\n" +
            "@media print { .header { display: none } }\n";

        /// <summary>
        /// Parses a string rather than a file. The path only names the source file, and relative
        /// references such as a script src are resolved against it.
        /// </summary>
        internal static SourceFile ParseText(string languageId, string path, string text)
        {
            ParserBase parser = Language.Language.GetParserFromLanguageID(languageId);
            SourceFile file = parser.GetSourceFile(path);
            ParserContext context = new ParserContext();
            // The parser writes its elements into the context's file, which is then returned.
            context.Context = file;
            parser.Parse(context, new SourceStringReader(text));
            return file;
        }

        /// <summary>The text a 1-based range covers (its end is the position after it).</summary>
        static string TextAt(string text, SourceRange range)
        {
            // Splitting on '\n' leaves any '\r' at the end of each line, so CRLF text keeps its
            // carriage returns inside multi-line results.
            string[] lines = text.Split('\n');
            StringBuilder result = new StringBuilder();
            for (int line = range.Start.Line; line <= range.End.Line; line++)
            {
                // Every line but the last gets its '\n' back, so text spanning lines joins up as
                // it was in the source.
                string current = lines[line - 1] + (line < range.End.Line ? "\n" : "");
                // Offsets are 1-based and the end is exclusive. A range from (1,2) to (1,5) over
                // "abcdef" takes Substring(1, 3), which gives "bcd".
                int from = line == range.Start.Line ? range.Start.Offset - 1 : 0;
                int to = line == range.End.Line ? range.End.Offset - 1 : current.Length;
                result.Append(current.Substring(from, to - from));
            }
            return result.ToString();
        }

        static T Find<T>(LanguageElement root, string name) where T : LanguageElement
        {
            // Returns the first descendant of type T whose name matches, ignoring case, or null if
            // none does.
            foreach (LanguageElement element in root.Descendants)
                if (element is T && string.Equals(element.Name, name, StringComparison.OrdinalIgnoreCase))
                    return (T)element;
            return null;
        }

        /// <summary>The element's kind, name, attributes, selectors, values and children, as text.</summary>
        static string Describe(LanguageElement element)
        {
            StringBuilder text = new StringBuilder(element.GetType().Name).Append(' ').Append(element.Name);
            HtmlElement tag = element as HtmlElement;
            if (tag != null)
                foreach (HtmlAttribute attribute in tag.Attributes)
                    text.Append(" @").Append(attribute.Name).Append('=').Append(attribute.Value).Append(attribute.NodeCount);
            if (element is HtmlScriptDefinition)
                text.Append(" lang=").Append(((HtmlScriptDefinition)element).Language);
            CssStyleRuleBase rule = element as CssStyleRuleBase;
            if (rule != null)
                foreach (CssSelector selector in rule.Selectors)
                    for (CssSelector s = selector; s != null; s = s.Ancestor)
                        text.Append(" <").Append(s.SelectorType).Append(':').Append(s.Name);
            CssPropertyDeclaration property = element as CssPropertyDeclaration;
            if (property != null && property.IsImportant)
                text.Append(" !");
            text.Append(" {");
            foreach (LanguageElement child in element.Nodes)
                text.Append(Describe(child)).Append(';');
            return text.Append('}').ToString();
        }

        static void AssertRoundTrips(LanguageElement element, string languageId)
        {
            // Generates just this element, then reparses the text into a new file whose extension
            // matches the language.
            string generated = Language.Language.GenerateElement(element, languageId);
            ParserBase parser = Language.Language.GetParserFromLanguageID(languageId);
            SourceFile reparsed = parser.GetSourceFile("round." + (languageId == "CSS" ? "css" : "aspx"));
            // A lone element carries no directive to set the page language, so the original file's
            // value is copied.
            reparsed.AspPageLanguage = element.FileNode.AspPageLanguage;
            ParserContext context = new ParserContext();
            context.Context = reparsed;
            parser.Parse(context, new SourceStringReader(generated));
            // Exactly one top-level node must come back. The generated text is passed as the
            // failure message.
            Assert.True(reparsed.NodeCount == 1, generated);
            Assert.Equal(Describe(element), Describe((LanguageElement)reparsed.Nodes[0]));
        }

        [Fact]
        public void PageParsesIntoItsElementsAndEachGeneratesBack()
        {
            // The page sits in a site folder under the temp path only to anchor relative
            // references. Nothing is written there.
            string path = Path.Combine(Path.GetTempPath(), "site", "Default.aspx");
            SourceFile file = ParseText("HTML", path, Page);

            Assert.IsType<PageDirective>(file.Nodes[0]);
            RegisterDirective register = Assert.IsType<RegisterDirective>(file.Nodes[1]);
            // Attribute lookup ignores case, since the source writes TagPrefix.
            Assert.Equal("uc", register.Attributes["tagprefix"].Value);
            Assert.Equal(DotNetLanguageType.CSharp, file.AspPageLanguage);
            Assert.True(file.IsAspFile);
            // The script src lib/util.js resolves against the page's folder, giving site, lib,
            // util.js under the temp path.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "site", "lib", "util.js"), file.IncludedScriptFiles[0]);

            HtmlElement head = Find<HtmlElement>(file, "head");
            // runat="server" makes head a server control element. Its four children come in source
            // order.
            Assert.IsType<ServerControlElement>(head);
            Assert.Equal(new[] { "title", "style", "link", "script" }, Array.ConvertAll(head.Nodes.ToArray(), n => ((LanguageElement)n).Name));
            // Range.Start to InnerRange.Start is exactly the opening tag, and the full range ends
            // with the closing tag.
            Assert.Equal("<head runat=\"server\">", TextAt(Page, new SourceRange(head.Range.Start, head.InnerRange.Start)));
            Assert.EndsWith("</head>", TextAt(Page, head.Range));
            CssStyleRule note = Assert.IsType<CssStyleRule>(((HtmlStyleDefinition)head.Nodes[1]).Nodes[0]);
            // A class selector's NameRange covers the name without its leading dot.
            Assert.Equal("note", TextAt(Page, note.Selectors[0].NameRange));
            Assert.Equal(".note { color: red; }", TextAt(Page, note.Range));

            ServerControlElement label = Find<ServerControlElement>(file, "asp:Label");
            Assert.Equal("asp:Label", TextAt(Page, label.NameRange));
            Assert.True(label.IsEmptyTag);
            // The label's four attributes, ID, runat, style and Text, are its detail nodes in
            // source order.
            Assert.Equal(4, label.DetailNodes.Count);
            Assert.Same(label.Attributes["id"], label.DetailNodes[0]);
            Assert.Equal("Label1", TextAt(Page, label.Attributes["ID"].ValueRange));
            Assert.Equal("Text='Hi'", TextAt(Page, label.Attributes["Text"].Range));
            HtmlAttribute style = label.Attributes["style"];
            // The style attribute's value is parsed as declarations. Nodes[1] is the second of
            // them, font-weight:bold.
            CssPropertyDeclaration weight = (CssPropertyDeclaration)style.Nodes[1];
            Assert.Equal("font-weight:bold", TextAt(Page, weight.Range));
            Assert.Equal("bold", ((LanguageElement)weight.Values[0]).Name);
            Assert.IsType<ServerControlElement>(Find<HtmlElement>(file, "form"));
            Assert.IsType<Comment>(Find<HtmlElement>(file, "body").Nodes[0]);

            // Collects every script definition in descendant order: the external script in head,
            // the client block, then the server block.
            HtmlScriptDefinition[] scripts = Array.ConvertAll(Array.FindAll(new System.Collections.Generic.List<LanguageElement>(file.Descendants).ToArray(), e => e is HtmlScriptDefinition), e => (HtmlScriptDefinition)e);
            Assert.Equal(3, scripts.Length);
            HtmlScriptDefinition client = scripts[1];
            Assert.Equal(DotNetLanguageType.JavaScript, client.Language);
            // CodeRange covers exactly ScriptText, the text between the tags.
            Assert.Equal(client.ScriptText, TextAt(Page, client.CodeRange));
            // The client block splits into its comment, the function as an unparsed snippet, and
            // the variable statement.
            Assert.IsType<Comment>(client.Nodes[0]);
            Assert.Equal("function greet() { alert('hi'); }", ((SnippetCodeElement)client.Nodes[1]).Code);
            Assert.Equal("var x = 1;", TextAt(Page, ((LanguageElement)client.Nodes[2]).Range));
            Assert.Equal(DotNetLanguageType.CSharp, scripts[2].Language);
            Assert.Equal("Page_Load", ((LanguageElement)scripts[2].Nodes[0]).Name);

            // Every top-level node must survive generation and reparsing unchanged, as judged by
            // Describe.
            foreach (LanguageElement node in file.Nodes)
                AssertRoundTrips(node, "HTML");
            string code = string.Empty;
            foreach (LanguageElement statement in client.Nodes)
                code += Language.Language.GenerateElement(statement, "JavaScript");
            // Generating the statements as JavaScript yields one CRLF-ended line each, with the
            // indentation dropped.
            Assert.Equal("// greet\r\nfunction greet() { alert('hi'); }\r\nvar x = 1;\r\n", code);
        }

        [Fact]
        public void StyleSheetFileParsesIntoRulesAndEachGeneratesBack()
        {
            // A unique name in the temp folder keeps concurrent runs apart. The finally block
            // removes the file even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), "parsers-" + Guid.NewGuid().ToString("N") + ".css");
            File.WriteAllText(path, StyleSheet);
            try
            {
                ParserBase parser = Language.Language.GetParserFromLanguageID("CSS");
                // The same parser instance comes back from the language id and from an upper-case
                // extension.
                Assert.Same(parser, Language.Language.GetParserFromFileExt(".CSS"));
                SourceFile file = parser.GetSourceFile(path);
                parser.ParseFile(file);

                // There are four nodes: body, the .header/#main rule, the hover rule and the media
                // block. The leading comment is not one of them.
                Assert.Equal(4, file.NodeCount);
                CssStyleRule body = (CssStyleRule)file.Nodes[0];
                Assert.Equal(CssSelectorType.Element, body.Selectors[0].SelectorType);
                CssPropertyDeclaration font = body.Properties[1];
                Assert.Equal("font-family", font.Name);
                // A quoted family name is read from the string literal's Value, without its
                // quotes. Plain words use the element name.
                Assert.Equal(new[] { "Arial", "Times New Roman", "serif" }, Array.ConvertAll(font.Values.ToArray(), v => ((CssExpression)v).PrimitiveValue is CssStringLiteral ? ((CssStringLiteral)((CssExpression)v).PrimitiveValue).Value : ((LanguageElement)v).Name));

                CssStyleRule header = (CssStyleRule)file.Nodes[1];
                Assert.Equal(CssSelectorType.Class, header.Selectors[0].SelectorType);
                Assert.Equal("header", TextAt(StyleSheet, header.Selectors[0].NameRange));
                Assert.Equal(CssSelectorType.ID, header.Selectors[1].SelectorType);
                Assert.Equal("main", TextAt(StyleSheet, header.Selectors[1].NameRange));
                Assert.IsType<CssColorReference>(((CssExpression)header.Properties[0].Values[0]).PrimitiveValue);
                Assert.True(header.Properties[1].IsImportant);
                Assert.Equal("padding: 2px 4px !important", TextAt(StyleSheet, header.Properties[1].Range));
                Assert.Equal(3, header.Range.Start.Line);
                Assert.Equal(new SourcePoint(6, 2), header.Range.End);

                // The selector is stored from its last link. hover is a pseudo selector whose
                // ancestors lead back through p and note to div.
                CssSelector hover = ((CssStyleRule)file.Nodes[2]).Selectors[0];
                Assert.IsType<CssPseudoSelector>(hover);
                Assert.Equal("p", hover.Ancestor.Name);
                Assert.Equal("note", hover.Ancestor.Ancestor.Name);
                Assert.Equal("div", hover.Ancestor.Ancestor.Ancestor.Name);
                CssMediaDirective media = (CssMediaDirective)file.Nodes[3];
                Assert.Equal("print", media.MediaTypes[0]);

                int selectors = 0;
                foreach (LanguageElement element in file)
                    if (element is CssSelector)
                        selectors++;
                Assert.Equal(8, selectors);
                foreach (LanguageElement node in file.Nodes)
                    AssertRoundTrips(node, "CSS");
                // Generation without a language id lays the rule out on separate lines and indents
                // the declaration with a tab. It also ends the declaration with a semicolon the
                // source lacked.
                Assert.Equal("div.note p:hover {\r\n\tbackground: url(img/bg.png) no-repeat;\r\n}", Language.Language.GenerateElement((LanguageElement)file.Nodes[2]));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AttributeValueRangesCoverTheValueWithoutItsQuotes()
        {
            // Covers single, double and missing quotes, an embedded code expression, a valueless
            // attribute, spaces around '=' and a line break inside the tag.
            string text = "<a href='x.htm' title=\"<%= Title %>\" target=_blank\r\n   disabled name = \"n\">t</a>";
            HtmlElement a = (HtmlElement)ParseText("HTML", "a.htm", text).Nodes[0];
            Assert.Equal("x.htm", TextAt(text, a.Attributes["href"].ValueRange));
            // The embedded expression is kept verbatim as the value.
            Assert.Equal("<%= Title %>", a.Attributes["title"].Value);
            Assert.Equal("<%= Title %>", TextAt(text, a.Attributes["title"].ValueRange));
            Assert.Equal("_blank", TextAt(text, a.Attributes["target"].ValueRange));
            // An attribute with no '=' has a null value.
            Assert.Null(a.Attributes["disabled"].Value);
            Assert.Equal("name = \"n\"", TextAt(text, a.Attributes["name"].Range));
            Assert.Equal("n", TextAt(text, a.Attributes["name"].ValueRange));
            Assert.Equal("t", TextAt(text, a.InnerRange));
            // The element's range spans the whole text, line break included.
            Assert.Equal(text, TextAt(text, a.Range));
        }

        [Fact]
        public void DirectivesTakeTheirKindAndSetThePageLanguage()
        {
            // Five nodes: a Control directive that sets the language to VB, and a Master directive
            // written without a space after '%@'. Then come an Import, a Register and a code
            // block.
            string text = "<%@ Control Language=\"VB\" %><%@Master Inherits=\"M\"%><%@ Import Namespace=\"System.IO\" %><%@ Register Src=\"a.ascx\" %><% Response.Write(1) %>";
            SourceFile file = ParseText("HTML", "c.ascx", text);
            Assert.IsType<ControlDirective>(file.Nodes[0]);
            // A Control directive reports the user control element type.
            Assert.Equal(LanguageElementType.UserControlDirective, ((LanguageElement)file.Nodes[0]).ElementType);
            Assert.Equal(DotNetLanguageType.VisualBasic, file.AspPageLanguage);
            Assert.IsType<MasterDirective>(file.Nodes[1]);
            Assert.Equal("M", ((AspDirective)file.Nodes[1]).Attributes["inherits"].Value);
            // Import has no type of its own, so it stays a plain directive.
            AspDirective import = Assert.IsType<AspDirective>(file.Nodes[2]);
            Assert.Equal("Import", TextAt(text, import.NameRange));
            Assert.IsType<RegisterDirective>(file.Nodes[3]);
            Assert.Equal("<% Response.Write(1) %>", TextAt(text, Assert.IsType<AspCodeEmbedding>(file.Nodes[4]).Range));
        }

        [Fact]
        public void StyleAttributeValueIsReadAsDeclarations()
        {
            // Declarations are split on semicolons, even across the line break inside the value.
            string text = "<div style=\"color:red;margin : 0 auto\r\n  ;border:1px solid #000 !important\">x</div>";
            HtmlAttribute style = ((HtmlElement)ParseText("HTML", "s.htm", text).Nodes[0]).Attributes["style"];
            Assert.Equal(3, style.NodeCount);
            CssPropertyDeclaration margin = (CssPropertyDeclaration)style.Nodes[1];
            Assert.Same(style, margin.Parent);
            // The range keeps the spaces around ':' but stops before the line break that follows.
            Assert.Equal("margin : 0 auto", TextAt(text, margin.Range));
            Assert.Equal(2, margin.Values.Count);
            CssPropertyDeclaration border = (CssPropertyDeclaration)style.Nodes[2];
            Assert.Equal(2, border.Range.Start.Line);
            Assert.True(border.IsImportant);
            // The values are 1px, solid and #000, so index 2 is the color.
            Assert.Equal("#000", TextAt(text, ((LanguageElement)border.Values[2]).Range));
        }

        [Fact]
        public void MalformedTagsDoNotStopTheRestOfThePage()
        {
            // An unclosed start tag, an unterminated quote and a stray end tag, followed by a
            // valid server control.
            string text = "<div class=\"a\" <span id=\"s\">x</span>\r\n<p title=\"open>t</p></nomatch>\r\n<asp:Button ID=\"b\" runat=\"server\" /></div>";
            SourceFile file = ParseText("HTML", "m.aspx", text);
            HtmlElement div = (HtmlElement)file.Nodes[0];
            Assert.Equal("a", div.Attributes["class"].Value);
            HtmlElement span = Find<HtmlElement>(file, "span");
            Assert.Equal("s", span.Attributes["id"].Value);
            Assert.Equal("x", TextAt(text, span.InnerRange));
            HtmlElement p = Find<HtmlElement>(file, "p");
            // The unterminated quote runs to the end of its line, swallowing the rest of the
            // markup there.
            Assert.Equal("open>t</p></nomatch>", p.Attributes["title"].Value);
            ServerControlElement button = Find<ServerControlElement>(file, "asp:Button");
            Assert.Equal("b", TextAt(text, button.Attributes["id"].ValueRange));
            // Despite the broken markup before it, the button ends up a direct child of the file.
            Assert.Same(file, button.Parent);

            // a directive closed with '>' ends where the next tag starts
            SourceFile page = ParseText("HTML", "d.aspx", "<%@ Page Language=\"C#\" >\r\n<p>x</p>");
            Assert.IsType<PageDirective>(page.Nodes[0]);
            Assert.Equal("p", ((LanguageElement)page.Nodes[1]).Name);
        }

        [Fact]
        public void GeneratedAttributesKeepTheirQuotesOnce()
        {
            // A value already in quotes is not quoted again. A value holding double quotes is
            // wrapped in single quotes instead.
            HtmlAttribute quoted = new HtmlAttribute("EnableViewState", "\"true\"");
            Assert.Equal(" EnableViewState=\"true\"", Language.Language.GenerateElement(quoted));
            Assert.Equal(" onclick='f(\"a\")'", Language.Language.GenerateElement(new HtmlAttribute("onclick", "f(\"a\")")));

            HtmlElement link = new HtmlElement();
            link.IsEmptyTag = true;
            link.Name = "link";
            link.AddFooter(string.Empty);
            link.AddAttribute("rel", "stylesheet");
            link.AddAttribute("href", "site.css");
            HtmlElement head = new HtmlElement("head");
            head.AddNode(link);
            // The empty tag renders with ' />', and each element goes on its own CRLF-separated
            // line.
            Assert.Equal("<head>\r\n<link rel=\"stylesheet\" href=\"site.css\" />\r\n</head>", Language.Language.GenerateElement(head));

            SourceFile file = ParseText("HTML", "p.htm", "<script type=\"text/javascript\">f();</script>");
            // A clone of the parsed script is cleared of text and nodes, so only the tag and the
            // added src remain. The new attribute follows the parsed one.
            HtmlScriptDefinition script = (HtmlScriptDefinition)((HtmlScriptDefinition)file.Nodes[0]).Clone();
            script.AddAttribute("src", "a.js");
            script.ScriptText = string.Empty;
            script.Nodes.Clear();
            Assert.Equal("<script type=\"text/javascript\" src=\"a.js\"></script>", Language.Language.GenerateElement(script, "HTML"));
        }
    }
}
