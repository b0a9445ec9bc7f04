/*
 * These tests cover the IDE wizards. Registered gives each test a sandbox where the IDE and then
 * the wizards assembly are registered. The item tests copy the wizards' project template with
 * NewProject and run "devenv /wizard" with a .vsz file, the project and an item name. They then
 * check the generated source, compile it with Builds and read the project's items back with Items.
 * Two tests call IDTWizard.Execute in process instead, and Answer drives the modal dialog that
 * Execute opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.SolriNex.Wizards;
using EnvDTE;
using Xunit;

namespace ZenmeRix.Tests
{
	/// <summary>
	/// The IDE wizards (008): registered by the RegAsm stand-in into the registered IDE stand-in,
	/// the item wizards launched by "devenv /wizard" as the IDE's Add New Item does, the project
	/// wizard driven through its dialog in process.
	/// </summary>
	public class WizardsTests
	{
		/// <summary>
		/// Project files put their elements in this namespace, so every Descendants query must
		/// qualify names with it; unqualified names would match nothing.
		/// </summary>
		static readonly XNamespace MSBuild = "http://schemas.microsoft.com/developer/msbuild/2003";

		/// <summary>
		/// The caller owns the returned sandbox and disposes it with using. The IDE is registered
		/// under box.Folder/vs before RegAsm runs, and the later checks look for the wizards' files
		/// under that folder.
		/// </summary>
		static Sandbox Registered()
		{
			Sandbox box = new Sandbox();
			Assert.Equal(0, box.Run("devenv.exe", "/register \"" + Path.Combine(box.Folder, "vs") + "\""));
			Assert.Equal(0, box.Run("RegAsm.exe", "\"" + Sandbox.Bin("DevExpress.SolriNex.Wizards.dll") + "\""));
			return box;
		}

		/// <summary>Starts a timer that answers the first TForm to open, for a dialog shown in process.</summary>
		static Timer Answer<TForm>(Action<TForm> answer) where TForm : Form
		{
			// This is the Windows Forms timer, so Tick runs through the message loop and still
			// fires while the modal dialog's own loop runs inside Execute. Callers dispose it with
			// using once Execute returns.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				// Polls every 200 ms. The timer is stopped before the answer runs, so only the
				// first matching form is answered and a later tick cannot answer again.
				foreach (Form form in Application.OpenForms)
					if (form is TForm)
					{
						timer.Stop();
						answer((TForm)form);
						return;
					}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// For example, "VC#/CSharpProjectItems" becomes box.Folder/vs/7.1/VC#/CSharpProjectItems.
		/// </summary>
		static string Vs71(Sandbox box, string path) { return Path.Combine(box.Folder, "vs", "7.1", path); }

		/// <summary>A project made from the wizards' own project template, as the project wizard makes it.</summary>
		static string NewProject(Sandbox box, string language, string name)
		{
			// Any language other than "Basic" gets a C# project, so "CSharp" with name "Tools"
			// gives Tools/Tools.csproj.
			string extension = language == "Basic" ? ".vbproj" : ".csproj";
			string project = Path.Combine(box.Folder, name, name + extension);
			Directory.CreateDirectory(Path.GetDirectoryName(project));
			// File.Copy throws if the target exists, so each call in a test uses a different
			// project name.
			File.Copy(Sandbox.Bin(Path.Combine("WizardTemplates", language, "PlugInProject" + extension)), project);
			return project;
		}

		/// <summary>Builds an added C# item with mcs against bin/, as the plug-in's project would.</summary>
		static void Builds(string item)
		{
			// The assembly is written beside the item, so Tools/MyPlugIn.cs becomes
			// Tools/MyPlugIn.dll, compiled against the two product assemblies the templates use.
			Sandbox.Compile(Path.ChangeExtension(item, ".dll"), File.ReadAllText(item), false, "DevExpress.SolriNex.Core.dll", "DevExpress.SolriNex.PlugInCore.dll");
		}

		static string[] Items(string project, string kind)
		{
			// Returns the Include values in document order; an element without Include yields
			// null.
			return XDocument.Load(project).Descendants(MSBuild + kind).Select(e => (string)e.Attribute("Include")).ToArray();
		}

		[Fact]
		public void RegisteringTheWizardsWritesTheirVszAndVsdirEntriesAndUnregisteringRemovesThem()
		{
			using (Sandbox box = Registered())
			{
				// items is the C# item wizard folder and projects is the Basic wizard folder, both
				// under the 7.1 tree.
				string items = Vs71(box, "VC#/CSharpProjectItems"), projects = Vs71(box, "Vb7/VBWizards");
				Assert.Equal("VSWIZARD 7.0\r\nWizard=DevExpress.SolriNex.Wizards.ToolWindowItemWizard\r\n",
					File.ReadAllText(Path.Combine(items, "CR.ToolWindowItemWizard.vsz")));
				string[] vsdir = File.ReadAllLines(Path.Combine(items, "LocalProjectItems/SolriNex/SolriNex.vsdir"));
				// Three entries, one of which is the standard plug-in item checked next.
				Assert.Equal(3, vsdir.Length);
				// The entry points two folders up at its .vsz file and carries the full path of
				// the wizards assembly in bin.
				Assert.Contains(@"..\..\CR.StandardPlugInItemWizard.vsz|{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}|#2101|1|#2201|"
					+ Sandbox.Bin("DevExpress.SolriNex.Wizards.dll") + "|201|0|#2301", vsdir);
				Assert.True(File.Exists(Vs71(box, "Vb7/VBProjectItems/Local Project Items/SolriNex/SolriNex.vsdir")));
				Assert.StartsWith("CR.SolriNexProjectWizard.vsz|", File.ReadAllText(Path.Combine(projects, "SolriNex.vsdir")));
				// Registered for 7.1 only; the IDE finds the wizards by their ProgIDs.
				Assert.False(File.Exists(Path.Combine(box.Folder, "vs", "7.0", "VC#/CSharpProjectItems/CR.ToolWindowItemWizard.vsz")));
				// The ProgID key under ClassesRoot has a CLSID subkey.
				Assert.True(box.KeyExists("ClassesRoot", @"DevExpress.SolriNex.Wizards.StandardPlugInItemWizard\CLSID"));

				// Another entry in a .vsdir file stays when the wizards are unregistered.
				File.AppendAllText(Path.Combine(projects, "SolriNex.vsdir"), "Other.vsz|{0}|Other|1|Other||1|0|Other\n");
				Assert.Equal(0, box.Run("RegAsm.exe", "/u \"" + Sandbox.Bin("DevExpress.SolriNex.Wizards.dll") + "\""));
				// Unregistering removes only the wizards' own lines, so the file survives with the
				// foreign line alone.
				Assert.Equal(new[] { "Other.vsz|{0}|Other|1|Other||1|0|Other" }, File.ReadAllLines(Path.Combine(projects, "SolriNex.vsdir")));
				Assert.False(File.Exists(Path.Combine(projects, "CR.SolriNexProjectWizard.vsz")));
				// GetFiles would throw on a missing folder, so the folder itself stays and only
				// its files are gone.
				Assert.Empty(Directory.GetFiles(items));
				Assert.False(Directory.Exists(Path.Combine(items, "LocalProjectItems/SolriNex")));
				Assert.False(box.KeyExists("ClassesRoot", "DevExpress.SolriNex.Wizards.StandardPlugInItemWizard"));
			}
		}

		[Fact]
		public async System.Threading.Tasks.Task StandardPlugInItemWizardAddsTheTemplateItemWithItsReferencesInTheProjectsLanguage()
		{
			using (Sandbox box = Registered())
			{
				string project = NewProject(box, "CSharp", "Tools");
				string vsz = Vs71(box, "VC#/CSharpProjectItems/CR.StandardPlugInItemWizard.vsz");
				// The item name is MyPlugIn.txt, but the file written is MyPlugIn.cs: the
				// extension follows the project's language, not the given name.
				Assert.Equal(0, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + project + "\" MyPlugIn.txt /silent"));
				string item = Path.Combine(box.Folder, "Tools", "MyPlugIn.cs");
				// Reads what the run printed to its output.
				Assert.Contains("Active document: " + item, await box.Output);
				string text = File.ReadAllText(item);
				// Carriage returns are removed so the check holds with either line ending.
				Assert.Contains("namespace Tools\n", text.Replace("\r", ""));
				Assert.Contains("public class MyPlugIn : StandardPlugIn", text);
				// No %-marked text is left in the generated file.
				Assert.DoesNotContain("%", text);
				Builds(item);
				Assert.Equal(new[] { "MyPlugIn.cs" }, Items(project, "Compile"));
				// The references are compared in document order.
				Assert.Equal(new[] { "DevExpress.SolriNex.Core", "DevExpress.SolriNex.VSCore", "DevExpress.SolriNex.PlugInCore",
					"DevExpress.SolriNex.StructuralParser", "EnvDTE", "System", "System.Drawing", "System.Windows.Forms" }, Items(project, "Reference"));
				// An assembly of the add-in's install folder is referenced by its path.
				Assert.Equal(new[] { Sandbox.Bin("DevExpress.SolriNex.Core.dll"), Sandbox.Bin("DevExpress.SolriNex.PlugInCore.dll") },
					XDocument.Load(project).Descendants(MSBuild + "HintPath").Select(e => (string)e));

				// A Basic project gets the Basic template, and the item's name clashing with a file is refused.
				string vbProject = NewProject(box, "Basic", "VbTools");
				Assert.Equal(0, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + vbProject + "\" Second /silent"));
				Assert.Contains("Public Class Second", File.ReadAllText(Path.Combine(box.Folder, "VbTools", "Second.vb")));
				// Adding an item under a name that already exists fails with a non-zero exit code.
				Assert.NotEqual(0, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + vbProject + "\" Second /silent"));
				// The failed run added no second Compile item.
				Assert.Equal(new[] { "Second.vb" }, Items(vbProject, "Compile"));

				// An empty name is refused before the wizard runs: the project stays as it was.
				string before = File.ReadAllText(vbProject);
				string[] files = Directory.GetFiles(Path.GetDirectoryName(vbProject));
				// The "" argument is an empty item name; the run exits with exactly 1 and writes
				// to its error stream.
				Assert.Equal(1, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + vbProject + "\" \"\" /silent"));
				Assert.NotEmpty(await box.Error);
				Assert.Equal(before, File.ReadAllText(vbProject));
				// Compares the folder listings in order, so no file was added or removed.
				Assert.Equal(files, Directory.GetFiles(Path.GetDirectoryName(vbProject)));
			}
		}

		[Fact]
		public void ToolWindowItemWizardRunSilentTakesTitleAndEventsFromItsParameters()
		{
			using (Sandbox box = Registered())
			{
				string project = NewProject(box, "CSharp", "Tools");
				string vsz = Path.Combine(box.Folder, "tw.vsz");
				// The first Param is the quoted title and the second turns the events off; the
				// quotes do not reach the generated Title line.
				File.WriteAllText(vsz, "VSWIZARD 7.0\nWizard=DevExpress.SolriNex.Wizards.ToolWindowItemWizard\nParam=\"Code Explorer\"\nParam=false\n");
				Assert.Equal(0, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + project + "\" ExplorerWindow /silent"));
				string text = File.ReadAllText(Path.Combine(box.Folder, "Tools", "ExplorerWindow.cs"));
				Assert.Contains("public class ExplorerWindow : ToolWindowPlugIn", text);
				Assert.Contains("Title = \"Code Explorer\";", text);
				Guid guid;
				// Takes the 36 characters after the first [Guid(" and checks that they parse as a
				// GUID.
				Assert.True(Guid.TryParse(text.Split(new[] { "[Guid(\"" }, StringSplitOptions.None)[1].Substring(0, 36), out guid));
				Assert.DoesNotContain("ZenmeRixEvents", text);
				Assert.DoesNotContain("%", text);
				Builds(Path.Combine(box.Folder, "Tools", "ExplorerWindow.cs"));

				// With events the event code stays and only the marker lines go; an empty title is the class name.
				File.WriteAllText(vsz, "VSWIZARD 7.0\nWizard=DevExpress.SolriNex.Wizards.ToolWindowItemWizard\nParam=\nParam=true\n");
				Assert.Equal(0, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + project + "\" EventsWindow /silent"));
				text = File.ReadAllText(Path.Combine(box.Folder, "Tools", "EventsWindow.cs")).Replace("\r", "");
				// The title falls back to the class name, and the events field sits directly
				// before the class's closing brace.
				Assert.Contains("Title = \"EventsWindow\";\n\t\tprivate DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(null);\n\t}", text);
				Assert.DoesNotContain("%", text);
				Builds(Path.Combine(box.Folder, "Tools", "EventsWindow.cs"));
			}
		}

		[Fact]
		public void ToolWindowItemWizardClosedWithoutOKIsCancelledAndAddsNoItem()
		{
			using (Sandbox box = new Sandbox())
			{
				string project = NewProject(box, "CSharp", "Tools");
				// No registration is needed here, because the wizard object is created and
				// executed directly against an in-process DTE.
				DTE dte = new VisualStudio.Dte71();
				Project vsProject = dte.Solution.AddFromFile(project, true);
				// The context array is built the way the IDE passes it to an item wizard, with the
				// item name "ExplorerWindow" at index 4.
				object[] context = { "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}", vsProject.Name, vsProject.ProjectItems, Path.GetDirectoryName(project), "ExplorerWindow", "", false };
				object[] custom = new object[0];
				// Starting at Success means the Cancel assertion proves that Execute set the
				// result.
				wizardResult result = wizardResult.wizardResultSuccess;
				// The caption dialog is closed (its close box) without OK.
				using (Answer<ToolWindowItemForm>(form => form.Close()))
					((IDTWizard)new ToolWindowItemWizard()).Execute(dte, IntPtr.Zero, ref context, ref custom, ref result);
				// Closing the dialog without OK cancels the wizard, so no file is written and no
				// Compile item is added.
				Assert.Equal(wizardResult.wizardResultCancel, result);
				Assert.False(File.Exists(Path.Combine(box.Folder, "Tools", "ExplorerWindow.cs")));
				Assert.Empty(Items(project, "Compile"));
			}
		}

		[Fact]
		public void OptionsPageItemWizardFillsInTheCategoryAndPageNameItIsGiven()
		{
			using (Sandbox box = Registered())
			{
				string project = NewProject(box, "CSharp", "Tools");
				string vsz = Path.Combine(box.Folder, "op.vsz");
				File.WriteAllText(vsz, "VSWIZARD 7.0\nWizard=DevExpress.SolriNex.Wizards.OptionsPageItemWizard\nParam=Core\\Plug-in Manager\nParam=Colors\n");
				Assert.Equal(0, box.Run("devenv.exe", "/wizard \"" + vsz + "\" \"" + project + "\" OptColors /silent"));
				string text = File.ReadAllText(Path.Combine(box.Folder, "Tools", "OptColors.cs"));
				Assert.Contains("public class OptColors : OptionsPage", text);
				Assert.Contains("return @\"Core\\Plug-in Manager\";", text);
				Assert.Contains("return \"Colors\";", text);
				Builds(Path.Combine(box.Folder, "Tools", "OptColors.cs"));
				Assert.Equal(new[] { "OptColors.cs" }, Items(project, "Compile"));
			}
		}

		[Fact]
		public void ProjectWizardCreatesThePlugInProjectWithTheItemsChosenInItsDialog()
		{
			// A unique folder under the temp path; the finally block deletes it even if an
			// assertion fails.
			string folder = Path.Combine(Path.GetTempPath(), "zrx-" + Guid.NewGuid().ToString("N"));
			try
			{
				DTE dte = new VisualStudio.Dte71();
				object[] context = { "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}", "CR_Foo", Path.Combine(folder, "CR_Foo"), "", true, "CR_Foo", false };
				object[] custom = new object[0];
				// Starting at Failure means the Success assertion proves that Execute set the
				// result.
				wizardResult result = wizardResult.wizardResultFailure;
				// The dialog opens on the plug-in type page with the name from the project; Enter (Finish) takes it.
				using (Answer<SolriNexProjectForm>(form => form.AcceptButton.PerformClick()))
					((IDTWizard)new SolriNexProjectWizard()).Execute(dte, IntPtr.Zero, ref context, ref custom, ref result);
				Assert.Equal(wizardResult.wizardResultSuccess, result);

				string project = Path.Combine(folder, "CR_Foo", "CR_Foo.csproj");
				XDocument xml = XDocument.Load(project);
				Assert.Equal("CR_Foo", (string)xml.Descendants(MSBuild + "RootNamespace").Single());
				Assert.Equal("CR_Foo", (string)xml.Descendants(MSBuild + "DefaultNamespace").Single());
				string plugIns = new DevExpress.SolriNex.Common.ZenmeRixPaths().PlugInsPath;
				// Both OutputPath elements point at the plug-ins folder.
				Assert.Equal(new[] { plugIns, plugIns }, xml.Descendants(MSBuild + "OutputPath").Select(e => (string)e).ToArray());
				Assert.Equal(new[] { "Program", "Program" }, xml.Descendants(MSBuild + "StartAction").Select(e => (string)e).ToArray());
				// CodeBase is a file URI, and Uri.LocalPath turns it into the plain path that
				// StartProgram holds.
				Assert.Equal(new Uri(typeof(VisualStudio.Dte).Assembly.CodeBase).LocalPath, (string)xml.Descendants(MSBuild + "StartProgram").First());
				XElement common = xml.Descendants(MSBuild + "Reference").First();
				Assert.Equal("DevExpress.SolriNex.Common", (string)common.Attribute("Include"));
				// Private False keeps this reference from being copied into the output folder.
				Assert.Equal("False", (string)common.Element(MSBuild + "Private"));
				// The names come from the project name: "CR_Foo" loses its "CR_" prefix, giving
				// "Foo", so the files are FooPlugIn.cs and AssemblyTitle("Foo").
				Assert.Equal(new[] { "AssemblyInfo.cs", "FooPlugIn.cs" }, Items(project, "Compile"));
				Assert.Contains("[assembly: AssemblyTitle(\"Foo\")]", File.ReadAllText(Path.Combine(folder, "CR_Foo", "AssemblyInfo.cs")));
				Assert.Contains("namespace CR_Foo", File.ReadAllText(Path.Combine(folder, "CR_Foo", "FooPlugIn.cs")));
				Assert.Contains("CR_Foo.csproj", File.ReadAllText(Path.Combine(folder, "CR_Foo", "CR_Foo.sln")));
			}
			finally
			{
				// The test creates the folder only when the wizard runs, so it is checked before
				// it is deleted.
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}
