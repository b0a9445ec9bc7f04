/*
 * Runs two cleanup programs against the sandbox's registry and folders and checks what they
 * remove. The first test seeds add-in keys in both hives and checks that only the SolriNex and
 * ZenmeRix keys go, including the case where a machine-wide key cannot be deleted. The second
 * points two project types' template folders into the sandbox and checks which wizard files are
 * deleted and which emptied folders are pruned.
 */
using System.IO;
using Xunit;

namespace ZenmeRix.Tests
{
    public class CleanUpProgramsTests
    {
        /// <summary>
        /// Registry path of the add-in keys in both hives; each test key is a subkey of it, such as
        /// Addins + "\SolriNex".
        /// </summary>
        const string Addins = @"Software\Microsoft\VisualStudio\8.0\Addins";
        /// <summary>
        /// Project-type key names that the second test fills with ItemTemplatesDir and
        /// ProjectTemplatesDir values pointing into the sandbox.
        /// </summary>
        const string CSharp = "{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}";
        const string VB = "{F184B08F-C81C-45f6-A57F-5ABD9991F28F}";

        [Fact]
        public void CleanUpVS2005RegistrationDeletesBothAddinKeysInBothHives()
        {
            using (Sandbox box = new Sandbox())
            {
                // With no add-in keys at all, the program still exits with 0, so a missing key is
                // not treated as a failure.
                Assert.Equal(0, box.Run("CleanUpVS2005Registration.exe"));
                foreach (string hive in new[] { "CurrentUser", "LocalMachine" })
                {
                    // Each hive gets the two keys to remove and a control key, Other, that must
                    // survive the run.
                    box.SetKey(hive, Addins + @"\SolriNex", "LoadBehavior", "1");
                    box.SetKey(hive, Addins + @"\ZenmeRix", "LoadBehavior", "1");
                    box.SetKey(hive, Addins + @"\Other", "LoadBehavior", "1");
                }
                Assert.Equal(0, box.Run("CleanUpVS2005Registration.exe"));
                foreach (string hive in new[] { "CurrentUser", "LocalMachine" })
                {
                    Assert.False(box.KeyExists(hive, Addins + @"\SolriNex"));
                    Assert.False(box.KeyExists(hive, Addins + @"\ZenmeRix"));
                    Assert.True(box.KeyExists(hive, Addins + @"\Other"));
                }

                // A machine-wide key it may not delete (here one with a subkey) is reported in a
                // message box, closed here; the per-user registration is still deleted.
                box.SetKey("LocalMachine", Addins + @"\SolriNex\Sub");
                // The per-user key is written again so that this third run can show it is still
                // removed when the machine-wide delete fails.
                box.SetKey("CurrentUser", Addins + @"\ZenmeRix", "LoadBehavior", "1");
                string closer = Path.Combine(box.Folder, "CloseBoxes.exe");
                // The closer calls ClearRegistrationInRegistry in its own process. Its Windows
                // Forms timer ticks every 200 ms while the message box's modal loop runs and
                // closes the first open form it finds, so the run ends without a user; STAThread
                // gives Windows Forms the apartment it needs.
                Sandbox.Compile(closer, "using System.Windows.Forms; class P { [System.STAThread] static void Main() {"
                    + " Timer t = new Timer(); t.Interval = 200; t.Tick += delegate { foreach (Form f in Application.OpenForms) { f.Close(); return; } }; t.Start();"
                    + " new CleanUpVS2005Registration.Program().ClearRegistrationInRegistry(); } }", true, "CleanUpVS2005Registration.exe");
                // MONO_PATH lets the closer find the referenced CleanUpVS2005Registration.exe in
                // the build's bin folder at run time.
                box.Variables["MONO_PATH"] = Path.Combine(Sandbox.Root, "bin");
                // Exit code 0 shows that the failed machine-wide delete did not end the process
                // with an error.
                Assert.Equal(0, box.Run(closer));
                Assert.False(box.KeyExists("CurrentUser", Addins + @"\ZenmeRix"));
            }
        }

        /// <summary>
        /// Creates a one-character file, with any missing parent folders, and returns its full path
        /// so the tests can list the files to check afterwards.
        /// </summary>
        static string Touch(string folder, string relative)
        {
            string path = Path.Combine(folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
            return path;
        }

        [Fact]
        public void CleanVS2005OldWizardsDeletesWizardFilesAndPrunesEmptiedFolders()
        {
            using (Sandbox box = new Sandbox())
            {
                string csItems = Path.Combine(box.Folder, "CSharpItems");
                string csProjects = Path.Combine(box.Folder, "CSharpProjects");
                string vbItems = Path.Combine(box.Folder, "VBItems");
                string vbProjects = Path.Combine(box.Folder, "VBProjects");
                // The class key and the two project-type keys give the four template roots, all
                // inside the sandbox folder.
                box.SetKey("ClassesRoot", "VisualStudio.DTE.8.0");
                box.SetKey("LocalMachine", @"Software\Microsoft\VisualStudio\8.0\Projects\" + CSharp,
                    "ItemTemplatesDir", csItems, "ProjectTemplatesDir", csProjects);
                box.SetKey("LocalMachine", @"Software\Microsoft\VisualStudio\8.0\Projects\" + VB,
                    "ItemTemplatesDir", vbItems, "ProjectTemplatesDir", vbProjects);

                // These must be deleted: the C# items use LocalProjectItems and the VB items use
                // Local Project Items, so both folder spellings are covered.
                string[] deleted = {
                    Touch(csItems, "LocalProjectItems/SolriNex/SolriNex.vsdir"),
                    Touch(csItems, "LocalProjectItems/SolriNex.vsdir"),
                    Touch(csItems, "CR.OptionsPageItemWizard.vsz"),
                    Touch(csItems, "CR.StandardPlugInItemWizard.vsz"),
                    Touch(csItems, "CR.ToolWindowItemWizard.vsz"),
                    Touch(csProjects, "SolriNex.vsdir"),
                    Touch(csProjects, "CR.SolriNexProjectWizard.vsz"),
                    Touch(vbItems, "Local Project Items/SolriNex.vsdir"),
                    Touch(vbItems, "CR.ToolWindowItemWizard.vsz"),
                    Touch(vbProjects, "CR.SolriNexProjectWizard.vsz"),
                };
                // These files sit beside the deleted ones and must survive: another .vsdir in the
                // same folder, and template zips.
                string[] kept = {
                    Touch(csItems, "LocalProjectItems/Other.vsdir"),
                    Touch(csItems, "Class.zip"),
                    Touch(vbItems, "Module.zip"),
                };

                Assert.Equal(0, box.Run("CleanVS2005OldWizards.exe"));

                foreach (string file in deleted)
                    Assert.False(File.Exists(file), file);
                foreach (string file in kept)
                    Assert.True(File.Exists(file), file);
                // Emptied folders are removed: LocalProjectItems/SolriNex, and Local Project Items
                // under VBItems, whose only file was SolriNex.vsdir. LocalProjectItems itself
                // stays because Other.vsdir is still in it.
                Assert.False(Directory.Exists(Path.Combine(csItems, "LocalProjectItems", "SolriNex")));
                Assert.False(Directory.Exists(Path.Combine(vbItems, "Local Project Items")));
                // Both project roots stay even though every file in them was deleted, so pruning
                // stops below the template roots.
                Assert.True(Directory.Exists(csProjects));
                Assert.True(Directory.Exists(vbProjects));
            }
        }
    }
}
