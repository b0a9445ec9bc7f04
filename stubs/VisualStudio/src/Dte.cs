// Stands in for the IDE (Visual Studio): the automation object (EnvDTE.DTE) that COM activation by
// the ProgIDs VisualStudio.DTE.7, .7.1, .8.0 and .9.0 creates. Only the members that the programs
// call work; the rest are in NotImplemented.cs. Its state lives where a later run sees it: the
// command table in the state folder (HOME/.devenv/<version>/Commands.txt), read at start and written
// back when the IDE quits; solutions and projects are real files.
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.Win32;

namespace VisualStudio
{
	[ComVisible(true)]
	public partial class Dte : DTE
	{
		readonly string version;
		readonly DteCommands commands;
		readonly DteSolution solution;
		bool quit;

		protected Dte(string version)
		{
			this.version = version;
			commands = new DteCommands(this);
			solution = new DteSolution(this);
		}

		public string VersionString { get { return version; } }

		/// <summary>HKLM Software\Microsoft\VisualStudio\version, written by the register step.</summary>
		public string RegistryKey { get { return @"Software\Microsoft\VisualStudio\" + version; } }

		public string InstallDir
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey))
					return key == null ? null : key.GetValue("InstallDir") as string;
			}
		}

		public string StateFolder
		{
			get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".devenv", version); }
		}

		void CheckRunning()
		{
			if (quit)
				throw new COMException("The IDE has quit.", unchecked((int)0x80010108));
		}

		public Commands Commands { get { CheckRunning(); return commands; } }
		public Solution Solution { get { CheckRunning(); return solution; } }

		public void Quit()
		{
			CheckRunning();
			if (solution.IsOpened)
				solution.Close(false);
			commands.Save();
			quit = true;
		}
	}

	[ComVisible(true), Guid("6a1e0b37-3f4c-4d7e-9b41-70a5c0de7000"), ProgId("VisualStudio.DTE.7")]
	public class Dte70 : Dte { public Dte70() : base("7.0") {} }

	[ComVisible(true), Guid("6a1e0b37-3f4c-4d7e-9b41-70a5c0de7100"), ProgId("VisualStudio.DTE.7.1")]
	public class Dte71 : Dte { public Dte71() : base("7.1") {} }

	[ComVisible(true), Guid("6a1e0b37-3f4c-4d7e-9b41-70a5c0de8000"), ProgId("VisualStudio.DTE.8.0")]
	public class Dte80 : Dte { public Dte80() : base("8.0") {} }

	[ComVisible(true), Guid("6a1e0b37-3f4c-4d7e-9b41-70a5c0de9000"), ProgId("VisualStudio.DTE.9.0")]
	public class Dte90 : Dte { public Dte90() : base("9.0") {} }
}
