using System.CodeDom.Compiler;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using Xunit;

namespace ZenmeRix.Tests
{
	/// <summary>The toolbox tool refuses to run while an IDE (a devenv process) runs, so its tests run alone.</summary>
	[CollectionDefinition("ToolBox", DisableParallelization = true)]
	public class ToolBoxCollection
	{
	}

	/// <summary>
	/// ToolBoxCreatorWhidbey (036) and ToolBoxCreatorRunner (035), which register the product's
	/// components in the toolbox of the IDE stand-in (its state file ToolBox.txt).
	/// </summary>
	[Collection("ToolBox")]
	public class ToolBoxTests
	{
		/// <summary>The product's assemblies as the tool reads them: listed components and some it must skip.</summary>
		static string Components(Sandbox box)
		{
			string folder = Path.Combine(box.Folder, "components");
			Compile(Path.Combine(folder, "DevExpress.SolriNex.Core.dll"),
				"using System.ComponentModel;\n" +
				"namespace DevExpress.SolriNex.Core { public class Action : Component {} public class TextCommand : Component { public TextCommand(string name) {} }\n" +
				"  public abstract class BigFeedback : Component {} public class Unlisted : Component {} }\n" +
				"namespace DevExpress.SolriNex.UserControls { public class ContextPicker : Component {} }");
			Compile(Path.Combine(folder, "DevExpress.SolriNex.PlugInCore.dll"),
				"namespace DevExpress.SolriNex.PlugInCore { public class SolriNexEvents : System.ComponentModel.Component {} }");
			return folder;
		}

		static void Compile(string output, string source)
		{
			Sandbox.Compile(output, source, false);
		}

		static string ToolBox(Sandbox box)
		{
			return Path.Combine(box.Home, ".devenv", "8.0", "ToolBox.txt");
		}

		static string Tab(string name, string folder, params string[] items)
		{
			StringBuilder text = new StringBuilder("[" + name + "]\nPointer\t\n");
			foreach (string item in items)
			{
				string assembly = item == "SolriNexEvents" || item == "ActionHint" ? "PlugInCore" : "Core";
				string ns = item == "ContextPicker" ? "UserControls" : assembly;
				text.Append(item).Append("\tDevExpress.SolriNex.").Append(ns).Append('.').Append(item).Append(", ")
					.Append(folder).Append(@"\DevExpress.SolriNex.").Append(assembly).Append(".dll\n");
			}
			return text.ToString();
		}

		[Fact]
		public void ToolBoxCreatorRegistersTheProductsComponentsInItsTabAndRemovesThem()
		{
			using (Sandbox box = new Sandbox())
			{
				string folder = Components(box);
				Assert.Equal(0, box.Run("devenv.exe", "/register \"" + Path.Combine(box.Folder, "vs") + "\""));
				// An earlier run left Action in the product's tab and SolriNexEvents in the old tab.
				Directory.CreateDirectory(Path.GetDirectoryName(ToolBox(box)));
				File.WriteAllText(ToolBox(box), "[General]\nPointer\t\n" + Tab("Developer Express: SolriNex", folder, "Action")
					+ Tab("Developer Express", folder, "SolriNexEvents") + "Label\tSystem.Windows.Forms.Label, System.Windows.Forms\n");

				Assert.Equal(0, box.Run("ToolBoxCreatorWhidbey.exe", "/Q /PLATFORM:SolriNex /PATH:" + folder));
				Assert.Equal("[General]\nPointer\t\n" + Tab("Developer Express", folder) + "Label\tSystem.Windows.Forms.Label, System.Windows.Forms\n"
					+ Tab("Developer Express: SolriNex", folder, "Action", "ContextPicker", "SolriNexEvents"), File.ReadAllText(ToolBox(box)));
				// The throwaway project the tool makes first is gone again.
				Assert.False(Directory.Exists(Path.Combine(box.Folder, "tempProj")));

				Assert.Equal(0, box.Run("ToolBoxCreatorWhidbey.exe", "/Q /PLATFORM:SolriNex /PATH:" + folder + " /remove"));
				Assert.Equal("[General]\nPointer\t\n" + Tab("Developer Express", folder) + "Label\tSystem.Windows.Forms.Label, System.Windows.Forms\n",
					File.ReadAllText(ToolBox(box)));

				// Outside platform mode a listed assembly that is missing (Extensions) makes loading throw;
				// the IDE still quits (writing its command table).
				string commands = Path.Combine(box.Home, ".devenv", "8.0", "Commands.txt");
				Assert.True(File.Exists(commands));
				File.Delete(commands);
				Assert.Equal(0, box.Run("ToolBoxCreatorWhidbey.exe", "/Q /APP:SolriNex /PATH:" + folder));
				Assert.True(File.Exists(commands));
			}
		}

		[Fact]
		public void ToolBoxCreatorRegistersTheComponentsOfTheProductsOwnAssemblies()
		{
			using (Sandbox box = new Sandbox())
			{
				string bin = Path.Combine(Sandbox.Root, "bin");
				Assert.Equal(0, box.Run("devenv.exe", "/register \"" + Path.Combine(box.Folder, "vs") + "\""));
				Assert.Equal(0, box.Run("ToolBoxCreatorWhidbey.exe", "/Q /PLATFORM:SolriNex /PATH:" + bin));
				Assert.Equal("[General]\nPointer\t\n" + Tab("Developer Express: SolriNex", bin, "Action", "ActionHint", "BigFeedback", "ShortcutsHint", "TextCommand"),
					File.ReadAllText(ToolBox(box)));
			}
		}

		[Fact]
		public void RunnerExtractsTheToolAndRunsItWithItsArguments()
		{
			using (Sandbox box = new Sandbox())
			{
				string folder = Components(box);
				Assert.Equal(0, box.Run("devenv.exe", "/register \"" + Path.Combine(box.Folder, "vs") + "\""));
				// The machine's libraries: the IDE's interop assemblies and the COM library.
				box.Variables["MONO_PATH"] = Path.Combine(Sandbox.Root, "bin");
				box.Variables["LD_LIBRARY_PATH"] = Path.Combine(Sandbox.Root, "bin");
				box.Variables["TMPDIR"] = box.Folder;

				Assert.Equal(0, box.Run("ToolBoxCreatorRunner.exe", "/Q /PLATFORM:SolriNex /PATH:" + folder + " /TAB:Mine"));
				Assert.True(File.Exists(Path.Combine(box.Folder, "ToolBoxCreator.exe.config")));
				Assert.Equal("[General]\nPointer\t\n" + Tab("Mine", folder, "Action", "ContextPicker", "SolriNexEvents"), File.ReadAllText(ToolBox(box)));
			}
		}
	}
}
