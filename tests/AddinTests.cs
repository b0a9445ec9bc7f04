/*
 * Runs the add-in end to end inside devenv.exe and checks the console output and the files each
 * run leaves behind. Each test builds a fresh Sandbox machine with NewMachine, which compiles the
 * Sys plug-in into the install folder and writes the registry keys and add-in file.
 * NewMachineWithProbe also adds the Probe plug-in, whose handlers print what the add-in's event
 * and refactor layers deliver. DevEnv starts the IDE with command-line commands and fails on a
 * nonzero exit code. Tests then assert on the order and content of the printed lines, and the
 * using block disposes each sandbox.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>The add-in's start (Connect) as the IDE stand-in devenv.exe runs it, with the add-in
    /// file in place and a plug-in in the add-in's install folder.</summary>
    public class AddinTests
    {
        /// <summary>
        /// Key path used in two hives: NewMachine writes InstallPath under LocalMachine and
        /// SettingsPath under CurrentUser, both under this same path.
        /// </summary>
        const string Root = @"Software\ZenmeRix";

        /// <summary>
        /// The assembly attribute makes this a startup plug-in named Sys. SysPlugIn prints one line
        /// on initialize and one on finalize, so tests can check that loading comes before
        /// unloading. SysWindow is a tool window that prints when constructed. TitleAttribute is
        /// declared in the snippet itself, so SysWindow's Title attribute resolves to it with only
        /// the core reference.
        /// </summary>
        const string PlugInSource =
            "using System; using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core;\n" +
            "[assembly: ZenmeRixAssembly(\"Sys\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
            "public class TitleAttribute : Attribute { public TitleAttribute(string title) {} }\n" +
            "public class SysPlugIn : IPlugIn {\n" +
            "  public void InitializePlugIn() { Console.WriteLine(\"initialize Sys\"); }\n" +
            "  public void FinalizePlugIn() { Console.WriteLine(\"finalize Sys\"); }\n}\n" +
            "[Title(\"Sys Window\"), System.Runtime.InteropServices.Guid(\"2b0c1f7e-5d0a-4c11-9a43-0d6f3b2a9e11\")]\n" +
            "public class SysWindow : System.Windows.Forms.UserControl, IToolWindowPlugIn {\n" +
            "  public SysWindow() { Console.WriteLine(\"window created\"); }\n" +
            "  public void InitializePlugIn() {} public void FinalizePlugIn() {} }\n";

        /// <summary>
        /// Every plug-in build references the core assembly. Extra references are appended after
        /// it, so two extras give a three-entry array.
        /// </summary>
        static void Compile(string output, string source, params string[] references)
        {
            // Index 0 holds the core assembly and CopyTo fills from index 1, so the caller's
            // references keep their order.
            string[] all = new string[references.Length + 1];
            all[0] = "DevExpress.SolriNex.Core.dll";
            references.CopyTo(all, 1);
            Sandbox.Compile(output, source, false, all);
        }

        /// <summary>A machine with the add-in file for IDE 9.0 (as the installer writes it) and one
        /// system plug-in in the add-in's install folder.</summary>
        static Sandbox NewMachine()
        {
            Sandbox box = new Sandbox();
            string install = Path.Combine(box.Folder, "install");
            // PlugIns is created empty, so Sys.dll under SystemPlugIns is the only plug-in on the
            // machine until NewMachineWithProbe adds Probe.dll.
            Directory.CreateDirectory(Path.Combine(install, "PlugIns"));
            Compile(Path.Combine(install, "SystemPlugIns", "Sys.dll"), PlugInSource);
            // InstallPath points at the folder just filled. SettingsPath is placed under the
            // sandbox folder, so anything written to it during a run stays inside the sandbox.
            box.SetKey("LocalMachine", Root, "InstallPath", install);
            box.SetKey("CurrentUser", Root, "SettingsPath", Path.Combine(box.Folder, "settings"));
            // The add-in file is written last, after the plug-in and the keys it reads are already
            // in place.
            box.InstallAddIn();
            return box;
        }

        /// <summary>
        /// Runs devenv.exe and returns its standard output. The failure message joins the output
        /// and the error text, so a failed start shows everything the IDE printed.
        /// </summary>
        static string DevEnv(Sandbox box, string arguments)
        {
            int rc = box.Run("devenv.exe", arguments);
            string output = box.Output.Result;
            Assert.True(rc == 0, output + box.Error.Result);
            return output;
        }

        /// <summary>
        /// Starts the IDE twice, each time with only File.Exit. The first run must print
        /// "initialize Sys" and later "finalize Sys", and must leave the three add-in commands in
        /// the IDE's Commands.txt under the sandbox home. Each command name is matched with a
        /// trailing tab, so a longer name that shares the prefix does not count.
        /// </summary>
        [Fact]
        public void DevEnvLoadsTheAddInWhichLoadsItsPlugInsAddsItsCommandsAndUnloadsOnExit()
        {
            using (Sandbox box = NewMachine())
            {
                string output = DevEnv(box, "/command \"File.Exit\"");
                int init = output.IndexOf("initialize Sys"), fin = output.IndexOf("finalize Sys");
                Assert.True(init >= 0 && fin > init, output);
                string commands = File.ReadAllText(Path.Combine(box.Home, ".devenv/9.0/Commands.txt"));
                foreach (string name in new[] { "SolriNex.Refactor", "SolriNex.Options", "SolriNex.ShowToolWindow" })
                    Assert.Contains(name + "\t", commands);
                // The IDE keeps the commands: the next start finds them and adds none twice.
                output = DevEnv(box, "/command \"File.Exit\"");
                // The plug-in is still loaded and unloaded on the second start, when the commands
                // are already registered.
                Assert.Contains("finalize Sys", output);
                string again = File.ReadAllText(Path.Combine(box.Home, ".devenv/9.0/Commands.txt"));
                // The whole file text must be equal, not just contain the names; a duplicated
                // command line would break this check.
                Assert.Equal(commands, again);
            }
        }

        /// <summary>
        /// Runs two clicks on the add-in's ZenmeRix menu, then ShowToolWindow with the window's
        /// Title text. The three asserted lines are the plug-in window's Title, Refactor's message
        /// when nothing applies, and SysWindow's constructor output once the command opens the
        /// window.
        /// </summary>
        [Fact]
        public void TheAddInsMenuHoldsItsCommandsAndAClickReachesTheAddIn()
        {
            using (Sandbox box = NewMachine())
            {
                string output = DevEnv(box, "/click \"ZenmeRix|Tool Windows\" /click \"ZenmeRix|Refactor\" /command \"SolriNex.ShowToolWindow Sys Window\"");
                Assert.Contains("Sys Window" + Environment.NewLine, output);
                Assert.Contains("No refactoring is available here.", output);
                Assert.Contains("window created", output);
            }
        }

        /// <summary>A plug-in that reports the IDE layer's events and, on the refactor commands Mark
        /// and WebRefs, sets text markers on the active document and lists the web sites' references.</summary>
        const string ProbeSource =
            "using System; using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DevExpress.SolriNex.VSCore;\n" +
            "using DevExpress.SolriNex.TextMarkers; using DevExpress.SolriNex.StructuralParser; using DevExpress.SolriNex.Shell;\n" +
            "using DevExpress.ZenmeRix.WebProjectInfo; using DevExpress.ZenmeRix.VCProjectInfo; using Microsoft.VisualStudio.TextManager.Interop;\n" +
            "[assembly: ZenmeRixAssembly(\"Probe\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
            "public class ProbePlugIn : IPlugIn {\n" +
            "  public void InitializePlugIn() {\n" +
            "    EventNexus.SolutionBuildStarting += delegate { Console.WriteLine(\"build starting\"); };\n" +
            "    EventNexus.SolutionBuildDone += delegate { Console.WriteLine(\"build done\"); };\n" +
            "    EventNexus.ProjectItemChanged += delegate(ProjectItemEventArgs ea) {\n" +
            "      Console.WriteLine(\"item \" + ea.Change + \" \" + ea.ProjectItem.Name + \" in \" + ea.ProjectItem.ContainingProject.Name); };\n" +
            "    EventNexus.RefactorCommand += Run; }\n" +
            "  public void FinalizePlugIn() {}\n" +
            "  static string Text(SourceRange r) { return r.Start.Line + \",\" + r.Start.Offset + \"-\" + r.End.Line + \",\" + r.End.Offset; }\n" +
            "  static int Count(string file) { IVsEnumLineMarkers e; int n, type; Guid id = DevExpress.SolriNex.Shell.Constants.IID_OnTheFlyErrorMarkerId;\n" +
            "    if (((IVsTextManager)Services.GetService<SVsTextManager, IVsTextManager>()).GetRegisteredMarkerTypeID(ref id, out type) != 0) return -1;\n" +
            "    ((IVsTextLines)VsUtils.FindTextBuffer(file)).EnumMarkers(0, 0, 0, 0, type, 1, out e); e.GetCount(out n); return n; }\n" +
            "  void Run(RefactorCommandEventArgs ea) {\n" +
            "    ea.Applied = true;\n" +
            "    if (ea.Name == \"Mark\") {\n" +
            "      EnvDTE.Document doc = Manager.DTE.ActiveDocument;\n" +
            "      TextDocument text = new TextDocument((EnvDTE.TextDocument)doc.Object(\"TextDocument\"));\n" +
            "      ITextMarker marker = TextMarkerFactory.CreateTextMarker(TextMarkerType.Error, text, new SourceRange(3, 2, 3, 11));\n" +
            "      marker.TooltipText = \"tip\";\n" +
            "      Console.WriteLine(\"marker \" + Text(marker.Range) + \" \" + marker.TooltipText + \" of \" + Count(doc.FullName));\n" +
            "      marker.Range = new SourceRange(1, 1, 1, 4);\n" +
            "      Console.WriteLine(\"moved \" + Text(marker.Range));\n" +
            "      marker.Release();\n" +
            "      Console.WriteLine(\"released, markers left \" + Count(doc.FullName));\n" +
            "      try { TextMarkerFactory.CreateTextMarker(TextMarkerType.Error, text, new SourceRange(99, 1, 99, 2)); }\n" +
            "      catch (InvalidOperationException) { Console.WriteLine(\"outside refused\"); }\n" +
            "    } else if (ea.Name == \"WebRefs\") {\n" +
            "      foreach (EnvDTE.Project p in Manager.DTE.Solution.Projects) {\n" +
            "        VsWebSite.VSWebSite site = p.Object as VsWebSite.VSWebSite;\n" +
            "        if (site == null) continue;\n" +
            "        foreach (VsWebSite.AssemblyReference r in site.References) {\n" +
            "          WebSiteReferenceInfo i = WebSiteReferenceHelper.GetWebSiteReferenceInfo(r);\n" +
            "          Console.WriteLine(\"reference \" + i.Project.Name + \"|\" + i.Name + \"|\" + System.IO.Path.GetFileName(i.FullPath) + \"|\" + i.StrongName +\n" +
            "            \"|\" + (i.ReferencedProject == null ? \"-\" : i.ReferencedProject.Name)); } }\n" +
            "    } else if (ea.Name == \"VCFiles\") {\n" +
            "      foreach (EnvDTE.Project p in Manager.DTE.Solution.Projects)\n" +
            "        if (Manager.VCProjects.IsVCProject(p)) {\n" +
            "          VCProjectInfo i = Manager.VCProjects.CreateProjectInfo(p);\n" +
            "          foreach (VCFileInfo f in i.Files)\n" +
            "            Console.WriteLine(\"vcfile \" + System.IO.Path.GetFileName(f.FullPath) + \"|\" + string.Join(\",\", f.PreprocessorDefinitions) + \"|\" + string.Join(\",\", f.IncludeDirectories));\n" +
            "          string[] m = new string[i.PredefinedMacros.Count]; i.PredefinedMacros.Keys.CopyTo(m, 0); Array.Sort(m, StringComparer.Ordinal);\n" +
            "          Console.WriteLine(\"vcproject \" + string.Join(\",\", i.PreprocessorDefinitions) + \"|\" + string.Join(\",\", m) + \"|\" + i.CompileAsNative + \"|\" +\n" +
            "            string.Join(\",\", i.IncludeDirectories) + \"|\" + string.Join(\",\", i.AdditionalIncludeDirectories) + \"|\" + i.OutputFilePath); } } } }\n";

        /// <summary>
        /// Adds Probe.dll next to Sys.dll, compiled against the automation, shell interop,
        /// text-manager interop and web-site assemblies that ProbeSource uses. The probe handles
        /// the refactor names Mark, WebRefs and VCFiles. Its Count helper returns -1 when the error
        /// marker type is not registered.
        /// </summary>
        static Sandbox NewMachineWithProbe()
        {
            Sandbox box = NewMachine();
            Compile(Path.Combine(box.Folder, "install", "SystemPlugIns", "Probe.dll"), ProbeSource, "envdte.dll",
                "Microsoft.VisualStudio.Interop.dll", "Microsoft.VisualStudio.TextManager.Interop.dll", "VsWebSite.Interop.dll");
            return box;
        }

        /// <summary>
        /// Opens a solution with a C# library, a VC project and a web site. It builds the solution,
        /// adds util.cpp to the VC project, and runs the probe's WebRefs and VCFiles commands. It
        /// then checks the build event order, the item-added event, the changed project file, and
        /// the probe's printed lines.
        /// </summary>
        [Fact]
        public void AnOpenSolutionsBuildsVCItemsAndWebSiteReferencesReachTheManagers()
        {
            using (Sandbox box = NewMachineWithProbe())
            {
                string sln = Path.Combine(box.Folder, "sln");
                Directory.CreateDirectory(Path.Combine(sln, "App"));
                // App compiles only Lib.cs; deleting that file at the end is what makes this one
                // project fail.
                File.WriteAllText(Path.Combine(sln, "App", "App.csproj"),
                    "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><OutputType>Library</OutputType></PropertyGroup>" +
                    "<ItemGroup><Compile Include=\"Lib.cs\" /></ItemGroup></Project>");
                File.WriteAllText(Path.Combine(sln, "App", "Lib.cs"), "public class Lib {}");
                Directory.CreateDirectory(Path.Combine(sln, "Native"));
                // Debug sets WIN32;_DEBUG, an include folder under $(ProjectDir), and an output
                // path built from $(OutDir) and $(ProjectName). main.cpp overrides the defines
                // with MAIN for Debug only, and Release carries just NDEBUG. util.cpp is not
                // listed here, so the AddExistingItem command is what writes it into this file.
                File.WriteAllText(Path.Combine(sln, "Native", "Native.vcproj"),
                    "<VisualStudioProject ProjectType=\"Visual C++\" Version=\"9.00\" Name=\"Native\"><Configurations>" +
                    "<Configuration Name=\"Debug|Win32\" OutputDirectory=\"$(SolutionDir)$(ConfigurationName)\" ManagedExtensions=\"1\"><Tool Name=\"VCCLCompilerTool\" PreprocessorDefinitions=\"WIN32;_DEBUG\" AdditionalIncludeDirectories=\"$(ProjectDir)inc\" CompileAs=\"1\"/>" +
                    "<Tool Name=\"VCLinkerTool\" OutputFile=\"$(OutDir)\\$(ProjectName).exe\" TargetMachine=\"1\"/></Configuration>" +
                    "<Configuration Name=\"Release|Win32\"><Tool Name=\"VCCLCompilerTool\" PreprocessorDefinitions=\"NDEBUG\"/></Configuration></Configurations><Files>" +
                    "<Filter Name=\"Source Files\"><File RelativePath=\".\\main.cpp\"><FileConfiguration Name=\"Debug|Win32\"><Tool Name=\"VCCLCompilerTool\" PreprocessorDefinitions=\"MAIN\"/>" +
                    "</FileConfiguration></File></Filter></Files></VisualStudioProject>");
                File.WriteAllText(Path.Combine(sln, "Native", "main.cpp"), "int main() { return 0; }");
                File.WriteAllText(Path.Combine(sln, "Native", "util.cpp"), "int util() { return 1; }");
                Directory.CreateDirectory(Path.Combine(sln, "Site", "Bin"));
                File.WriteAllText(Path.Combine(sln, "Site", "Default.aspx"), "<html></html>");
                // The site's Bin folder holds a real App.dll built from the same class and a
                // Broken.dll that is plain text. This gives reference info for both a readable and
                // an unreadable assembly.
                Compile(Path.Combine(sln, "Site", "Bin", "App.dll"), "public class Lib {}");
                File.WriteAllText(Path.Combine(sln, "Site", "Bin", "Broken.dll"), "not an assembly");
                // IDE-wide include folder for the Win32 platform. The expected output shows
                // $(PlatformName) expanded to Win32.
                box.SetKey("LocalMachine", @"Software\Microsoft\VisualStudio\9.0\VC\VC_OBJECTS_PLATFORM_INFO\Win32\Directories", "Include Dirs", @"C:\sdk\$(PlatformName)");
                // Each Project line gives a project-type GUID, a display name, a path relative to
                // the solution and a project GUID. The web site's path is its folder.
                File.WriteAllText(Path.Combine(sln, "All.sln"), "Microsoft Visual Studio Solution File, Format Version 10.00\r\n" +
                    "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\r\nEndProject\r\n" +
                    "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"Native\", \"Native\\Native.vcproj\", \"{22222222-2222-2222-2222-222222222222}\"\r\nEndProject\r\n" +
                    "Project(\"{E24C65DC-7377-472B-9ABA-BC803B73C61A}\") = \"Site\", \"Site\\\", \"{33333333-3333-3333-3333-333333333333}\"\r\nEndProject\r\n");
                // Commands run in the order given after the solution opens. The VCFiles listing
                // therefore comes after util.cpp has been added and already includes it.
                string output = DevEnv(box, "\"" + Path.Combine(sln, "All.sln") + "\" /command \"Build.BuildSolution\" /command \"Project.AddExistingItem " +
                    Path.Combine(sln, "Native", "util.cpp") + "\" /command \"SolriNex.Refactor WebRefs\" /command \"SolriNex.Refactor VCFiles\"");
                // The summary must sit strictly between the starting and done events, and 3
                // succeeded means all three projects built.
                int start = output.IndexOf("build starting"), summary = output.IndexOf("Build: 3 succeeded, 0 failed"), done = output.IndexOf("build done");
                Assert.True(start >= 0 && summary > start && done > summary, output);
                Assert.Contains("item Added util.cpp in Native", output);
                Assert.Contains("util.cpp", File.ReadAllText(Path.Combine(sln, "Native", "Native.vcproj")));
                // The VC project's files in its active configuration, a file's own settings before the configuration's.
                string inc = Path.Combine(sln, "Native", "inc");
                // With inc as the Native folder's inc subfolder, main.cpp shows only MAIN while
                // util.cpp inherits WIN32,_DEBUG. Both show $(ProjectDir)inc expanded to the same
                // path.
                Assert.Contains("vcfile main.cpp|MAIN|" + inc + Environment.NewLine + "vcfile util.cpp|WIN32,_DEBUG|" + inc, output);
                // Its own settings there: compiled as managed C (no __cplusplus) for x86, the IDE's include folders for its platform.
                Assert.Contains("vcproject WIN32,_DEBUG|_M_IX86,_WIN32|False|C:\\sdk\\Win32|" + inc + "|" + Path.Combine(sln, "Debug\\Native.exe"), output);
                // App.dll resolves to the solution's App project, shown in the last field. Its
                // strong-name field prints empty.
                Assert.Contains("reference Site|App|App.dll||App", output);
                // An unreadable strong name leaves the other fields filled.
                Assert.Contains("reference Site|Broken|Broken.dll||-", output);

                // A project whose file is gone fails the build, and the build still ends.
                File.Delete(Path.Combine(sln, "App", "Lib.cs"));
                // Only a build runs this time, so 2 succeeded, 1 failed counts the whole solution,
                // with App as the failure.
                output = DevEnv(box, "\"" + Path.Combine(sln, "All.sln") + "\" /command \"Build.BuildSolution\"");
                Assert.Contains("Build: 2 succeeded, 1 failed", output);
                Assert.Contains("build done", output);
            }
        }

        [Fact]
        public void ATextMarkerOnAnOpenDocumentReadsBackAndReleaseRemovesIt()
        {
            using (Sandbox box = NewMachineWithProbe())
            {
                // The probe's Count looks up its marker type through GetRegisteredMarkerTypeID and
                // returns -1 when that lookup fails. This registration is what lets the lookup
                // succeed and the count read 1.
                box.SetKey("LocalMachine", @"Software\Microsoft\VisualStudio\9.0\Text Editor\External Markers\{5e2f6c8a-3b61-4d2e-9a0b-1c7d3e4f5a05}", "", "Error");
                string file = Path.Combine(box.Folder, "Code.cs");
                File.WriteAllText(file, "class Code\n{\n\tint field;\n}\n");
                string output = DevEnv(box, "\"" + file + "\" /command \"SolriNex.Refactor Mark\"");
                Assert.Contains("marker 3,2-3,11 tip of 1", output);
                Assert.Contains("moved 1,1-1,4", output);
                Assert.Contains("released, markers left 0", output);
                Assert.Contains("outside refused", output);
            }
        }
    }
}
