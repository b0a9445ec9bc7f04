// Stands in for the IDE (Visual Studio): devenv.exe, the program.
//   devenv /register [folder]   registers the stand-in (see Registration.cs), with its install
//                               folders below folder (by default HOME/.devenv);
//   devenv [/version 8.0|9.0] [solution or files] [/command "Name args"]... [/click "Menu|Item"]...
//                               runs the IDE (see Host.cs): add-ins, files, commands, then exit.
using System;
using System.IO;

namespace VisualStudio
{
	public static class DevEnv
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length > 0 && string.Equals(args[0], "/register", StringComparison.OrdinalIgnoreCase))
			{
				string root = args.Length > 1 ? Path.GetFullPath(args[1])
					: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".devenv");
				Registration.Register(root);
				return 0;
			}
			if (args.Length > 0 && string.Equals(args[0], "/wizard", StringComparison.OrdinalIgnoreCase))
				return WizardLauncher.Run(args);
			string version = "9.0";
			for (int i = 0; i + 1 < args.Length; i++)
				if (string.Equals(args[i], "/version", StringComparison.OrdinalIgnoreCase))
					version = args[i + 1];
			Dte dte = Dte.Create(version);
			if (dte == null)
			{
				Console.Error.WriteLine("usage: devenv /register [folder] | devenv [/version 7.0|7.1|8.0|9.0] [files] [/command \"Name args\"]... [/click \"Menu|Item\"]...");
				return 1;
			}
			Host host = new Host(dte);
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				if (string.Equals(arg, "/version", StringComparison.OrdinalIgnoreCase))
					i++;
				else if (string.Equals(arg, "/command", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
					host.AddCommand(args[++i]);
				else if (string.Equals(arg, "/click", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
					host.AddClick(args[++i]);
				else
					host.AddOpen(Path.GetFullPath(arg));
			}
			return host.Run();
		}
	}
}
