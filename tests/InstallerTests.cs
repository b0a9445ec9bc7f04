/*
 * Runs InstallUtil.exe on the installer assembly in a Sandbox where devenv.exe has registered the
 * IDE under vs, then checks what installing and uninstalling with /u leave behind. The checks
 * cover the per-version IDE folders, the per-user Addins folder and the sandbox registry. Options
 * builds the shared command line and Registered the prepared sandbox. Within a test, each install
 * or uninstall acts on the state the earlier ones left, so the order of the steps matters.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace ZenmeRix.Tests
{
	/// <summary>The installer classes of 019 and 024, run by the InstallUtil stand-in against the registered IDE stand-in.</summary>
	public class InstallerTests
	{
		/// <summary>
		/// Puts together the install folder zrx with a trailing slash, the setup folder, wizards
		/// switched on, any extra switches such as /u or /VS2005=0, and last the quoted installer
		/// assembly. The trailing slash is why expected paths below read zrx/ followed by a file
		/// name.
		/// </summary>
		static string Options(Sandbox box, string more)
		{
			return "/InstallDir=" + Path.Combine(box.Folder, "zrx") + "/ /SETUPDIR=" + Path.Combine(box.Folder, "setup")
				+ " /InstallWizards=1 " + more + " \"" + Sandbox.Bin("DevExpress.ZenmeRix.Installer.dll") + "\"";
		}

		/// <summary>
		/// Returns a sandbox in which the IDE is already registered; the caller owns it and
		/// disposes it with using.
		/// </summary>
		static Sandbox Registered()
		{
			Sandbox box = new Sandbox();
			Assert.Equal(0, box.Run("devenv.exe", "/register \"" + Path.Combine(box.Folder, "vs") + "\""));
			return box;
		}

		[Fact]
		public void Vs7WizardFilesAreInstalledWithTheInstallFolderAndRemovedKeepingTheRoots()
		{
			using (Sandbox box = Registered())
			{
				// Wizard files expected in both the 7.0 and the 7.1 trees: vsdir listings and vsz
				// launchers for C# and VB, with the SolriNex subfolders holding the local item
				// listings.
				string[] files = {
					"VC#/CSharpProjectItems/LocalProjectItems/SolriNex/SolriNex.vsdir",
					"VC#/CSharpProjectItems/CR.OptionsPageItemWizard.vsz",
					"VC#/CSharpProjectItems/CR.StandardPlugInItemWizard.vsz",
					"VC#/CSharpProjectItems/CR.ToolWindowItemWizard.vsz",
					"VC#/CSharpProjects/SolriNex.vsdir",
					"VC#/CSharpProjects/CR.SolriNexProjectWizard.vsz",
					"Vb7/VBProjectItems/Local Project Items/SolriNex/SolriNex.vsdir",
					"Vb7/VBProjectItems/CR.ToolWindowItemWizard.vsz",
					"Vb7/VBWizards/SolriNex.vsdir",
					"Vb7/VBWizards/CR.SolriNexProjectWizard.vsz",
				};
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "")));
				foreach (string version in new[] { "7.0", "7.1" })
				{
					string vs = Path.Combine(box.Folder, "vs", version);
					foreach (string file in files)
						Assert.True(File.Exists(Path.Combine(vs, file)), version + "/" + file);
					// The installed C# project listing must name the wizards assembly inside the
					// install folder given on the command line and contain no C:\Addins\bin\ path.
					string vsdir = File.ReadAllText(Path.Combine(vs, "VC#/CSharpProjects/SolriNex.vsdir"));
					Assert.Contains(Path.Combine(box.Folder, "zrx") + "/DevExpress.SolriNex.Wizards.dll", vsdir);
					Assert.DoesNotContain(@"C:\Addins\bin\", vsdir);
				}

				// Installed once more (a second user), the first uninstall leaves the files for the other.
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "")));
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "/u")));
				foreach (string version in new[] { "7.0", "7.1" })
					foreach (string file in files)
						Assert.True(File.Exists(Path.Combine(box.Folder, "vs", version, file)), version + "/" + file);

				// This second /u balances the second install, so now every file and the SolriNex
				// item folder are deleted, while the four root folders that held them stay.
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "/u")));
				foreach (string version in new[] { "7.0", "7.1" })
				{
					string vs = Path.Combine(box.Folder, "vs", version);
					foreach (string file in files)
						Assert.False(File.Exists(Path.Combine(vs, file)), version + "/" + file);
					Assert.False(Directory.Exists(Path.Combine(vs, "VC#/CSharpProjectItems/LocalProjectItems/SolriNex")));
					foreach (string root in new[] { "VC#/CSharpProjectItems", "VC#/CSharpProjects", "Vb7/VBProjectItems", "Vb7/VBWizards" })
						Assert.True(Directory.Exists(Path.Combine(vs, root)), version + "/" + root);
				}
			}
		}

		[Fact]
		public void Vs2005And2008TemplatesAreInstalledUnderInstallDirAndRemoved()
		{
			using (Sandbox box = Registered())
			{
				// Template zips and .vstdir listings expected under Common7/IDE of both 8.0 and
				// 9.0.
				string[] files = {
					"ItemTemplates/CSharp/ZenmeRix/DXOptionsPage.zip",
					"ItemTemplates/CSharp/ZenmeRix/DXStandardPlugIn.zip",
					"ItemTemplates/CSharp/ZenmeRix/DXToolWindow.zip",
					"ItemTemplates/VisualBasic/ZenmeRix/DXToolWindow.zip",
					"ProjectTemplates/CSharp/ZenmeRix/ZenmeRix.vstdir",
					"ProjectTemplates/CSharp/ZenmeRix/DXStandardPlugIn.zip",
					"ProjectTemplates/CSharp/ZenmeRix/DXToolWindowPlugIn.zip",
					"ProjectTemplates/VisualBasic/ZenmeRix/ZenmeRix.vstdir",
					"ProjectTemplates/VisualBasic/ZenmeRix/DXStandardPlugIn.zip",
				};
				// A longer file from an earlier install is overwritten, not patched.
				string old = Path.Combine(box.Folder, "vs/8.0/Common7/IDE", files[0]);
				Directory.CreateDirectory(Path.GetDirectoryName(old));
				// 100000 bytes of 0xFF make the old file longer than the new zip, so an install
				// that only wrote over the start of it would leave a tail of 0xFF bytes behind the
				// archive.
				File.WriteAllBytes(old, Enumerable.Repeat((byte)0xFF, 100000).ToArray());

				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "")));
				foreach (string version in new[] { "8.0", "9.0" })
				{
					string ide = Path.Combine(box.Folder, "vs", version, "Common7/IDE");
					foreach (string file in files)
						Assert.True(File.Exists(Path.Combine(ide, file)), version + "/" + file);
					// Opening the file as a zip and finding a .vstemplate entry shows it holds a
					// template archive.
					using (ZipArchive zip = new ZipArchive(File.OpenRead(Path.Combine(ide, files[0]))))
						Assert.Contains(zip.Entries, e => e.Name.EndsWith(".vstemplate"));
					// The zip's end record closes the file: nothing of the old file is left behind it.
					byte[] bytes = File.ReadAllBytes(Path.Combine(ide, files[0]));
					// A zip without a trailing comment ends with a 22-byte end record that begins
					// with this four-byte signature; any leftover 0xFF tail would put other bytes
					// at this offset.
					Assert.Equal(0x06054b50, System.BitConverter.ToInt32(bytes, bytes.Length - 22));
				}

				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "/u")));
				foreach (string version in new[] { "8.0", "9.0" })
				{
					string ide = Path.Combine(box.Folder, "vs", version, "Common7/IDE");
					foreach (string file in files)
						Assert.False(File.Exists(Path.Combine(ide, file)), version + "/" + file);
					// The ZenmeRix template folder is removed while its parent
					// ItemTemplates/CSharp stays.
					Assert.False(Directory.Exists(Path.Combine(ide, "ItemTemplates/CSharp/ZenmeRix")));
					Assert.True(Directory.Exists(Path.Combine(ide, "ItemTemplates/CSharp")));
				}
			}
		}

		[Fact]
		public void AddinFileIsWrittenPerUserForEachEnabledInstalledVersionAndRemoved()
		{
			using (Sandbox box = Registered())
			{
				string addins = Path.Combine(box.Home, ".config/Microsoft/MSEnvShared/Addins");
				string vs2005 = Path.Combine(addins, "DevExpressTools.Addin"), vs2008 = Path.Combine(addins, "DevExpressToolsOrcas.Addin");
				// LoadBehavior values under two old 8.0 Addins keys, one per user and one per
				// machine, which an install covering 8.0 is expected to delete.
				box.SetKey("CurrentUser", @"Software\Microsoft\VisualStudio\8.0\Addins\SolriNex", "LoadBehavior", "1");
				box.SetKey("LocalMachine", @"Software\Microsoft\VisualStudio\8.0\Addins\ZenmeRix", "LoadBehavior", "1");

				// The switch leaves 8.0 alone.
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "/VS2005=0")));
				Assert.False(File.Exists(vs2005));
				Assert.True(box.KeyExists("CurrentUser", @"Software\Microsoft\VisualStudio\8.0\Addins\SolriNex"));
				// With 8.0 switched off only the Orcas addin file is written and the 8.0 keys
				// survive; it names the main assembly below the install folder and its Connect
				// class.
				string text = File.ReadAllText(vs2008);
				Assert.Contains("<Assembly>" + Path.Combine(box.Folder, "zrx") + @"/\DevExpress.ZenmeRix.dll</Assembly>", text);
				Assert.Contains("<FullClassName>DevExpress.ZenmeRix.Connect</FullClassName>", text);
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "/u")));
				Assert.False(File.Exists(vs2008));

				// 9.0 not installed: skipped; 8.0 loses its old registrations.
				Directory.Delete(box.KeyFolder("ClassesRoot", "VisualStudio.DTE.9.0"), true);
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "")));
				Assert.True(File.Exists(vs2005));
				Assert.False(File.Exists(vs2008));
				Assert.False(box.KeyExists("CurrentUser", @"Software\Microsoft\VisualStudio\8.0\Addins\SolriNex"));
				Assert.False(box.KeyExists("LocalMachine", @"Software\Microsoft\VisualStudio\8.0\Addins\ZenmeRix"));
				// Uninstalling removes the 8.0 addin file just as the earlier uninstall removed
				// the 9.0 one.
				Assert.Equal(0, box.Run("InstallUtil.exe", Options(box, "/u")));
				Assert.False(File.Exists(vs2005));
			}
		}
	}
}
