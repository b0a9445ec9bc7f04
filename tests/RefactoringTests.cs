using System;
using System.IO;
using System.Text;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>The refactoring plug-ins (026-033) as the IDE stand-in runs them: devenv loads the
    /// add-in, which loads bin/PlugIns; the add-in's command SolriNex.Refactor applies the named
    /// refactoring at the caret, File.SaveAll writes the documents back.</summary>
    public class RefactoringTests
    {
        static Sandbox NewMachine()
        {
            Sandbox box = new Sandbox();
            box.SetKey("CurrentUser", @"Software\ZenmeRix", "SettingsPath", Path.Combine(box.Folder, "settings"));
            box.InstallAddIn();
            return box;
        }

        /// <summary>Writes the files (name, text; lines joined with "\n") into the sandbox.</summary>
        static void Files(Sandbox box, params string[] namesAndTexts)
        {
            for (int i = 0; i < namesAndTexts.Length; i += 2)
                File.WriteAllText(Path.Combine(box.Folder, namesAndTexts[i]), namesAndTexts[i + 1]);
        }

        /// <summary>A web project (project file and solution) holding the files.</summary>
        static void Project(Sandbox box, params string[] files)
        {
            StringBuilder items = new StringBuilder();
            foreach (string file in files)
                items.Append("<Content Include=\"").Append(file).Append("\" />");
            Files(box, "Web.csproj", "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><RootNamespace>Web</RootNamespace></PropertyGroup><ItemGroup>" + items + "</ItemGroup></Project>",
                "Web.sln", "Microsoft Visual Studio Solution File, Format Version 9.00\r\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Web\", \"Web.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\r\nEndProject\r\n");
        }

        /// <summary>Runs devenv with the steps (each a /command) then File.SaveAll and File.Exit;
        /// returns its output.</summary>
        static string DevEnv(Sandbox box, string opening, params string[] commands)
        {
            StringBuilder arguments = new StringBuilder(opening);
            foreach (string command in commands)
                arguments.Append(" /command \"").Append(command).Append('"');
            arguments.Append(" /command \"File.SaveAll\" /command \"File.Exit\"");
            int rc = box.Run("devenv.exe", arguments.ToString(), 120000);
            string output = box.Output.Result;
            Assert.True(rc == 0, output + box.Error.Result);
            return output;
        }

        static string Read(Sandbox box, string name)
        {
            return File.ReadAllText(Path.Combine(box.Folder, name)).Replace("\r\n", "\n");
        }

        [Fact]
        public void ToggleViewStateAddsTheAttributeThenInvertsItAndTogglesAllControlsOfAForm()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "page.aspx", "<%@ Page Language=\"C#\" %>\n<html><body>\n<form id=\"f\" runat=\"server\">\n" +
                    "<asp:TextBox ID=\"t\" runat=\"server\" />\n<asp:Label ID=\"l\" runat=\"server\" EnableViewState=\"true\" /> <asp:Button ID=\"b\" runat=\"server\" />\n</form>\n</body></html>\n");
                string output = DevEnv(box, "", "File.OpenFile page.aspx", "Edit.GoTo 4 5", "SolriNex.Refactor",
                    "SolriNex.Refactor Toggle ViewState", "Edit.GoTo 5 5", "SolriNex.Refactor Toggle ViewState",
                    "Edit.GoTo 3 3", "SolriNex.Refactor Toggle ViewState for All Controls");
                Assert.Contains("Toggle ViewState" + Environment.NewLine, output);
                Assert.Equal("<%@ Page Language=\"C#\" %>\n<html><body>\n<form id=\"f\" runat=\"server\">\n" +
                    "<asp:TextBox ID=\"t\" runat=\"server\" EnableViewState=\"true\" />\n" +
                    "<asp:Label ID=\"l\" runat=\"server\" EnableViewState=\"true\" /> <asp:Button ID=\"b\" runat=\"server\" EnableViewState=\"false\" />\n" +
                    "</form>\n</body></html>\n", Read(box, "page.aspx"));
                // A register directive never gets the attribute; the form's command needs a form tag.
                Files(box, "page.aspx", "<%@ Register TagPrefix=\"x\" Namespace=\"N\" %>\n<p id=\"a\">x</p>\n");
                output = DevEnv(box, "", "File.OpenFile page.aspx", "Edit.GoTo 1 6", "SolriNex.Refactor", "Edit.GoTo 2 3", "SolriNex.Refactor");
                Assert.Contains("No refactoring is available here." + Environment.NewLine + "Toggle ViewState" + Environment.NewLine, output);
                Assert.DoesNotContain("for All Controls", output);
            }
        }

        [Fact]
        public void ExtractScriptMovesAnInlineScriptIntoANewProjectFileThenIntoThatFileFromAnotherPage()
        {
            using (Sandbox box = NewMachine())
            {
                string page = "<html><head>\n<script type=\"text/javascript\">\nfunction f() { return 1; }\nvar x = f();\n</script>\n</head><body></body></html>\n";
                Files(box, "a.aspx", page, "b.aspx", page, "c.aspx", "<script src=\"x.js\"></script>\n<script type=\"text/javascript\">\n// only a comment\n</script>\n");
                Project(box, "a.aspx", "b.aspx", "c.aspx");
                DevEnv(box, "Web.sln", "File.OpenFile a.aspx", "Edit.GoTo 2 3", "SolriNex.Refactor Extract Script");
                string linked = "<html><head>\n<script type=\"text/javascript\" src=\"JavaScriptFile.js\"></script>\n</head><body></body></html>\n";
                Assert.Equal(linked, Read(box, "a.aspx"));
                Assert.Equal("function f() { return 1; }\nvar x = f();\n", Read(box, "JavaScriptFile.js"));
                Assert.Contains("<Content Include=\"JavaScriptFile.js\" />", Read(box, "Web.csproj"));
                // Now the project has a script file: the second page's block goes into it.
                string output = DevEnv(box, "Web.sln", "File.OpenFile b.aspx", "Edit.GoTo 2 3", "SolriNex.Refactor",
                    "SolriNex.Refactor Extract Script: JavaScriptFile.js", "File.OpenFile c.aspx", "Edit.GoTo 2 3", "SolriNex.Refactor", "Edit.GoTo 1 3", "SolriNex.Refactor");
                Assert.Contains("Extract Script: Create new file..." + Environment.NewLine + "Extract Script: JavaScriptFile.js" + Environment.NewLine, output);
                Assert.Equal(linked, Read(box, "b.aspx"));
                Assert.Equal("function f() { return 1; }\nvar x = f();\n\nfunction f() { return 1; }\nvar x = f();\n", Read(box, "JavaScriptFile.js"));
                // Neither a block of comments only nor a linked script is offered.
                Assert.Contains("Extract Script: JavaScriptFile.js" + Environment.NewLine + "Toggle ViewState" + Environment.NewLine + "Toggle ViewState" + Environment.NewLine, output);
            }
        }
            [Fact]
        public void ExtractStyleMovesAStyleAttributeIntoAClassRuleOfTheHead()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "page.aspx", "<html>\n<head>\n<title>t</title>\n</head>\n<body>\n<div style=\"color:red\">x</div>\n" +
                    "<p class=\"c\" style=\"margin:0\">y</p>\n<span style=\"color:red;margin:0\">z</span>\n</body>\n</html>\n");
                string output = DevEnv(box, "", "File.OpenFile page.aspx", "Edit.GoTo 6 14", "SolriNex.Refactor Extract Style (class)",
                    "Edit.GoTo 11 24", "Edit.CharRightExtend 8", "SolriNex.Refactor Extract Style (class)", "Edit.GoTo 11 20", "SolriNex.Refactor");
                // The second rule goes into the style block the first made; a class attribute already
                // there keeps the style where it is.
                Assert.Equal("<html>\n<head>\n<title>t</title>\n<style type=\"text/css\">\n.divStyle1{color:red}\n.spanStyle1{margin:0}\n</style>\n</head>\n<body>\n" +
                    "<div class=\"divStyle1\">x</div>\n<p class=\"c\" style=\"margin:0\">y</p>\n<span class=\"spanStyle1\" style=\"color:red;\">z</span>\n</body>\n</html>\n", Read(box, "page.aspx"));
                Assert.DoesNotContain("Extract Style", output);
            }
        }
            [Fact]
        public void MergeStylesJoinsSelectedRulesUnderAFreeNameAndSplitStyleSplitsARuleAtTheCaret()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "page.aspx", "<html>\n<head>\n<style type=\"text/css\">\n.a{color:red}\n.b{margin:0;color:red}\n</style>\n</head>\n<body></body>\n</html>\n",
                    "other.aspx", "<html><body><div class=\"x divStyle1\">y</div></body></html>\n", "site.css", ".c{padding:0;border:0}\n");
                Project(box, "page.aspx", "other.aspx", "site.css");
                // divStyle1 is used by the other page, so the merged rule takes divStyle2.
                DevEnv(box, "Web.sln", "File.OpenFile page.aspx", "Edit.GoTo 4 1", "Edit.LineDownExtend 1", "Edit.CharRightExtend 22", "SolriNex.Refactor Merge Styles");
                Assert.Equal("<html>\n<head>\n<style type=\"text/css\">\n.divStyle2 {color: red;margin: 0;}\n</style>\n</head>\n<body></body>\n</html>\n", Read(box, "page.aspx"));
                // Split is offered from the second declaration on; the new names skip those in use.
                string output = DevEnv(box, "Web.sln", "File.OpenFile site.css", "Edit.GoTo 1 5", "SolriNex.Refactor", "Edit.GoTo 1 15", "SolriNex.Refactor Split Style");
                Assert.DoesNotContain("Split Style", output);
                Assert.Equal(".divStyle3 {padding: 0;}\n.divStyle4 {border: 0;}\n", Read(box, "site.css"));
                // Selected properties are split off only from a rule that no page uses: x is used by the other page.
                Files(box, "site.css", ".x{padding:0;border:0;margin:0}\n.y{padding:0;border:0;margin:0}\n");
                output = DevEnv(box, "Web.sln", "File.OpenFile site.css", "Edit.GoTo 1 4", "Edit.CharRightExtend 18", "SolriNex.Refactor",
                    "Edit.GoTo 2 4", "Edit.CharRightExtend 18", "SolriNex.Refactor");
                Assert.Equal(1, output.Split(new[] { "Split Style" }, StringSplitOptions.None).Length - 1);
            }
        }
            [Fact]
        public void MergeStylesInAStyleSheetIsNotOfferedWhileAPageUsesOneOfTheRules()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "page.aspx", "<html><body><div class=\"x b\">y</div></body></html>\n", "site.css", ".a{color:red}\n.b{margin:0}\n");
                Project(box, "page.aspx", "site.css");
                string[] select = { "File.OpenFile site.css", "Edit.GoTo 1 1", "Edit.LineDownExtend 1", "Edit.CharRightExtend 12", "SolriNex.Refactor" };
                string output = DevEnv(box, "Web.sln", select);
                Assert.DoesNotContain("Merge Styles", output);
                Files(box, "page.aspx", "<html><body><div class=\"x\">y</div></body></html>\n");
                DevEnv(box, "Web.sln", select[0], select[1], select[2], select[3], "SolriNex.Refactor Merge Styles");
                Assert.Equal(".divStyle1 {color: red;margin: 0;}\n", Read(box, "site.css"));
            }
        }
            [Fact]
        public void MoveStyleToExternalCssMovesAControlsStyleAttributesIntoAClassOfTheProjectsStyleSheet()
        {
            using (Sandbox box = NewMachine())
            {
                string page = "<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<title>t</title>\n</head>\n<body>\n<form id=\"f\" runat=\"server\">\n" +
                    "<asp:Label ID=\"l\" runat=\"server\" BackColor=\"Red\" Font-Bold=\"true\" Text=\"x\" />\n<asp:Label ID=\"m\" runat=\"server\"\n ForeColor=\"Blue\" />\n</form>\n</body>\n</html>\n";
                Files(box, "page.aspx", page, "site.css", ".LabelStyle1{color:blue}\n");
                Project(box, "page.aspx", "site.css");
                // Offered on the first line of a tag whose last attribute ends at a lower column.
                string output = DevEnv(box, "Web.sln", "File.OpenFile page.aspx", "Edit.GoTo 9 25", "SolriNex.Refactor", "Edit.GoTo 8 5", "SolriNex.Refactor Move Style to External CSS");
                Assert.Contains("Move Style to External CSS" + Environment.NewLine, output);
                // The style attributes become a class of the style sheet (its name made unique there),
                // and the page links the style sheet.
                Assert.Equal("<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<link rel=\"stylesheet\" type=\"text/css\" href=\"site.css\" /><title>t</title>\n</head>\n<body>\n<form id=\"f\" runat=\"server\">\n" +
                    "<asp:Label CssClass=\"LabelStyle2\" ID=\"l\" runat=\"server\" Text=\"x\" />\n<asp:Label ID=\"m\" runat=\"server\"\n ForeColor=\"Blue\" />\n</form>\n</body>\n</html>\n", Read(box, "page.aspx"));
                Assert.Equal(".LabelStyle1{color:blue}\n.LabelStyle2{background-color:Red;font-weight:bold;}\n", Read(box, "site.css"));
                // Rules named like the class without its number, or with letters after a digit, leave the number as it is.
                Files(box, "page.aspx", page, "site.css", ".LabelStyle{color:blue}\n.Label1Style{color:blue}\n");
                DevEnv(box, "Web.sln", "File.OpenFile page.aspx", "Edit.GoTo 8 5", "SolriNex.Refactor Move Style to External CSS");
                Assert.Equal(".LabelStyle{color:blue}\n.Label1Style{color:blue}\n.LabelStyle1{background-color:Red;font-weight:bold;}\n", Read(box, "site.css"));
                // An identical rule is reused, and the page still links the style sheet.
                Files(box, "page.aspx", page, "site.css", ".x{background-color:Red;font-weight:bold}\n");
                DevEnv(box, "Web.sln", "File.OpenFile page.aspx", "Edit.GoTo 8 5", "SolriNex.Refactor Move Style to External CSS");
                Assert.Equal("<%@ Page Language=\"C#\" %>\n<html>\n<head>\n<link rel=\"stylesheet\" type=\"text/css\" href=\"site.css\" /><title>t</title>\n</head>\n<body>\n<form id=\"f\" runat=\"server\">\n" +
                    "<asp:Label CssClass=\"x\" ID=\"l\" runat=\"server\" Text=\"x\" />\n<asp:Label ID=\"m\" runat=\"server\"\n ForeColor=\"Blue\" />\n</form>\n</body>\n</html>\n", Read(box, "page.aspx"));
                Assert.Equal(".x{background-color:Red;font-weight:bold}\n", Read(box, "site.css"));
            }
        }
                [Fact]
        public void ReorderAttributesMovesTheAttributeWithTheSelectorsKeysInTheTagAndItsLikeSiblingsEscRollsBack()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "page.aspx", "<html><body>\n<p id=\"a\" class=\"c\" title=\"t\"\n lang=\"en\">x</p>\n<p id=\"b\" class=\"c\" title=\"t\" lang=\"en\">y</p>\n" +
                    "<p class=\"c\" title=\"t\">z</p>\n</body></html>\n");
                Project(box, "page.aspx");
                // Offered on the first line of a tag whose last attribute ends at a lower column; not in its content.
                // Right moves class past title (the sibling with the same attributes follows, keeping its id);
                // Tab selects title and Left moves it before class; Esc rolls the last session back.
                string output = DevEnv(box, "Web.sln", "File.OpenFile page.aspx", "Edit.GoTo 4 41", "SolriNex.Refactor", "Edit.GoTo 2 13", "SolriNex.Refactor",
                    "SolriNex.Refactor Reorder Attributes", "Keys {RIGHT}", "Keys {ENTER}",
                    "Edit.GoTo 5 5", "SolriNex.Refactor Reorder Attributes", "Keys {TAB}{LEFT}", "Keys {ENTER}",
                    "Edit.GoTo 4 5", "SolriNex.Refactor Reorder Attributes", "Keys {RIGHT}", "Keys {RIGHT}", "Keys {ESC}");
                Assert.Contains("No refactoring is available here." + Environment.NewLine + "Reorder Attributes" + Environment.NewLine, output);
                Assert.Equal("<html><body>\n<p id=\"a\" title=\"t\" class=\"c\"\n lang=\"en\">x</p>\n<p id=\"b\" title=\"t\" class=\"c\" lang=\"en\">y</p>\n" +
                    "<p title=\"t\" class=\"c\">z</p>\n</body></html>\n", Read(box, "page.aspx"));
                // A sibling keeps its own skinid and id, its skinid longer than the active tag's.
                Files(box, "page.aspx", "<html><body>\n<p skinid=\"s\" id=\"a\" class=\"c\" title=\"t\">x</p>\n<p skinid=\"long\" id=\"b\" class=\"c\" title=\"t\">y</p>\n</body></html>\n");
                DevEnv(box, "Web.sln", "File.OpenFile page.aspx", "Edit.GoTo 2 23", "SolriNex.Refactor Reorder Attributes", "Keys {RIGHT}", "Keys {ENTER}");
                Assert.Equal("<html><body>\n<p skinid=\"s\" id=\"a\" title=\"t\" class=\"c\">x</p>\n<p skinid=\"long\" id=\"b\" title=\"t\" class=\"c\">y</p>\n</body></html>\n",
                    Read(box, "page.aspx"));
            }
        }

        [Fact]
        public void ReplaceTempWithQueryMovesTheInitializerIntoAMethodPickedAfterTheMemberAndCallsItAtEachReference()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "C.cs", "class C\n{\n\tint F(int a)\n\t{\n\t\tint t = a * 2;\n\t\treturn t + t;\n\t}\n}\n");
                // Offered on the local's name, not on a reference; Enter takes the target after the member.
                string output = DevEnv(box, "", "File.OpenFile C.cs", "Edit.GoTo 6 10", "SolriNex.Refactor", "Edit.GoTo 5 7", "SolriNex.Refactor",
                    "SolriNex.Refactor Replace Temp with Query", "Keys {ENTER}");
                Assert.Contains("No refactoring is available here." + Environment.NewLine + "Replace Temp with Query" + Environment.NewLine, output);
                Assert.Equal("class C\n{\n\tint F(int a)\n\t{\n\t\treturn GetT(a) + GetT(a);\n\t}\n\n\tprivate int GetT(int a)\n\t{\n\t\treturn a * 2;\n\t}\n}\n",
                    Read(box, "C.cs"));
                // Reading no local or parameter, the initializer becomes a property; the name taken gets a number.
                Files(box, "C.cs", "class C\n{\n\tint x;\n\tint T;\n\tint F()\n\t{\n\t\tint t = x * 2;\n\t\treturn t;\n\t}\n}\n");
                DevEnv(box, "", "File.OpenFile C.cs", "Edit.GoTo 7 7", "SolriNex.Refactor Replace Temp with Query", "Keys {ENTER}");
                Assert.Equal("class C\n{\n\tint x;\n\tint T;\n\tint F()\n\t{\n\t\treturn T1;\n\t}\n\n\tprivate int T1\n\t{\n\t\tget\n\t\t{\n\t\t\treturn x * 2;\n\t\t}\n\t}\n}\n",
                    Read(box, "C.cs"));
                // In a project: a struct temp whose member is assigned is refused (a query's result could not be
                // assigned to), its type resolved through the project's symbols; a class temp is offered.
                string geo = "struct Pt { public int X; }\nclass Box { public int X; }\nclass Geo { Pt Make() { return new Pt(); } Box New() { return new Box(); }\n" +
                    "\tpublic int Move() { Pt p = Make(); p.X = 5; return p.X; }\n\tpublic int Put() { Box b = New(); b.X = 5; return b.X; } }\n";
                Files(box, "Geo.cs", geo, "Geo.csproj", "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Compile Include=\"Geo.cs\" /></ItemGroup></Project>",
                    "Geo.sln", "Microsoft Visual Studio Solution File, Format Version 10.00\r\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Geo\", \"Geo.csproj\", \"{11111111-2222-3333-4444-555555555555}\"\r\nEndProject\r\n");
                output = DevEnv(box, "Geo.sln", "File.OpenFile Geo.cs", "Edit.GoTo 4 25", "SolriNex.Refactor", "SolriNex.Refactor Replace Temp with Query", "Edit.GoTo 5 25", "SolriNex.Refactor");
                Assert.Contains("No refactoring is available here." + Environment.NewLine + "The refactoring \"Replace Temp with Query\" is not available here." + Environment.NewLine +
                    "Replace Temp with Query" + Environment.NewLine, output);
                Assert.Equal(geo, Read(box, "Geo.cs"));
                // An array creation is refused: each call would make a new array, so the references would not share one.
                string array = "class C\n{\n\tint F(int a)\n\t{\n\t\tint[] t = new int[1];\n\t\tt[0] = a;\n\t\treturn t[0];\n\t}\n}\n";
                Files(box, "C.cs", array);
                output = DevEnv(box, "", "File.OpenFile C.cs", "Edit.GoTo 5 9", "SolriNex.Refactor Replace Temp with Query");
                Assert.Contains("The refactoring \"Replace Temp with Query\" is not available here." + Environment.NewLine, output);
                Assert.Equal(array, Read(box, "C.cs"));
            }
        }

        [Fact]
        public void MoveToCodeBehindMovesTheServerScriptIntoTheEmptyCodeBehindClass()
        {
            using (Sandbox box = NewMachine())
            {
                Files(box, "D.aspx", "<%@ Page Language=\"C#\" Inherits=\"W._Default\" CodeFile=\"D.aspx.cs\" %>\n<script runat=\"server\">void F(){}</script>\n<html><body></body></html>\n",
                    "D.aspx.cs", "namespace W {\npublic partial class _Default : System.Web.UI.Page {\n}\n}\n");
                Project(box, "D.aspx", "D.aspx.cs");
                // Not offered on the directive; in the script's code the code goes into the class, which has no members yet.
                string output = DevEnv(box, "Web.sln", "File.OpenFile D.aspx", "Edit.GoTo 1 5", "SolriNex.Refactor", "Edit.GoTo 2 27", "SolriNex.Refactor Move to Code-behind");
                Assert.DoesNotContain("Move to Code-behind", output);
                Assert.Equal("<%@ Page Language=\"C#\" Inherits=\"W._Default\" CodeFile=\"D.aspx.cs\" %>\n<html><body></body></html>\n", Read(box, "D.aspx"));
                Assert.Equal("namespace W {\npublic partial class _Default : System.Web.UI.Page {void F(){}\n}\n}\n", Read(box, "D.aspx.cs"));
            }
        }
}
}
