// Stands in for the IDE (Visual Studio): devenv.exe, the program. "devenv /register [folder]"
// registers the stand-in (see Registration.cs), with its install folders below folder (by default
// HOME/.devenv).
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
			Console.Error.WriteLine("usage: devenv /register [folder]");
			return 1;
		}
	}
}
