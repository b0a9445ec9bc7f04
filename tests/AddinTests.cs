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
        const string Root = @"Software\ZenmeRix";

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

        static void Compile(string output, string source)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            CompilerParameters options = new CompilerParameters(new[] {
                "System.dll", "System.Windows.Forms.dll", Sandbox.Bin("DevExpress.SolriNex.Core.dll") }, output);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            StringBuilder errors = new StringBuilder();
            foreach (CompilerError error in results.Errors)
                if (!error.IsWarning)
                    errors.AppendLine(error.ToString());
            Assert.True(errors.Length == 0, errors.ToString());
        }

        /// <summary>A machine with the add-in file for IDE 9.0 (as the installer writes it) and one
        /// system plug-in in the add-in's install folder.</summary>
        static Sandbox NewMachine()
        {
            Sandbox box = new Sandbox();
            string install = Path.Combine(box.Folder, "install");
            Directory.CreateDirectory(Path.Combine(install, "PlugIns"));
            Compile(Path.Combine(install, "SystemPlugIns", "Sys.dll"), PlugInSource);
            box.SetKey("LocalMachine", Root, "InstallPath", install);
            box.SetKey("CurrentUser", Root, "SettingsPath", Path.Combine(box.Folder, "settings"));
            string addins = Path.Combine(box.Home, ".config/Microsoft/MSEnvShared/Addins");
            Directory.CreateDirectory(addins);
            string addin = File.ReadAllText(Path.Combine(Sandbox.Root, "019_DevExpressZenmeRixInstaller/VSOrcas/DevExpressToolsOrcas.Addin"));
            File.WriteAllText(Path.Combine(addins, "DevExpressToolsOrcas.Addin"), addin.Replace("[InstallDir]", Path.Combine(Sandbox.Root, "bin")));
            return box;
        }

        static string DevEnv(Sandbox box, string arguments)
        {
            int rc = box.Run("devenv.exe", arguments);
            string output = box.Output.Result;
            Assert.True(rc == 0, output + box.Error.Result);
            return output;
        }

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
                Assert.Contains("finalize Sys", output);
                string again = File.ReadAllText(Path.Combine(box.Home, ".devenv/9.0/Commands.txt"));
                Assert.Equal(commands, again);
            }
        }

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
    }
}
