/*
 * Gives each test a throwaway temporary folder that acts as one machine's disk and registry, and
 * runs the programs of bin/ under Mono with their registry and home folder pointed into it. A test
 * creates a Sandbox, seeds it with SetKey, InstallAddIn or Compile, and then calls Run. After Run,
 * the Output and Error tasks hold what that process wrote. Dispose deletes the whole folder. Root
 * is found once by walking up from the test assembly's folder to the one holding ZenmeRix.sln, and
 * Bin resolves file names against its bin folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using Microsoft.CSharp;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>
    /// A scratch folder that stands for one machine: Mono's emulated registry (HKLM and HKCR under
    /// MONO_REGISTRY_PATH, HKCU under HOME) and its files. Programs run in it as processes.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        /// <summary>
        /// Computed once, when the type is first used; every Bin path and the add-in template are
        /// taken relative to it.
        /// </summary>
        public static readonly string Root = FindRoot();
        public readonly string Folder;

        public Sandbox()
        {
            // A fresh GUID in "N" format (32 hex digits, no dashes) keeps sandboxes that run at
            // the same time from sharing a folder.
            Folder = Path.Combine(Path.GetTempPath(), "zrx-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// These properties only compute paths and never create the folders; SetKey, InstallAddIn
        /// and the programs run by Run create what they need beneath them.
        /// </summary>
        public string RegistryPath { get { return Path.Combine(Folder, "registry"); } }
        public string Home { get { return Path.Combine(Folder, "home"); } }

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent per step; TrimEnd drops a trailing separator so that
            // GetDirectoryName yields the parent rather than the same folder.
            while (!File.Exists(Path.Combine(dir, "ZenmeRix.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static string Bin(string file) { return Path.Combine(Root, "bin", file); }

        /// <summary>Builds test data: a library (or a program) from C# source, referencing System,
        /// System.Windows.Forms and the named assemblies of bin/.</summary>
        public static void Compile(string output, string source, bool exe, params string[] binReferences)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            // The second argument is the output path; System and System.Windows.Forms are always
            // referenced, and bin/ assemblies are added after them.
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" }, output);
            foreach (string reference in binReferences)
                options.ReferencedAssemblies.Add(Bin(reference));
            options.GenerateExecutable = exe;
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            StringBuilder errors = new StringBuilder();
            // Only errors fail the test; warnings are dropped. The failed assertion's message
            // lists every error, one per line.
            foreach (CompilerError error in results.Errors)
                if (!error.IsWarning)
                    errors.AppendLine(error.ToString());
            Assert.True(errors.Length == 0, errors.ToString());
        }

        /// <summary>The folder of a key in Mono's file registry; hive is LocalMachine, ClassesRoot or CurrentUser.</summary>
        public string KeyFolder(string hive, string key)
        {
            // CurrentUser keys live under HOME/.mono/registry, and the other hives live under
            // MONO_REGISTRY_PATH, matching the variables Run sets. For example, ("ClassesRoot",
            // @"A.B\CLSID") gives registry/ClassesRoot/a.b/clsid.
            string root = hive == "CurrentUser" ? Path.Combine(Home, ".mono", "registry") : RegistryPath;
            return Path.Combine(root, hive, key.Replace('\\', '/').ToLowerInvariant());
        }

        public bool KeyExists(string hive, string key) { return Directory.Exists(KeyFolder(hive, key)); }

        public void SetKey(string hive, string key, params string[] namesAndValues)
        {
            string folder = KeyFolder(hive, key);
            Directory.CreateDirectory(folder);
            // With no arguments only the key folder is made, and KeyExists then reports true.
            if (namesAndValues.Length == 0)
                return;
            StringBuilder xml = new StringBuilder("<values>\n");
            // Arguments are read as name/value pairs, so an odd count makes namesAndValues[i + 1]
            // throw. Both strings are escaped so that characters such as < and & survive as XML.
            // Every value is typed as a string, and the file is rewritten, replacing any values
            // the key had.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                xml.AppendFormat("<value name=\"{0}\"\ntype=\"string\">{1}</value>\n",
                    SecurityElement.Escape(namesAndValues[i]), SecurityElement.Escape(namesAndValues[i + 1]));
            File.WriteAllText(Path.Combine(folder, "values.xml"), xml.Append("</values>\n").ToString());
        }

        /// <summary>Installs the add-in for this user as the installer does, from bin/.</summary>
        public void InstallAddIn()
        {
            // This is the per-user add-in folder inside the sandbox's home, so the IDE program run
            // here sees it.
            string addins = Path.Combine(Home, ".config/Microsoft/MSEnvShared/Addins");
            Directory.CreateDirectory(addins);
            string addin = File.ReadAllText(Path.Combine(Root, "DevExpress.ZenmeRix.Installer/VSOrcas/DevExpressToolsOrcas.Addin"));
            // The [InstallDir] placeholder becomes the absolute bin folder, so the copied add-in
            // points at the built assemblies.
            File.WriteAllText(Path.Combine(addins, "DevExpressToolsOrcas.Addin"), addin.Replace("[InstallDir]", Path.Combine(Root, "bin")));
        }

        /// <summary>Runs a program of bin/ under Mono in this sandbox and returns its exit code.</summary>
        public int Run(string exe, string arguments = "", int timeoutMs = 60000)
        {
            // Only the program path is quoted; arguments are appended as given, so callers quote
            // their own paths.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Bin(exe) + "\" " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.WorkingDirectory = Folder;
            // These override inherited values. Variables are applied afterwards, so a test can
            // replace even these three.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryPath;
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            foreach (System.Collections.Generic.KeyValuePair<string, string> variable in Variables)
                info.EnvironmentVariables[variable.Key] = variable.Value;
            using (Process process = Process.Start(info))
            {
                // Both streams are read asynchronously before waiting, so a child that fills one
                // pipe cannot stall. Each Run replaces both tasks, so they always belong to the
                // latest process.
                Output = process.StandardOutput.ReadToEndAsync();
                Error = process.StandardError.ReadToEndAsync();
                // On timeout the process is killed and a TimeoutException is thrown, so no exit
                // code is returned.
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    throw new TimeoutException(exe + " did not end");
                }
                return process.ExitCode;
            }
        }

        /// <summary>More environment variables for the programs run in this sandbox.</summary>
        public readonly System.Collections.Generic.Dictionary<string, string> Variables = new System.Collections.Generic.Dictionary<string, string>();

        public System.Threading.Tasks.Task<string> Output { get; private set; }
        public System.Threading.Tasks.Task<string> Error { get; private set; }

        public void Dispose()
        {
            // An IOException, such as a file still in use, is ignored so that cleanup cannot fail
            // a test; other exceptions still propagate.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
