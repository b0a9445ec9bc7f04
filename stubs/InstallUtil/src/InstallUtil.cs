// Stands in for the .NET Framework's InstallUtil.exe, which Mono's installutil cannot replace here
// (it rejects /Key=Value options, never sets Installer.Context and always calls Install).
// "InstallUtil [/u] [/Key=Value ...] assembly ...": the options are parsed the .NET way (a leading
// "/" or "-" is stripped; an absolute path of an existing file is an assembly, the value starts after the first "=", an option with none is "true") and
// become the Context parameters of every [RunInstaller(true)] class of the assemblies. Install runs
// Install on each, then Commit on each, or Rollback on each when one throws; /u (/uninstall) runs
// Uninstall on each. The saved state is not kept between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallUtil
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			List<string> assemblies = new List<string>();
			foreach (string arg in args)
			{
				if (arg.StartsWith("-") || (arg.StartsWith("/") && !File.Exists(arg)))
				{
					string option = arg.Substring(1);
					int equals = option.IndexOf('=');
					if (equals < 0)
						options[option] = "true";
					else
						options[option.Substring(0, equals)] = option.Substring(equals + 1).Trim('"');
				}
				else
					assemblies.Add(arg);
			}
			if (assemblies.Count == 0)
			{
				Console.Error.WriteLine("usage: InstallUtil [/u] [/Key=Value ...] assembly ...");
				return 1;
			}
			bool uninstall = options.ContainsKey("u") || options.ContainsKey("uninstall");
			int result = 0;
			foreach (string path in assemblies)
			{
				InstallContext context = new InstallContext(null, new string[] { "LogtoConsole=" + (options.ContainsKey("LogtoConsole") ? options["LogtoConsole"] : "true") });
				foreach (KeyValuePair<string, string> option in options)
					context.Parameters[option.Key] = option.Value;
				context.Parameters["assemblypath"] = Path.GetFullPath(path);
				List<Installer> installers = new List<Installer>();
				foreach (Type type in Assembly.LoadFrom(Path.GetFullPath(path)).GetExportedTypes())
				{
					RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
					if (run == null || !run.RunInstaller || type.IsAbstract || !typeof(Installer).IsAssignableFrom(type))
						continue;
					Installer installer = (Installer)Activator.CreateInstance(type);
					installer.Context = context;
					installers.Add(installer);
				}
				if (!(uninstall ? Uninstall(installers, context) : Install(installers, context)))
					result = 1;
			}
			return result;
		}

		static bool Install(List<Installer> installers, InstallContext context)
		{
			Hashtable[] states = new Hashtable[installers.Count];
			try
			{
				for (int i = 0; i < installers.Count; i++)
				{
					states[i] = new Hashtable();
					installers[i].Install(states[i]);
				}
			}
			catch (Exception e)
			{
				context.LogMessage("An exception occurred during the install: " + e);
				for (int i = installers.Count - 1; i >= 0; i--)
				{
					try
					{
						if (states[i] != null)
							installers[i].Rollback(states[i]);
					}
					catch (Exception rollback)
					{
						context.LogMessage("An exception occurred during the rollback: " + rollback);
					}
				}
				return false;
			}
			for (int i = 0; i < installers.Count; i++)
				installers[i].Commit(states[i]);
			return true;
		}

		static bool Uninstall(List<Installer> installers, InstallContext context)
		{
			bool ok = true;
			foreach (Installer installer in installers)
			{
				try
				{
					installer.Uninstall(new Hashtable());
				}
				catch (Exception e)
				{
					context.LogMessage("An exception occurred during the uninstall: " + e);
					ok = false;
				}
			}
			return ok;
		}
	}
}
