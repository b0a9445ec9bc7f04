/*
 * Registers devenv.exe under the sandbox's vs folder and runs RemoveCommands.exe and
 * WhidbeyActivator.exe in a Sandbox, judging them only by the files they leave. Those files are
 * the per-version Commands.txt tables under the sandbox home and the tempProj folder under the
 * sandbox folder. Register must run before a program is expected to find the IDE; the activator
 * test runs once without it and expects no effect.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace ZenmeRix.Tests
{
	/// <summary>RemoveCommands (034) and WhidbeyActivator (037), which drive the IDE stand-in by ProgID.</summary>
	public class IdeProgramsTests
	{
		static void Register(Sandbox box)
		{
			Assert.Equal(0, box.Run("devenv.exe", "/register \"" + Path.Combine(box.Folder, "vs") + "\""));
		}

		/// <summary>
		/// Builds the path of one IDE version's command table under the sandbox home, for example
		/// .devenv/8.0/Commands.txt, and creates its folder so the test can write the file; the
		/// file itself is not created here.
		/// </summary>
		static string CommandsFile(Sandbox box, string version)
		{
			string file = Path.Combine(box.Home, ".devenv", version, "Commands.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			return file;
		}

		/// <summary>
		/// Reads a command table as its command names: each non-empty line is cut at its first tab,
		/// so columns after the name are ignored and blank lines are skipped.
		/// </summary>
		static string[] Names(string file)
		{
			List<string> names = new List<string>();
			foreach (string line in File.ReadAllLines(file))
				if (line.Length > 0)
					names.Add(line.Split('\t')[0]);
			return names.ToArray();
		}

		[Fact]
		public void RemoveCommandsDeletesTheAddinCommandsOfTheChosenVersionsOnly()
		{
			using (Sandbox box = new Sandbox())
			{
				Register(box);
				string vs2005 = CommandsFile(box, "8.0"), vs2003 = CommandsFile(box, "7.1");
				File.WriteAllText(vs2005, "SolriNex.Options\nSolriNex.Refactor\nFile.OpenFile\n");
				File.WriteAllText(vs2003, "SolriNex.Options\nFile.OpenFile\n");

				// VS2005 appears twice, as /VS2005=0 and as an unslashed VS2005=1, and the 8.0
				// table must come out unchanged, so only the slashed form counts as the switch.
				Assert.Equal(0, box.Run("RemoveCommands.exe", "/VS2005=0 /VS2008=1 VS2005=1"));
				Assert.Equal(new[] { "SolriNex.Options", "SolriNex.Refactor", "File.OpenFile" }, Names(vs2005));

				Assert.Equal(0, box.Run("RemoveCommands.exe", "/VS2005=1"));
				// Only the 8.0 table loses its SolriNex commands while File.OpenFile stays; the
				// 7.1 table, whose version was not chosen, keeps every line.
				Assert.Equal(new[] { "File.OpenFile" }, Names(vs2005));
				Assert.Equal(new[] { "SolriNex.Options", "File.OpenFile" }, Names(vs2003));
			}
		}

		[Fact]
		public async Task WhidbeyActivatorCreatesAndRemovesATemplateProjectThroughTheIde()
		{
			using (Sandbox box = new Sandbox())
			{
				string tempProj = Path.Combine(box.Folder, "tempProj");
				Directory.CreateDirectory(tempProj);
				File.WriteAllText(Path.Combine(tempProj, "old.cs"), "x");

				// No IDE registered: it ends silently and touches nothing.
				Assert.Equal(0, box.Run("WhidbeyActivator.exe"));
				Assert.True(File.Exists(Path.Combine(tempProj, "old.cs")));
				Assert.Equal("", await box.Output + await box.Error);

				Register(box);
				List<string> created = new List<string>();
				// The folder already existed with old.cs in it, so a Created event for tempProj
				// can only come from the program deleting it and making it again; the watcher is
				// needed because the folder is gone by the time the run returns.
				using (FileSystemWatcher watcher = new FileSystemWatcher(box.Folder))
				{
					watcher.Created += (sender, e) => { lock (created) created.Add(e.FullPath); };
					watcher.EnableRaisingEvents = true;
					Assert.Equal(0, box.Run("WhidbeyActivator.exe"));
					// The watcher's events may come a little after the program ended.
					for (int wait = 0; wait < 100; wait++)
					{
						// The list is locked because the watcher adds to it on another thread; 100
						// polls 100 ms apart give the event about ten seconds, and the loop ends
						// as soon as it shows up.
						lock (created)
							if (created.Contains(tempProj))
								break;
						await Task.Delay(100);
					}
				}
				// The project folder was made anew (from the template) and removed again.
				lock (created)
					Assert.Contains(tempProj, created);
				Assert.False(Directory.Exists(tempProj));
				// The IDE quit: it wrote its command table back.
				Assert.True(File.Exists(Path.Combine(box.Home, ".devenv", "8.0", "Commands.txt")));
			}
		}
	}
}
