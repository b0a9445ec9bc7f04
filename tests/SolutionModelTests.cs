/*
 * Checks the solution model that the structural parser builds from an IDE solution, and the
 * language service's rules for type names. The first test writes a two-project solution to a
 * temporary folder, opens it through a DTE object, and registers the language service. It then
 * loads the solution into a SolutionElement and asserts projects, files, build actions, references
 * and symbols, closing the solution before the folder is deleted. The second test queries the
 * language service directly by language name. Both tests belong to the "Scopes" xUnit collection,
 * so they run one at a time with its other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;
using Xunit;

namespace ZenmeRix.Tests
{
    [Collection("Scopes")]
    public class SolutionModelTests
    {
        /// <summary>
        /// This is the opening element shared by both project files; each caller appends its groups
        /// and the closing &lt;/Project&gt;.
        /// </summary>
        const string MSBuild = "<Project ToolsVersion=\"3.5\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">";

        static string Names(System.Collections.IEnumerable elements)
        {
            // Reduces each element to its file name, sorted and comma-joined, so assertions do not
            // depend on load order: …/App/Program.cs and …/App/Default.aspx give
            // "Default.aspx,Program.cs". Any element that is not a LanguageElement makes Cast
            // throw.
            return string.Join(",", elements.Cast<LanguageElement>().Select(e => Path.GetFileName(e.Name)).OrderBy(n => n));
        }

        [Fact]
        public void LoadSolutionGivesTheProjectsWithTheirFilesAndReferences()
        {
            // This test runs in process, so it uses a plain temporary folder instead of a Sandbox.
            string folder = Path.Combine(Path.GetTempPath(), "zrx-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "App"));
                Directory.CreateDirectory(Path.Combine(folder, "Lib"));
                // The solution lists App and Lib by relative paths; App reaches Lib only through
                // the ProjectReference in App.csproj.
                File.WriteAllText(Path.Combine(folder, "All.sln"),
                    "Microsoft Visual Studio Solution File, Format Version 10.00\r\n" +
                    "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\r\nEndProject\r\n" +
                    "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Lib\", \"Lib\\Lib.csproj\", \"{22222222-2222-2222-2222-222222222222}\"\r\nEndProject\r\n");
                File.WriteAllText(Path.Combine(folder, "App", "App.csproj"), MSBuild +
                    "<PropertyGroup><RootNamespace>Shop.App</RootNamespace><AssemblyName>App</AssemblyName></PropertyGroup>" +
                    "<ItemGroup><Reference Include=\"System\" /><ProjectReference Include=\"..\\Lib\\Lib.csproj\"><Name>Lib</Name></ProjectReference></ItemGroup>" +
                    "<ItemGroup><Compile Include=\"Program.cs\" /><Content Include=\"Default.aspx\" /><Compile Include=\"Default.aspx.cs\" /></ItemGroup></Project>");
                File.WriteAllText(Path.Combine(folder, "App", "Default.aspx.cs"), "namespace Shop.App { public partial class Default { void Page_Load() { } } }");
                File.WriteAllText(Path.Combine(folder, "App", "Program.cs"), "namespace Shop.App { class Program { static void Main() { } } }");
                File.WriteAllText(Path.Combine(folder, "App", "Default.aspx"),
                    "<%@ Page Language=\"C#\" Inherits=\"Shop.App.Default\" %>\r\n<html><body><form runat=\"server\"><asp:Button ID=\"Send\" runat=\"server\" /></form></body></html>");
                // Lib's OutputPath is given only in the Debug|AnyCPU group, and its AssemblyName
                // differs from the project name. The reference assertion below therefore expects
                // Lib/out/Shop.Lib.dll, built from that folder plus AssemblyName.
                File.WriteAllText(Path.Combine(folder, "Lib", "Lib.csproj"), MSBuild +
                    "<PropertyGroup><RootNamespace>Shop.Lib</RootNamespace><AssemblyName>Shop.Lib</AssemblyName></PropertyGroup>" +
                    "<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \"><OutputPath>out\\</OutputPath></PropertyGroup>" +
                    "<ItemGroup><Compile Include=\"Util.cs\" /><Content Include=\"Site.css\" /></ItemGroup></Project>");
                File.WriteAllText(Path.Combine(folder, "Lib", "Util.cs"), "namespace Shop.Lib { public static class Util { } }");
                File.WriteAllText(Path.Combine(folder, "Lib", "Site.css"), "body { color: red; }");

                // the IDE opens the solution; the language service is the one the add-in registers
                DTE dte = new VisualStudio.Dte90();
                // LoadSolution reads its projects from dte.Solution, so the solution is opened
                // there first.
                dte.Solution.Open(Path.Combine(folder, "All.sln"));
                ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);
                SolutionElement solution = new SolutionElement(Path.Combine(folder, "All.sln"));
                solution.LoadSolution(dte.Solution);

                // Names are sorted before joining, so the order in which projects load does not
                // matter.
                Assert.Equal("App,Lib", string.Join(",", solution.AllProjects.Cast<ProjectElement>().Select(p => p.Name).OrderBy(n => n)));
                ProjectElement app = solution.GetProject("App");
                ProjectElement lib = solution.GetProject("Lib");
                Assert.Equal(Path.Combine(folder, "App", "App.csproj"), app.FullName);
                // "CSharp" is the same language key the language service takes in the second test.
                Assert.Equal("CSharp", app.Language);
                // The default namespace comes from the RootNamespace property.
                Assert.Equal("Shop.App", app.DefaultNamespace);

                // the files, each with its build action; the page and the style sheet read by their parsers
                Assert.Equal("Default.aspx,Default.aspx.cs,Program.cs", Names(app.DiskFiles));
                Assert.Equal("Site.css,Util.cs", Names(lib.DiskFiles));
                // The build action follows the item kind in the project file: Compile for
                // Program.cs, and Content for the page and the style sheet.
                Assert.Equal(SourceFileBuildAction.Compile, app.FindDiskFile(Path.Combine(folder, "App", "Program.cs")).LoadBuildAction);
                SourceFile page = app.FindDiskFile(Path.Combine(folder, "App", "Default.aspx"));
                Assert.Equal(SourceFileBuildAction.Content, page.LoadBuildAction);
                // A node count above zero shows the page was parsed even though it is a Content
                // item, not a Compile one.
                Assert.True(page.NodeCount > 0);
                Assert.True(lib.FindDiskFile(Path.Combine(folder, "Lib", "Site.css")).NodeCount > 0);

                // the references: the framework's library and the project reference, which finds Lib
                List<AssemblyReference> references = app.AssemblyReferences.OfType<AssemblyReference>().ToList();
                Assert.Contains(references, r => r.Name == "System" && !r.IsProjectReference);
                AssemblyReference toLib = references.Single(r => r.IsProjectReference);
                Assert.Equal("Lib", toLib.Name);
                // The expected path is Lib's folder, then its Debug OutputPath "out", then
                // AssemblyName "Shop.Lib" plus ".dll", not the project name "Lib".
                Assert.Equal(Path.Combine(folder, "Lib", "out", "Shop.Lib.dll"), toLib.FilePath);
                // Assert.Same requires the lookup to return the very ProjectElement loaded for
                // Lib, not an equal copy.
                Assert.Same(lib, solution.GetProjectByFullName(toLib.SourceProjectFullName));

                // the project's symbols, built from its parsed files: the page's class with a field for its button and its code-behind's method
                app.BuildProjectSymbols();
                ITypeElement pageClass = app.ProjectSymbols["Shop.App.Default"] as ITypeElement;
                Assert.NotNull(pageClass);
                // The Button field comes from the page markup (asp:Button with runat="server"),
                // with its full WebControls type name and a link to its node. Page_Load comes from
                // the code-behind, so both files feed one type element.
                Assert.Contains(pageClass.Children.OfType<IFieldElement>(), f => f.Type.Name == "System.Web.UI.WebControls.Button" && f.IsRunAtServer && f.NodeLink != null);
                Assert.Contains(pageClass.Children.OfType<IMethodElement>(), m => m.Name == "Page_Load");
                Assert.DoesNotContain(lib.AssemblyReferences.OfType<AssemblyReference>(), r => r.IsProjectReference);
                // closed as the IDE closes it: its parse thread stops and no longer closes every library scope when a pass ends
                solution.CloseSolution();
            }
            finally
            {
                // Only IOException is swallowed, so a locked file does not turn a passing test
                // into a failure.
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void LanguageServiceNamesTypesByTheLanguagesRules()
        {
            // This is the same service object the first test registers.
            ILanguageService service = DevExpress.SolriNex.Core.SolriNex.Language;
            // C# keywords are case sensitive, Basic's are not
            Assert.Equal("System.Int32", service.GetFullTypeName("int", "CSharp"));
            // "Int" differs from the keyword only in case, so in C# it is not mapped and comes
            // back unchanged.
            Assert.Equal("Int", service.GetFullTypeName("Int", "CSharp"));
            // Basic matches its keywords regardless of case, and GetSimpleTypeName maps a full
            // name back to Basic's keyword.
            Assert.True(service.IsBuiltInType("integer", "Basic"));
            Assert.Equal("System.DateTime", service.GetFullTypeName("date", "Basic"));
            Assert.Equal("Integer", service.GetSimpleTypeName("System.Int32", "Basic"));
            Assert.True(service.IsCaseSensitiveLanguage("CSharp"));
            Assert.False(service.IsCaseSensitiveLanguage("Basic"));
            // only Basic projects have a root namespace; C# and Basic files need the Compile build action
            Assert.False(service.SupportsRootNamespace("CSharp"));
            // Support is decided from the file: .vb is accepted for the Compile action and .css is
            // not, although .css is among the supported extensions.
            Assert.True(service.SupportsFileBuildAction(new SourceFile("Program.vb")));
            Assert.False(service.SupportsFileBuildAction(new SourceFile("Site.css")));
            // SupportedFileExtensions is one string of extensions separated by semicolons.
            Assert.Contains(".css", service.SupportedFileExtensions.Split(';'));
        }
    }
}
