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
        const string Root = @"Software\ZenmeRix";

        /// <summary>A plug-in that, on the refactor command Resolver, names the registered resolver.</summary>
        const string ProbeSource =
            "using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DevExpress.SolriNex.StructuralParser;\n" +
            "[assembly: ZenmeRixAssembly(\"Probe\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
            "public class ProbePlugIn : IPlugIn {\n" +
            "  public void InitializePlugIn() { EventNexus.RefactorCommand += delegate(RefactorCommandEventArgs ea) { ea.Applied = true;\n" +
            "    System.Console.WriteLine(\"resolver \" + (ParserServices.HasSourceTreeResolver ? ParserServices.SourceTreeResolver.GetType().FullName : \"none\")); }; }\n" +
            "  public void FinalizePlugIn() {} }\n";

        [Fact]
        public void TheAddInStartsThePlugInWhichRegistersTheResolver()
        {
            using (Sandbox box = new Sandbox())
            {
                string install = Path.Combine(box.Folder, "install");
                Directory.CreateDirectory(Path.Combine(install, "PlugIns"));
                Sandbox.Compile(Path.Combine(install, "SystemPlugIns", "Probe.dll"), ProbeSource, false, "DevExpress.SolriNex.Core.dll");
                File.Copy(Sandbox.Bin("SystemPlugIns/DXSourceTreeResolver.dll"), Path.Combine(install, "SystemPlugIns", "DXSourceTreeResolver.dll"));
                box.SetKey("LocalMachine", Root, "InstallPath", install);
                box.SetKey("CurrentUser", Root, "SettingsPath", Path.Combine(box.Folder, "settings"));
                string addins = Path.Combine(box.Home, ".config/Microsoft/MSEnvShared/Addins");
                Directory.CreateDirectory(addins);
                string addin = File.ReadAllText(Path.Combine(Sandbox.Root, "019_DevExpressZenmeRixInstaller/VSOrcas/DevExpressToolsOrcas.Addin"));
                File.WriteAllText(Path.Combine(addins, "DevExpressToolsOrcas.Addin"), addin.Replace("[InstallDir]", Path.Combine(Sandbox.Root, "bin")));
                int rc = box.Run("devenv.exe", "/command \"SolriNex.Refactor Resolver\"");
                string output = box.Output.Result;
                Assert.True(rc == 0, output + box.Error.Result);
                Assert.Contains("resolver DevExpress.SolriNex.StructuralParser.SourceTreeResolver", output);
            }
        }

        /// <summary>namespace N { class C { int count; int Sum(int a) { return a; } int Get() { return count; } } }</summary>
        static IElement Tree()
        {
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
            Param a = new Param("int", "a");
            a.SetRange(new SourceRange(4, 11, 4, 16));
            sum.AddParameter(a);
            type.AddNode(sum);
            Return ret = new Return();
            ret.SetRange(new SourceRange(6, 5, 6, 14));
            ret.Expression = new ElementReferenceExpression("a", new SourceRange(6, 12, 6, 13));
            sum.AddNode(ret);
            Method get = new Method("int", "Get");
            get.SetRange(new SourceRange(8, 3, 11, 4));
            type.AddNode(get);
            Return ret2 = new Return();
            ret2.SetRange(new SourceRange(10, 5, 10, 18));
            ret2.Expression = new ElementReferenceExpression("count", new SourceRange(10, 12, 10, 17));
            get.AddNode(ret2);
            return new LiteConverter().ConvertElement(ns);
        }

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
            ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
            ParserServices.RegisterSourceTreeResolver(new SourceTreeResolver(new SourceTreeResolverOptions()));
            try
            {
                IElement param = FindReference(lite, "a").GetDeclaration();
                Assert.IsAssignableFrom<IParameterElement>(param);
                Assert.Equal("Sum", param.Parent.Name);

                IElement field = FindReference(lite, "count").GetDeclaration();
                Assert.IsAssignableFrom<IFieldElement>(field);
                Assert.Equal("N.C.count", field.FullName);
            }
            finally
            {
                ParserServices.UnregisterSourceTreeResolver();
            }
        }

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
            ParserBase parser = DevExpress.SolriNex.Core.SolriNex.Language.GetParserFromLanguageID("CSharp");
            SourceFile file = parser.GetSourceFile("c.cs");
            ParserContext context = new ParserContext();
            context.Context = file;
            parser.Parse(context, new SourceStringReader(code));
            IElement lite = new LiteConverter().ConvertElement((LanguageElement)file.Nodes[0]);
            ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
            ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            IElement field = FindChild(lite, "count", typeof(IFieldElement));
            Assert.NotNull(field);

            IElementCollection references = new ReferenceSearcher(resolver).FindLiteReferences(lite, field);

            System.Collections.Generic.List<string> places = new System.Collections.Generic.List<string>();
            foreach (IElement reference in references)
                places.Add(reference.FirstNameRange.ToString());
            places.Sort();
            Assert.Equal(new[] { new SourceRange(4, 18, 4, 23).ToString(), new SourceRange(4, 26, 4, 31).ToString(), new SourceRange(5, 29, 5, 34).ToString() }, places.ToArray());
        }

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
            ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
            ParserServices.RegisterSourceModelService(DevExpress.SolriNex.Core.SolriNex.Source);
            ParserBase parser = DevExpress.SolriNex.Core.SolriNex.Language.GetParserFromLanguageID("CSharp");
            SourceFile file = parser.GetSourceFile("q.cs");
            ParserContext context = new ParserContext();
            context.Context = file;
            parser.Parse(context, new SourceStringReader(code));
            IElement lite = new LiteConverter().ConvertElement((LanguageElement)file.Nodes[0]);
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
            ParserServices.RegisterSourceTreeResolver(resolver);
            try
            {
                System.Collections.Generic.List<IElementReferenceExpression> uses = new System.Collections.Generic.List<IElementReferenceExpression>();
                FindReferences(lite, "Price", uses);
                IElementReferenceExpression use = uses.Find(delegate(IElementReferenceExpression e) { return e.GetParent(LanguageElementType.WhereExpression) != null; });
                Assert.NotNull(((IQueryExpression)use.GetParent(LanguageElementType.QueryExpression)).Translation);
                IElement p = ((IElementReferenceExpression)use.Source).GetDeclaration();
                Assert.IsAssignableFrom<IQueryIdent>(p);
                Assert.Equal(new SourceRange(5, 32, 5, 33).ToString(), p.FirstNameRange.ToString());

                System.Collections.Generic.List<string> places = new System.Collections.Generic.List<string>();
                foreach (IElement reference in new ReferenceSearcher(resolver).FindLiteReferences(lite, p))
                    places.Add(reference.FirstNameRange.ToString());
                places.Sort();
                Assert.Equal(new[] { new SourceRange(5, 52, 5, 53).ToString(), new SourceRange(5, 72, 5, 73).ToString() }, places.ToArray());
            }
            finally
            {
                ParserServices.UnregisterSourceTreeResolver();
            }
        }
    }
}
