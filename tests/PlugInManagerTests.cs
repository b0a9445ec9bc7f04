/*
 * Drives the plug-in manager end to end in separate processes. Each test builds a throwaway
 * install folder that holds the manager's system plug-in and small generated plug-ins, then
 * compiles the Host source below into host.exe. It runs that host under mono with a list of steps
 * as arguments. Host.Main reads the arguments in order and works the loader, the options dialog or
 * the tool window, writing rows, button states and load abilities to standard output. RunHost
 * collects that output and fails the test on a non-zero exit code, and the tests assert on exact
 * substrings of it.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>
    /// The plug-in manager (018) as the add-in joins it: a host built here starts the loader (016) on
    /// an install folder holding bin/SystemPlugIns/DXPlugInManager.dll and test plug-ins, then opens
    /// the options dialog at the page the loader registered, or creates the registered tool window
    /// as the IDE does, and works them as a user would (rows, check boxes, tool bar buttons).
    /// </summary>
    public class PlugInManagerTests
    {
        /// <summary>
        /// NewMachine and the last test write InstallPath (LocalMachine) and SettingsPath
        /// (CurrentUser) under this key in the sandbox registry that RunHost points the host at
        /// through MONO_REGISTRY_PATH.
        /// </summary>
        const string Root = @"Software\ZenmeRix";

        /// <summary>
        /// Source of host.exe. Main sets a created control as the synchronization object before it
        /// builds the LoaderEngine, then runs the steps in argument order. Each step is split on
        /// ':' into a name and its parameters. The grid is looked up again from the current view
        /// before every step, so rows, focus, set and check need an earlier page or window step.
        /// Column and Row throw on a missing header or assembly name, which ends the run with a
        /// non-zero exit. The check step calls the protected mouse handlers by reflection at the
        /// cell's centre.
        /// </summary>
        const string Host = @"
using System; using System.IO; using System.Windows.Forms;
using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DevExpress.ZenmeRix.Loader;
class Feedback : IFeedback {
    public string SubTitle { get; set; } public string Message { get; set; }
    public void ClearSubTitle() {} public void ClearMessage() {} public void ClearProgress() {} public void UpdateProgress(int p, int m) {}
}
static class Host {
    static T Find<T>(Control c) where T : Control {
        foreach (Control x in c.Controls) { if (x is T) return (T)x; T r = Find<T>(x); if (r != null) return r; }
        return null;
    }
    static int Column(DataGridView g, string caption) {
        foreach (DataGridViewColumn c in g.Columns) if (c.HeaderText == caption) return c.Index;
        throw new Exception(""no column "" + caption);
    }
    static int Row(DataGridView g, string name) {
        int col = Column(g, ""Assembly"");
        foreach (DataGridViewRow r in g.Rows) if ((string)r.Cells[col].FormattedValue == name) return r.Index;
        throw new Exception(""no row "" + name);
    }
    static int Main(string[] args) {
        Control ui = new Control(); ui.CreateControl();
        DevExpress.SolriNex.Core.SolriNex.Synchronization = ui;
        LoaderEngine loader = new LoaderEngine(new Feedback());
        DevExpress.SolriNex.Core.SolriNex.LoaderEngine = loader;
        OptionsDialog dialog = null;
        Control view = null;
        foreach (string arg in args) {
            string[] step = arg.Split(':');
            DataGridView grid = view == null ? null : Find<DataGridView>(view);
            switch (step[0]) {
                case ""start"": loader.StartUp(); break;
                case ""page"":
                    dialog = new OptionsDialog(); dialog.Show(); dialog.SelectPage(step[1]); view = dialog;
                    break;
                case ""window"": {
                    // As the IDE creates a registered tool window: the control by its type, on a window that is then shown.
                    foreach (Type t in DevExpress.SolriNex.Core.SolriNex.ToolWindows.Types)
                        if (ToolWindowServices.GetTitle(t) == step[1]) view = (Control)Activator.CreateInstance(t);
                    Form form = new Form(); view.Dock = DockStyle.Fill; form.Controls.Add(view); form.Show();
                    break;
                }
                case ""rows"":
                    Application.DoEvents();
                    foreach (DataGridViewRow r in grid.Rows) {
                        Console.Write(""row"");
                        foreach (DataGridViewCell c in r.Cells) Console.Write(""|"" + grid.Columns[c.ColumnIndex].HeaderText + ""="" + c.FormattedValue);
                        Console.WriteLine();
                    }
                    break;
                case ""focus"": grid.CurrentCell = grid.Rows[Row(grid, step[1])].Cells[0]; Application.DoEvents(); break;
                case ""set"": grid.Rows[Row(grid, step[1])].Cells[Column(grid, step[2])].Value = Enum.Parse(typeof(PlugInLoadType), step[3]); break;
                case ""check"": {
                    // A click (down, up, click) in the middle of the cell.
                    System.Drawing.Rectangle r = grid.GetCellDisplayRectangle(Column(grid, step[2]), Row(grid, step[1]), false);
                    MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
                    foreach (string m in new[] { ""OnMouseDown"", ""OnMouseUp"", ""OnMouseClick"" })
                        typeof(Control).GetMethod(m, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { e });
                    break;
                }
                case ""click"":
                    foreach (ToolStripItem item in Find<ToolStrip>(view).Items)
                        if (item.Text == step[1]) { Console.WriteLine(""button "" + item.Text + "" "" + (item.Enabled ? ""enabled"" : ""disabled"")); item.PerformClick(); }
                    Application.DoEvents();
                    break;
                case ""down"": // the Down key in the focused row's item tree
                    typeof(Control).GetMethod(""OnKeyDown"", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(Find<DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList>(view), new object[] { new KeyEventArgs(Keys.Down) });
                    break;
                case ""shown"": Console.WriteLine(""shown "" + Find<TreeView>(dialog).SelectedNode.FullPath); break;
                case ""commit"": dialog.CommitPages(); break;
                case ""abilities"":
                    foreach (IPlugInAssembly a in ((ILoaderEngine)loader).PlugIns)
                        Console.WriteLine(""ability "" + a.Name + "" "" + a.LoadAbility + "" "" + a.LoadAbilityAfterRestart + "" "" + a.LoadType);
                    break;
                case ""unload"": loader.UnloadAll(); break;
            }
        }
        return 0;
    }
}";

        /// <summary>
        /// Builds a generated source against the three named assemblies plus System.Drawing, whose
        /// path is taken from the test's own runtime; it produces a library unless exe is set.
        /// </summary>
        static void Compile(string output, string source, bool exe = false)
        {
            Sandbox.Compile(output, source, exe, "DevExpress.SolriNex.Core.dll", "DevExpress.ZenmeRix.dll", "DevExpress.ZenmeRix.Controls.dll",
                typeof(System.Drawing.Point).Assembly.Location);
        }

        /// <summary>A plug-in assembly whose plug-in says when it is created.</summary>
        static void PlugIn(string install, string name, string attributeArguments)
        {
            // Writes PlugIns/<name>.dll. attributeArguments are pasted verbatim after the name and
            // type, so they must be valid C# for the attribute's remaining constructor parameters.
            // The constructor prints "create <name>", which is how tests see the moment the loader
            // instantiates a plug-in; name B gives class BPlugIn printing "create B".
            Compile(Path.Combine(install, "PlugIns", name + ".dll"),
                "using System; using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core;\n" +
                "[assembly: ZenmeRixAssembly(\"" + name + "\", ZenmeRixAssemblyType.ZenmeRixPlugIn, " + attributeArguments + ")]\n" +
                "public class " + name + "PlugIn : IPlugIn { public " + name + "PlugIn() { Console.WriteLine(\"create " + name + "\"); }\n" +
                "  public void InitializePlugIn() {} public void FinalizePlugIn() {} }\n");
        }

        /// <summary>An install folder with the plug-in manager as its system plug-in, the plug-ins
        /// A (Startup), B (OnDemand) and C (OnDemand, LoadAbility Always), profiled by a first start.</summary>
        static Sandbox NewMachine(out string settings)
        {
            // The box owns the folder; the caller disposes it with using, which every test here
            // does.
            Sandbox box = new Sandbox();
            string install = Path.Combine(box.Folder, "install");
            settings = Path.Combine(box.Folder, "settings");
            Directory.CreateDirectory(Path.Combine(install, "SystemPlugIns"));
            // The manager is the only DLL put in SystemPlugIns, and the test plug-ins go to
            // PlugIns, which is why the first test expects the system row to follow the plug-in
            // rows.
            File.Copy(Sandbox.Bin("SystemPlugIns/DXPlugInManager.dll"), Path.Combine(install, "SystemPlugIns", "DXPlugInManager.dll"));
            PlugIn(install, "A", "PlugInLoadType.Startup");
            PlugIn(install, "B", "PlugInLoadType.OnDemand");
            // Only C gets LoadAbilityType.Always; the tool-window test expects C to be the one row
            // that window lists, so A and B must keep the default ability.
            PlugIn(install, "C", "PlugInLoadType.OnDemand, LoadAbilityType.Always, \"\", \"\"");
            // The settings folder named here is where the commit writes
            // Loader/plugin-profiles.xml, which the first test reads back.
            box.SetKey("LocalMachine", Root, "InstallPath", install);
            box.SetKey("CurrentUser", Root, "SettingsPath", settings);
            Compile(Path.Combine(box.Folder, "host.exe"), Host, true);
            // A first start-and-unload run profiles the machine before any test's own run. Its
            // output is discarded, but a failing exit still fails the test through RunHost's
            // assertion.
            RunHost(box, "start unload");
            return box;
        }

        static string RunHost(Sandbox box, string steps)
        {
            // The steps string is passed as the argument line, so a step that contains spaces must
            // be quoted, as in "page:Plug-in Manager".
            ProcessStartInfo info = new ProcessStartInfo("mono", "host.exe " + steps);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.WorkingDirectory = box.Folder;
            // The host's registry is the sandbox's, HOME keeps per-user files inside the box, and
            // MONO_PATH lets the host resolve the add-in assemblies from Sandbox.Root's bin
            // folder.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = box.RegistryPath;
            info.EnvironmentVariables["HOME"] = box.Home;
            info.EnvironmentVariables["MONO_PATH"] = Path.Combine(Sandbox.Root, "bin");
            using (Process process = Process.Start(info))
            {
                // Both pipes are drained asynchronously before the wait, so a host that fills one
                // of them cannot block while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // A host still running after 60000 ms is killed, and the test fails with
                // TimeoutException instead of hanging.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("the host did not end");
                }
                // The assertion message carries both streams, so a crash inside the host shows its
                // exception text.
                Assert.True(process.ExitCode == 0, output.Result + error.Result);
                // Carriage returns are removed so the expectations can end lines with \n alone.
                return output.Result.Replace("\r", "");
            }
        }

        /// <summary>
        /// Edits made in the options page must reach the loader at once, reach the profile on
        /// commit, and take effect on the next start.
        /// </summary>
        [Fact]
        public void TheOptionsPageListsTheAssembliesAndItsEditsReachTheLoaderAndTheProfile()
        {
            string settings;
            using (Sandbox box = NewMachine(out settings))
            {
                // Lists the rows, ticks Load Disable After Restart on B and Load Disable on A,
                // sets C's Load Type to Startup, commits the dialog, and then prints each
                // assembly's current ability, after-restart ability and load type.
                string output = RunHost(box, "start \"page:Plug-in Manager\" rows " +
                    "\"check:B:Load Disable After Restart\" \"check:A:Load Disable\" \"set:C:Load Type:Startup\" commit abilities unload");
                // A is Startup, so the start step has already loaded it; the match stops at "Load
                // Time=" because the time varies between runs.
                Assert.Contains("row|Group=ZenmeRixPlugIn|Assembly=A|Load Type=Startup|Load State=Loaded|Load Time=", output);
                Assert.Contains("|Assembly=B|Load Type=Demand|Load State=Unloaded|", output);
                Assert.Contains("|Assembly=DXPlugInManager|Load Type=Startup|Load State=Loaded|", output);
                // At least one row shows both boxes unticked and the status Unspecified, which are
                // the defaults before the edits.
                Assert.Contains("|Load Disable=False|Load Disable After Restart=False|Evaluation Status=Unspecified", output);
                // The system plug-ins follow the plug-ins.
                Assert.True(output.IndexOf("Assembly=C|") < output.IndexOf("Assembly=DXPlugInManager|"), output);
                // The dialog's commit writes the edits: a disabled load is the load ability None, now or after a restart.
                Assert.Contains("ability A None CanLoad Startup\n", output);
                // B's tick only affects the next start, so its current ability stays CanLoad and
                // its after-restart ability becomes None.
                Assert.Contains("ability B CanLoad None Demand\n", output);
                // C keeps Always both now and after restart, and the set step changed its load
                // type to Startup.
                Assert.Contains("ability C Always Always Startup\n", output);
                // The search starts at B's <name> element, so Element reads B's own
                // load_ability_type and not the first one in the file.
                string profile = File.ReadAllText(Path.Combine(settings, "Loader", "plugin-profiles.xml"));
                int b = profile.IndexOf("<name>B</name>");
                Assert.Equal("None", Element(profile.Substring(b), "load_ability_type"));

                // After the restart B's ability is None (its check shown), C loads at start up.
                output = RunHost(box, "start \"page:Plug-in Manager\" rows unload");
                // In a fresh process B is still OnDemand and is not loaded at start.
                Assert.Contains("|Assembly=B|Load Type=Demand|Load State=Unloaded|Load Time=", output);
                Assert.Matches(@"Assembly=B\|[^\n]*\|Load Disable=True\|Load Disable After Restart=True\|", output);
                // C, now Startup, is created by this run's start step, which the first run did not
                // do.
                Assert.Contains("create C\n", output);
            }
        }

        /// <summary>
        /// Returns the text between the first &lt;name&gt; and the following &lt;/name&gt;. For
        /// "load_ability_type" (17 characters) found at index i, start is i + 19, which skips
        /// '&lt;', the name and '&gt;'. The tag must be present in xml.
        /// </summary>
        static string Element(string xml, string name)
        {
            int start = xml.IndexOf("<" + name + ">") + name.Length + 2;
            return xml.Substring(start, xml.IndexOf("</" + name + ">", start) - start);
        }

        [Fact]
        public void LoadAssemblyOnThePageForcesTheLoadOfTheFocusedAssemblyAndTheListShowsIt()
        {
            string settings;
            using (Sandbox box = NewMachine(out settings))
            {
                // Focuses A and clicks Load Assembly, then does the same for B; the click step
                // prints the button's state before each click.
                string output = RunHost(box, "start \"page:Plug-in Manager\" focus:A \"click:Load Assembly\" focus:B \"click:Load Assembly\" rows unload");
                // A is loaded already: the button is off for it.
                Assert.Contains("button Load Assembly disabled\nbutton Load Assembly enabled\ncreate B\n", output);
                Assert.Contains("|Assembly=B|Load Type=Demand|Load State=Loaded|", output);
            }
        }

        [Fact]
        public void GoToOptionPageShowsThePageOfTheFocusedFeatureInTheOpenDialog()
        {
            string settings;
            using (Sandbox box = NewMachine(out settings))
            {
                // D has an options page and registers it as a feature.
                string install = Path.Combine(box.Folder, "install");
                // D is compiled after NewMachine's profiling run. Its constructor registers the
                // demandable feature "D Page", and DPage's static GetCategory and GetPageName
                // place the page under Test.
                Compile(Path.Combine(install, "PlugIns", "D.dll"), "using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core;\n" +
                    "[assembly: ZenmeRixAssembly(\"D\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
                    "public class DPlugIn : IPlugIn { public DPlugIn() { ((ILoaderService)DevExpress.SolriNex.Core.SolriNex.LoaderEngine).RegisterDemandableItem(DemandType.Feature, \"D Page\"); }\n" +
                    "  public void InitializePlugIn() {} public void FinalizePlugIn() {} }\n" +
                    "public class DPage : OptionsPage { public static string GetCategory() { return \"Test\"; } public static string GetPageName() { return \"D Page\"; } }\n");
                // After D is focused, down moves to the next node of its item tree, where the D
                // Page feature is expected, before Go to OptionPage is clicked on the already open
                // dialog.
                string output = RunHost(box, "start \"page:Plug-in Manager\" focus:D down \"click:Go to OptionPage\" shown unload");
                // The expected path joins the category and the page with a backslash, as
                // TreeNode.FullPath does with its default separator.
                Assert.Contains("button Go to OptionPage enabled\nshown Test\\D Page\n", output);
            }
        }

        [Fact]
        public void TheToolWindowListsTheAlwaysLoadableAssembliesAndLoadsOneOnRequest()
        {
            string settings;
            using (Sandbox box = NewMachine(out settings))
            {
                // The window step creates the registered tool-window type titled Plug-in Manager.
                // Rows are printed before and after C is loaded.
                string output = RunHost(box, "start \"window:Plug-in Manager\" rows focus:C \"click:Load Assembly\" rows unload");
                // Splitting on "button " separates the output printed before the click from what
                // followed it; lists[0] also holds the output of the start step.
                string[] lists = output.Split(new[] { "button " }, StringSplitOptions.None);
                // Only A, the Startup plug-in, was created at start. The window lists C alone,
                // with just the Assembly and Load State columns.
                Assert.Equal("create A\nrow|Assembly=C|Load State=Unloaded\n", lists[0]);
                Assert.Contains("Load Assembly enabled\ncreate C\nrow|Assembly=C|Load State=Loaded\n", lists[1]);
            }
        }
        [Fact]
        public void TheIdeShowsAndHidesTheToolWindowThroughItsStaticMethods()
        {
            // No host here: the IDE runs with the add-in installed, so only the manager and Caller
            // are placed in the install folder.
            using (Sandbox box = new Sandbox())
            {
                string install = Path.Combine(box.Folder, "install");
                Directory.CreateDirectory(Path.Combine(install, "PlugIns"));
                string manager = Path.Combine(install, "SystemPlugIns", "DXPlugInManager.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(manager));
                File.Copy(Sandbox.Bin("SystemPlugIns/DXPlugInManager.dll"), manager);
                // A plug-in that calls ShowWindow or HideWindow when the add-in's command names it.
                CompilerParameters options = new CompilerParameters(new[] { "System.dll", Sandbox.Bin("DevExpress.SolriNex.Core.dll"),
                    Sandbox.Bin("Microsoft.VisualStudio.Interop.dll"), Sandbox.Bin("DevExpress.SolriNex.PlugInCore.dll"), "System.Windows.Forms.dll", manager }, Path.Combine(install, "SystemPlugIns", "Caller.dll"));
                // Caller is compiled here against the copied manager DLL, for
                // LoadAssemblyToolWindow, and the interop assembly, for EnvDTE.Window. It is
                // written to SystemPlugIns beside the manager and prints the window's caption and
                // visibility after each call.
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                    "using System; using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DX_PlugInManager;\n" +
                    "[assembly: ZenmeRixAssembly(\"Caller\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]\n" +
                    "public class CallerPlugIn : IPlugIn {\n" +
                    "  public void InitializePlugIn() { EventNexus.RefactorCommand += Command; }\n" +
                    "  public void FinalizePlugIn() { EventNexus.RefactorCommand -= Command; }\n" +
                    "  static void Command(RefactorCommandEventArgs ea) {\n" +
                    "    EnvDTE.Window w = ea.Name == \"show\" ? LoadAssemblyToolWindow.ShowWindow() : LoadAssemblyToolWindow.HideWindow();\n" +
                    "    Console.WriteLine(ea.Name + \" \" + w.Caption + \" \" + w.Visible); ea.Applied = true; } }\n");
                // The first compiler error becomes the failure message.
                Assert.False(results.Errors.HasErrors, results.Errors.Count > 0 ? results.Errors[0].ToString() : "");
                box.SetKey("LocalMachine", Root, "InstallPath", install);
                box.SetKey("CurrentUser", Root, "SettingsPath", Path.Combine(box.Folder, "settings"));
                box.InstallAddIn();

                // Three commands in order: show, hide, then show again. The second show must make
                // the window visible again after it was hidden.
                int rc = box.Run("devenv.exe", "/command \"SolriNex.Refactor show\" /command \"SolriNex.Refactor hide\" /command \"SolriNex.Refactor show\"");
                string output = box.Output.Result.Replace("\r", "");
                Assert.True(rc == 0, output + box.Error.Result);
                Assert.Contains("show Plug-in Manager True\nhide Plug-in Manager False\nshow Plug-in Manager True\n", output);
            }
        }
    }
}
