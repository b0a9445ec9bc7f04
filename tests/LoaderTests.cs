/*
 * Tests the plug-in loader as a separate process. A host program compiled here creates a
 * LoaderEngine, runs the steps named on its command line and prints what happened. Each test
 * compiles plug-in assemblies with chosen load attributes into a sandbox install folder. RunHost
 * starts the host under Mono with the sandbox's registry, home and library path. The tests then
 * check the printed lines and the profile and options files left in the settings folder, which
 * later runs in the same sandbox read again.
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
    /// The plug-in loader (016) run as a process: a small host program, built here, creates the
    /// LoaderEngine and runs the steps named on its command line against plug-in assemblies that the
    /// tests also build, in a sandbox with its own install folder, settings and registry.
    /// </summary>
    public class LoaderTests
    {
        /// <summary>
        /// The loader's key in both hives: NewMachine writes InstallPath under LocalMachine and
        /// SettingsPath under CurrentUser.
        /// </summary>
        const string Root = @"Software\ZenmeRix";

        /// <summary>
        /// Host source, in a verbatim string with doubled quotes. Each argument is one step, split
        /// at ':' into a verb and its arguments: service:Svc prints "service " plus
        /// DemandService("Svc"), and loadtype:Sys:Idle writes "[Sys]" and "LoadType=Idle" to the
        /// user data file. A sync argument anywhere makes a created control the Synchronization
        /// object before the loader exists. The list step prints one "list file state" line per
        /// assembly, then pages, tool windows and groups, and ends with "end list".
        /// </summary>
        const string Host = @"
using System; using System.IO; using System.Windows.Forms;
using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core; using DevExpress.ZenmeRix.Loader;
class Feedback : IFeedback {
    public string SubTitle { get; set; } public string Message { get; set; }
    public void ClearSubTitle() {} public void ClearMessage() {} public void ClearProgress() {} public void UpdateProgress(int p, int m) {}
}
static class Host {
    static bool reloaded;
    static int Main(string[] args) {
        if (Array.IndexOf(args, ""sync"") >= 0) {
            Control ui = new Control(); ui.CreateControl();
            DevExpress.SolriNex.Core.SolriNex.Synchronization = ui;
        }
        LoaderEngine loader = new LoaderEngine(new Feedback());
        DevExpress.SolriNex.Core.SolriNex.LoaderEngine = loader;
        EventNexus.OptionsChanged += delegate { Console.WriteLine(""options reloaded""); reloaded = true; };
        foreach (string arg in args) {
            string[] step = arg.Split(':');
            switch (step[0]) {
                case ""start"": loader.StartUp(); break;
                case ""idle"": loader.TriggerIdle(); break;
                case ""service"": Console.WriteLine(""service "" + loader.DemandService(step[1])); break;
                case ""event"": Console.WriteLine(""event "" + loader.DemandEvent(step[1])); break;
                case ""list"": List(loader); break;
                case ""unload"": loader.UnloadAll(); break;
                case ""loadtype"": {
                    string file = Path.Combine(ZenmeRixPaths.GetInstance().SettingsPreferredPath, Path.Combine(""Loader"", ""PlugIn User Data.ini""));
                    File.WriteAllText(file, ""["" + step[1] + ""]\nLoadType="" + step[2] + ""\n"");
                    break;
                }
                case ""pulse"": {
                    // What another process's UnloadAll does: pulse the named event after storing its settings.
                    System.Threading.Thread.Sleep(300);
                    System.Threading.EventWaitHandle changed = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, ""SolriNexSettingsLoaderChangedEvent"");
                    DevExpress.SolriNex.Win32.NativeMethods.PulseEvent(changed.SafeWaitHandle);
                    DateTime end = DateTime.Now.AddSeconds(5);
                    while (!reloaded && DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                    break;
                }
            }
        }
        return 0;
    }
    static void List(ILoaderEngine loader) {
        Print(""system"", loader.SystemPlugIns); Print(""plugins"", loader.PlugIns);
        Print(""evaluation"", loader.EvaluationAssemblies); Print(""expired"", loader.ExpiredAssemblies); Print(""future"", loader.FutureAssemblies);
        Console.WriteLine(""unloaded left "" + ((PlugInAssemblyCollection)loader.PlugIns).HasUnloadedPlugIns);
        foreach (Type t in DevExpress.SolriNex.Core.SolriNex.Options.Pages) Console.WriteLine(""page "" + t.Name);
        foreach (Type t in DevExpress.SolriNex.Core.SolriNex.ToolWindows.Types) Console.WriteLine(""toolwindow "" + t.Name);
        foreach (string g in EventNexus.EventGroups) Console.WriteLine(""group "" + g);
        Console.WriteLine(""end list"");
    }
    static void Print(string list, IPlugInAssemblyCollection plugIns) {
        foreach (IPlugInAssembly a in plugIns)
            Console.WriteLine(list + "" "" + Path.GetFileNameWithoutExtension(a.FileName) + "" "" + a.State);
    }
}";

        /// <summary>A plug-in assembly: one IPlugIn that says when it is created and finalized and
        /// runs the given registration code in its constructor.</summary>
        static string PlugIn(string name, string attributes, string register = "", string more = "")
        {
            return "using System; using DevExpress.SolriNex.Common; using DevExpress.SolriNex.Core;\n" + attributes +
                "\n[assembly: System.Reflection.AssemblyVersion(\"1.2.3.4\")]\n" +
                "public class " + name + "PlugIn : IPlugIn {\n" +
                "  public " + name + "PlugIn() { Console.WriteLine(\"create " + name + "\"); ILoaderService loader = (ILoaderService)DevExpress.SolriNex.Core.SolriNex.LoaderEngine; " + register + " }\n" +
                "  public void InitializePlugIn() {}\n" +
                "  public void FinalizePlugIn() { Console.WriteLine(\"finalize " + name + "\"); }\n}\n" + more;
        }

        static string Attribute(string name, string loadType, string dates = "")
        {
            // Without dates, only the name and load type are passed. With dates,
            // LoadAbilityType.Full goes before them: Attribute("Old", "Startup", the two quoted
            // dates 2000-01-01 and 2000-02-01) gives ZenmeRixAssembly("Old",
            // ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup, LoadAbilityType.Full,
            // "2000-01-01", "2000-02-01").
            return "[assembly: ZenmeRixAssembly(\"" + name + "\", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType." + loadType +
                (dates.Length > 0 ? ", LoadAbilityType.Full, " + dates : "") + ")]";
        }

        static void Compile(string output, string source, bool exe = false)
        {
            // The host and every plug-in reference the same two libraries.
            Sandbox.Compile(output, source, exe, "DevExpress.SolriNex.Core.dll", "DevExpress.ZenmeRix.dll");
        }

        /// <summary>A sandbox whose install folder and settings folder are its own, with the host built in it.</summary>
        static Sandbox NewMachine(out string install, out string settings)
        {
            Sandbox box = new Sandbox();
            // Both folders sit inside the sandbox, so every run in one test shares one profile and
            // options store.
            install = Path.Combine(box.Folder, "install");
            settings = Path.Combine(box.Folder, "settings");
            Directory.CreateDirectory(Path.Combine(install, "PlugIns"));
            Directory.CreateDirectory(Path.Combine(install, "SystemPlugIns"));
            box.SetKey("LocalMachine", Root, "InstallPath", install);
            box.SetKey("CurrentUser", Root, "SettingsPath", settings);
            Compile(Path.Combine(box.Folder, "host.exe"), Host, true);
            return box;
        }

        /// <summary>Runs the host with the steps given and returns what it printed.</summary>
        static string RunHost(Sandbox box, string steps)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "host.exe " + steps);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.WorkingDirectory = box.Folder;
            // MONO_REGISTRY_PATH points registry access at the sandbox's registry, HOME moves the
            // user's home there, and MONO_PATH lets the host find the referenced libraries in bin.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = box.RegistryPath;
            info.EnvironmentVariables["HOME"] = box.Home;
            info.EnvironmentVariables["MONO_PATH"] = Path.Combine(Sandbox.Root, "bin");
            using (Process process = Process.Start(info))
            {
                // Both streams are read asynchronously before the wait, so a host that fills one
                // pipe cannot stall while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // A host still running after 60 s is killed, and the test fails with a timeout
                // instead of hanging.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("the loader host did not end (UnloadAll must stop its watcher thread)");
                }
                // A nonzero exit fails the test, with everything the host printed as the message.
                Assert.True(process.ExitCode == 0, output.Result + error.Result);
                // Carriage returns are dropped so that the assertions can match lines that end in
                // a bare "\n".
                return output.Result.Replace("\r", "");
            }
        }

        /// <summary>Writes the values of the loader's registry key: name, Mono type ("string", "int"), value, ...</summary>
        static void SetValues(Sandbox box, string hive, params string[] nameTypeValue)
        {
            SetKeyValues(box, hive, Root, nameTypeValue);
        }
        /// <summary>
        /// Each name, type, value triple becomes one value element in the key folder's values.xml.
        /// For example, "LoadDXPlugInsOnly", "int", "1" gives an element of type int with the text
        /// 1. File.WriteAllText replaces any file already there, which is why the callers pass
        /// InstallPath or SettingsPath again.
        /// </summary>
        static void SetKeyValues(Sandbox box, string hive, string key, params string[] nameTypeValue)
        {
            Directory.CreateDirectory(box.KeyFolder(hive, key));
            StringBuilder xml = new StringBuilder("<values>\n");
            for (int i = 0; i < nameTypeValue.Length; i += 3)
                xml.AppendFormat("<value name=\"{0}\"\ntype=\"{1}\">{2}</value>\n", nameTypeValue[i], nameTypeValue[i + 1], nameTypeValue[i + 2]);
            File.WriteAllText(Path.Combine(box.KeyFolder(hive, key), "values.xml"), xml.Append("</values>\n").ToString());
        }

        [Fact]
        public void LoaderProfilesPlugInsThenLoadsThemByLoadTypeDemandAndEvent()
        {
            string install, settings;
            using (Sandbox box = NewMachine(out install, out settings))
            {
                // Sys is a Startup system plug-in with an options page and a tool window. Idle,
                // Dem and Evt load on idle, on demand of service Svc, and on the SolutionOpened
                // event.
                Compile(Path.Combine(install, "SystemPlugIns", "Sys.dll"), PlugIn("Sys", Attribute("Sys", "Startup"), "",
                    "public class SysPage : OptionsPage { public static string GetCategory() { return \"Core\"; } public static string GetPageName() { return \"Sys\"; } }\n" +
                    "public class SysWindow : System.Windows.Forms.UserControl, IToolWindowPlugIn { public void InitializePlugIn() {} public void FinalizePlugIn() {} }"));
                Compile(Path.Combine(install, "PlugIns", "Idle.dll"), PlugIn("Idle", Attribute("Idle", "Idle")));
                Compile(Path.Combine(install, "PlugIns", "Dem.dll"), PlugIn("Dem", Attribute("Dem", "Demand"),
                    "loader.RegisterDemandableItem(DemandType.Service, \"Svc\");"));
                Compile(Path.Combine(install, "PlugIns", "Evt.dll"), PlugIn("Evt", Attribute("Evt", "Demand"),
                    "loader.RegisterEvent(\"SolutionOpened\", \"Solution\");"));

                // First start: nothing is profiled yet, so every plug-in is loaded and profiled at once.
                string first = RunHost(box, "start list unload");
                // Each plug-in is created at start and then finalized by the unload step.
                foreach (string name in new[] { "Sys", "Idle", "Dem", "Evt" })
                {
                    Assert.Contains("create " + name + "\n", first);
                    Assert.Contains("finalize " + name + "\n", first);
                }
                Assert.Contains("system Sys Loaded\n", first);
                Assert.Contains("page SysPage\n", first);
                Assert.Contains("toolwindow SysWindow\n", first);
                // The profile from this first run records the assembly version and the Svc service
                // that Dem registered.
                string profile = File.ReadAllText(Path.Combine(settings, "Loader", "plugin-profiles.xml"));
                Assert.Contains("<assembly_version>1.2.3.4</assembly_version>", profile);
                Assert.Contains("name=\"Svc\"", profile);

                // Next start reuses the profiles: only Startup loads; idle, demand and the event load the rest.
                string second = RunHost(box, "start list idle service:Svc event:SolutionOpened list unload");
                // The output holds two "end list" markers. parts[0] is the list printed after
                // start; parts[1] holds the idle, service and event results and the second list.
                string[] parts = second.Split(new[] { "end list" }, StringSplitOptions.None);
                Assert.Contains("system Sys Loaded\n", parts[0]);
                Assert.Contains("plugins Idle Unloaded\n", parts[0]);
                Assert.Contains("plugins Dem Unloaded\n", parts[0]);
                Assert.Contains("plugins Evt Unloaded\n", parts[0]);
                // The Solution group is already known from the profile while Evt is still
                // unloaded.
                Assert.Contains("group Solution\n", parts[0]);
                Assert.Contains("service Granted\n", parts[1]);
                Assert.Contains("event Granted\n", parts[1]);
                foreach (string name in new[] { "Idle", "Dem", "Evt" })
                    Assert.Contains("plugins " + name + " Loaded\n", parts[1]);

                // Another version discards the profiles: everything is profiled (loaded) again.
                string options = Path.Combine(settings, "Loader", "Options.ini");
                File.WriteAllText(options, File.ReadAllText(options).Replace("LastZenmeRixVersion=3.2.3.0", "LastZenmeRixVersion=3.2.2.0"));
                Assert.Contains("plugins Idle Loaded\n", RunHost(box, "start list unload"));

                // A plug-in rebuilt under another assembly name is profiled again with its new name.
                Compile(Path.Combine(box.Folder, "IdleNew.dll"), PlugIn("Idle", Attribute("Idle", "Idle")));
                File.Copy(Path.Combine(box.Folder, "IdleNew.dll"), Path.Combine(install, "PlugIns", "Idle.dll"), true);
                RunHost(box, "start unload");
                Assert.Contains("<assembly_name>IdleNew</assembly_name>", File.ReadAllText(Path.Combine(settings, "Loader", "plugin-profiles.xml")));
            }
        }

        [Fact]
        public void ChangeSignalledByAnotherLoaderReloadsOptionsOnTheUIThread()
        {
            string install, settings;
            using (Sandbox box = NewMachine(out install, out settings))
            {
                Compile(Path.Combine(install, "SystemPlugIns", "Sys.dll"), PlugIn("Sys", Attribute("Sys", "Startup")));
                // This first run only writes the profile, so the next run starts from stored
                // profiles.
                RunHost(box, "start unload");
                // The watcher thread hands the change to the UI thread, which reads the profiles again
                // and finds the load type another process stored.
                Assert.Contains("options reloaded\n", RunHost(box, "sync start loadtype:Sys:Idle pulse unload"));
            }
        }

        [Fact]
        public void EvaluationWindowAndInvalidAssembliesAreSortedAndOnlyLoadablesCreated()
        {
            string install, settings;
            using (Sandbox box = NewMachine(out install, out settings))
            {
                string plugIns = Path.Combine(install, "PlugIns");
                // Eval's window runs from ten days before today to ten days after, so it contains
                // today on any run. Old ended in 2000, and New starts in 2099 with an empty end.
                Compile(Path.Combine(plugIns, "Eval.dll"), PlugIn("Eval", Attribute("Eval", "Startup",
                    "\"" + DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd") + "\", \"" + DateTime.Today.AddDays(10).ToString("yyyy-MM-dd") + "\"")));
                Compile(Path.Combine(plugIns, "Old.dll"), PlugIn("Old", Attribute("Old", "Startup", "\"2000-01-01\", \"2000-02-01\"")));
                Compile(Path.Combine(plugIns, "New.dll"), PlugIn("New", Attribute("New", "Startup", "\"2099-01-01\", \"\"")));
                Compile(Path.Combine(plugIns, "Plain.dll"), PlugIn("Plain", ""));

                string output = RunHost(box, "start list unload");
                // Only Eval, inside its window, is created. Old, New and Plain, which has no
                // ZenmeRixAssembly attribute, are not.
                Assert.Contains("create Eval\n", output);
                Assert.DoesNotContain("create Old", output);
                Assert.DoesNotContain("create New", output);
                Assert.DoesNotContain("create Plain", output);
                // Each dated assembly is listed under its status, and Plain appears in no list.
                Assert.Contains("evaluation Eval Loaded\n", output);
                Assert.Contains("expired Old Loaded\n", output);
                Assert.Contains("future New Loaded\n", output);
                Assert.DoesNotContain("expired New", output);
                Assert.DoesNotContain("plugins Plain", output);
                // Listing an assembly by its evaluation status leaves it owned by its plug-in list.
                Assert.Contains("unloaded left False\n", output);
            }
        }

        [Fact]
        public void ProductRestrictedAssemblyIsPostponedAndRefusedWhenOnlyItsProductsAreInstalled()
        {
            string install, settings;
            using (Sandbox box = NewMachine(out install, out settings))
            {
                // Lite is a Startup plug-in whitelisted for product 7, listening to two Solution
                // events.
                Compile(Path.Combine(install, "PlugIns", "Lite.dll"), PlugIn("Lite", Attribute("Lite", "Startup") +
                    "\n[assembly: ZenmeRixProductRestriction(7, RestrictionType.Whitelist)]",
                    "loader.RegisterEvent(\"SolutionOpened\", \"Solution\"); loader.RegisterEvent(\"SolutionClosed\", \"Solution\");"));
                // With no product keys in the registry, Lite is created as usual.
                Assert.Contains("create Lite\n", RunHost(box, "start unload"));

                // A product key whose ID is 7 matches the whitelist; after that, Lite is not
                // created at start and stays Unloaded.
                SetKeyValues(box, "LocalMachine", Root + @"\Products\Seven", "ID", "int", "7");
                string output = RunHost(box, "start list unload");
                Assert.DoesNotContain("create Lite", output);
                Assert.Contains("plugins Lite Unloaded\n", output);
                // Each event that it listens to is refused alike, also once the first has dropped it from its list.
                string events = RunHost(box, "start event:SolutionOpened event:SolutionClosed unload");
                Assert.DoesNotContain("create Lite", events);
                // Both event demands print Granted, yet no create line appears.
                Assert.Contains("event Granted\nevent Granted\n", events);
            }
        }

        [Fact]
        public void LoadDXPlugInsOnlyFromMachineThenUserThenStoredOverrideRefusesUnauthorized()
        {
            string install, settings;
            using (Sandbox box = NewMachine(out install, out settings))
            {
                string plugIns = Path.Combine(install, "PlugIns");
                // Auth is authorized and loads on idle, Only is restricted to DX plug-ins, Free
                // has no authorization attribute, and Lazy is an idle system plug-in.
                Compile(Path.Combine(plugIns, "Auth.dll"), PlugIn("Auth", Attribute("Auth", "Idle") +
                    "\n[assembly: ZenmeRixAuthorizedAssembly(LoadAuthorization.Authorized)]"));
                Compile(Path.Combine(plugIns, "Only.dll"), PlugIn("Only", Attribute("Only", "Startup") +
                    "\n[assembly: ZenmeRixAuthorizedAssembly(LoadAuthorization.RestrictedToDXPlugIn)]"));
                Compile(Path.Combine(plugIns, "Free.dll"), PlugIn("Free", Attribute("Free", "Startup")));
                Compile(Path.Combine(install, "SystemPlugIns", "Lazy.dll"), PlugIn("Lazy", Attribute("Lazy", "Idle")));

                // InstallPath is written again beside LoadDXPlugInsOnly=1 in the machine key.
                SetValues(box, "LocalMachine", "InstallPath", "string", install, "LoadDXPlugInsOnly", "int", "1");
                // A refused assembly stays refused on a later load (here on idle).
                string machine = RunHost(box, "start idle list unload");
                // Only the authorized Auth is created, and Free is still listed as Unloaded.
                Assert.Contains("create Auth\n", machine);
                Assert.DoesNotContain("create Only", machine);
                Assert.DoesNotContain("create Free", machine);
                Assert.DoesNotContain("create Lazy", machine);
                Assert.Contains("plugins Free Unloaded\n", machine);
                // A refused assembly keeps in its profile what was read of it in the helper domain.
                string profile = File.ReadAllText(Path.Combine(settings, "Loader", "plugin-profiles.xml"));
                // The text from Free.dll up to the next closing plugin tag is Free's own profile
                // entry.
                string free = profile.Substring(profile.IndexOf("Free.dll"));
                Assert.Contains("<assembly_version>1.2.3.4</assembly_version>", free.Substring(0, free.IndexOf("</plugin>")));

                // The user's value overrides the machine's.
                SetValues(box, "CurrentUser", "SettingsPath", "string", settings, "LoadDXPlugInsOnly", "int", "0");
                string user = RunHost(box, "start list unload");
                Assert.Contains("create Only\n", user);
                Assert.Contains("create Free\n", user);

                // The stored override wins over both.
                string options = Path.Combine(settings, "Loader", "Options.ini");
                // The appended Overrides section sets LoadDXPlugInsOnly=True, against the user's
                // 0.
                File.AppendAllText(options, "\n[Overrides]\nLoadDXPlugInsOnly=True\n");
                // The refused idle system plug-in does not hold up the idle loading of the plug-ins.
                string stored = RunHost(box, "start idle list unload");
                Assert.Contains("create Auth\n", stored);
                Assert.DoesNotContain("create Free", stored);
            }
        }
    }
}
