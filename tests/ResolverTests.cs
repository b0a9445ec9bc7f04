/*
 * Tests the source tree resolver in two ways. Some tests run devenv in a sandbox with the add-in
 * installed and a probe plug-in compiled into SystemPlugIns, then check the lines the probe prints
 * when a SolriNex.Refactor command reaches it. The other tests work in-process: they build a tree
 * by hand or parse C# text, convert it to the lite model with LiteConverter, register services
 * with the static ParserServices, and then ask a reference for its declaration or a
 * ReferenceSearcher for a declaration's references. Positions are compared as
 * SourceRange.ToString() text.
 */
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>
    /// The resolver (004) and its system plug-in (020): the add-in's loader starts the plug-in, which
    /// registers the resolver; a reference in a lite tree gives its declaration through the source model
    /// service and the registered resolver.
    /// </summary>
    public class ResolverTests
    {
        /// <summary>
        /// Both registry writes in NewMachine use this key: InstallPath under LocalMachine and
        /// SettingsPath under CurrentUser.
        /// </summary>
        const string Root = @"Software\ZenmeRix";

        /// <summary>A plug-in that, on the refactor command Resolver, names the registered resolver.</summary>
        const string ProbeSource =
            "using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DevExpress.SolriNex.StructuralParser;\n" +
            "[assembly: ZenmeRixAssembly(\"Probe\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
            "public class ProbePlugIn : IPlugIn {\n" +
            "  public void InitializePlugIn() { EventNexus.RefactorCommand += delegate(RefactorCommandEventArgs ea) { ea.Applied = true;\n" +
            "    System.Console.WriteLine(\"resolver \" + (ParserServices.HasSourceTreeResolver ? ParserServices.SourceTreeResolver.GetType().FullName : \"none\")); }; }\n" +
            "  public void FinalizePlugIn() {} }\n";

        /// <summary>The add-in installed, the resolver and the probe plug-in (from its source) in its SystemPlugIns.</summary>
        static Sandbox NewMachine(string probeSource)
        {
            // Each call makes a fresh sandbox, so no registry keys, folders or compiled plug-ins
            // carry over between tests.
            Sandbox box = new Sandbox();
            // The InstallPath key points here, so the add-in's loader looks for its PlugIns and
            // SystemPlugIns folders under this folder.
            string install = Path.Combine(box.Folder, "install");
            // PlugIns is created but stays empty; assemblies are placed only in SystemPlugIns.
            Directory.CreateDirectory(Path.Combine(install, "PlugIns"));
            // The probe's text is compiled against DevExpress.SolriNex.Core.dll, which supplies
            // the attribute, IPlugIn, EventNexus and ParserServices it uses. The caller chooses
            // which probe source is built.
            Sandbox.Compile(Path.Combine(install, "SystemPlugIns", "Probe.dll"), probeSource, false, "DevExpress.SolriNex.Core.dll");
            // The resolver plug-in is copied in beside the probe, so both load from the same
            // SystemPlugIns folder.
            File.Copy(Sandbox.Bin("SystemPlugIns/DXSourceTreeResolver.dll"), Path.Combine(install, "SystemPlugIns", "DXSourceTreeResolver.dll"));
            box.SetKey("LocalMachine", Root, "InstallPath", install);
            box.SetKey("CurrentUser", Root, "SettingsPath", Path.Combine(box.Folder, "settings"));
            // The add-in is installed only after both keys have been written.
            box.InstallAddIn();
            return box;
        }

        [Fact]
        public void TheAddInStartsThePlugInWhichRegistersTheResolver()
        {
            using (Sandbox box = NewMachine(ProbeSource))
            {
                // Only one /command is passed and there is no File.Exit, unlike the long solution
                // test. The command name "Resolver" reaches the probe's RefactorCommand handler,
                // which sets Applied and prints the resolver's type name, or "none" if none is
                // registered.
                int rc = box.Run("devenv.exe", "/command \"SolriNex.Refactor Resolver\"");
                string output = box.Output.Result;
                // A nonzero exit code fails the test, with both stdout and stderr as the message
                // so the devenv output is visible.
                Assert.True(rc == 0, output + box.Error.Result);
                // Finding the full type name here, rather than "none", shows that the copied
                // plug-in registered a SourceTreeResolver before the command ran.
                Assert.Contains("resolver DevExpress.SolriNex.StructuralParser.SourceTreeResolver", output);
            }
        }

        /// <summary>namespace N { class C { int count; int Sum(int a) { return a; } int Get() { return count; } } }</summary>
        static IElement Tree()
        {
            // Ranges are (start line, start column, end line, end column). Every child range lies
            // inside its parent's range, which matches the layout in the summary.
            SourceFile file = new SourceFile("a.cs");
            Namespace ns = new Namespace("N");
            ns.SetRange(new SourceRange(1, 1, 14, 2));
            file.AddNode(ns);
            Class type = new Class("C");
            type.SetRange(new SourceRange(2, 1, 13, 2));
            ns.AddNode(type);
            Variable field = new Variable("int", "count");
            field.SetRange(new SourceRange(3, 3, 3, 14));
            type.AddNode(field);
            Method sum = new Method("int", "Sum");
            sum.SetRange(new SourceRange(4, 3, 7, 4));
            // The parameter spans (4,11)-(4,16), inside Sum's range (4,3)-(7,4). The reference "a"
            // built below at (6,12) lies inside that same method.
            Param a = new Param("int", "a");
            a.SetRange(new SourceRange(4, 11, 4, 16));
            sum.AddParameter(a);
            type.AddNode(sum);
            Return ret = new Return();
            ret.SetRange(new SourceRange(6, 5, 6, 14));
            ret.Expression = new ElementReferenceExpression("a", new SourceRange(6, 12, 6, 13));
            sum.AddNode(ret);
            // Get has no parameters or locals, so the only declaration "count" can name is the
            // field at (3,3).
            Method get = new Method("int", "Get");
            get.SetRange(new SourceRange(8, 3, 11, 4));
            type.AddNode(get);
            Return ret2 = new Return();
            ret2.SetRange(new SourceRange(10, 5, 10, 18));
            ret2.Expression = new ElementReferenceExpression("count", new SourceRange(10, 12, 10, 17));
            get.AddNode(ret2);
            // The namespace is converted, not the SourceFile, so the lite root is namespace N.
            return new LiteConverter().ConvertElement(ns);
        }

        /// <summary>
        /// Searches depth-first and checks each child before its descendants, returning the first
        /// reference with the name or null. In the lambda code this means the first "count"
        /// reference found is x.count, because the field's declaration is not a reference.
        /// </summary>
        static IElementReferenceExpression FindReference(IElement scope, string name)
        {
            foreach (IElement child in scope.AllChildren)
            {
                IElementReferenceExpression reference = child as IElementReferenceExpression;
                if (reference != null && reference.Name == name)
                    return reference;
                IElementReferenceExpression found = FindReference(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void AReferenceGivesTheParameterOrFieldItNamesAsItsDeclaration()
        {
            IElement lite = Tree();
            // The services the add-in registers when it starts (VSCore Manager.Initialize), and the
            // resolver its plug-in registers.
            ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
            // The language and source model services are registered here but never unregistered.
            // Only the resolver is removed in the finally block.
            ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
            ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver(new SourceTreeResolverOptions()));
            // The try/finally removes the resolver even when an assertion throws, so a failed test
            // does not leave it registered in ParserServices for later tests.
            try
            {
                // "a" resolves to the parameter element. The test then checks that its parent is
                // the method Sum, not some other element named a.
                IElement param = FindReference(lite, "a").GetDeclaration();
                Assert.IsAssignableFrom<IParameterElement>(param);
                Assert.Equal("Sum", param.Parent.Name);

                // "count" resolves to the field. Its FullName joins namespace, class and member,
                // giving N.C.count.
                IElement field = FindReference(lite, "count").GetDeclaration();
                Assert.IsAssignableFrom<IFieldElement>(field);
                Assert.Equal("N.C.count", field.FullName);

                // a lambda returned by a method takes its parameter's type from the method's return type
                IElement lambda = ParseLite("l.cs", "namespace N {\r\n  delegate int Get(C c);\r\n  class C {\r\n    int count;\r\n    Get Pick() { return x => x.count; }\r\n  }\r\n}\r\n");
                // x in x => x.count has no written type. The resolver has to take it from Pick's
                // return type, the delegate Get(C c), so x is C and count is the field N.C.count.
                IElement inLambda = FindReference(lambda, "count").GetDeclaration();
                Assert.IsAssignableFrom<IFieldElement>(inLambda);
                Assert.Equal("N.C.count", inLambda.FullName);
            }
            finally
            {
                // Each in-process test registers its own resolver. Unregistering here keeps
                // ParserServices from holding this one afterwards.
                ParserServices.UnregisterSourceTreeResolver();
            }
        }

        /// <summary>namespace N { class D { E e; } class E { } class C { D d; void M() { With d / With .e / End With / End With } } }:
        /// the inner With's own expression ".e" is qualified by the outer With.</summary>
        [Fact]
        public void AMemberAccessInANestedWithsExpressionIsQualifiedByTheOuterWith()
        {
            SourceFile file = new SourceFile("w.vb");
            Namespace ns = new Namespace("N");
            ns.SetRange(new SourceRange(1, 1, 12, 2));
            file.AddNode(ns);
            Class d = new Class("D");
            d.SetRange(new SourceRange(2, 3, 2, 19));
            ns.AddNode(d);
            // D's field e has type E, so ".e" can only be resolved through D.
            Variable e = new Variable("E", "e");
            e.SetRange(new SourceRange(2, 13, 2, 17));
            d.AddNode(e);
            Class eType = new Class("E");
            eType.SetRange(new SourceRange(3, 3, 3, 14));
            ns.AddNode(eType);
            Class c = new Class("C");
            c.SetRange(new SourceRange(4, 3, 11, 4));
            ns.AddNode(c);
            Variable field = new Variable("D", "d");
            field.SetRange(new SourceRange(5, 5, 5, 9));
            c.AddNode(field);
            Method m = new Method("void", "M");
            m.SetRange(new SourceRange(6, 5, 10, 6));
            c.AddNode(m);
            With outer = new With();
            outer.SetRange(new SourceRange(7, 7, 9, 8));
            outer.Expression = new ElementReferenceExpression("d", new SourceRange(7, 12, 7, 13));
            m.AddNode(outer);
            With inner = new With();
            inner.SetRange(new SourceRange(8, 9, 8, 30));
            MemberAccessExpression dot = new MemberAccessExpression();
            dot.SetRange(new SourceRange(8, 14, 8, 15));
            // The qualifier is a bare MemberAccessExpression, the leading "." of ".e", with no
            // object before it. The resolver has to take the object from the enclosing With.
            // Traced: d is the field of type D, D declares e, so the result is N.D.e.
            inner.Expression = new QualifiedElementReference(dot, "e", new SourceRange(8, 15, 8, 16));
            // The inner With is added under the outer With, not under M. That nesting is what lets
            // the outer With qualify the inner one.
            outer.AddNode(inner);
            IElement lite = new LiteConverter().ConvertElement(ns);
            ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
            ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
            ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver(new SourceTreeResolverOptions()));
            try
            {
                // The first reference named e is the inner With's expression. The outer With's
                // reference is named d, and the field e is a declaration, not a reference.
                IElement declaration = FindReference(lite, "e").GetDeclaration();
                // The null check comes first, so an unresolved reference fails with a clear
                // message instead of a NullReferenceException on FullName.
                Assert.NotNull(declaration);
                Assert.Equal("N.D.e", declaration.FullName);
            }
            finally
            {
                ParserServices.UnregisterSourceTreeResolver();
            }
        }

        /// <summary>
        /// Like FindReference, this returns the first match in depth-first order. The match must
        /// have both the name and the runtime type, and IsInstanceOfType accepts interface types
        /// such as IFieldElement. That is how the field count is told apart from a local of the
        /// same name.
        /// </summary>
        static IElement FindChild(IElement scope, string name, System.Type kind)
        {
            foreach (IElement child in scope.AllChildren)
            {
                if (child.Name == name && kind.IsInstanceOfType(child))
                    return child;
                IElement found = FindChild(child, name, kind);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>A C# file parsed by the add-in's parser and converted to the lite model, the services registered.</summary>
        static IElement ParseLite(string name, string code)
        {
            // The services are registered again on every call, so ParseLite works in tests that
            // did not register them themselves.
            ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
            ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
            // ParsersTests.ParseText parses the text with the add-in's CSharp parser.
            SourceFile file = ParsersTests.ParseText("CSharp", name, code);
            // Only the file's first top-level node is converted. Every caller here passes code
            // that is one namespace, so the lite root is namespace N.
            return new LiteConverter().ConvertElement((LanguageElement)file.Nodes[0]);
        }

        /// <summary>The references' name ranges, sorted.</summary>
        static string[] Places(IElementCollection references)
        {
            // FirstNameRange covers only the name, not the whole reference. For this.count that is
            // (5,29)-(5,34).
            System.Collections.Generic.List<string> places = new System.Collections.Generic.List<string>();
            foreach (IElement reference in references)
                places.Add(reference.FirstNameRange.ToString());
            // Sorting removes any dependence on the order the searcher returns references in. The
            // sort is by text, which orders the single-digit line numbers used here correctly.
            places.Sort();
            return places.ToArray();
        }

        [Fact]
        public void TheReferenceSearcherFindsAFieldsReferencesButNotALocalOfTheSameName()
        {
            const string code =
                "namespace N {\r\n" +
                "  class C {\r\n" +
                "    int count;\r\n" +
                "    void Add() { count = count + 1; }\r\n" +
                "    int Get() { return this.count; }\r\n" +
                "    int Local() { int count = 0; return count; }\r\n" +
                "  }\r\n" +
                "}\r\n";
            IElement lite = ParseLite("c.cs", code);
            // The resolver is not registered with ParserServices here. It is passed straight to
            // the ReferenceSearcher.
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            // Requiring IFieldElement skips the local count, which has the same name.
            IElement field = FindChild(lite, "count", typeof(IFieldElement));
            Assert.NotNull(field);

            IElementCollection references = new ReferenceSearcher(resolver).FindLiteReferences(lite, field);

            // The expected ranges, in sorted order, are the write and the read of count in Add and
            // the qualified read in Get. None is from Local.
            Assert.Equal(new[] { new SourceRange(4, 18, 4, 23).ToString(), new SourceRange(4, 26, 4, 31).ToString(), new SourceRange(5, 29, 5, 34).ToString() }, Places(references));
            // nor the uses of a field of the same full name declared in another file
            IElement other = ParseLite("d.cs", code);
            // The other file declares a field with the same full name, N.C.count. An empty result
            // shows that the search does not match by name alone.
            Assert.Empty(new ReferenceSearcher(resolver).FindLiteReferences(other, field));
        }

        /// <summary>A plug-in that, on the refactor command Resolve, prints each reference of Shop's files with its
        /// declaration, then the references Find All References gives for Product and for its WithTax, and for Price
        /// of the editor's open Product.cs with the full declaration its use there restores to.</summary>
        const string ResolveProbe =
            "using System; using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DevExpress.SolriNex.StructuralParser;\n" +
            "[assembly: ZenmeRixAssembly(\"Probe\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
            "public class ProbePlugIn : IPlugIn {\n" +
            "  static string Place(IElement e) { return System.IO.Path.GetFileName(e.FirstFile == null ? \"\" : e.FirstFile.Name) + e.FirstNameRange.Start; }\n" +
            "  static void Walk(IElement scope) { foreach (IElement e in scope.AllChildren) { if (e is IElementReferenceExpression || e is ITypeReferenceExpression || e is IMethodReferenceExpression) {\n" +
            "    IElement d = e.GetDeclaration(); Console.WriteLine(e.Name + e.FirstNameRange.Start + \" \" + (d == null ? \"null\" : d.FullName + \" \" + Place(d))); } Walk(e); } }\n" +
            "  public void InitializePlugIn() { EventNexus.RefactorCommand += delegate(RefactorCommandEventArgs ea) { ea.Applied = true;\n" +
            "    SolutionElement solution = SolriNex.Source.ActiveSolution;\n" +
            "    foreach (ProjectElement project in solution.AllProjects) { project.SyncProjectSymbolsAfterWait(); project.BuildProjectSymbols(); }\n" +
            "    ProjectElement shop = solution.GetProject(\"Shop\");\n" +
            "    foreach (SourceFile file in shop.DiskFiles) foreach (IElement e in ((FileReferencesCache)shop.SourceModel.FileTables[file]).LiteElements) Walk(e);\n" +
            "    IElement product = (IElement)solution.GetProject(\"Catalog\").ProjectSymbols[\"Catalog.Product\"];\n" +
            "    foreach (IElement declaration in new IElement[] { product, product.Children.FindElementByFullName(\"Catalog.Product.WithTax\", true) })\n" +
            "      foreach (IElement reference in declaration.FindAllReferences()) Console.WriteLine(\"found \" + declaration.Name + \" \" + Place(reference));\n" +
            "    IElementCollection scopes = new IElementCollection(); scopes.Add(shop); scopes.Add(product);\n" +
            "    foreach (IElement reference in new ReferenceSearcher(ParserServices.SourceTreeResolver).FindLiteReferences(scopes, product.Children.FindElementByFullName(\"Catalog.Product.WithTax\", true)))\n" +
            "      Console.WriteLine(\"found in Shop and Product \" + Place(reference));\n" +
            "    LanguageElement price = null, use = null;\n" +
            "    foreach (LanguageElement e in SolriNex.Documents.ActiveTextDocument.FileNode.Descendants) if (e.Name == \"Price\") { if (e is Property) price = e; else use = e; }\n" +
            "    foreach (IElement reference in price.FindAllReferences()) Console.WriteLine(\"found parsed Price \" + Place(reference));\n" +
            "    IElement restored = use.GetDeclaration(true); Console.WriteLine(\"restored \" + restored.GetType().Name + \" \" + Place(restored)); }; }\n" +
            "  public void FinalizePlugIn() {} }\n";

        /// <summary>Shop references Catalog; in devenv with the add-in, Shop's references resolve to their
        /// declarations (types of the same project, the other project, the library and primitives, members of
        /// List&lt;Product&gt; and int?, implicitly typed locals, a partial class's members from both files, System.Core's
        /// methods through a framework reference, a lambda's parameter in an extension method's call), and Find All References
        /// finds Product and WithTax in both projects, and Price taken from the editor's open Product.cs.</summary>
        [Fact]
        public void InASolutionOfTwoProjectsReferencesResolveAndAreFound()
        {
            // Unlike the first devenv test, this machine compiles the longer ResolveProbe.
            using (Sandbox box = NewMachine(ResolveProbe))
            {
                // {0} is the assembly name and {1} the project's extra items. Both projects
                // reference System.
                const string Project = "<Project ToolsVersion=\"3.5\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><AssemblyName>{0}</AssemblyName></PropertyGroup><ItemGroup><Reference Include=\"System\" />{1}</ItemGroup></Project>";
                Directory.CreateDirectory(Path.Combine(box.Folder, "Catalog"));
                Directory.CreateDirectory(Path.Combine(box.Folder, "Shop"));
                // Shop comes before Catalog in the solution even though it references Catalog.
                File.WriteAllText(Path.Combine(box.Folder, "All.sln"), "Microsoft Visual Studio Solution File, Format Version 10.00\r\n" +
                    "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Shop\", \"Shop\\Shop.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\r\nEndProject\r\n" +
                    "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Catalog\", \"Catalog\\Catalog.csproj\", \"{22222222-2222-2222-2222-222222222222}\"\r\nEndProject\r\n");
                File.WriteAllText(Path.Combine(box.Folder, "Catalog", "Catalog.csproj"), string.Format(Project, "Catalog", "<Compile Include=\"Product.cs\" />"));
                // Product.cs holds the declarations that Shop resolves against. These include the
                // Pick extension method and two Run overloads that differ only in the delegate's
                // return type, Func<string> or Func<int>.
                File.WriteAllText(Path.Combine(box.Folder, "Catalog", "Product.cs"), "using System; namespace Catalog {\r\n  public class Product {\r\n    public string Name;\r\n" +
                    "    public decimal Price { get { return 2; } }\r\n    public decimal WithTax() { return Price; }\r\n    Product Twice() { WithTax(); return this; }\r\n  }\r\n" +
                    "  public static class Lists { public static T Pick<T>(this System.Collections.Generic.List<T> list) { return list[0]; }\r\n" +
                    "    public static int Run(Func<string> f) { return 0; } public static int Run(Func<int> f) { return 1; } }\r\n}\r\n");
                // Shop gets System.Core for LINQ, a project reference to Catalog, and both halves
                // of the partial class Checkout.
                File.WriteAllText(Path.Combine(box.Folder, "Shop", "Shop.csproj"), string.Format(Project, "Shop",
                    "<Reference Include=\"System.Core\" /><ProjectReference Include=\"..\\Catalog\\Catalog.csproj\"><Name>Catalog</Name></ProjectReference><Compile Include=\"Checkout.cs\" /><Compile Include=\"Checkout.Part.cs\" />"));
                // Each statement uses a different way of reaching a declaration, such as n.Value
                // on int?, var from a cast, an array or Find, items.Pick(), and a call to Label,
                // which is declared in the other partial file.
                File.WriteAllText(Path.Combine(box.Folder, "Shop", "Checkout.cs"), "using System.Collections.Generic;\r\nusing Catalog;\r\n" +
                    "namespace Shop {\r\n  public partial class Checkout {\r\n" +
                    "    List<Product> items = new List<Product>();\r\n" +
                    "    int Count() { return items.Count; }\r\n" +
                    "    decimal Total(Product p, int? n, object o) {\r\n" +
                    "      Checkout other = new Checkout();\r\n" +
                    "      items.Add(p);\r\n" +
                    "      string s = items[0].Name + items.Find(x => x.Price > 1).Name;\r\n" +
                    "      foreach (var q in items) s = q.Name;\r\n" +
                    "      var k = n.Value;\r\n" +
                    "      var f = items.Find(x => true); var c = (Product)o; var e = items[0]; var a = new[] { (Product)o };\r\n" +
                    "      s = f.Name + c.Name + e.Name + a[0].Name + k.CompareTo(1) + items.Pick().Name;\r\n" +
                    "      Label(); Lists.Run(() => 1);\r\n" +
                    "      return p.WithTax();\r\n    }\r\n  }\r\n}\r\n");
                File.WriteAllText(Path.Combine(box.Folder, "Shop", "Checkout.Part.cs"), "using System.Linq; namespace Shop {\r\n  public partial class Checkout {\r\n    void Label() { Count(); var big = from r in items where r.Price > 10 select r.Name; }\r\n" +
                    "    string Cheap() { return items.Where(x => x.Price > 1).First().Name; }\r\n  }\r\n}\r\n");

                // Product.cs is opened before the Resolve command, so it is the probe's
                // ActiveTextDocument when it looks up Price. The timeout is 120000, as in DevEnv
                // in the refactoring tests.
                int rc = box.Run("devenv.exe", "\"" + Path.Combine(box.Folder, "All.sln") + "\" /command \"File.OpenFile Catalog/Product.cs\" /command \"SolriNex.Refactor Resolve\"", 120000);
                string output = box.Output.Result;
                Assert.True(rc == 0, output + box.Error.Result);
                foreach (string line in new string[] {
                    // types: the same project, the other project through a using, the library, a primitive
                    "Checkout(8,7) Shop.Checkout Checkout.cs(4,24)", "Product(7,19) Catalog.Product Product.cs(2,16)",
                    "List(5,5) System.Collections.Generic.List`1 (0,0)", "int(6,5) System.Int32 (0,0)",
                    // members of List<Product> and of its elements, of int?, of implicitly typed locals, of a generic extension method's result
                    "Add(9,13) System.Collections.Generic.List`1.Add (0,0)", "Count(6,32) System.Collections.Generic.List`1.Count (0,0)",
                    "Name(10,27) Catalog.Product.Name Product.cs(3,19)", "Name(10,63) Catalog.Product.Name Product.cs(3,19)", "Price(10,52) Catalog.Product.Price Product.cs(4,20)",
                    "Name(11,38) Catalog.Product.Name Product.cs(3,19)", "Value(12,17) System.Nullable`1.Value (0,0)",
                    "Name(14,13) Catalog.Product.Name Product.cs(3,19)", "Name(14,22) Catalog.Product.Name Product.cs(3,19)",
                    "Name(14,31) Catalog.Product.Name Product.cs(3,19)", "Name(14,43) Catalog.Product.Name Product.cs(3,19)",
                    "CompareTo(14,52) System.Int32.CompareTo (0,0)", "Name(14,80) Catalog.Product.Name Product.cs(3,19)",
                    // a call into the other project; the partial class's members in either file
                    "WithTax(16,16) Catalog.Product.WithTax Product.cs(5,20)", "Label(15,7) Shop.Checkout.Label Checkout.Part.cs(3,10)",
                    // of two overloads, the one whose delegate returns what the lambda returns
                    "Run(15,22) Catalog.Lists.Run Product.cs(9,75)",
                    "Count(3,20) Shop.Checkout.Count Checkout.cs(6,9)", "Price(3,63) Catalog.Product.Price Product.cs(4,20)",
                    // System.Core (a framework reference): a query's translation and extension methods of Enumerable
                    "Where(0,0) System.Linq.Enumerable.Where`1 (0,0)", "Select(0,0) System.Linq.Enumerable.Select`2 (0,0)",
                    "Where(4,35) System.Linq.Enumerable.Where`1 (0,0)", "First(4,59) System.Linq.Enumerable.First`1 (0,0)", "Name(4,67) Catalog.Product.Name Product.cs(3,19)",
                    // the lambda's parameter of an extension method with overloads (Where) is typed
                    "Price(4,48) Catalog.Product.Price Product.cs(4,20)",
                    "found Product Checkout.cs(5,10)", "found Product Checkout.cs(7,19)", "found Product Product.cs(6,5)",
                    "found WithTax Checkout.cs(16,16)", "found WithTax Product.cs(6,23)",
                    // a search over the Shop project and then the Product class (in the other project's file)
                    "found in Shop and Product Checkout.cs(16,16)", "found in Shop and Product Product.cs(6,23)",
                    "found parsed Price Checkout.cs(10,52)", "found parsed Price Checkout.Part.cs(3,63)", "found parsed Price Checkout.Part.cs(4,48)",
                    "found parsed Price Product.cs(5,39)",
                    "restored Property Product.cs(4,20)" })
                    Assert.Contains(line + System.Environment.NewLine, output);
                // the query's translation types its lambdas' parameters too: Where((r) => r.Price > 10) resolves r.Price
                Assert.DoesNotContain("Price(3,63) null", output);
            }
        }

        /// <summary>
        /// Unlike FindReference, this collects every reference with the name, in the same
        /// depth-first order, into the caller's list.
        /// </summary>
        static void FindReferences(IElement scope, string name, System.Collections.Generic.List<IElementReferenceExpression> found)
        {
            foreach (IElement child in scope.AllChildren)
            {
                if (child is IElementReferenceExpression && child.Name == name)
                    found.Add((IElementReferenceExpression)child);
                FindReferences(child, name, found);
            }
        }

        [Fact]
        public void AQueryRangeVariableDeclaresTheUsesInItsClausesAndFindReferencesSeesThem()
        {
            const string code =
                "namespace N {\r\n" +
                "  class Product { public int Price { get { return 0; } } public string Name { get { return null; } } }\r\n" +
                "  class C {\r\n" +
                "    Product[] products;\r\n" +
                "    object Big() { return from p in products where p.Price > 10 select p.Name; }\r\n" +
                "  }\r\n" +
                "}\r\n";
            IElement lite = ParseLite("q.cs", code);
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            // GetDeclaration goes through ParserServices, so the resolver is registered. The
            // ReferenceSearcher below is given the same instance directly.
            ParserServices.RegisterSourceTreeResolver(resolver);
            try
            {
                System.Collections.Generic.List<IElementReferenceExpression> uses = new System.Collections.Generic.List<IElementReferenceExpression>();
                FindReferences(lite, "Price", uses);
                // From the Price references found, this keeps the one that has a WhereExpression
                // ancestor, the Price written in the where clause.
                IElementReferenceExpression use = uses.Find(delegate(IElementReferenceExpression e) { return e.GetParent(LanguageElementType.WhereExpression) != null; });
                // The query must have a Translation. The resolver and the searcher both work on
                // queries through their translated form.
                Assert.NotNull(((IQueryExpression)use.GetParent(LanguageElementType.QueryExpression)).Translation);
                // use.Source is the qualifier p in p.Price. It must resolve to the range variable,
                // an IQueryIdent, at (5,32), not to some other element named p.
                IElement p = ((IElementReferenceExpression)use.Source).GetDeclaration();
                Assert.IsAssignableFrom<IQueryIdent>(p);
                Assert.Equal(new SourceRange(5, 32, 5, 33).ToString(), p.FirstNameRange.ToString());

                // The range variable's references are the p in the where clause (5,52) and the p
                // in the select clause (5,72). Sorted as text, they come in that order.
                Assert.Equal(new[] { new SourceRange(5, 52, 5, 53).ToString(), new SourceRange(5, 72, 5, 73).ToString() }, Places(new ReferenceSearcher(resolver).FindLiteReferences(lite, p)));

                // Mapping null to a null string makes an unresolved Price fail the equality check
                // with a readable message.
                IElement price = use.GetDeclaration();
                Assert.Equal("N.Product.Price", price == null ? null : price.FullName);
                // Price is used only once in this code, in the where clause at (5,54)-(5,59).
                Assert.Equal(new[] { new SourceRange(5, 54, 5, 59).ToString() }, Places(new ReferenceSearcher(resolver).FindLiteReferences(lite, price)));
            }
            finally
            {
                ParserServices.UnregisterSourceTreeResolver();
            }
        }

        [Fact]
        public void AnInheritedMemberIsFoundBehindABaseAlreadyReachedThroughAnotherPath()
        {
            // ID reaches IA through IB first; IC lists IA again before IFind, which declares Find
            const string code =
                "namespace N {\r\n" +
                "  interface IFind { void Find(); }\r\n" +
                "  interface IA { }\r\n" +
                "  interface IB : IA { }\r\n" +
                "  interface IC : IA, IFind { }\r\n" +
                "  interface ID : IB, IC { }\r\n" +
                "}\r\n";
            // No resolver is registered when ParseLite runs. Registration happens on the next
            // line, after parsing.
            IElement lite = ParseLite("d.cs", code);
            ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver(new SourceTreeResolverOptions()));
            try
            {
                // ID is the interface whose bases are searched.
                ITypeElement id = (ITypeElement)FindChild(lite, "ID", typeof(ITypeElement));
                // ID reaches IA through IB first. After reaching IA again through IC, the search
                // has to keep going to IC's second base, IFind, because that is the only path to
                // Find.
                IMemberElement find = id.FindMember("Find", true);
                // Comparing FullName shows that Find was found on IFind and not on some other
                // interface in the hierarchy.
                Assert.Equal("N.IFind.Find", find == null ? null : find.FullName);
            }
            finally
            {
                // Unregistering here leaves no resolver registered for tests that run afterwards.
                ParserServices.UnregisterSourceTreeResolver();
            }
        }
    }
}
