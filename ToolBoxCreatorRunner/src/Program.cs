/*
 * Unpacks an executable and its config file, embedded as manifest resources in the running
 * assembly, into the user's temp folder, then runs that executable in a new application domain
 * with the same command-line arguments. Main calls PrepareToolBoxCreator first so that both files
 * exist on disk before RunProcess needs them. Main returns 0 after the hosted program finishes.
 */
namespace ToolBoxCreatorRunner {
    internal static class Program {
        private static void WriteResouceDataToFile(string fileName, byte[] data) {
            int len = data.Length;
            // FileMode.Create overwrites an existing file, so each run replaces copies left in the
            // temp folder by an earlier run.
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write)) {
                fs.Write(data, 0, len);
                fs.Flush();
            }
        }

        private static void ExtractResource(System.Reflection.Assembly asm, string resourcePath, string extractFilePath) {
            using (System.IO.Stream s = asm.GetManifestResourceStream(resourcePath)) {
                int len = (int)s.Length;
                byte[] arr = new byte[len];
                s.Read(arr, 0, len);
                WriteResouceDataToFile(extractFilePath, arr);
            }
        }

        private static string PrepareToolBoxCreator()
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string exePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ToolBoxCreator.exe");
            // The name must be the executable's file name plus ".config", because RunProcess
            // derives the configuration path that way.
            string configPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ToolBoxCreator.exe.config");
            ExtractResource(asm, "ToolBoxCreatorRunner.ToolBoxCreatorWhidbey.exe", exePath);
            ExtractResource(asm, "ToolBoxCreatorRunner.ToolBoxCreatorWhidbey.exe.config", configPath);
            return exePath;
        }

        private static void RunProcess(string exe, string[] args) {
            System.AppDomainSetup setup = new System.AppDomainSetup();
            string dir = System.IO.Path.GetDirectoryName(exe);
            string fileName = System.IO.Path.GetFileName(exe);
            string configFile = fileName + ".config";
            setup.ApplicationBase = dir;
            // The new domain reads its configuration from the extracted config file beside the
            // executable.
            setup.ConfigurationFile = System.IO.Path.Combine(dir, configFile);

            setup.ApplicationName = exe;
            System.Security.Policy.Evidence evidence = System.AppDomain.CurrentDomain.Evidence;
            // The new domain reuses the current domain's evidence.
            System.AppDomain domain = System.AppDomain.CreateDomain(exe, evidence, setup);
            try {
                domain.ExecuteAssembly(exe, evidence, args);
            }
            finally {
                // Unloading in finally tears the domain down even when the hosted program throws,
                // and the exception still leaves Main.
                System.AppDomain.Unload(domain);
            }
        }
        
        [System.STAThreadAttribute()]
        static int Main(string[] args) {
            string exePath = PrepareToolBoxCreator();
            RunProcess(exePath, args);
            return 0;
        }
    }
}
