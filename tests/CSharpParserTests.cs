/*
 * Checks the C# structural parser and generator against fixed sources. Parse gets the parser by
 * language ID, checks that the .cs extension yields the same instance, and parses with
 * ParsersTests.ParseText. Node<T> fetches a typed child by index, and Text cuts out the source
 * span a SourceRange covers, so names and ranges can be compared as strings. Tests walk the tree
 * for kinds, names, ranges and nesting, round-trip code through GenerateElement, compile generated
 * code, parse query expressions, and check recovery from malformed input. Shape turns a tree into
 * indented text, so two trees compare as strings.
 */
using System;
using System.Text;
using DevExpress.SolriNex.StructuralParser;
using Xunit;
using Language = DevExpress.SolriNex.Core.SolriNex;

namespace ZenmeRix.Tests
{
    public class CSharpParserTests
    {
        /// <summary>
        /// Sample touching most member and statement kinds. It uses CRLF line ends and tab indents.
        /// Asserted ranges count over this exact text: the class runs from 7,2 to 37,3, F from 16,3
        /// to 35,4, and the file ends at 42,2.
        /// </summary>
        const string Code =
            "using System;\r\n" +
            "using Col = System.Collections.Generic;\r\n" +
            "\r\n" +
            "namespace W.Site\r\n" +
            "{\r\n" +
            "\t/// <summary>A page.</summary>\r\n" +
            "\tpublic partial class _Default : System.Web.UI.Page, IDisposable\r\n" +
            "\t{\r\n" +
            "\t\tconst int Max = 10;\r\n" +
            "\t\tprivate string _name = \"a\", _other;\r\n" +
            "\t\tpublic event EventHandler Changed;\r\n" +
            "\t\tpublic _Default() : base() { }\r\n" +
            "\t\tpublic string Name { get { return _name; } set { _name = value; } }\r\n" +
            "\t\tpublic int Count { get; private set; }\r\n" +
            "\t\t[Obsolete(\"no\"), global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]\r\n" +
            "\t\tprotected static int F(int a, ref int b, out string c, params object[] rest)\r\n" +
            "\t\t{\r\n" +
            "\t\t\tint t = a * 2;\r\n" +
            "\t\t\tvar list = new Col.List<int> { 1, 2 };\r\n" +
            "\t\t\tc = null;\r\n" +
            "\t\t\tif (t > Max && !(b == 0))\r\n" +
            "\t\t\t\tb += (int)3.5;\r\n" +
            "\t\t\telse if (t < 0) { throw new ArgumentException(\"t\"); }\r\n" +
            "\t\t\telse\r\n" +
            "\t\t\t\tb--;\r\n" +
            "\t\t\tfor (int i = 0; i < 3; i++) { t += i; }\r\n" +
            "\t\t\tforeach (int x in list) Console.WriteLine(x);\r\n" +
            "\t\t\twhile (t > 0) { t--; continue; }\r\n" +
            "\t\t\tdo { t++; } while (t < 2);\r\n" +
            "\t\t\tswitch (t) { case 1: break; default: t = list[0]; break; }\r\n" +
            "\t\t\ttry { lock (list) { } using (var d = new System.IO.MemoryStream()) { } }\r\n" +
            "\t\t\tcatch (Exception e) { Func<int, int> f = n => n + 1; t = f(t); }\r\n" +
            "\t\t\tfinally { }\r\n" +
            "\t\t\treturn t + t;\r\n" +
            "\t\t}\r\n" +
            "\t\tvoid IDisposable.Dispose() { }\r\n" +
            "\t}\r\n" +
            "\tenum Kind : byte { A, B = 2 }\r\n" +
            "\tpublic delegate void Done(object sender);\r\n" +
            "\tstruct P { public int X; }\r\n" +
            "\tinterface I<T> where T : class, new() { void M<U>(U u) where U : T; }\r\n" +
            "}\r\n";

        static SourceFile Parse(string text)
        {
            // The lookup by ID and the lookup by extension must return one and the same parser
            // object.
            Assert.Same(Language.Language.GetParserFromLanguageID("CSharp"), Language.Language.GetParserFromFileExt(".cs"));
            // The file name has the .aspx.cs form of a page's code-behind.
            return ParsersTests.ParseText("CSharp", "Default.aspx.cs", text);
        }
        /// <summary>
        /// Assert.IsType passes only for exactly T, not a subclass, so this pins the concrete
        /// element kind at that index.
        /// </summary>
        static T Node<T>(LanguageElement parent, int index) where T : LanguageElement
        {
            return Assert.IsType<T>(parent.Nodes[index]);
        }
        static string Text(string text, SourceRange range)
        {
            // Splits only on CRLF, which matches the samples; a lone LF would stay inside a line.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            StringBuilder result = new StringBuilder();
            for (int line = range.Start.Line; line <= range.End.Line; line++)
            {
                // The first line starts at the range start and later lines start at column 0. The
                // last line stops at the range end and earlier lines run to their end. Subtracting
                // 1 turns the 1-based offsets into indexes.
                int start = line == range.Start.Line ? range.Start.Offset - 1 : 0;
                int end = line == range.End.Line ? range.End.Offset - 1 : lines[line - 1].Length;
                // CRLF is put back between lines, so a multi-line range reads as it does in the
                // source.
                if (line > range.Start.Line)
                    result.Append("\r\n");
                result.Append(lines[line - 1].Substring(start, end - start));
            }
            return result.ToString();
        }

        [Fact]
        public void ParsesKindsNamesRangesAndNesting()
        {
            SourceFile file = Parse(Code);
            // Two usings plus the namespace; the blank line between them gives no node.
            Assert.Equal(3, file.NodeCount);
            Assert.Equal("System", Node<NamespaceReference>(file, 0).Name);
            NamespaceReference alias = Node<NamespaceReference>(file, 1);
            Assert.Equal("Col", alias.AliasName);
            // An alias's NameRange covers the target after "=", not the alias name.
            Assert.Equal("System.Collections.Generic", Text(Code, alias.NameRange));
            Namespace ns = Node<Namespace>(file, 2);
            Assert.Equal("W.Site", ns.Name);
            // Class, enum, delegate, struct and interface; the doc comment above the class is not
            // among the five.
            Assert.Equal(5, ns.NodeCount);

            Class page = Node<Class>(ns, 0);
            Assert.Equal("_Default", Text(Code, page.NameRange));
            Assert.True(page.IsPartial);
            Assert.Equal(MemberVisibility.Public, page.Visibility);
            Assert.Equal("System.Web.UI.Page", page.PrimaryAncestorType.ToString());
            Assert.Equal("IDisposable", page.SecondaryAncestorTypes[0].Name);
            Assert.Equal("W.Site._Default", page.FullName);
            // Range starts after the tab and ends after the closing brace. BlockCodeRange runs
            // from just after "{" at 8,3 to the "}" at 37,2.
            Assert.Equal(new SourceRange(7, 2, 37, 3), page.Range);
            Assert.Equal(new SourcePoint(8, 3), page.BlockCodeRange.Start);
            Assert.Equal(new SourcePoint(37, 2), page.BlockCodeRange.End);

            Const max = Node<Const>(page, 0);
            Assert.Equal("10", Text(Code, max.Value.Range));
            InitializedVariable name = Node<InitializedVariable>(page, 1);
            Assert.Equal("_name", Text(Code, name.NameRange));
            Assert.False(name.IsLocal);
            // "_name = \"a\", _other" yields two sibling nodes at indexes 1 and 2: an
            // InitializedVariable and a plain Variable, both of type string.
            Assert.Equal("string", Node<Variable>(page, 2).MemberType);
            Assert.Equal("_other", page.Nodes[2].ToString() == null ? null : ((LanguageElement)page.Nodes[2]).Name);
            Assert.Equal("Changed", Node<Event>(page, 3).Name);
            Method constructor = Node<Method>(page, 4);
            Assert.True(constructor.IsConstructor);
            // ": base()" is kept as an initializer whose target is the ancestor.
            Assert.Equal(InitializerTarget.Ancestor, constructor.Initializer.Target);
            Property property = Node<Property>(page, 5);
            Assert.IsType<Assignment>(property.Setter.Nodes[0]);
            Assert.IsType<Return>(property.Getter.Nodes[0]);
            Property count = Node<Property>(page, 6);
            Assert.True(count.IsAutoImplemented);
            Assert.Equal(MemberVisibility.Private, count.Setter.Visibility);

            Method method = Node<Method>(page, 7);
            Assert.Equal("F", method.Name);
            Assert.Equal("int", method.MemberType);
            Assert.True(method.IsStatic);
            Assert.Equal(MemberVisibility.Protected, method.Visibility);
            Assert.Equal("Obsolete", method.Attributes[0].Name);
            Assert.Equal(new SourceRange(16, 3, 35, 4), method.Range);
            // One direction per parameter in declaration order. The params array keeps its array
            // type in ParamType.
            Assert.Equal(new ArgumentDirection[] { ArgumentDirection.In, ArgumentDirection.Ref, ArgumentDirection.Out, ArgumentDirection.ParamArray },
                new ArgumentDirection[] { ((Param)method.Parameters[0]).Direction, ((Param)method.Parameters[1]).Direction, ((Param)method.Parameters[2]).Direction, ((Param)method.Parameters[3]).Direction });
            Assert.Equal("object[]", ((Param)method.Parameters[3]).ParamType);

            // A method's children are its body statements in order, so indexes below follow the
            // statements of F one for one.
            InitializedVariable t = Node<InitializedVariable>(method, 0);
            Assert.True(t.IsLocal);
            Assert.Equal("int t = a * 2;", Text(Code, t.Range));
            Assert.Equal("t", Text(Code, t.NameRange));
            BinaryOperatorExpression product = Assert.IsType<BinaryOperatorExpression>(t.Expression);
            Assert.Equal(BinaryOperatorType.Multiply, product.BinaryOperator);
            Assert.Equal("a", Text(Code, product.LeftSide.Range));
            // A "var" declaration becomes an ImplicitVariable; the collection initializer's two
            // values are counted in ObjectInitializer.
            ImplicitVariable list = Node<ImplicitVariable>(method, 1);
            ObjectCreationExpression creation = Assert.IsType<ObjectCreationExpression>(list.Expression);
            Assert.Equal("Col.List<int>", creation.ObjectType.ToString());
            Assert.Equal(2, creation.ObjectInitializer.Initializers.Count);
            Node<Assignment>(method, 2);
            If condition = Node<If>(method, 3);
            LogicalOperation and = Assert.IsType<LogicalOperation>(condition.Condition);
            Assert.Equal(LogicalOperator.ShortCircuitAnd, and.LogicalOperator);
            Assert.IsType<LogicalInversion>(and.RightSide);
            Assignment plus = Node<Assignment>(condition, 0);
            Assert.Equal(AssignmentOperatorType.PlusEquals, plus.AssignmentOperator);
            Assert.IsType<TypeCastExpression>(plus.Expression);
            // "else if" and "else" are siblings of the If at 4 and 5, not nested inside it. The
            // same flat layout puts try, catch and finally at 11-13.
            ElseIf elseIf = Node<ElseIf>(method, 4);
            Assert.IsType<ObjectCreationExpression>(Node<Throw>(elseIf, 0).Expression);
            UnaryDecrement decrement = Assert.IsType<UnaryDecrement>(Node<Else>(method, 5).Nodes[0]);
            Assert.True(decrement.IsPostOperator);
            For loop = Node<For>(method, 6);
            Assert.IsType<InitializedVariable>(loop.Initializers[0]);
            Assert.IsType<UnaryIncrement>(loop.Incrementors[0]);
            ForEach each = Node<ForEach>(method, 7);
            // Loop and catch variables are detail nodes, while the body statements are Nodes.
            Assert.Equal("x", ((Variable)each.DetailNodes[0]).Name);
            MethodCall write = Node<MethodCall>(each, 0);
            Assert.Equal("WriteLine", write.Name);
            // Qualifier prints the whole call target "Console.WriteLine", not just "Console".
            Assert.Equal("Console.WriteLine", write.Qualifier.ToString());
            // The while body's children are t-- at 0 and continue at 1.
            Node<Continue>(Node<While>(method, 8), 1);
            Node<Do>(method, 9);
            Switch choice = Node<Switch>(method, 10);
            Assert.True(Node<Case>(choice, 1).IsDefault);
            Assert.IsType<IndexerExpression>(Node<Assignment>(Node<Case>(choice, 1), 0).Expression);
            Try attempt = Node<Try>(method, 11);
            Node<Lock>(attempt, 0);
            Assert.Equal("d", ((LanguageElement)Node<UsingStatement>(attempt, 1).Initializers[0]).Name);
            Catch handler = Node<Catch>(method, 12);
            Assert.Equal("e", ((Variable)handler.DetailNodes[0]).Name);
            Assert.IsType<LambdaExpression>(Node<InitializedVariable>(handler, 0).Expression);
            Node<Finally>(method, 13);
            // A return's expression range excludes "return" and the semicolon.
            Assert.Equal("t + t", Text(Code, Node<Return>(method, 14).Expression.Range));

            Method dispose = Node<Method>(page, 8);
            Assert.True(dispose.IsExplicitInterfaceMember);
            Assert.Equal("IDisposable", dispose.NameQualifier.ToString());
            Enumeration kind = Node<Enumeration>(ns, 1);
            Assert.Equal("byte", kind.UnderlyingType);
            Assert.Equal("B", Node<EnumElement>(kind, 1).Name);
            Assert.Equal("sender", ((Param)Node<DelegateDefinition>(ns, 2).Parameters[0]).Name);
            Assert.Equal("X", Node<Variable>(Node<Struct>(ns, 3), 0).Name);
            Interface generic = Node<Interface>(ns, 4);
            Assert.Equal("T", generic.GenericModifier.TypeParameters[0].Name);
            Method m = Node<Method>(generic, 0);
            Assert.Equal("U", ((Param)m.Parameters[0]).ParamType);
            Assert.True(m.IsGeneric);
            Assert.Equal(new SourcePoint(42, 2), file.Range.End);

            // Usings reach the lite model with their names and ranges: the file's as using statements, a namespace's among its children.
            LiteConverter converter = new LiteConverter();
            INamespaceReference top = ((IUsingDeclarationStatement)converter.ConvertElement(file.Nodes[0] as LanguageElement)).NamespaceReference;
            Assert.Equal("System (1,7)-(1,13)", top.Name + " " + top.FirstNameRange);
            SourceFile inner = Parse("namespace N {\r\n  using L = System.IO;\r\n}\r\n");
            INamespaceReference alias2 = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<INamespaceReference>(converter.ConvertElement(inner.Nodes[0] as LanguageElement).AllChildren));
            Assert.True(alias2.IsAlias);
            // Name is the alias L, but FirstNameRange (2,13)-(2,22) covers "System.IO", and
            // Expression.Name is the last part IO.
            Assert.Equal("L (2,13)-(2,22) IO", alias2.Name + " " + alias2.FirstNameRange + " " + alias2.Expression.Name);

            // A page's C# server script: its members at their places in the page.
            SourceFile page2 = new SourceFile("P.aspx");
            // The HTML parser is called directly with a ParserContext whose Context is page2, so
            // the parsed nodes are added to that file.
            ParserContext context = new ParserContext();
            context.Context = page2;
            Language.Language.GetParserFromLanguageID("HTML").Parse(context, new SourceStringReader(
                "<%@ Page Language=\"C#\" %>\r\n<script runat=\"server\">\r\n  int F(int a) { int t = a * 2; return t + t; }\r\n</script>\r\n"));
            HtmlScriptDefinition script = Node<HtmlScriptDefinition>(page2, 1);
            Method f = Node<Method>(script, 0);
            Assert.Equal(new SourceRange(3, 3, 3, 48), f.Range);
            Assert.Equal("t", ((InitializedVariable)f.Nodes[0]).Name);
            // Generating one statement gives its text ending in CRLF.
            Assert.Equal("return t + t;\r\n", Language.Language.GenerateElement((LanguageElement)f.Nodes[1]));
        }

        /// <summary>
        /// Round-trip: generate, reparse, and compare Shape strings. Generating again from the
        /// reparsed tree must reproduce the first text exactly, so generation is stable.
        /// </summary>
        [Fact]
        public void GeneratedCodeParsesToTheSameElements()
        {
            SourceFile file = Parse(Code);
            string generated = Language.Language.GenerateElement(file, "CSharp");
            SourceFile again = Parse(generated);
            Assert.Equal(Shape(file), Shape(again));
            Assert.Equal(generated, Language.Language.GenerateElement(again));

            // A code-behind as built from a page's server script: usings, namespace, a partial
            // class with its ancestor and the moved method, then a method and a call built in code.
            SourceFile built = new SourceFile("New.aspx.cs");
            // A SnippetCodeElement carries raw text: here a blank line after the using, and below
            // it the text of F.
            built.AddNode(new NamespaceReference("System"));
            built.AddNode(new SnippetCodeElement("\r\n"));
            Namespace ns = new Namespace("W");
            built.AddNode(ns);
            Class page = new Class("_New");
            page.SetVisibility(MemberVisibility.Public);
            page.IsPartial = true;
            page.PrimaryAncestorType = new TypeReferenceExpression("System.Web.UI.Page");
            ns.AddNode(page);
            // The snippet is indented with two spaces, yet the expected text shows F at the
            // class's two-tab indent.
            page.AddNode(new SnippetCodeElement("\r\n  void F()\r\n  {\r\n  }\r\n  "));
            Method query = new Method("int", "GetT");
            query.SetVisibility(MemberVisibility.Private);
            query.AddParameter(new Param("int", "a"));
            Return result = new Return();
            // a * 2 is built from nodes; the Int32 primitive generates as the literal 2.
            result.Expression = new BinaryOperatorExpression(new ElementReferenceExpression("a"), BinaryOperatorType.Multiply, new PrimitiveExpression(2, PrimitiveType.Int32));
            query.AddNode(result);
            page.AddNode(query);
            MethodCallExpression call = new MethodCallExpression(new MethodReferenceExpression("GetT"));
            call.Arguments.Add(new ElementReferenceExpression("a"));
            Assert.Equal("GetT(a)", Language.Language.GenerateElement(call, "CSharp"));
            Assert.Equal("return a * 2;\r\n", Language.Language.GenerateElement(result, "CSharp"));

            string text = Language.Language.GenerateElement(built, "CSharp");
            Assert.Equal(
                "using System;\r\n\r\nnamespace W\r\n{\r\n\tpublic partial class _New : System.Web.UI.Page\r\n\t{\r\n\t\tvoid F()\r\n\t\t{\r\n\t\t}\r\n\r\n" +
                "\t\tprivate int GetT(int a)\r\n\t\t{\r\n\t\t\treturn a * 2;\r\n\t\t}\r\n\t}\r\n}\r\n", text);
            // The using sits at index 0 and the namespace at 1. The reparsed class holds F from
            // the snippet, then GetT.
            Class reparsed = Node<Class>(Node<Namespace>(Parse(text), 1), 0);
            Assert.Equal(new string[] { "F", "GetT" }, new string[] { ((LanguageElement)reparsed.Nodes[0]).Name, ((LanguageElement)reparsed.Nodes[1]).Name });
            Assert.Equal("a", ((Param)Node<Method>(reparsed, 1).Parameters[0]).Name);
        }

        /// <summary>
        /// Covers what the first round-trip does not: bodiless abstract and interface members,
        /// indexers, readonly, nullable returns, "??", and constraints on a class, a method and a
        /// delegate. The generated text must compile in a Sandbox and reparse to the same Shape.
        /// </summary>
        [Fact]
        public void GeneratedCodeWithBodilessAccessorsReadOnlyAndConstraintsCompiles()
        {
            const string code =
                "using System;\r\n" +
                "namespace Q\r\n{\r\n" +
                "\tpublic interface IShape { int Count { get; } string this[int i] { get; set; } void Draw(); }\r\n" +
                "\tpublic abstract class Shape<T> : IShape where T : class, IComparable, new()\r\n\t{\r\n" +
                "\t\treadonly T _first = new T();\r\n" +
                "\t\tpublic abstract int Count { get; }\r\n" +
                "\t\tpublic abstract string this[int i] { get; set; }\r\n" +
                "\t\tpublic abstract void Draw();\r\n" +
                "\t\tpublic T Make() { T made = null; return made ?? new T(); }\r\n" +
                "\t\tpublic static V? Pick<V>(V value) where V : struct { return value; }\r\n" +
                "\t\tprotected int Compare(T other) { return _first.CompareTo(other); }\r\n" +
                "\t}\r\n" +
                "\tpublic delegate R Maker<R>() where R : new();\r\n" +
                "}\r\n";
            SourceFile file = Parse(code);
            string generated = Language.Language.GenerateElement(file, "CSharp");
            // Checked as a substring, so at least one leading tab is required but the exact indent
            // is not pinned.
            Assert.Contains("\treadonly T _first = new T();", generated);
            using (Sandbox box = new Sandbox())
                Sandbox.Compile(System.IO.Path.Combine(box.Folder, "Shape.dll"), generated, false);
            Assert.Equal(Shape(file), Shape(Parse(generated)));
        }

        [Fact]
        public void QueriesParseIntoTheirClausesWithTheirTranslationAndGenerateBack()
        {
            const string code =
                "class Q\r\n{\r\n" +
                "\tobject M(int[] xs, int[] ys)\r\n\t{\r\n" +
                "\t\tvar big = from x in xs where x > 1 select x * 2;\r\n" +
                "\t\treturn from int x in xs let y = x * 2 join z in ys on x equals z into g orderby x descending, y select y into r group r by r % 2 into h select h;\r\n" +
                "\t}\r\n}\r\n";
            // The language service is registered before the parse, and the Translation read below
            // comes from that parse.
            ParserServices.RegisterLanguageService(Language.Language);
            SourceFile file = Parse(code);
            Method m = Node<Method>(Node<Class>(file, 0), 0);
            QueryExpression big = Assert.IsType<QueryExpression>(Node<ImplicitVariable>(m, 0).Expression);
            // The simple query's Translation is a Where then Select call chain with lambdas, while
            // the query node itself is not flagged as a translation.
            Assert.Equal("xs.Where((x) => x > 1).Select((x) => x * 2)", CSharpGenerator.Expr(big.Translation));
            Assert.False(big.IsTranslation);
            QueryExpression query = Assert.IsType<QueryExpression>(Node<Return>(m, 1).Expression);
            System.Collections.Generic.List<Type> clauses = new System.Collections.Generic.List<Type>();
            foreach (LanguageElement clause in query.DetailNodes)
                clauses.Add(clause.GetType());
            // Clauses are detail nodes in source order. "join ... into g" is one
            // JoinIntoExpression. "into r" after a select is its own IntoExpression. "group ...
            // into h" keeps h in IntoElements rather than as a separate clause.
            Assert.Equal(new[] { typeof(FromExpression), typeof(LetExpression), typeof(JoinIntoExpression), typeof(OrderByExpression), typeof(SelectExpression),
                typeof(IntoExpression), typeof(GroupByExpression), typeof(SelectExpression) }, clauses.ToArray());
            Assert.Equal("int", ((InExpression)((FromExpression)query.DetailNodes[0]).InExpressions[0]).QueryIdent.MemberType);
            Assert.Equal(OrderingDirection.Descending, ((OrderingExpression)((OrderByExpression)query.DetailNodes[3]).Orderings[0]).Order);
            Assert.Equal("h", ((GroupByExpression)query.DetailNodes[6]).IntoElements[0].Name);

            string generated = Language.Language.GenerateElement(file, "CSharp");
            // Slices the second query from "from int" up to " select h;" and requires it verbatim
            // after "return", so the clause text and order survive generation.
            Assert.Contains("\t\treturn " + code.Substring(code.IndexOf("from int"), code.IndexOf(" select h;") - code.IndexOf("from int")) + " select h;", generated);
            Assert.Equal(Shape(file), Shape(Parse(generated)));
        }

        [Fact]
        public void MalformedMembersAndStatementsDoNotStopTheRest()
        {
            SourceFile file = Parse(
                "class C\r\n{\r\n" +
                "\tint x = ;\r\n" +
                "\tvoid Broken( { int a = 1; }\r\n" +
                "\tvoid M()\r\n\t{\r\n\t\tint y = 1 +;\r\n\t\tif (y) { y = ; y++; }\r\n\t\treturn;\r\n\t}\r\n" +
                "\tint Z;\r\n}\r\n" +
                "class Empty { }\r\n");
            Class c = Node<Class>(file, 0);
            // The field with an empty initializer and Broken with its unclosed parameter list are
            // both dropped, leaving M and Z.
            Assert.Equal(new string[] { "M", "Z" }, new string[] { ((LanguageElement)c.Nodes[0]).Name, ((LanguageElement)c.Nodes[1]).Name });
            Method m = Node<Method>(c, 0);
            // "int y = 1 +;" is dropped, leaving the If and the return. Inside the If, "y = ;" is
            // dropped, so y++ is its first child.
            Assert.Equal(2, m.NodeCount);
            If condition = Node<If>(m, 0);
            Assert.IsType<UnaryIncrement>(condition.Nodes[0]);
            Node<Return>(m, 1);
            Class empty = Node<Class>(file, 1);
            Assert.Equal(0, empty.NodeCount);
            Assert.Equal(new SourceRange(13, 14, 13, 15), empty.BlockCodeRange);

            // a file that ends inside an array's rank still gives the members before it
            SourceFile cut = Parse("class C { int Z; }\r\nclass D { int[,");
            // The second class breaks off mid-declaration at the end of the text, yet C and its
            // field Z are still returned.
            Assert.Equal("Z", ((LanguageElement)Node<Class>(cut, 0).Nodes[0]).Name);
        }

        /// <summary>
        /// Each element's kind and name, nested by indent.
        /// </summary>
        static string Shape(LanguageElement element)
        {
            StringBuilder text = new StringBuilder();
            Shape(text, element, 0);
            return text.ToString();
        }
        /// <summary>
        /// Writes one line per element: two spaces per level, the type name and Name, then
        /// Specifiers for access-specified elements and " = " plus generated text for expressions.
        /// Because expressions print their generated text, comparing Shapes also compares how
        /// expressions generate.
        /// </summary>
        static void Shape(StringBuilder text, LanguageElement element, int level)
        {
            text.Append(' ', level * 2).Append(element.GetType().Name).Append(' ').Append(element.Name);
            if (element is AccessSpecifiedElement)
                text.Append(' ').Append(((AccessSpecifiedElement)element).Specifiers);
            if (element is Expression)
                text.Append(" = ").Append(CSharpGenerator.Expr((Expression)element));
            text.Append('\n');
            // Children are listed before detail nodes, each one level deeper, so moving a node
            // between the two lists changes the Shape.
            for (int i = 0; i < element.NodeCount; i++)
                Shape(text, (LanguageElement)element.Nodes[i], level + 1);
            for (int i = 0; i < element.DetailNodeCount; i++)
                Shape(text, (LanguageElement)element.DetailNodes[i], level + 1);
        }
    }
}
